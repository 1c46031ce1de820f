/*
 * Wraps a Windows shell item and reads its SFGAO flags, attributes, dates, extension and display
 * name once, while the ShellObject is open. For links it also reads the target path and the
 * target's flags. Paths naming the computer, network or library are first mapped to fixed CLSID
 * parsing names. Those values feed GetClickedFileTargetPath, which works out and caches the path
 * to open on a click. They also feed GetFileData, which builds an OnlineFileInfo, OnlineFolderInfo
 * or OnlineFolderInfoEx record. The nested Log class builds comma-separated diagnostic rows from
 * shell, WSH, access-rule and URI views of each entry in a directory.
 */
namespace Sharp.DaldaDor {
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.Text.RegularExpressions;
	using Microsoft.WindowsAPICodePack.Shell;
	using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
	using IWshRuntimeLibrary;
	using Sharp.CustomDialog.GallaVanUtility;
	using Sharp.CustomDialog.ZenriZa;
	using Sharp.DaldaDor.Data;

	public class FileObject {
		private const string LOG_TAG = "FileObject";

		#region Static Property
		/// <summary>
		/// ファイルを開けるクライアント側Pathを取得。
		/// </summary>
		private string ClickedFileTargetPath = string.Empty;

		/// <summary>
		/// ConvertToCLSID substitutes these parsing names when a path matches IsMyComputer,
		/// IsMyNetwork or IsLibrary, and those checks also compare against them.
		/// </summary>
		private static string MY_COMPUTER_ID = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
		private static string MY_NETWORK_ID = "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}";
		private static string LIBRARY_ID = "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}";
		#endregion

		/// <summary>
		/// パス
		/// </summary>
		public string RequestPath {
			get;
			private set;
		}

		public string FullPath {
			get;
			private set;
		}

		public string DisplayName {
			get;
			private set;
		}

		private string TargetPath {
			get;
			set;
		}

		private string ParentPath {
			get;
			set;
		}

		/// <summary>
		/// SFGAOFLAGS
		/// </summary>
		private uint? SFGAOFlags = null;

		/// <summary>
		/// Set only in the link branch of InitialObject, so it stays null for non-links and
		/// IsFolderTarget is then false. A failed WSH lookup stores 0, which is also not a folder.
		/// </summary>
		private uint? TargetSFGAOFlags = null;

		private uint? Attribute = null;

		/// <summary>
		/// Stays null when Uri.TryCreate cannot parse FullPath as an absolute URI, and IsUnc then
		/// reports false. TargetUri behaves the same way for TargetPath.
		/// </summary>
		private Uri Uri = null;
		private Uri TargetUri = null;

		public bool IsCLSID {
			get {
				return IsIncludeCLSID(this.FullPath);
			}
		}

		public bool IsFolderTarget {
			get {
				return CheckFolder(this.TargetSFGAOFlags);
			}
		}

		public bool IsFolder {
			get {
				return CheckFolder(this.SFGAOFlags);
			}
		}

		public bool IsHidden {
			get {
				return IsSFGAO(this.SFGAOFlags, (uint)0x00008000u);
			}
		}

		public bool IsReadOnly {
			get {
				return IsSFGAO(this.SFGAOFlags, (uint)0x00040000u);
			}
		}

		public bool IsUnc {
			get {
				if (this.Uri != null) {
					return this.Uri.IsUnc;
				}
				return false;
			}
		}

		public bool IsTargetUnc {
			get {
				if (this.TargetUri != null) {
					return this.TargetUri.IsUnc;
				}
				return false;
			}
		}

		public bool IsLink {
			get;
			private set;
		}

		public DateTime? CreationTime {
			get;
			private set;
		}

		public DateTime? LastWriteTime {
			get;
			private set;
		}

		public string Extention {
			get;
			private set;
		}

		/// <summary>
		/// True when the item or its link target counts as a folder. GetFileData uses it to choose
		/// a folder or file record, and GetFolderInfoEx returns null without it.
		/// </summary>
		public bool IsMoveFolder {
			get {
				return (this.IsFolder || this.IsFolderTarget);
			}
		}

