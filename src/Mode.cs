namespace SolraDor{
	/// <summary>
	/// 运行模式
	/// </summary>
	public enum Mode
	{
		/// <summary>
		/// 瓷砖模式
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "Tile")]
		Tile = 0,
		/// <summary>
		/// 单对角
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "SingleDiagonal")]
		SingleDiagonal = 1,
		/// <summary>
		/// 双对角
		/// </summary>
        [ProtoBuf.ProtoEnum(Name = "DoubleDiagonal")]
        DoubleDiagonal = 2
	}	
}
