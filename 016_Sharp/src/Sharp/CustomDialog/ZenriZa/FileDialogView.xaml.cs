/*
 * Shows the folders and files of one storage in a WPF open or save dialog, lets the user move
 * between folders, and reports the chosen files through events. Every folder change goes through
 * SetListView to the shared FileDataControl instance. Initialize hands that controller
 * currentFileList by ref, and the controller fills it and raises FileChangeNotification.
 * ListRequestChanged then updates the busy animation, the path box and the button states.
 * Initialize runs from Loaded, and the other handlers rely on the list and the controller it sets
 * up. Thumbnails load lazily: the scroll handler works out a window of item indices, and
 * UpdateThumbnail queues loads inside that window and icon resets outside it on RequestThread.
 */
using Microsoft.WindowsAPICodePack.Shell;
using Sharp.CustomDialog;
using Sharp.CustomDialog.GallaVanUtility;
using Sharp.DaldaDor;
using GallaVan.Common;
using GallaVan.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sharp.CustomDialog.ZenriZa
{
	/// <summary>
	/// FileDialogView.xaml の相互作用ロジック
	/// </summary>
	internal partial class FileDialogView : UserControl
	{
		/// <summary>
		/// Signatures for the four events below; the file-click sender is whatever element raised
		/// the up event, which OnItemSelected only accepts as a ListViewItem.
		/// </summary>
		public delegate void fileClickEventHandler(object sender);
		public delegate void actionButtonClickEventHandler(object sender, RoutedEventArgs e);
		public delegate void cancelButtonClickEventHandler();
		public delegate void returnTopViewEventHandler();

		/// <summary>
		/// OnFileListItemClick is raised only for a file that passed the open or overwrite check,
		/// and OnActionBtnClick receives the chosen file list as its sender.
		/// </summary>
		public event fileClickEventHandler OnFileListItemClick;
		public event actionButtonClickEventHandler OnActionBtnClick;
		public event cancelButtonClickEventHandler OnCancelBtnClick;
		public event returnTopViewEventHandler ReturnTop;

		/// <summary>
		/// ローカライズデータ
		/// </summary>
		public ObjectDataProvider LocalizationProvider { get; set; }

		/// <summary>
		/// Frozen default icons; IsDefaultIcon compares by reference against the folder and file
		/// ones, so thumbnail swapping depends on these exact instances being assigned.
		/// </summary>
		private BitmapSource defaultFolderIcon;
		private BitmapSource defaultFileIcon;
		private BitmapSource defaultSwsxFileIcon;
		private BitmapSource defaultSwsoFileIcon;
		private CustomFileDialog.OnExistsFileDisplay onExistsFileDisplay;
		private const string LOG_TAG = "FileDialogView";

		/// <summary>
		/// Null until Initialize runs; the controller fills it, and its CollectionChanged handler
		/// gives each new item a default icon.
		/// </summary>
		private ObservableCollectionEx<FileInfoData> currentFileList = null;
		private FolderListData specifiedFolderData;

		/// <summary>
		/// The previous up event's time and position are kept separately for mouse and stylus, so
		/// JudgeDoubleClick compares like with like.
		/// </summary>
		private int prevMouseEventTimestamp = Environment.TickCount;
		private int prevStylusEventTimestamp = Environment.TickCount;
		private Point prevStyusEventPoint;
		private Point prevMouseEventPoint;
		/// <summary>
		/// Stays true from a detected double click until the item is handled, the open fails, or
		/// the controller reports RequestEnd, which blocks repeated opens meanwhile.
		/// </summary>
		private bool isDoubleClicked = false;
		private Window parentWindow = null;
		public List<string> Extension { get; set; }

		public CustomFileDialog.FileSortType SortType { get; set; }

		public SelectionMode OpenSelectMode { get; set; }

		public bool IsOpen { get; set; }

		public string DefaultFileName { get; set; }

		public bool IsDataSaved { get; set; }

		/// <summary>
		/// Inclusive range of item indices that should show real thumbnails, set by the scroll
		/// handler; it may run past the list's end, which UpdateThumbnail tolerates because it
		/// loops only to Count.
		/// </summary>
		int start_index = 0;
		int end_index = 0;
		/// <summary>
		/// Joins several file names in the name box in open mode, for example "a.txt, b.txt".
		/// </summary>
		public static string selectFileSeparator = ", ";

		/// <summary>
		/// Cached StackPanels from the list's visual tree; reset to null whenever the layout or
		/// contents change (style switch, sort, list reload), so the scroll handler searches the
		/// tree again.
		/// </summary>
		private Collection<StackPanel> panels = null;

		/// <summary>
		/// Only stores the arguments and wires the sort menu and the favorites list; the listing
		/// itself waits for Initialize on Loaded.
		/// </summary>
		public FileDialogView(FolderListData folderData, CustomFileDialog.OnExistsFileDisplay onExistsFileDisplay, GallaVan.IFavoriteListOperate favoriteOperate)
		{
			InitializeComponent();

			Resources["ResourcesInstance"] = LocalizationProvider;

			specifiedFolderData = folderData;

			this.onExistsFileDisplay = onExistsFileDisplay;

			SortMenu.ClickHandler = SortSelect;
			FavoriteView.ClickHandler = AddFavoriteBtnClick;
			FavoriteView.DoubleClick += FavoriteView_DoubleClick;
			FavoriteView.favoriteListOperate = favoriteOperate;
			FavoriteView.Focusable = true;
			FavoriteView.IsKeyboardFocusWithinChanged += FavoriteView_IsKeyboardFocusWithinChanged;
		}

		/// <summary>
		/// New items get the default folder or file icon so IsDefaultIcon marks them as still
		/// needing a thumbnail. NewStartingIndex is -1 for a Reset, which is never above end_index,
		/// so a reset also refreshes the visible window.
		/// </summary>
		private void currentFileList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (object obj in e.NewItems)
				{
					if (obj is FileInfoData)
					{
						var data = obj as FileInfoData;
						data.FileIcon = data.IsFolder ? defaultFolderIcon : defaultFileIcon;
					}
					else
					{
						Debug.ErrorLog("object is not FileInfoData");
					}
				}
			}

			if (e.NewStartingIndex <= end_index)
			{
				UpdateThumbnail(start_index, end_index);
			}
		}

		/// <summary>
		/// Sets the view up once it stands in its window: default icons, display style, sort
		/// order, the file list bound to the request controller, and the first listing of the
		/// chosen folder.
		/// </summary>
		private void Initialize()
		{
			// The window can be null when the control is not hosted in one; then the hooks that
			// close the sort popup are skipped.
			parentWindow = Window.GetWindow(this);
			if (parentWindow != null)
			{
				parentWindow.LocationChanged += ParentWindow_LocationChanged;
				parentWindow.Deactivated += ParentWindow_Deactivated;
			}

			defaultFolderIcon = LoadIcon("Open.png");
			defaultFileIcon = LoadIcon("File.png");
			defaultSwsxFileIcon = LoadIcon("File_swsx.png");
			defaultSwsoFileIcon = LoadIcon("File_swso.png");

			// DisplayMethod 1 selects list style and any other value icon style; checking the
			// button runs its Checked handler, which applies the matching styles.
			if (Settings.Default.DisplayMethod == 1)
				ListStyle.IsChecked = true;
			else
				IconStyle.IsChecked = true;

			// Save mode always allows a single selection, and only open mode uses OpenSelectMode.
			FileListView.SelectionMode = IsOpen ? OpenSelectMode : SelectionMode.Single;
			ActionBtn.Content = IsOpen ? GallaVan.Properties.Resources.Title_Open : GallaVan.Properties.Resources.Title_Save;
			SelectFileName.Text = IsOpen ? string.Empty : DefaultFileName;
			SortMenu.CheckSortButton(SortType);

			// The change handler is attached before the controller receives the list, so every
			// item the controller adds gets a default icon.
			currentFileList = new ObservableCollectionEx<FileInfoData>();
			currentFileList.CollectionChanged += currentFileList_CollectionChanged;
			FileListView.ItemsSource = currentFileList;

			// The lambda checks ReturnTop for subscribers only when the controller calls it, not
			// when this object is built.
			var information = new FileDataControl.FileControllerInformation(specifiedFolderData.Storage, specifiedFolderData.StorageType,
				ref currentFileList, onExistsFileDisplay, () => { if (ReturnTop != null) ReturnTop(); }, parentWindow, SortType);
			information.Extension = Extension;
			FileDataControl.GetInstance().Initialize(information);
			FavoriteBtn.IsEnabled = FileDataControl.GetInstance().AllowFavoriteFunction();
			FolderPath.IsReadOnly = !FileDataControl.GetInstance().AllowDirectMove();

			// The first listing is recorded in the history, like any other forward move.
			SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, specifiedFolderData.FolderPath);
		}

		/// <summary>
		/// Loads a packaged icon by relative pack URI; freezing it lets RequestThread callbacks
		/// assign it from another thread.
		/// </summary>
		private static BitmapSource LoadIcon(string name)
		{
			var icon = new BitmapImage(new Uri("/GallaVan;component/Resources/Icons/" + name, UriKind.Relative));
			icon.Freeze();
			return icon;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			Initialize();
			// Subscribed only after Initialize so notifications find the list and controls ready;
			// Unloaded removes it again.
			FileDataControl.GetInstance().FileChangeNotification += this.ListRequestChanged;
		}

		/// <summary>
		/// Closes the sort popup and unchecks its toggle; the window's move and deactivate events
		/// call this so the popup does not float away from the window.
		/// </summary>
		private void ClosePopup()
		{
			SortMenu.popup.IsOpen = false;
			SortByName.IsChecked = false;
		}

		private void ParentWindow_LocationChanged(object sender, EventArgs e)
		{
			ClosePopup();
		}

		private void ParentWindow_Deactivated(object sender, EventArgs e)
		{
			ClosePopup();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (parentWindow != null)
			{
				parentWindow.LocationChanged -= ParentWindow_LocationChanged;
				parentWindow.Deactivated -= ParentWindow_Deactivated;
			}
			FileDataControl.GetInstance().FileChangeNotification -= this.ListRequestChanged;
		}

		/// <summary>
		/// Undo and Redo are disabled before the move, and setButtonEnable turns them back on when
		/// the controller confirms the new folder.
		/// </summary>
		private void MoveUpperFolder_Click(object sender, RoutedEventArgs e)
		{
			var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
			if ((currentFolder != null) && (!string.IsNullOrEmpty(currentFolder.ParentDirectory)))
			{
				Undo.IsEnabled = false;
				Redo.IsEnabled = false;
				SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, currentFolder.ParentDirectory);
			}
			else
			{
				Debug.ErrorLog("Upper Button can't work Error");
			}
		}

		private void Undo_Click(object sender, RoutedEventArgs e)
		{
			var path = FileDataControl.GetInstance().GetUndoPath();
			if (!string.IsNullOrEmpty(path))
			{
				SetListView(FileDataControl.GetListMode.LISTMODE_UNDO, path);
			}
			else
			{
				Debug.ErrorLog("Undo Button can't work Error");
			}
		}

		private void Redo_Click(object sender, RoutedEventArgs e)
		{
			var path = FileDataControl.GetInstance().GetRedoPath();
			if (!string.IsNullOrEmpty(path))
			{
				SetListView(FileDataControl.GetListMode.LISTMODE_REDO, path);
			}
			else
			{
				Debug.ErrorLog("Redo Button can't work Error");
			}
		}

		/// <summary>
		/// The typed path is compared with the current folder ignoring case, so "C:\Docs" against
		/// "c:\docs" sends no request.
		/// </summary>
		private void DirectMoveBtn_Click(object sender, RoutedEventArgs e)
		{
			var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
			if (currentFolder != null && currentFolder.CurrentDirectory != null)
			{
				var newFolderPath = FolderPath.Text;
				if (!currentFolder.CurrentDirectory.ToLower().Equals(newFolderPath.ToLower()))
				{
					SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, newFolderPath);
				}
			}
		}

		/// <summary>
		/// Asks for a name, rejects it if CheckSameFile finds it among the folder names in the
		/// list, creates it with MakeFolder, then reloads the folder in update mode. A name of only
		/// spaces passes the empty check and is trimmed to an empty string. Any exception shows the
		/// generic failure message; storage failures add GetLastErrorMessage when it has text.
		/// </summary>
		private void AddFolder_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				SHDialog.InputBox dlg = new SHDialog.InputBox(GallaVan.Properties.Resources.DialogMessageInputFolderName, GallaVan.Properties.Resources.Dialog_Title_AddFolder);
				dlg.Owner = parentWindow;
				var inputFolderName = dlg.ShowInputBox();
				if (!string.IsNullOrEmpty(inputFolderName))
				{
					inputFolderName = inputFolderName.Trim();

					if (currentFileList != null)
					{
						var currentFolders = currentFileList.Where(x => x.IsFolder).ToList();

						if (specifiedFolderData.Storage.CheckSameFile(inputFolderName, currentFolders.Select(x => x.FileName).ToList()))
						{
							var msg = GallaVan.Properties.Resources.DialogMessageFailedSameFolder;
							Utility.ShowMessageBox(msg, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
							return;
						}
					}

					bool makeFolderSucceeded = false;
					var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
					if (currentFolder != null)
					{
						makeFolderSucceeded = specifiedFolderData.Storage.MakeFolder(currentFolder.CurrentDirectory, inputFolderName);
					}

					if (currentFolder != null && makeFolderSucceeded)
					{
						SetListView(FileDataControl.GetListMode.LISTMODE_UPDATE, currentFolder.CurrentDirectory);
					}
					else
					{
						var msg = GallaVan.Properties.Resources.DialogMessageFailedToMakeFolder;
						if (!string.IsNullOrEmpty(specifiedFolderData.Storage.GetLastErrorMessage()))
						{
							msg += Environment.NewLine;
							msg += specifiedFolderData.Storage.GetLastErrorMessage();
						}
						Utility.ShowMessageBox(msg, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
			}
			catch
			{
				var msg = GallaVan.Properties.Resources.DialogMessageFailedToMakeFolder;
				Utility.ShowMessageBox(msg, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}

		}

		/// <summary>
		/// The null check covers a Checked event raised before FileListView is set. Item containers
		/// change size with the style, so the panel cache is cleared, and the choice is persisted
		/// only when IsDataSaved is set.
		/// </summary>
		private void ListStyle_Checked(object sender, RoutedEventArgs e)
		{
			if (FileListView != null)
			{
				FileListView.Style = (Style)FindResource("ListListViewStyle");
				FileListView.ItemContainerStyle = (Style)FindResource("FileListItemListStyle");

				this.panels = null;
				Settings.Default.DisplayMethod = 1;
				if (IsDataSaved)
				{
					Settings.Default.Save();
				}
			}
		}

		private void IconStyle_Checked(object sender, RoutedEventArgs e)
		{
			if (FileListView != null)
			{
				FileListView.Style = (Style)FindResource("IconListViewStyle");
				FileListView.ItemContainerStyle = (Style)FindResource("FileListItemIconStyle");

				this.panels = null;

				Settings.Default.DisplayMethod = 0;
				if (IsDataSaved)
				{
					Settings.Default.Save();
				}
			}
		}

		private void SortByName_Clicked(object sender, RoutedEventArgs e)
		{
			SortMenu.popup.IsOpen = ! SortMenu.popup.IsOpen;
		}

		private void SortByName_LostFocus(object sender, RoutedEventArgs e)
		{
			//タブ機能でポップアップの外に移ったら閉じるようにする
			ClosePopup();
		}

		/// <summary>
		/// Sorting is requested only when the list has items, but the chosen type is always stored
		/// on a CustomFileDialog parent and shown as checked in the menu.
		/// </summary>
		private void SortSelect(CustomFileDialog.FileSortType type)
		{
			if (currentFileList != null && currentFileList.Count > 0)
			{
				FileDataControl.GetInstance().SetSortFileData(type);
				this.panels = null;

				SortByName.IsChecked = false;
			}
			if (parentWindow is CustomFileDialog) ((CustomFileDialog)parentWindow).SortType = type;
			SortMenu.CheckSortButton(type);
		}

		/// <summary>
		/// The previous time and point are updated on every up event, even after a double click, so
		/// the next pair is judged against this one. Offline, the open is refused and the flag is
		/// reset so a later try can work.
		/// </summary>
		private void ListViewItem_PreviewMouseUp(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (!isDoubleClicked)
			{
				isDoubleClicked = CustomFileDialog.JudgeDoubleClick(e.Timestamp, prevMouseEventTimestamp, e.GetPosition(this), prevMouseEventPoint);

				if (isDoubleClicked)
				{
					if (Utility.IsInternetConnectionAvailable())
					{
						OnItemSelected(sender);
					}
					else
					{
						Utility.ShowMessageBox(GallaVan.Properties.Resources.FailedToOpen, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow);
						isDoubleClicked = false;
					}
				}
			}

			prevMouseEventTimestamp = e.Timestamp;
			this.prevMouseEventPoint = new Point(e.GetPosition(this).X, e.GetPosition(this).Y);
		}

		/// <summary>
		/// Same double-click handling as the mouse handler, using the stylus timestamps and points.
		/// </summary>
		private void ListViewItem_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
		{
			if (!isDoubleClicked)
			{
				isDoubleClicked = CustomFileDialog.JudgeDoubleClick(e.Timestamp, prevStylusEventTimestamp, e.GetPosition(this), prevStyusEventPoint);

				if (isDoubleClicked)
				{
					if (Utility.IsInternetConnectionAvailable())
					{
						OnItemSelected(sender);
					}
					else
					{
						Utility.ShowMessageBox(GallaVan.Properties.Resources.FailedToOpen, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow);
						isDoubleClicked = false;
					}
				}
			}

			prevStylusEventTimestamp = e.Timestamp;
			this.prevStyusEventPoint = new Point(e.GetPosition(this).X, e.GetPosition(this).Y);

		}

		/// <summary>
		/// リストの選択されたものがフォルダの場合は、そのフォルダへ、ファイルの場合はデータを渡して呼び出し元に戻る
		/// </summary>
		/// <param name="sender"></param>
		private void OnItemSelected(object sender)
		{
			// A folder starts navigation and leaves isDoubleClicked set until RequestEnd. A file
			// is checked with CheckOpenFile in open mode or checkFileExist in save mode, and only
			// if it passes is OnFileListItemClick raised.
			FileInfoData fileData = null;
			if (sender is ListViewItem)
			{
				fileData = ((ListViewItem)sender).DataContext as FileInfoData;
			}
			if (fileData == null)
			{
				isDoubleClicked = false;
			}
			else if (fileData.IsFolder)
			{
				SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, fileData.FullName);
			}
			else
			{
				var okFile = true;
				if (IsOpen)
				{
					if (!CheckOpenFile(new Collection<FileInfoData>() { fileData }))
					{
						okFile = false;
					}
				}
				else
				{
					// 選ばれたファイルが有効である(ファイルが存在していない or 既存ファイルを置き換える設定になっている)場合、引き継いだイベントを続行
					if (!FileDataControl.GetInstance().checkFileExist(fileData.FileName, this))
					{
						okFile = false;
					}
				}

				if (okFile && OnFileListItemClick != null)
				{
					OnFileListItemClick(sender);
				}

				isDoubleClicked = false;
			}
		} 

		/// <summary>
		/// Uses Globals.SiteUrl only when it is non-empty and no SharePoint site is selected,
		/// otherwise the selected site's WebUrl. It keeps the text after ".sharepoint.com",
		/// prefixes "root", and appends DisplayFilePath with every "root" removed; a site part
		/// "/sites/team" and a path "root/Docs" give "root/sites/team/Docs".
		/// </summary>
		private string GetSharepointPath(FileInfoData fileInfo)
		{
			string oldUrl = !(string.IsNullOrEmpty(Globals.SiteUrl) || Utility.SharePointSelectedSite != null) ? Globals.SiteUrl : Utility.SharePointSelectedSite.WebUrl;
			var splitStr = oldUrl.Split(new string[] { ".sharepoint.com" }, StringSplitOptions.None);
			return "root" + (string.IsNullOrEmpty(splitStr[1]) ? "" : splitStr[1]) + fileInfo.DisplayFilePath.Replace("root", "");
		}

		/// <summary>
		/// Open mode joins every selected file name, skipping folders, and removes the trailing
		/// separator; an empty selection clears the box. Save mode writes each selected file name
		/// in turn, so the last one wins, and a folder-only selection leaves the text unchanged.
		/// </summary>
		private void FileListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is ListView)
			{

				var fileList = (sender as ListView).SelectedItems;

				if (IsOpen)
				{
					var fileName = string.Empty;
					foreach (FileInfoData fileInfo in fileList)
					{
						if (fileInfo.IsFolder == false)
						{
							fileName += fileInfo.FileName;
							fileName += selectFileSeparator;
						}
					}
					if (!string.IsNullOrEmpty(fileName))
					{
						fileName = fileName.Remove(fileName.Length - selectFileSeparator.Length, selectFileSeparator.Length);
					}
					SelectFileName.Text = fileName;
					Debug.WriteLine("filenames:{0}", fileName);
				}
				else
				{
					foreach (FileInfoData fileInfo in fileList)
					{
						if (fileInfo.IsFolder == false)
						{
							SelectFileName.Text = fileInfo.FileName;
						}
					}
				}
			}
		}

		/// <summary>
		/// Nothing happens when no one subscribes to OnActionBtnClick. In open mode only files
		/// count; if none is selected but exactly one item is, that item is opened as a folder. In
		/// save mode a null from SaveAction aborts without raising the event.
		/// </summary>
		private void ActionBtn_Click(object sender, RoutedEventArgs e)
		{
			if (!Utility.IsInternetConnectionAvailable())
			{
				if (IsOpen) Utility.ShowMessageBox(GallaVan.Properties.Resources.FailedToOpen, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow);
				else Utility.ShowMessageBox(GallaVan.Properties.Resources.FailedToSave, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow);
			}
			else if (OnActionBtnClick != null)
			{
				if (IsOpen)
				{
					IList fileList = FileListView.SelectedItems;
					Collection<FileInfoData> selectedList = new Collection<FileInfoData>(fileList.Cast<FileInfoData>().Where(x => x.IsFolder == false).ToList());
					if (0 < selectedList.Count)
					{
						if (CheckOpenFile(selectedList))
						{
							if (OnActionBtnClick != null)
							{
								OnActionBtnClick(selectedList, e);
							}
						}
					}
					else
					{
						if (fileList.Count == 1)
						{
							var fileData = fileList.Cast<FileInfoData>().First();
							SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, fileData.FullName);
						}
					}
				}
				else
				{
					var selectedList = FileDataControl.GetInstance().SaveAction(SelectFileName.Text, this);

					if (null == selectedList)
					{
						return;
					}

					if (OnActionBtnClick != null)
					{
						OnActionBtnClick(selectedList, e);
					}
				}
			}
		}

		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			if (OnCancelBtnClick != null)
			{
				OnCancelBtnClick();
			}
		}

		/// <summary>
		/// Clearing the selection raises SelectionChanged, which in open mode also empties the name
		/// box when something was selected.
		/// </summary>
		private void SelectFileName_GotFocus(object sender, RoutedEventArgs e)
		{
			FileListView.UnselectAll();
		}

		/// <summary>
		/// The button starts disabled and is enabled only for non-empty text, in save mode also
		/// only when the current folder is not read-only.
		/// </summary>
		private void SelectFileName_TextChanged(object sender, TextChangedEventArgs e)
		{
			ActionBtn.IsEnabled = false;
			var data = sender as SFKTextBox;
			if (data != null)
			{
				if (!string.IsNullOrEmpty(data.Text))
				{
					if (IsOpen)
					{
						ActionBtn.IsEnabled = true;
					}
					else
					{
						var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
						if (currentFolder != null && currentFolder.IsReadOnly == false)
						{
							ActionBtn.IsEnabled = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Enter in the path box acts like the direct-move button, with the same case-insensitive
		/// comparison.
		/// </summary>
		private void FolderPath_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
				if (currentFolder != null && currentFolder.CurrentDirectory != null)
				{
					var newFolderPath = FolderPath.Text;
					if (!currentFolder.CurrentDirectory.ToLower().Equals(newFolderPath.ToLower()))
					{
						SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, newFolderPath);
					}
				}
			}
		}

		/// <summary>
		/// Builds the favorites entry for the current folder from its name and display path,
		/// passing -1 as the third value; the favorites view calls this through its ClickHandler.
		/// </summary>
		private FavoriteListData AddFavoriteBtnClick()
		{
			var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
			FavoriteListData data = new FavoriteListData(currentFolder.FileName, currentFolder.DisplayFilePath, -1);
			return data;
		}

		/// <summary>
		/// After jumping to the favorite's folder, unchecking the button hides the list through
		/// FavoriteBtn_Unchecked.
		/// </summary>
		private void FavoriteView_DoubleClick(object sender, FavoriteEventArgs e)
		{
			SetListView(FileDataControl.GetListMode.LISTMODE_ADDHISTORY, e.FilePath);
			FavoriteBtn.IsChecked = false;
		}

		/// <summary>
		/// The favorites list stays open while focus moves between the button and the list, and
		/// closes once neither holds it.
		/// </summary>
		private void FavoriteBtn_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!((bool)e.NewValue))
			{
                if (!this.FavoriteView.IsKeyboardFocusWithin)
                {
					FavoriteBtn.IsChecked = false;
				}
            }
		}

		private void FavoriteBtn_Unchecked(object sender, RoutedEventArgs e)
		{
			//お気に入りリストを非表示にする
			this.FavoriteView.Visibility = Visibility.Hidden;
		}

		private void FavoriteBtn_Checked(object sender, RoutedEventArgs e)
		{
			//お気に入りリストを表示する
			this.FavoriteView.FavoriteList.SelectedIndex = -1;
			this.FavoriteView.Visibility = Visibility.Visible;
		}

		private void FavoriteView_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!((bool)e.NewValue))
            {
				//設定アイコンがフォーカスされていないならば
				if (!FavoriteBtn.IsKeyboardFocusWithin)
				{
					//アイコンを非チェック状態に
					FavoriteBtn.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// Every folder change comes here; exceptions are swallowed, so a failed request leaves the
		/// current list and buttons as they are, and results come back through ListRequestChanged.
		/// </summary>
		private void SetListView(FileDataControl.GetListMode mode, string folderPath)
		{
			try
			{
				FileDataControl.GetInstance().SetListView(mode, folderPath);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// RequestEnd also resets the double-click flag and the panel cache, because the list
		/// contents are new. For RequestConfirmed the sender is the new folder's FileInfoData; its
		/// display path is rebuilt for SharePoint storage before it fills the path box.
		/// </summary>
		private void ListRequestChanged(object sender, ListRequestChangedEventArgs e)
		{
			switch (e.getStatus())
			{
				case ListRequestChangedEventArgs.Status.RequestStart:
					BusyAnimation.Visibility = Visibility.Visible;
					break;
				case ListRequestChangedEventArgs.Status.RequestEnd:
					isDoubleClicked = false;
					BusyAnimation.Visibility = Visibility.Hidden;
					this.panels = null;
					break;
				case ListRequestChangedEventArgs.Status.RequestConfirmed:
					var sendData = sender as FileInfoData;

					//Unsattledな挙動になるので、Nullチェック
					if (sendData != null)
					{
						if ((Utility.SharePointSelectedSite != null || !string.IsNullOrEmpty(Globals.SiteUrl)) && Utility.StorageType == DialogResult.StorageType.SharePointStorage)
							sendData.DisplayFilePath = GetSharepointPath(sendData);
						FolderPath.Text = sendData.DisplayFilePath;
						setButtonEnable();
					}
					break;
			}
		}

		private void SetListFromHistory(int position)
		{

		}

		/// <summary>
		/// In save mode the action button follows the folder's read-only flag and the add-folder
		/// button follows CanCreateDirectory; open mode leaves both as they are. Undo, Redo and Up
		/// always follow the controller and the folder.
		/// </summary>
		private void setButtonEnable()
		{
			var currentFolder = FileDataControl.GetInstance().GetCurrentDirectory();
			if (currentFolder == null)
			{
				return;
			}

			if (IsOpen == false)
			{
				// 開く
				ActionBtn.IsEnabled = !currentFolder.IsReadOnly;
				// 保存
				AddFolder.IsEnabled = currentFolder.CanCreateDirectory;
			}

			// 元に戻す
			if (FileDataControl.GetInstance().CanUndo())
			{
				Undo.IsEnabled = true;
			}
			else
			{
				Undo.IsEnabled = false;
			}

			// やり直し
			if (FileDataControl.GetInstance().CanRedo())
			{
				Redo.IsEnabled = true;
			}
			else
			{
				Redo.IsEnabled = false;
			}

			// 上へ
			if (currentFolder.CanMoveUpperFolder)
			{
				MoveUpperFolder.IsEnabled = true;
			}
			else
			{
				MoveUpperFolder.IsEnabled = false;
			}
		}

		/// <summary>
		/// ThumbnailOnly asks the shell for a real thumbnail rather than an icon; when none exists
		/// the call can fail or return null, and the caller then falls back to an icon.
		/// </summary>
		private BitmapSource GetThumbnail(ShellObject shellObject)
		{
			shellObject.Thumbnail.FormatOption = ShellThumbnailFormatOption.ThumbnailOnly;
			BitmapSource result = shellObject.Thumbnail.LargeBitmapSource;
			if (Path.GetExtension(shellObject.ParsingName) == ".pdf")
			{
				result = shellObject.Thumbnail.LargeBitmapSource;
			}
			return result;
		}

		/// <summary>
		/// Queued on RequestThread: first a shell thumbnail, then the large icon; when
		/// Utility.isXpOrAbove is false only GetFileIcon is used. For the four listed storage
		/// types, ".swsx" and ".sws" (any case) get the swsx icon and ".swso" the swso icon. Errors
		/// are swallowed and leave the default icon.
		/// </summary>
		private void SetThumbnailPath(FileInfoData fileData)
		{
			RequestThread.GetInstance().SendMessage(() =>
			{
				BitmapImage newBitmapImage = null;
				try
				{
					if (!string.IsNullOrEmpty(fileData.FileIconPath))
					{
						if (Utility.isXpOrAbove())
						{
							try
							{
								BitmapSource bitmapSource = null;
								using (ShellObject shellObject = ShellObject.FromParsingName(fileData.FileIconPath))
								{
									bitmapSource = this.GetThumbnail(shellObject);
									if (bitmapSource != null)
									{
										newBitmapImage = Utility.ConvertFromBitmapSource(bitmapSource);
									}
								}
							}
							catch (Exception)
							{
								//NOP(次のif節で処理)
							}
							
							if (newBitmapImage == null)
							{
								newBitmapImage = Utility.ConvertFromBitmapSource(IconManager.GetLargeIcon(fileData.FileIconPath, true));
							}
						}
						else
						{
							newBitmapImage = Utility.ConvertFromBitmapSource(IconManager.GetFileIcon(fileData.FileIconPath));
						}
					}
					if (newBitmapImage != null)
					{
						fileData.FileIcon = newBitmapImage;
					}
					if (specifiedFolderData.Storage is GallaVan.DaldaDor.GoogleStorage.GoogleDriveStorage || specifiedFolderData.Storage is GallaVan.DaldaDor.OneDriveStorage.OneDriveStorage || specifiedFolderData.Storage is Sharp.DaldaDor.DcoStorage || specifiedFolderData.Storage is GallaVan.DaldaDor.SharePointStorage.SharePointStorage)
					{
						var extension = Path.GetExtension(fileData.FileName);
						extension = extension.ToLower();
						if (extension == ".swsx" || extension == ".sws")
						{
							fileData.FileIcon = defaultSwsxFileIcon;
						}
						else if (extension == ".swso")
						{
							fileData.FileIcon = defaultSwsoFileIcon;
						}
					}
				}
				catch (Exception)
				{
				}
			}, NotifyMessage.Kind.TASK);
		}

		/// <summary>
		/// Queued on RequestThread like the thumbnail loads, so items scrolled out of the window
		/// drop their loaded image.
		/// </summary>
		private void SetDefaultThumbnail(FileInfoData fileData)
		{
			RequestThread.GetInstance().SendMessage(() =>
			{
				try
				{
					fileData.FileIcon = fileData.IsFolder ? defaultFolderIcon : defaultFileIcon;
				}
				catch
				{
				}
			}, NotifyMessage.Kind.TASK);
		}

		private void FlushThumbnail()
		{
			RequestThread.GetInstance().SendMessage(() =>
			{
				try
				{
					// 表示の更新
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
					}), System.Windows.Threading.DispatcherPriority.Loaded);
				}
				catch
				{
				}
			}, NotifyMessage.Kind.TASK);
		}

		/// <summary>
		/// リストから選択されたファイルがあることを確認する
		/// </summary>
		/// <returns>指定したファイルが存在していた: True 指定したファイルが存在していなかった: False</returns>
		private bool CheckOpenFile(Collection<FileInfoData> fileList)
		{
			bool ok = true;
			foreach (var data in fileList)
			{
				try
				{
					if (!specifiedFolderData.Storage.IsEnableOpenFile(data.FullName))
					{
						var msg = GallaVan.Properties.Resources.DialogMessageFailedFileAccess;
						msg = msg + "\n" + data.FileName;
						Utility.ShowMessageBox(msg, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
						ok = false;
						break;
					}
				}
				catch
				{
				}
			}

			return ok;
		}

		/// <summary>
		/// Maps the scroll position to rows of panels, pads by five rows each way, and converts
		/// rows to item indices. With 100 items, 4 panels per row, extent 2500, viewport 500 and
		/// offset 1000: rows 10 to 15, padded to 5 and 20, giving indices 20 to 79. UpdateThumbnail
		/// runs only when this range changes.
		/// </summary>
		private void FileListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (this.currentFileList != null && this.currentFileList.Count > 0)
			{
				if (this.panels == null || this.panels.Count < this.currentFileList.Count)
				{
					this.panels = FindVisualChild<StackPanel>(this.FileListView);
				}
				if(this.panels == null || this.panels.Count() <= 0)
				{
					return;
				}
				var panelWidth = this.panels.First().ActualWidth;
				var panelsPerListWidth = Math.Floor(this.ActualWidth / panelWidth);

				var start_no = Math.Max((int)Math.Floor(e.VerticalOffset / e.ExtentHeight * this.currentFileList.Count / panelsPerListWidth), 0);
				var end_no = Math.Max(start_no + (int)Math.Ceiling(e.ViewportHeight / e.ExtentHeight * this.currentFileList.Count / panelsPerListWidth), 0);

				start_no = Math.Max(start_no - 5, 0);
				end_no = Math.Max(end_no + 5, 0);

				int changed_start_index = (int)Math.Floor(start_no * panelsPerListWidth);
				int changed_end_index = (int)Math.Floor(end_no * panelsPerListWidth) - 1;

				if (start_index != changed_start_index || end_index != changed_end_index)
				{
					start_index = changed_start_index;
					end_index = changed_end_index;
					UpdateThumbnail(start_index, end_index);
				}
			}
		}

		/// <summary>
		/// Clears pending RequestThread work first, then checks every item: inside the range with a
		/// default icon it queues a load, outside with a loaded icon it queues a reset. Exceptions
		/// are swallowed.
		/// </summary>
		private void UpdateThumbnail(int startIndex, int endIndex)
		{
			try
			{
				lock (currentFileList)
				{
					var activeIndex = false;
					var cnt = currentFileList.Count();
					RequestThread.GetInstance().Clear();

					for (var i = 0; i < cnt; ++i)
					{
						var itemData = currentFileList[i];

						activeIndex = (i >= startIndex && i <= endIndex);

						if (activeIndex)
						{
							if (IsDefaultIcon(itemData))
							{
								SetThumbnailPath(itemData);
							}
						}
						else
						{
							if (!IsDefaultIcon(itemData))
							{
								SetDefaultThumbnail(itemData);
							}
						}
					}
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Reference comparison, so only the two shared default instances count; the swsx and swso
		/// icons count as loaded.
		/// </summary>
		private bool IsDefaultIcon(FileInfoData data)
		{
			return (data.FileIcon == defaultFolderIcon || data.FileIcon == defaultFileIcon);
		}

		/// <summary>
		/// Collects every T in depth-first order without descending into a match, so a T nested
		/// inside another T is not included; it never returns null.
		/// </summary>
		private static Collection<T> FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
		{
			// depth-first
			Collection<T> results = new Collection<T>();
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(obj, i);
				if (child is T)
				{
					results.Add((T)child);
				}
				else
				{
					Collection<T> childOfChild = FindVisualChild<T>(child);
					if (childOfChild != null)
					{
						results = new Collection<T>(results.Concat(childOfChild).ToList());
					}
				}
			}
			return results;
		}
	}
}
