using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Sharp.CustomDialog.GallaVanUtility;
using DriveFile = Google.Apis.Drive.v3.Data.File;

namespace GallaVan.DaldaDor.GoogleStorage
{
    /// <summary>
    /// Google Drive by path: "root" is My Drive and "root/a/b" the folder b in a. The user signs in
    /// through the browser on first use; the app's OAuth client is read from
    /// client_secret.json beside the program, and the granted token is kept per user.
    /// </summary>
    public class GoogleDriveAccess
    {
        private const string FolderMimeType = "application/vnd.google-apps.folder";
        private const string ListFields = "nextPageToken,files(id,name,createdTime,modifiedTime,folderColorRgb,mimeType,webViewLink)";
        private static readonly string[] Scopes = { DriveService.Scope.Drive };

        private DriveService service;

        private DriveService Service
        {
            get
            {
                if (service == null)
                {
                    string secretPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "client_secret.json");
                    using (var stream = new FileStream(secretPath, FileMode.Open, FileAccess.Read))
                    {
                        UserCredential credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                            GoogleClientSecrets.FromStream(stream).Secrets, Scopes, "user", CancellationToken.None,
                            new FileDataStore(Path.Combine(Utility.GetLocalApplicationDataFolder(), "GallaVan", "GoogleDrive"), true)).Result;
                        service = new DriveService(new BaseClientService.Initializer { HttpClientInitializer = credential, ApplicationName = Utility.applicationName });
                    }
                }
                return service;
            }
        }

        /// <summary>
        /// The folder and its items: entry 0 is the folder itself, the rest are its children.
        /// </summary>
        public ObservableCollection<DriveFile> GetfileInfo(string folderPath)
        {
            string folderId = ResolveId(folderPath);
            DriveFile folder = Service.Files.Get(folderId).Execute();
            var result = new ObservableCollection<DriveFile> { folder };
            foreach (DriveFile child in ListChildren(folderId))
                result.Add(child);
            return result;
        }

        public string GetParentFolderName(string path)
        {
            int index = path.TrimEnd('/').LastIndexOf('/');
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        public void CreateFolder(string path, string name)
        {
            var folder = new DriveFile { Name = name, MimeType = FolderMimeType, Parents = new[] { ResolveId(path) } };
            Service.Files.Create(folder).Execute();
        }

        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            try
            {
                string fileId = ResolveId(onlineFolderPath + "/" + onlineFileName);
                using (var stream = new FileStream(downloadLocalFilePath, FileMode.Create, FileAccess.Write))
                {
                    return Service.Files.Get(fileId).DownloadWithStatus(stream).Status == Google.Apis.Download.DownloadStatus.Completed;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads the file into the folder, replacing a file of the same name; with a link type
        /// other than none, anyone with the link may view it and referenceLink gets that link.
        /// </summary>
        public void Uploadfile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            string folderId = ResolveId(onlineFolderPath);
            DriveFile existing = ListChildren(folderId).FirstOrDefault(x => x.Name == onlineFileName && x.MimeType != FolderMimeType);
            DriveFile uploaded;
            using (var stream = new FileStream(uploadLocalFilePath, FileMode.Open, FileAccess.Read))
            {
                if (existing != null)
                {
                    var update = Service.Files.Update(new DriveFile(), existing.Id, stream, "application/octet-stream");
                    update.Fields = "id,webViewLink";
                    update.Upload();
                    uploaded = update.ResponseBody;
                }
                else
                {
                    var create = Service.Files.Create(new DriveFile { Name = onlineFileName, Parents = new[] { folderId } }, stream, "application/octet-stream");
                    create.Fields = "id,webViewLink";
                    create.Upload();
                    uploaded = create.ResponseBody;
                }
            }
            referenceLink = string.Empty;
            if (uploaded != null && refLinkType != Sharp.CustomDialog.Globals.REF_LINK_NOTHING)
            {
                Service.Permissions.Create(new Google.Apis.Drive.v3.Data.Permission { Type = "anyone", Role = "reader" }, uploaded.Id).Execute();
                referenceLink = uploaded.WebViewLink;
            }
        }

        private System.Collections.Generic.IList<DriveFile> ListChildren(string folderId)
        {
            var request = Service.Files.List();
            request.Q = string.Format("'{0}' in parents and trashed = false", folderId);
            request.Fields = ListFields;
            request.PageSize = 1000;
            var files = new System.Collections.Generic.List<DriveFile>();
            do
            {
                var page = request.Execute();
                files.AddRange(page.Files);
                request.PageToken = page.NextPageToken;
            } while (!string.IsNullOrEmpty(request.PageToken));
            return files;
        }

        /// <summary>
        /// The id of the item at the path, walking from My Drive by name.
        /// </summary>
        private string ResolveId(string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string id = "root";
            foreach (string part in parts.Skip(parts.Length > 0 && parts[0] == "root" ? 1 : 0))
            {
                DriveFile child = ListChildren(id).FirstOrDefault(x => x.Name == part);
                if (child == null)
                    throw new DirectoryNotFoundException(path);
                id = child.Id;
            }
            return id;
        }
    }
}
