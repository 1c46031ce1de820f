using System;
using System.IO;

namespace Sharp.JALMETRA.SoftDSS
{
	internal unsafe partial class LogFile
	{
		// ログ出力失敗時のエラーコード
		private const int SoftDSS_E_LOGOUTPUT = 12;

		/// <summary>
		/// Appends one timestamped message. Nothing is written while OutputLogFlag is off, and 0
		/// is returned. A failed write returns SoftDSS_E_LOGOUTPUT, and the message stays queued
		/// for the next write.
		/// </summary>
		public int OutputLog(string message)
		{
			if (!m_fOutputLog)
			{
				return 0;
			}

			Module1.EnterCriticalSection(m_pcsOutput);
			try
			{
				m_logArray.Add(new LogItem(DateTime.Now, message));
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(m_logFilePath));
					using (StreamWriter sw = new StreamWriter(m_logFilePath, true, m_logFileEnc))
					{
						foreach (LogItem item in m_logArray)
						{
							sw.WriteLine("[{0:yyyy/MM/dd HH:mm:ss.fff}] {1}", (DateTime)item.logTime, item.logMessage);
						}
					}
					m_logArray.Clear();
					m_fEndToWrite = true;
				}
				catch (Exception)
				{
					m_fEndToWrite = false;
					return SoftDSS_E_LOGOUTPUT;
				}
			}
			finally
			{
				Module1.LeaveCriticalSection(m_pcsOutput);
			}
			return 0;
		}

		// 経過時間をミリ秒の文字列にする
		public string TimeSpanToString(TimeSpan span)
		{
			return ((long)span.TotalMilliseconds).ToString();
		}

		// ログファイル名を作成する（一時フォルダ\SoftDSS\<name>yyyyMMdd.log）
		private string makeLogFilePath(string name)
		{
			return Path.Combine(Path.Combine(Path.GetTempPath(), "SoftDSS"), name + DateTime.Now.ToString("yyyyMMdd") + ".log");
		}

		private void ReleaseUnmanaged()
		{
			if (m_pcsOutput != null)
			{
				Module1.DeleteCriticalSection(m_pcsOutput);
				Module1.delete(m_pcsOutput);
				m_pcsOutput = null;
			}
		}
	}
}
