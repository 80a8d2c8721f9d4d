/*
 * Stand-in for SimpleWifi's Win32 types (SimpleWifi.Win32): the Native Wifi enums and structs that
 * src/SimpleWifi and the stand-in classes use. Values follow the Windows headers; the structs that
 * cross unmanaged memory keep a sequential layout. Compiled into src beside src/SimpleWifi.
 */
using System;
using System.Runtime.InteropServices;

namespace SimpleWifi.Win32
{
    [Flags]
    public enum WlanNotificationSource : uint
    {
        None = 0,
        ACM = 0x08,
        MSM = 0x10,
        All = 0xFFFF,
    }

    public enum WlanNotificationCodeAcm
    {
        ScanFail = 8,
        ConnectionStart = 9,
        ConnectionComplete = 10,
        ConnectionAttemptFail = 11,
        Disconnecting = 20,
        Disconnected = 21,
    }

    public enum WlanNotificationCodeMsm
    {
        Associating = 1,
        Associated = 2,
        Authenticating = 3,
        Connected = 4,
        RoamingStart = 5,
        RoamingEnd = 6,
        Disassociating = 9,
        Disconnected = 10,
        PeerJoin = 11,
        PeerLeave = 12,
        AdapterRemoval = 13,
    }

    public enum WlanReasonCode
    {
        Success = 0,
    }

    public enum WlanHostedNetworkReason
    {
        Success = 0,
    }

    public enum Dot11CipherAlgorithm : uint
    {
        None = 0x00,
        WEP40 = 0x01,
        TKIP = 0x02,
        CCMP = 0x04,
        WEP = 0x101,
    }

    public enum Dot11AuthAlgorithm : uint
    {
        IEEE80211_Open = 1,
        RSNA = 6,
        RSNA_PSK = 7,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Dot11Ssid
    {
        public uint SSIDLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SSID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WlanInterfaceInfoListHeader
    {
        public uint numberOfItems;
        public uint index;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WlanInterfaceInfo
    {
        public Guid interfaceGuid;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string interfaceDescription;

        public int isState;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WlanConnectionNotificationData
    {
        public int wlanConnectionMode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string profileName;

        public Dot11Ssid dot11Ssid;

        public bool securityEnabled;

        public WlanReasonCode wlanReasonCode;
    }

    public struct WlanAvailableNetwork
    {
        public string profileName;
        public Dot11Ssid dot11Ssid;
        public uint wlanSignalQuality;
        public bool securityEnabled;
        public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
        public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
    }

    /// <summary>
    /// The state of an interface's current connection; only the profile name is kept.
    /// </summary>
    public struct WlanConnectionAttributes
    {
        public string profileName;
    }

    public static class WlanHelper
    {
        /// <summary>
        /// Reads the connection data a connection notification carries, or null when it carries
        /// too little.
        /// </summary>
        public static WlanConnectionNotificationData? ParseWlanConnectionNotification(ref WlanNotificationData notifyData)
        {
            if (notifyData.dataSize < Marshal.SizeOf<WlanConnectionNotificationData>())
            {
                return null;
            }

            return Marshal.PtrToStructure<WlanConnectionNotificationData>(notifyData.dataPtr);
        }
    }
}