		/// <summary>
		/// ファイルオブジェクトデータの生成
		/// </summary>
		/// <param name="file"></param>
		public FileObject(ShellObject file) {
			// Uses the parsing name as given, with no CLSID mapping. The caller keeps ownership of
			// file and must keep it open until the constructor returns.
			this.RequestPath = file.ParsingName;
			this.FullPath = file.ParsingName;

			this.InitialObject(file);
		}

		public FileObject(string fullPath) {
			this.RequestPath = fullPath;
			// A path equal to AccessPointData.MYCOMPUTER becomes MY_COMPUTER_ID before the shell
			// lookup, while RequestPath keeps the string the caller passed.
			this.FullPath = ConvertToCLSID(fullPath);

			// The shell object is disposed right after InitialObject, so anything needed later has
			// to be copied into fields there.
			using (ShellObject file = ShellObject.FromParsingName(this.FullPath)) {
				InitialObject(file);
			}
		}

		public OnlineFolderInfoEx GetFolderInfoEx() {
			OnlineFolderInfoEx data = null;

			// Gives null for non-folders, when GetFileData fails, or when no click target path can
			// be found.
			if (this.IsMoveFolder) {
				data = this.GetFileData(this, true) as OnlineFolderInfoEx;
			}

			return data;
		}

		public OnlineFileBase GetFileInfo() {
			OnlineFileBase item = null;

			// CLSID paths give null. Other paths get an OnlineFolderInfo when IsMoveFolder is
			// true, and an OnlineFileInfo otherwise.
			if (!this.IsCLSID) {
				item = GetFileData(this, false);
			}

			return item;
		}

		public string GetClickedFileTargetPath() {
			string TargetPath = null;

			// Only a non-empty cached value counts as a hit, so a null result stored earlier is
			// worked out again on the next call.
			if (!string.IsNullOrEmpty(this.ClickedFileTargetPath)) {
				TargetPath = this.ClickedFileTargetPath;
			}
			else {
				try {
					var file = this;
					// A folder opens via its link target if it has one, else via FullPath. A file
					// link opens only when its target is a folder. Plain files and links to files
					// return null.
					if (file.IsFolder) {
						if (string.IsNullOrEmpty(file.TargetPath)) {
							TargetPath = file.FullPath;
						}
						else {
							TargetPath = file.TargetPath;
						}
					}
					else {
						if (file.IsLink) {
							if (file.IsFolderTarget) {
								if (string.IsNullOrEmpty(file.TargetPath)) {
									// With no shell link target, WSH is the only source. Its
									// result may be null if the shortcut object has another type.
									TargetPath = GetWshShortcutTargetPath(file.FullPath);
								}
								else {
									if (FileObject.IsIncludeCLSID(file.TargetPath)) {
										// ショートカット、Linkのターゲットが::{CLSID}の場合はopenできるパスではないので、WSHから取得する。
										// ただし、WSHの中には、フルパスが取得できない場合がある ex:::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\::{59031a47-3f72-44a7-89c5-5595fe6b30ee}
										// この場合は、カレントパスから取得する。
										TargetPath = file.TargetPath;
									}
									else if (file.IsTargetUnc) {
										//Link->UNCは、ターゲットパス使用する
										TargetPath = file.TargetPath;
									}
									else {
										// WSHはWindows10はファイルを開けるパスではない
										// A->A->B->B->C->Cといったシンボリック構造を取得できる
										TargetPath = GetWshShortcutTargetPath(file.FullPath);
										// WSH can come back empty, and then the shell's link
										// target is used instead.
										if (string.IsNullOrEmpty(TargetPath)) {
											TargetPath = file.TargetPath;
										}
									}
								}
							}
						}
					}

					// The cache is written only when no exception occurred. An exception leaves
					// TargetPath at whatever was set before it, and the method still returns that
					// value.
					this.ClickedFileTargetPath = TargetPath;
				}
				catch (Exception) {
				}
			}
			return TargetPath;
		}

