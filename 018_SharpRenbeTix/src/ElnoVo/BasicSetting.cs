using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Windows.Threading;
using System.Windows;
using System.Globalization;

namespace Sharp.RenbeTix.ElnoVo {
	/// <summary>
	/// 初期化情報クラス
	/// </summary>
	public class BasicInfoData {
		/// <summary>
		/// アプリケーションDBディレクトリパス
		/// </summary>
		internal string AppDBDirectoryPath;

		/// <summary>
		/// ワーキングディレクトリパス
		/// </summary>
		internal string WorkingDirectoryPath;

		/// <summary>
		/// ノートDBディレクトリパス
		/// </summary>
		internal string NoteDBDirectoryPath;

		/// <summary>
		/// バックアップ作成の有無
		/// </summary>
		internal bool UseBackup;

		/// <summary>
		/// 最大ページ数
		/// </summary>
		internal int MaxPageCount;

		/// <summary>
		/// 最大付箋数
		/// </summary>
		internal int MaxStickyNoteCount;

		/// <summary>
		/// 最大オブジェクト追加数
		/// </summary>
		internal int MaxObjectCount;

		/// <summary>
		/// 最大画像オブジェクト追加数
		/// </summary>
		internal int MaxImageObjectCount;

		/// <summary>
		/// 最大UNDO数
		/// </summary>
		internal int MaxUndoCount;

		/// <summary>
		/// UNDO取り消し時、ペンオブジェクトの描画部取り消しが原因で全部が消える動作の有効化フラグ
		/// </summary>
		internal bool UndoPenObjectByStroke;

		/// <summary>
		/// ディスパッチャー(UIスレッド)
		/// </summary>
		internal Dispatcher Dispatcher;

		/// <summary>
		/// 設定可能な最小オブジェクトサイズ
		/// </summary>
		internal Size MinObjectSize;

		/// <summary>
		/// 表示可能な最大画像サイズ
		/// </summary>
		internal Size MaxImageSize;

		/// <summary>
		/// 描画できる最小フォントサイズ
		/// </summary>
		internal double MinFontSize;

		/// <summary>
		/// サムネイル生成サイズ
		/// </summary>
		internal System.Drawing.Size SaveThumbnailSize;

		/// <summary>
		/// 内部文字認識につかう言語
		/// </summary>
		internal CultureInfo RecognitionCulture;

		/// <summary>
		/// PDFファイルにインクの書き込みを行なうかどうか
		/// </summary>
		internal bool IsPdfWriteBack;

		/// <summary>
		/// ElnoVoのパラメータとしてあたえる初期化情報データクラス
		/// </summary>
		/// <param name="appDbDirectoryPath">アプリケーションDBディレクトリパス</param>
		/// <param name="workingDirectoryPath">ワーキングディレクトリパス</param>
		/// <param name="noteDbDirectoryPath">ノートDBディレクトリパス</param>
		/// <param name="useBackup">Note DBのバックアップ使用の有無</param>
		/// <param name="maxPageCount">最大ページ数</param>
		/// <param name="maxStickyNoteCount">最大付箋数</param>
		/// <param name="maxObjectCount">最大オブジェクト追加数</param>
		/// <param name="maxImageObjectCount">最大画像オブジェクト追加数</param>
		/// <param name="maxUndoCount">最大UNDO数</param>
		/// <param name="undoPenObjectByStroke">UNDO取り消し時、ペンオブジェクトの描画部取り消しが原因で全部が消える動作の有効化フラグ</param>
		/// <param name="dispatcher">ディスパッチャー(UIスレッド)</param>
		/// <param name="saveThumbnailSize">保存時のPNG形式ファイルのサイズ</param>
		/// <param name="minObjectSize">設定可能な最小オブジェクトサイズ</param>
		/// <param name="maxImageSize">表示可能な最大画像サイズ</param>
		/// <param name="minFontSize">描画できる最小フォントサイズ</param>
		/// <param name="recognitionCulture">内部文字認識で使用する言語(null時は基準言語日本語)</param>
		/// <param name="isPdfWriteBack">PDFファイルにインクの書き込みを行なうかどうかのフラグ</param>
		public BasicInfoData(
					string appDbDirectoryPath, string workingDirectoryPath, string noteDbDirectoryPath, bool useBackup,
					int maxPageCount, int maxStickyNoteCount, int maxObjectCount, int maxImageObjectCount, int maxUndoCount, bool undoPenObjectByStroke,
					Dispatcher dispatcher, System.Drawing.Size saveThumbnailSize, Size minObjectSize, Size maxImageSize, double minFontSize, CultureInfo recognitionCulture = null, bool isPdfWriteBack = true
		) {
			AppDBDirectoryPath = appDbDirectoryPath;
			WorkingDirectoryPath = workingDirectoryPath;
			NoteDBDirectoryPath = noteDbDirectoryPath;
			UseBackup = useBackup;
			MaxPageCount = maxPageCount;
			MaxStickyNoteCount = maxStickyNoteCount;
			MaxObjectCount = maxObjectCount;
			MaxImageObjectCount = maxImageObjectCount;
			MaxUndoCount = maxUndoCount;
			UndoPenObjectByStroke = undoPenObjectByStroke;
			// A null dispatcher falls back to the application's, which requires
			// Application.Current to exist.
			Dispatcher = dispatcher ?? Application.Current.Dispatcher;
			// Copying Width/Height here leaves the stored size independent of the caller's
			// argument fields.
			SaveThumbnailSize = new System.Drawing.Size(saveThumbnailSize.Width, saveThumbnailSize.Height);
			MinObjectSize = new Size(minObjectSize.Width, minObjectSize.Height);
			// Size.Empty has negative-infinity width and height and can't be rebuilt through the
			// Size constructor, which throws on negatives, so it is kept as is.
			if (maxImageSize == Size.Empty) {
				MaxImageSize = Size.Empty;
			} else {
				MaxImageSize = new Size(maxImageSize.Width, maxImageSize.Height);
			}
			MinFontSize = minFontSize;
			RecognitionCulture = recognitionCulture;
			IsPdfWriteBack = isPdfWriteBack;
		}
	}

