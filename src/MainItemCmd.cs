/*
 * Main command categories with implicit values, from System 0 to File 6.
 */
namespace SolraDor{
	/// <summary>
	/// 主项命令类型
	/// </summary>
	public enum MainItemCmd {
		System,
		Status, 
		Control, 
		Mission,        
		Parameter, 
		Log, 
		File, 
	}
}
