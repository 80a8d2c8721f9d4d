/*
 * Mission sub-commands numbered implicitly in declaration order, so TaskCtrl is 0 and NewTaskItem
 * is 6.
 */
namespace SolraDor{
    /// <summary>
	/// 名细分项命令类型
	/// </summary>
	public enum MissionSubItemCmd {
		TaskCtrl,         //任务控制
		GetTask,          //读任务
		TaskItem,         //任务指令
        ServerIP,         //服务器IP地址

        SingleTaskCtrl,   //单任务控制
		TaskIDItem,         //任务包
		NewTaskItem,         //新任务指令

	}
}