	/// <summary>
	/// 通常設定の値を保持する
	/// </summary>
	public class GeneralSetting {
		/// <summary>
		/// 通常設定のインスタンスを初期化する
		/// </summary>
		public GeneralSetting() {
		}
	}

	/// <summary>
	/// メール設定クラス
	/// </summary>
	public class MailSetting {
		/// <summary>
		/// SMTPサーバ名
		/// </summary>
		public string HostName;

		/// <summary>
		/// メールアドレス
		/// </summary>
		public string MailAddress;

		/// <summary>
		/// ユーザ名
		/// </summary>
		public string UserName;

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password;

		/// <summary>
		/// セキュリティ
		/// </summary>
		public MailSecurityTypes Security;

		/// <summary>
		/// ポート番号
		/// </summary>
		public int Port;

		/// <summary>
		/// タイムアウト時間
		/// </summary>
		public int Timeout;

		/// <summary>
		/// メールのタイトル
		/// </summary>
		public string Title;

		/// <summary>
		/// 本文
		/// </summary>
		public string Body;

		/// <summary>
		/// 添付ファイルのフルパス
		/// </summary>
		public Collection<string> File;

		/// <summary>
		/// メールの送信先
		/// </summary>
		public Collection<string> SendAddress;

		/// <summary>
		/// メール設定クラスのインスタンスを初期化する
		/// </summary>
		public MailSetting() {
			HostName = "";
			MailAddress = "";
			UserName = "";
			Password = "";
			Security = MailSecurityTypes.None;
			// Default port 25 with no security is plain SMTP; CheckValues still fails on the empty
			// host, address and user name until they are set.
			Port = 25;
			// Timeout is in milliseconds when handed to SmtpClient; 10000 is 10 seconds.
			Timeout = 10000;
			Title = "";
			Body = "";
			File = new Collection<string>();
			SendAddress = new Collection<string>();
		}

		/// <summary>
		/// メール設定情報の内容が正当かどうか判定する
		/// </summary>
		/// <returns>true:正当である false:正当でない</returns>
		public bool CheckValues() {
			// Host, address and user name must be non-empty, while Password, Title and Body need
			// only be non-null, so an empty password passes.
			if ((HostName == null) || (HostName.Length <= 0)) {
				return false;
			}
			if ((MailAddress == null) || (MailAddress.Length <= 0)) {
				return false;
			}
			if ((UserName == null) || (UserName.Length <= 0)) {
				return false;
			}
			if (Password == null) {
				return false;
			}
			// At least one recipient is required. The recipient strings themselves aren't checked
			// for format.
			if ((SendAddress == null) || (SendAddress.Count == 0)) {
				return false;
			}
			// Port 0 is accepted here even though it can't be used for sending.
			if ((Port < 0) || (Port > 65535)) {
				return false;
			}
			// Zero is allowed; a negative timeout fails.
			if (Timeout < 0) {
				return false;
			}
			if (Title == null) {
				return false;
			}
			if (Body == null) {
				return false;
			}
			// A null attachment list means no attachments. Every listed path must exist at check
			// time, and a missing file rejects the whole setting.
			if (File != null) {
				foreach (string path in File) {
					if (!System.IO.File.Exists(path)) {
						return false;
					}
				}
			}
			return true;
		}
	}
}