		private bool CheckFolder(uint? sfgao) {
			bool Folder = IsSFGAO(sfgao, (uint)0x20000000u);
			bool NoLink = IsSFGAO(sfgao, (uint)0x00400000u);
			bool DropTarget = IsSFGAO(sfgao, (uint)0x80000000u);

			// Flags with Folder and NoLink but not DropTarget give false, so the item is handled
			// as a file. Folder with NoLink and DropTarget gives true, and Folder alone gives
			// true.
			bool item = Folder && !(NoLink && !DropTarget); // フォルダだが、リンクで、ドロップ不可の場合は、ファイル扱いにしたい

			return item;
		}

		private OnlineFileBase GetFileData(FileObject file, bool isEx) {
			OnlineFileBase item = null;

			try {
				var attribute = new OnlineAttribute() {
					createDate = file.CreationTime ?? new DateTime(),
					updateDate = file.LastWriteTime ?? new DateTime(),
					isReadOnly = file.IsReadOnly,
					isHidden = file.IsHidden,
					extention = file.Extention
				};

				if (file.IsMoveFolder) {
					if (isEx) {
						var displayName = file.DisplayName;
						var fullPath = file.FullPath;
						var localPath = file.FullPath;
						string exactLocalPath = null;
						string parent = null;
						bool exist = false;

						var requestLocalPath = file.GetClickedFileTargetPath();

						// If no click target path can be found, the extended record is not built
						// and item stays null.
						if (!string.IsNullOrEmpty(requestLocalPath)) {
							bool isThrow = false;

							/****
							* ローカル存在チェック
							* mscorlibのDirectoryInfoを使用する
							****/
							try {
								// CLSID paths are marked read-only and non-existent without
								// touching the file system.
								if (FileObject.IsIncludeCLSID(requestLocalPath)) {
									//CLSIDPathは存在するはず
									attribute.isReadOnly = true;
									exist = false;
								}
								else if (FileObject.IsLibraryExtention(requestLocalPath)) {
									// UserControlの「ライブラリ」追加において、ターゲットパス：ライブラリorドキュメント、のものはローカルパスは「###.library-ms」返ってきます
									// ローカルパスで取得しますが、.library-ms終わりは存在チェックができないようだったので、ROにします
									attribute.isReadOnly = true;
									exist = false;
								}
								else {
									DirectoryInfo dirInfo = new DirectoryInfo(requestLocalPath);
									// A UNC target is accepted even when Exists is false. Write
									// permission on the directory decides isReadOnly, and exist
									// reports what DirectoryInfo found.
									if ((file.IsTargetUnc) || dirInfo.Exists) {
										attribute.isReadOnly = !Utility.IsGotWriteAccessPermission(dirInfo); 
										exist = dirInfo.Exists;
									}
									else {
										isThrow = true;
									}
								}
							}
							catch (Exception) {
								// An exception while checking leaves a read-only, non-existent
								// record instead of failing the whole call.
								attribute.isReadOnly = true;
								exist = false;
							}

							// The throw sits outside the inner try, so a missing local path
							// reaches the outer catch and GetFileData returns null.
							if (isThrow) {
								throw new Exception();
							}

							/****
							* ローカルパスチェック
							****/
							if (FileObject.IsIncludeCLSID(requestLocalPath)) {
								// A CLSID target has no file-system parent, so it stores
								// Utility.GetDisplayName's result and an empty parent.
								exactLocalPath = Utility.GetDisplayName(requestLocalPath);
								parent = string.Empty;
							}
							else {
								exactLocalPath = requestLocalPath;
								string TrimPath = Utility.TrimEndFilePath(requestLocalPath);
								// When Path.GetDirectoryName gives null or empty, the parent is
								// taken from the shell item's parent. Failures there leave it
								// empty.
								parent = FileObject.GetDirectoryName(TrimPath);
								if (string.IsNullOrEmpty(parent)) {
									try {
										using (ShellObject requestShell = ShellObject.FromParsingName(requestLocalPath)) {
											if (requestShell.Parent != null) {
												parent = requestShell.Parent.ParsingName;
											}
										}
									}
									catch (System.Exception) {
									}
								}
							}

							// StorageCabinetサーバで登録可能なのは$ドライブパス
							var isSupportDisplayPath = exactLocalPath;

							// localPath is the item's own FullPath, while exactLocalPath is the
							// resolved click target. These differ for links.
							item = new OnlineFolderInfoEx(displayName, localPath, exist, isSupportDisplayPath, exactLocalPath, parent, fullPath, attribute);
						}
					}
					else {
						var displayName = file.DisplayName;
						var fullPath = file.FullPath;
						var comparedPath = file.FullPath;

						// MoveFolderは１回しか取得しないのでLoadPathとParentPathを同じにしておく
						var loadPath = file.FullPath;
						var parent = loadPath;

						item = new OnlineFolderInfo(displayName, comparedPath, parent, loadPath, fullPath, attribute);
					}
				}
				else {
					var displayName = file.DisplayName;
					// For a file such as C:\a\b.txt the load path is C:\a, and the same value is
					// used as parent and as isSupportDisplayPath.
					var loadPath = FileObject.GetDirectoryName(file.FullPath);

					// StorageCabinetサーバで登録可能なのは$ドライブパス
					var isSupportDisplayPath = loadPath;

					var parent = loadPath;
					var fullPath = file.FullPath;

					// FileInfoはParentPathとIsSupportDisplayPathに同じパスを入れておく
					item = new OnlineFileInfo(displayName, loadPath, parent, isSupportDisplayPath, fullPath, attribute);
				}
			}
			catch (Exception) {
				// Any exception, including the one thrown for a missing local path, makes the
				// result null.
				item = null;
			}

			return item;
		}

