namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
	/// <summary>
	/// Pen is zero and is therefore the default mode.
	/// </summary>
	public enum OperationalMode
	{
		//===================================================================================
		// 概要 :
		//     Defines the usable operational mode.
		//===================================================================================
		Pen,
		Eraser,
		Other
	}

	/// <summary>
	/// Zero based, unlike SHPenData.Types.PenTypes which starts at one and has no Eraser.
	/// </summary>
	public enum PenType
	{
		//===================================================================================
		// 概要 :
		//     Defines the normal pen types.
		//===================================================================================
		Normal,
		PressureSensitive,
		Brush,
		Marker,
		Figure,
		Eraser
	}
}
