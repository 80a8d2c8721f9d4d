/*
 * Where a TimerBase runs its periodic action: on the main loop through ForegroundProcessor, or on
 * a worker thread through BackgroundProcessor.
 */
namespace SolraDor
{
    /// <summary>
    /// 计时器类型
    /// </summary>
    public enum TimerType
    {
        /// <summary>
        /// 主线程
        /// </summary>
        Foreground,
        /// <summary>
        /// 后台线程
        /// </summary>
        Background
    }
}