		private void InitialObject(ShellObject file) {
			// A path that is not an absolute URI leaves this.Uri null.
			Uri.TryCreate(this.FullPath, UriKind.Absolute, out this.Uri);

			if (file.Parent != null) {
				this.ParentPath = file.Parent.ParsingName;
			}
			else {
				this.ParentPath = null;
			}

			// SFGAO
			this.SFGAOFlags = file.Properties.System.SFGAOFlags.Value;
			// The flags must be stored before the IsFolder check below, because IsFolder reads
			// SFGAOFlags.
			this.Attribute = file.Properties.System.FileAttributes.Value;
			this.CreationTime = file.Properties.System.DateCreated.Value;
			this.LastWriteTime = file.Properties.System.DateModified.Value;
			this.Extention = file.Properties.System.FileExtension.Value;

			if (this.Extention == null) {
				this.Extention = string.Empty;
			}

			if (this.IsFolder) {
				// 表示名はShellで取得し、長いパスを表示する場合は、チルド(~1)を展開して表示する
				this.DisplayName = file.GetDisplayName(DisplayNameType.Default);
			}
			else {
				// ファイルは、最後の区切り文字以降のファイル名しか得られないので、自前のAPI使用
				this.DisplayName = Path.GetFileName(file.ParsingName);
			}

			#region リンクパス
			this.IsLink = file.IsLink;
			// IsLinkはWindows10でフォルダにも効く（Ctrl+mvc）
			if (this.IsLink) {
				// Folder links take both the target path and the target flags straight from the
				// shell link properties.
				if (this.IsFolder) {
					//フォルダのターゲットの場合はターゲットパスを取得する。
					//ダブルクリック操作でのターゲットパスの取得に使用する。
					this.TargetPath = file.Properties.System.Link.TargetParsingPath.Value;
					this.TargetSFGAOFlags = file.Properties.System.Link.TargetSFGAOFlags.Value;
				}
				else {
					// WIN10 ファイル、Library、ドキュメントは取得できないっぽい
					this.TargetPath = file.Properties.System.Link.TargetParsingPath.Value;
					// When the shell gives no target, WSH supplies the path. A new FileObject is
					// then built for that path to read its SFGAO flags, and it runs this same
					// method, so a target that is itself a link is resolved in turn.
					if (string.IsNullOrEmpty(this.TargetPath)) {
						try {
							this.TargetPath = FileObject.GetWshShortcutTargetPath(file.ParsingName);
							if (!string.IsNullOrEmpty(this.TargetPath)) {
								FileObject temp = new FileObject(this.TargetPath);
								// ミドルウェアで、ターゲットパスとターゲットSFGAOを使って必要な判定をするので、取得できたらここにTargetのSFGAO値を入れておく
								this.TargetSFGAOFlags = temp.SFGAOFlags;
							}
							else {
								// ミドルウェアでターゲットが0に見えるSFGAOは使わうので、なかった場合は何も入っていない0値にしておく
								this.TargetSFGAOFlags = 0;
							}
						}
						catch {
							// Any failure in the WSH lookup or the nested FileObject sets the
							// flags to 0, but TargetPath keeps any value already assigned.
							this.TargetSFGAOFlags = 0;
						}
					}
					else {
						this.TargetSFGAOFlags = file.Properties.System.Link.TargetSFGAOFlags.Value;
					}

					// ファイルのターゲットの場合はClickPathにLinkを使用するので、ターゲットの中に::{***}が入っていると結局取得できない。
					// ただし、UriにはAbsoluteチェックが入っているので、絶対にここの判定を用いること
					this.TargetPath = ConvertToCLSID(this.TargetPath);
				}

				// TargetUri is built only for a non-empty target, so IsTargetUnc is false for
				// links without one.
				if (!string.IsNullOrEmpty(this.TargetPath)) {
					Uri.TryCreate(this.TargetPath, UriKind.Absolute, out this.TargetUri);
				}
			}
			#endregion

			// Calls to this method are removed from builds that do not define DEBUG.
			DebugLog(this);
		}

