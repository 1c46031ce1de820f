namespace PenSoft
{
	/// <summary>
	/// Framework
	/// </summary>
	public enum DownloaderState
	{
		/// <summary>
		/// None means the state has not been set yet.
		/// </summary>
		None,
		On,
		Off
	}
}
