using System;
using System.Collections.Generic;
using System.Windows;
using Sharp.DaldaDor.Data;

namespace Sharp.DaldaDor
{
    /// <summary>
    /// One place files can be opened from or saved to: a local folder, Data Cabinet Online, Google
    /// Drive, OneDrive or SharePoint. Listings arrive through ResultFileInfo.
    /// </summary>
    public interface IOnlineStorage : IDisposable
    {
        event EventHandler<FileListEventArgs> ResultFileInfo;

        /// <summary>
        /// The owner is the dialog's window; it is typed by its WindowsBase base so that the storages
        /// also load where WPF's window classes don't (Mono).
        /// </summary>
        void SetInitialState(DependencyObject window);

        OnlineFolderInfoEx RequestFileList(string folderPath, Func<bool> displayError, Func<string, bool> restrictMovement);

        bool MakeFolder(string path, string name);

        bool UploadFile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink);

        bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName);

        string GetLastErrorMessage();

        string CombinePath(string path1, string path2);

        string GetDirectoryName(string path);

        ErrorCode CheckIllegalCharactor(string target, bool isFolderType = false);

        string GetErrorMessage(ErrorCode errorCode);

        bool ExistsDirectory(string directoryPath);

        bool CheckSameFile(string objectName, List<string> objectNameList);

        bool isLoginAuthError();

        bool IsEnableOpenFile(string filePath);
    }

    /// <summary>
    /// Result of a name check.
    /// </summary>
    public enum ErrorCode
    {
        Error_None,
        Error_IllegalChara,
        Error_IllegalChara_Period,
    }
}