		[Conditional("DEBUG")]
		private static void DebugLog(FileObject obj) {
		}

		/// <summary>
		/// The checks run in order: computer, then network, then library. A path that matches none
		/// is returned unchanged.
		/// </summary>
		private string ConvertToCLSID(string path) {
			var TargetPath = path;
			if (IsMyComputer(path)) {
				TargetPath = MY_COMPUTER_ID;
			}
			else if (IsMyNetwork(path)) {
				TargetPath = MY_NETWORK_ID;
			}
			else if (IsLibrary(path)) {
				TargetPath = LIBRARY_ID;
			}

			return TargetPath;
		}

		private bool IsSFGAO(uint? SFGAOFlags, uint flags) {
			bool item = false;

			if (SFGAOFlags.HasValue) {
				// Every bit in flags must be set. For example, 0x20400000 & 0x20000000 gives
				// 0x20000000, which is true. A null SFGAOFlags is always false.
				uint? result = SFGAOFlags & flags;
				if (result == flags && result.HasValue) {
					item = true;
				}
			}

			return item;
		}

		/// <summary>
		/// Returns null when WSH does not give back a shortcut object of the expected class.
		/// </summary>
		private static string GetWshShortcutTargetPath(string path) {
			// WshShortcutは、パスのかけら(~)を取得してくることがあるらしい
			string item = null;

			IWshShell_Class shell = new IWshShell_Class();
			object shortCutObject = shell.CreateShortcut(path);

			if (shortCutObject is IWshShortcut_Class) {
				item = ((IWshShortcut_Class)shell.CreateShortcut(path)).TargetPath;
			}

			return item;
		}

		public static string GetDirectoryName(string path) {
			var item = Path.GetDirectoryName(path);

			return item;
		}

		public static bool IsOffLineAttribute(string filePath) {
			FileInfo fileinfo = new FileInfo(filePath);
			var item = (fileinfo.Attributes & FileAttributes.Offline) == (FileAttributes.Offline);

			return item;
		}


		public static bool IsIncludeCLSID(string path) {
			bool item = false;

			if (!string.IsNullOrEmpty(path)) {
				// Matches "::{" followed by letters, digits or hyphens and a closing brace
				// anywhere in the path, so a path with any CLSID segment counts, not just one that
				// starts with it.
				var match = Regex.IsMatch(path, @"::\{+[-0-9A-Za-z]+\}");
				if (match) {
					item = true;
				}
			}
			return item;
		}

