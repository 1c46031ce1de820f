namespace PenSoft
{
	/// <summary>
	/// View
	/// </summary>
	public enum GroupItemType
	{
		/// <summary>
		/// Kind of entry in a menu group.
		/// </summary>
		Save,
		Open,
		OpenandMerge,
		InsertImage,
		Custom
	}
}
