/*
 * Device roles with explicit values. NONE is 0, so the default value means no role.
 */
namespace SolraDor
{
	/// <summary>
	/// 标签分类
	/// </summary>
	public enum RoleTable{
		NONE = 0,
		ANCHOR = 1,   //基站(子机1)
		TAG = 2,	  //标签(子机)
		CONSOLE = 3,  //调试台
		MASTER = 4,	  //主机
        SLAVE = 5,    //从机
	}
}
