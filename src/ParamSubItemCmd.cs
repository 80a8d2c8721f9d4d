/*
 * Parameter sub-commands numbered implicitly, from ResetParam 0 to ParamCtrl 3.
 */
namespace SolraDor{
	/// <summary>
	/// 设置参数子项命令类型
	/// </summary>
	public enum ParamSubItemCmd {
		ResetParam,
		GetParam,
		Param,
		ParamCtrl
	}
}
