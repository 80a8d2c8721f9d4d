/*
 * Task kinds of a formation command, as sent to the drones (the value is the task code byte). The
 * codes the design export writes into cmdSequence are CmdType's (Cal 0 ... HSVGradient 17,
 * IntDev 51), so the shared kinds keep those values; Move2D, Height, NewCal, Wait and ExternalDev
 * are never produced by the export.
 */
namespace SolraDor
{
    /// <summary>
    /// 任务类型
    /// </summary>
    public enum TaskType : byte
    {
        /// <summary>
        /// 校准
        /// </summary>
        Cal = 0,
        /// <summary>
        /// 起飞
        /// </summary>
        TakeOff = 1,
        /// <summary>
        /// 降落
        /// </summary>
        Land = 2,
        /// <summary>
        /// 平面移动
        /// </summary>
        Move2D = 3,
        /// <summary>
        /// 高度
        /// </summary>
        Height = 4,
        /// <summary>
        /// 移动
        /// </summary>
        Move3D = 10,
        /// <summary>
        /// 环绕
        /// </summary>
        Around = 12,
        /// <summary>
        /// 环绕H轴
        /// </summary>
        AroundH = 13,
        /// <summary>
        /// 环绕D轴
        /// </summary>
        AroundD = 14,
        /// <summary>
        /// 贝塞尔曲线
        /// </summary>
        BezierCurve = 15,
        /// <summary>
        /// RGB渐变
        /// </summary>
        RGBGradient = 16,
        /// <summary>
        /// HSV渐变
        /// </summary>
        HSVGradient = 17,
        /// <summary>
        /// 新校准
        /// </summary>
        NewCal = 18,
        /// <summary>
        /// 等待
        /// </summary>
        Wait = 19,
        /// <summary>
        /// 外部设备
        /// </summary>
        ExternalDev = 50,
        /// <summary>
        /// 内部设备
        /// </summary>
        IntDev = 51
    }
}
