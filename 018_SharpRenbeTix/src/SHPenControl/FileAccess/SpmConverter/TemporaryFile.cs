using System;

namespace Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter
{
	/// <summary>
	/// 一時ファイル管理クラス。
	/// </summary>
	internal class TemporaryFile
	{
		/// <summary>
		/// Static, so the counter is shared by all converters in the process; concurrent
		/// conversions would draw from and reset the same sequence.
		/// </summary>
		private static long fileCounter;

		/// <summary>
		/// 開始時に呼び出します。
		/// </summary>
		public static void Start()
		{
			// Restarting at zero makes names repeat from "tmp0" in each conversion, so the working
			// directory must not still hold files from an earlier run.
			fileCounter = 0;
		}

		/// <summary>
		/// 拡張子なしの一時ファイル名を取得します。
		/// </summary>
		public static String GetTempFileNameWithoutExtension()
		{
			// Post-increment returns the current value before advancing: after Start the names are
			// "tmp0", "tmp1", "tmp2", and so on. There is no locking.
			return "tmp" + (fileCounter++);
		}

	}
}
