namespace SolraDor
{
	/// <summary>
	/// 场景子菜单类型
	/// </summary>
public enum SceneMenuType
	{
		/// <summary>
        /// 无子菜单
		/// </summary>
		None,
		/// <summary>
        /// 天空与地面场
		/// </summary>
		GridMenu,
		/// <summary>
        /// 环境子菜单
		/// </summary>
		EnvMenu,
		/// <summary>
        /// 电子围栏菜单
		/// </summary>
		EfenceMenu,
		/// <summary>
        /// 网格尺寸菜单
		/// </summary>
		GridSizeMenu,
	}
}
