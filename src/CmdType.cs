namespace SolraDor
{
	/// <summary>
	/// 无人机命令
	/// </summary>
	public enum CmdType
	{
		/// <summary>
		/// 校准
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "Cal")]
		Cal,
		/// <summary>
		/// 起飞
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "TakeOff")]
		TakeOff,
		/// <summary>
		/// 降落
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "Land")]
		Land,
		/// <summary>
		/// 移动
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "Move3D")]
		Move3D = 10,
		/// <summary>
		/// 环绕
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "Around")]
		Around = 12,
		/// <summary>
		/// 环绕H轴
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "AroundH")]
		AroundH = 13,
		/// <summary>
		/// 环绕D轴
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "AroundD")]
		AroundD = 14,
		/// <summary>
		/// 智能初始化
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "IntDev")]
		IntDev = 51,
		/// <summary>
		/// 贝塞尔曲线
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "BezierCurve")]
		BezierCurve = 15,
		/// <summary>
		/// RGB渐变
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "RGBGradient")]
		RGBGradient = 16,
		/// <summary>
		/// HSV渐变
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "HSVGradient")]
		HSVGradient = 17,

		/// <summary>
		/// 自由组网
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "Circle")]
		Circle = 256
	}
}