		public static bool IsMyComputer(string path) {
			bool item = false;

			if (!string.IsNullOrEmpty(path)) {
				if (path.Equals(AccessPointData.MYCOMPUTER)) {
					item = true;
				}
				else if (path.Equals(MY_COMPUTER_ID)) {
					item = true;
				}
				else if (path.ToUpper().Equals(Utility.GetDisplayName(FileObject.MY_COMPUTER_ID).ToUpper())) {
					item = true;
				}
				else {
					string TrimPath = Utility.TrimEndFilePath(path);
					// This check returns true directly once the trimmed path equals "file:" in any
					// letter case.
					if (TrimPath.ToUpper().Equals("FILE:")) {
						// WIN7のPCインデックスURLのファイル名が「file:」になる。
						return true;
					}
				}
			}
			return item;
		}

		public static bool IsMyNetwork(string path) {
			bool item = false;

			if (!string.IsNullOrEmpty(path)) {
				if (path.Equals(AccessPointData.MYNETWORK)) {
					item = true;
				}
				else if (path.Equals(MY_NETWORK_ID)) {
					item = true;
				}
				else if (path.ToUpper().Equals(Utility.GetDisplayName(FileObject.MY_NETWORK_ID).ToUpper())) {
					item = true;
				}
			}
			return item;
		}

		public static bool IsLibrary(string path) {
			bool item = false;

			if (!string.IsNullOrEmpty(path)) {
				if (path.Equals(LIBRARY_ID)) {
					item = true;
				}
				else if (path.ToUpper().Equals(Utility.GetDisplayName(FileObject.LIBRARY_ID).ToUpper())) {
					item = true;
				}
			}
			return item;
		}

		public static bool IsLibraryExtention(string path) {
			bool item = false;
			if (!string.IsNullOrEmpty(path)) {
				// The suffix check is case-sensitive, so a path ending in ".LIBRARY-MS" does not
				// match.
				if (path.EndsWith(".library-ms")) {
					item = true;
				}
			}
			return item;
		}

		#region LogOutputUtility
		public static class Log {
			/// <summary>
			/// 解析対象ログ出し
			/// </summary>
			/// <param name="dir">出し対象のパス</param>
			public static void Output(string dir) {
				DirectoryInfo currLocalDirectory = new DirectoryInfo(dir);
				var srcInfos = currLocalDirectory.GetFileSystemInfos();
				var header = "Path,SFGAO,FileAttributes,IsLink,TargetSFGAO,TargetPath,TargetUrl,FileSystemRights,Path,IsAbsoluteUri,IsDefaultPort,IsFile,IsLoopback,IsUnc,Path,FileAttributes,Path,TargetPath,Path,IsAbsoluteUri,IsDefaultPort,IsFile,IsLoopback,IsUnc,Path,FileAttributes,Path,GetFinalPathNameByHandle";

				foreach (var srcInfo in srcInfos) {
					var path = srcInfo.FullName;

					// Each row joins the shell, WSH and final-path sections in the order of the
					// header columns.
					var log = ShellObject(path);
					log += "," + WshShortcut(path);
					log += "," + GetFinalPathNameByHandle(path);
				}
			}

			/// <summary>
			/// 指定したパス情報を取得
			/// </summary>
			/// <param name="path">取得パス</param>
			private static string ShellObject(string path) {
				var log = string.Empty;
				string targetPath = null;

				try {
					// getShellObject
					using (var shell = Microsoft.WindowsAPICodePack.Shell.ShellObject.FromParsingName(path)) {
						log = LogStr("{0}", path);
						log += "," + LogStr("0x{0:X8}", shell.Properties.System.SFGAOFlags.Value);
						log += "," + LogStr("0x{0:X8}", shell.Properties.System.FileAttributes.Value);
						log += "," + LogStr("{0}", shell.IsLink);
						log += "," + LogStr("0x{0:X8}", shell.Properties.System.Link.TargetSFGAOFlags.Value);
						log += "," + LogStr("{0}", shell.Properties.System.Link.TargetParsingPath.Value);
						log += "," + LogStr("{0}", shell.Properties.System.Link.TargetUrl.Value);

						targetPath = shell.Properties.System.Link.TargetParsingPath.Value;
					}
				}
				catch (Exception) {
					// When the shell lookup fails, seven dashes stand in for the seven shell
					// columns so later columns keep their positions.
					log = "-,-,-,-,-,-,-";
				}

				try {
					// getFileSystemAccessRule
					var accessRule = FileSystemAccessRule(path);
					log += "," + LogStr("{0}", accessRule.FileSystemRights);
					log += "," + LogStr("0x{0:X8}", (int)accessRule.FileSystemRights);
				}
				catch (Exception) {
					log += "-";
				}

				// targetPath is still null when the shell lookup failed, and the URI and attribute
				// sections then write their dash placeholders.
				log += "," + Uri(targetPath);
				log += "," + FileAttributes(targetPath);

				return log;
			}

