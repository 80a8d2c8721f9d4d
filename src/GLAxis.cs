/*
 * Axis bit flags whose combined members are sums, so XY is 3 and XYZ is 7.
 */
using System;

namespace SolraDor{
	/// <summary>
	/// 表示 X, Y ,Z轴的标志位
	/// </summary>
	[Flags] 
	public enum GLAxis {
		None = 0,
		X = 1,
		Y = 2,
		Z = 4,
		XY = X + Y,
		XZ = X + Z,
		YZ = Y + Z,
		XYZ = X + Y + Z
	}
}
