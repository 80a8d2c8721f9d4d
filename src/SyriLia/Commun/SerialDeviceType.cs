/*
 * Bus of a serial device as the native spap device list reports it; the values are the ints that
 * spapDeviceList returns.
 */
namespace SyriLia.Commun
{
    public enum SerialDeviceType
    {
        USB = 0,
        PCI = 1,
        BluetoothSSP = 2,
    }
}