			private static FileSystemAccessRule FileSystemAccessRule(string path) {
				var fileSecurity = File.GetAccessControl(path);
				// Keeps only rules whose identity is the current user's SID or one of their group
				// SIDs. FirstOrDefault returns null when none match, and reading FileSystemRights
				// then throws into the caller's catch.
				var rules = fileSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>();
				using (var current = WindowsIdentity.GetCurrent()) {
					var sids = new[] { current.User }.Concat(current.Groups);
					return rules.FirstOrDefault(rule => sids.Contains(rule.IdentityReference));
				}
			}

			private static string WshShortcut(string path) {
				var log = string.Empty;
				string targetPath = null;
				try {
					var shell = new IWshShell_Class();
					var shortCut = (IWshShortcut_Class)shell.CreateShortcut(path);
					log = LogStr("{0}", path);
					log += "," + LogStr("{0}", shortCut.TargetPath);

					targetPath = shortCut.TargetPath;
				}
				catch {
					// If the cast or the WSH call fails, two dashes fill the path and target
					// columns.
					log = "-,-";
				}

				log += "," + Uri(targetPath);
				log += "," + FileAttributes(targetPath);

				return log;
			}

			private static string GetFinalPathNameByHandle(string path) {
				var log = string.Empty;
				try {
					var target = Kernel32.GetSymbolicLinkTarget(new DirectoryInfo(path));

					log = LogStr("{0}", path);
					log += "," + LogStr("{0}", target);
				}
				catch (Exception) {
					log = "-,-";
				}

				return log;
			}

			private static string Uri(string path) {
				var log = string.Empty;
				System.Uri uri = null;
				// TryCreate leaves uri null for a null or non-absolute path, which produces six
				// dash columns.
				System.Uri.TryCreate(path, UriKind.Absolute, out uri);
				if (uri != null) {
					log = LogStr("{0}", path);
					log += "," + LogStr("{0}", uri.IsAbsoluteUri);
					log += "," + LogStr("{0}", uri.IsDefaultPort);
					log += "," + LogStr("{0}", uri.IsFile);
					log += "," + LogStr("{0}", uri.IsLoopback);
					log += "," + LogStr("{0}", uri.IsUnc);
				}
				else {
					log = "-,-,-,-,-,-";
				}

				return log;
			}

			private static string FileAttributes(string path) {
				var log = string.Empty;
				try {
					// File.GetAttributes throws for a null or missing path, and the catch then
					// writes two dash columns.
					var attributes = File.GetAttributes(path);
					log = LogStr("{0}", path);
					log += "," + LogStr("0x{0:X8}", (uint)attributes);
				}
				catch {
					log = "-,-";
				}

				return log;
			}

			/// <summary>
			/// 指定したタイプのログ出力
			/// </summary>
			/// <param name="format">フォーマット</param>
			/// <param name="param">値</param>
			public static string LogStr(string format, object param) {
				// A null value becomes "null", and a format error returns the exception message,
				// so building a log row never throws from here.
				if (param == null) {
					return "null";
				}
				else {
					try {
						return string.Format(format, param);
					}
					catch (Exception e) {
						return e.Message;
					}
				}
			}
		}
		#endregion
	}
}
