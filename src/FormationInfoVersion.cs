/*
 * Firmware versions of the formation info packet; FormationInfo compares its version byte with
 * these levels to pick the new calibration (V3), the CRC check code (V5) and the new task item (V6).
 */
namespace SolraDor
{
    /// <summary>
    /// 阵型信息版本
    /// </summary>
    public enum FormationInfoVersion
    {
        V3 = 3,
        V5 = 5,
        V6 = 6
    }
}
