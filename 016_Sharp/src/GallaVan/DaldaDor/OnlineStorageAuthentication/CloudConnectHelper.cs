/*
 * Wraps Microsoft Graph access to SharePoint sites and the signed-in user's OneDrive behind one
 * shared instance. GetInstance returns that instance, Authenticate builds its GraphServiceClient,
 * and every later call blocks on Graph requests through .Result or Wait. Each Graph request calls
 * GetTokenForUserAsync through the authentication delegate; that method keeps a static token,
 * tries the MSAL cache silently and falls back to an interactive sign-in. Browsing calls list
 * sites, drives and folder children, uploads switch to chunked upload sessions above 3 MiB and can
 * create a sharing link, and downloads copy the content stream to a local file. Failures are
 * rethrown as plain exceptions whose message text ("GenericError", "User Cancelled Process",
 * "Access denied", "Network Error Exception") callers can match.
 */
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Sharp.CustomDialog.GallaVanUtility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    /// <summary>
    /// Instance methods dereference graphClient, so Authenticate must run on the instance before
    /// any of them, and again after SignOut, which clears it.
    /// </summary>
    public class CloudConnectHelper
    {
        /// <summary>
        /// Shared by all instances and by the static token method; null means no token is held,
        /// which forces the next GetTokenForUserAsync call to acquire one.
        /// </summary>
        public static string TokenForUser = null;
        /// <summary>
        /// Written only on the interactive path; its default minimum value always reads as expired.
        /// </summary>
        public static DateTimeOffset TokenForUserExpiration;
        /// <summary>
        /// Delegated Graph permissions passed to both the silent and the interactive token calls,
        /// so changing them changes what an interactive sign-in asks the user to consent to.
        /// </summary>
        private static string[] Scope = { "User.ReadBasic.All", "files.read.all", "files.readwrite.all", "Sites.Manage.All","Sites.Read.All","Sites.ReadWrite.All" };
        /// <summary>
        /// The single instance handed out by GetInstance.
        /// </summary>
        private static CloudConnectHelper cloudConnectHelper = null;
        private GraphServiceClient graphClient = null;
        public string ClientId { get; set; }
        /// <summary>
        /// 3145728 bytes = 3 × 1024 × 1024, i.e. 3 MiB; only a file longer than this goes through
        /// an upload session, so a file of exactly 3145728 bytes still uses the single PUT.
        /// </summary>
        private const int SmallSizeIdentifcation = 3145728;

        /// <summary>
        /// Static backing field, so every instance shares one MSAL application and its token cache.
        /// </summary>
        private static IPublicClientApplication identityClientApp = null;

        /// <summary>
        /// Built on first use, so that a failure to build it surfaces inside the sign-in calls.
        /// </summary>
        public static IPublicClientApplication IdentityClientApp
        {
            get
            {
                // Built once; the user token cache is passed to TokenCacheHelper.GetUserCache
                // right after Build, before any account lookup or token request can use it.
                if (identityClientApp == null)
                {
                    identityClientApp = PublicClientApplicationBuilder.Create("YOUR_CLIENT_ID")
                        .WithAuthority(" https://login.microsoftonline.com/Common".Trim())
                        .Build();
                    TokenCacheHelper.GetUserCache(identityClientApp.UserTokenCache);
                }
                return identityClientApp;
            }
        }

        /// <summary>
        /// Private so that instances come only from GetInstance.
        /// </summary>
        private CloudConnectHelper()
        {
        }

        /// <summary>
        /// Authentication
        /// </summary>
        /// <returns>Authentication status</returns>
        public bool Authenticate()
        {
            // AuthenticateAsync contains no await of its own, so it completes synchronously and
            // .Result does not wait on any pending work.
            bool result = AuthenticateAsync().Result;
            return result;
        }

        /// <summary>
        /// Asynchronous Authentication
        /// </summary>
        /// <returns>Authentication status</returns>
        private async Task<bool> AuthenticateAsync()
        {
            try
            {
                // Dispatcher.Invoke runs the lambda on the WPF UI thread and waits for it, because
                // window properties may only be changed from the thread that owns the window;
                // while the overlay flag is set, the active window's owner stops being topmost.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    if(Utility.MoveOverlayBoardToFront)
                    {
                        Utility.ActiveWindow.Owner.Topmost = false;
                    }
                }));

                // The delegate runs before each Graph request, so building the client does not
                // sign in; the first request triggers GetTokenForUserAsync, and a sign-in failure
                // then surfaces from that request rather than from here.
                graphClient = new GraphServiceClient(new DelegateAuthenticationProvider(
                async requestMessage =>
                {
                    string token = await GetTokenForUserAsync();
                    // Append the access token to the request
                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("bearer", token);
                }),null);

                if(graphClient == null)
                {
                    return false ;
                }
                return true;
            }
            catch(Exception e)
            {
                // Any failure while building the client is reported as false instead of being
                // thrown.
                return false;
            }
        }

        /// <summary>
        /// Gets an access token for Microsoft Graph, silently if possible, otherwise interactively.
        /// </summary>
        public static async Task<string> GetTokenForUserAsync()
        {
            // Reuses the held token unless it is missing or expires within five minutes; e.g. with
            // an expiry of 10:03 UTC, a call at 09:59 refreshes (10:03 ≤ 10:04), while a call at
            // 09:57 reuses it (10:03 > 10:02).
            if (TokenForUser == null || TokenForUserExpiration <= DateTimeOffset.UtcNow.AddMinutes(5))
            {
                AuthenticationResult authResult;
                try
                {
                    // Takes the first cached account; when the cache is empty this is null and
                    // MSAL's silent call throws, which sends control to the interactive branch.
                    IEnumerable<IAccount> accounts = await IdentityClientApp.GetAccountsAsync();
                    IAccount firstAccount = accounts.FirstOrDefault();

                    authResult = await IdentityClientApp.AcquireTokenSilent(Scope, firstAccount).ExecuteAsync();
                    TokenForUser = authResult.AccessToken;
                }
                catch (Exception)
                {
                    // Same freshness test as above; the interactive prompt runs only when no
                    // usable token is held.
                    if (TokenForUser == null || TokenForUserExpiration <= DateTimeOffset.UtcNow.AddMinutes(5))
                    {
                        try
                        {
                            authResult = await IdentityClientApp.AcquireTokenInteractive(Scope).ExecuteAsync();
                            TokenForUser = authResult.AccessToken;

                            // The expiry is stored only here, so freshness is judged by the
                            // ExpiresOn of the last interactive result.
                            TokenForUserExpiration = authResult.ExpiresOn;
                        }
                        catch (Exception)
                        {
                            // Every interactive failure becomes this message; the browsing methods
                            // search exception text for it to tell a cancelled sign-in apart from
                            // other errors.
                            throw new System.Exception("User Cancelled Process");
                        }
                    }
                }
            }

            return TokenForUser;
        }

        /// <summary>
        /// Sign out the current user
        /// </summary>
        public void SignOut()
        {
            // Clearing the static token forces a new acquisition on the next request; clearing
            // graphClient means Authenticate must run again before other instance calls.
            TokenForUser = null;
            graphClient = null;
            // Removes every account MSAL holds, blocking on each removal, so a later silent call
            // finds no account and falls through to interactive sign-in.
            foreach (IAccount account in Task.Run(() => IdentityClientApp.GetAccountsAsync()).Result)
                Task.Run(() => IdentityClientApp.RemoveAsync(account)).Wait();
            TokenCacheHelper.usertokenCache = null;
        }

        /// <summary>
        /// Get the currently signed in user
        /// </summary>
        /// <returns>Returns the display name of the user</returns>
        public string GetCurrentUser()
        {
            // Reads the display name of the /me profile; a failure propagates as the
            // AggregateException thrown by .Result.
            return (graphClient.Me.Request().GetAsync().Result.DisplayName);
        }

        public Site GetRoot()
        {
            Site site;
            try
            {
                // Requests the tenant's root site; Task.Run with .Result blocks the caller and
                // wraps failures in an AggregateException whose inner exception carries the Graph
                // or sign-in error.
                site = Task.Run(() => graphClient.Sites["root"].Request().GetAsync()).Result;
            }
            catch (Exception e)
            {
                // An exception's ToString includes its own inner exceptions, so the sign-in
                // failure text is found even when it is nested inside Graph's exception.
                if (e.InnerException.ToString().Contains("User Cancelled Process"))
                    throw new Exception("User Cancelled Process");
                else
                    throw new Exception("GenericError");
            }
            return site;
        }

        public Site GetSitebyUrl(string url)
        {
            Site siteUrl = null;
            try
            {
                siteUrl = graphClient.Sites[url].Request().GetAsync().Result;
            }
            catch (Exception e)
            {
                // Checked before the cancel text, so a response containing both strings is
                // reported as "Access denied".
                if (e.InnerException.ToString().Contains("Access denied"))
                    throw new Exception("Access denied");
                if (e.InnerException.ToString().Contains("User Cancelled Process"))
                    throw new Exception("User Cancelled Process");
                else
                    throw new Exception("GenericError");
            }
            return siteUrl;
        }

        public static CloudConnectHelper GetInstance()
        {
            // Created on the first call; later calls return that same instance.
            if (cloudConnectHelper == null)
            {
                cloudConnectHelper = new CloudConnectHelper();
            }
            return cloudConnectHelper;
        }

        public IEnumerable<Site> GetSiteCollection(Site sharpSite)
        {
            IEnumerable<Site> siteCollection;
            try
            {
                // Starts empty, so the offline branch returns an empty sequence after showing the
                // message box instead of throwing.
                siteCollection = Enumerable.Empty<Site>();
                if (Utility.IsInternetConnectionAvailable() == true)
                {
                    // Lists the subsites of the given site, addressed by its Id.
                    siteCollection = Task.Run(() => graphClient.Sites[sharpSite.Id].Sites.Request().GetAsync()).Result;
                }
                else
                {
                    Utility.ShowMessageBox(Properties.Resources.NoInternetConnection, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Hand, Utility.ActiveWindow, -1d);
                }


            }
            catch (Exception e)
            {
                if (e.InnerException.ToString().Contains("User Cancelled Process"))
                    throw new Exception("User Cancelled Process");
                else
                    throw new Exception("GenericError");
            }
            return siteCollection;
        }

        public IEnumerable<Drive> GetFolders(Site sharpSite)
        {
            // Unlike GetSiteCollection, being offline throws "Network Error Exception" here rather
            // than returning an empty result.
            if (Utility.IsInternetConnectionAvailable() == true)
            {
                try
                {
                    IEnumerable<Drive> parentFolders = Enumerable.Empty<Drive>();
                    // Each drive returned is one document library of the site.
                    parentFolders = graphClient.Sites[sharpSite.Id].Drives.Request().GetAsync().Result;
                    return parentFolders;
                }
                catch (Exception e)
                {
                    // Every failure, a cancelled sign-in included, is reported as GenericError
                    // here.
                    throw new Exception("GenericError");
                }
            }
            else
            {
                throw new Exception("Network Error Exception");
            }
        }

        public IEnumerable<DriveItem> GetFoldersAndFiles(Drive drive, DriveItem driveItem = null)
        {
            IEnumerable<DriveItem> folderFiles = Enumerable.Empty<DriveItem>();

            if (Utility.IsInternetConnectionAvailable() == true)
            {
                try
                {
                    // A null driveItem lists the drive's root folder; otherwise the children of
                    // that folder item are listed.
                    if (driveItem == null)
                    {
                        // ReadAllPages follows next-page links, so a folder larger than one
                        // response page comes back complete.
                        folderFiles = ReadAllPages(graphClient.Drives[drive.Id].Items["root"].Children.Request().GetAsync().Result);
                    }
                    else
                    {
                        folderFiles = ReadAllPages(graphClient.Drives[drive.Id].Items[driveItem.Id].Children.Request().GetAsync().Result);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("GenericError");
                }
            }
            else
            {
                throw new Exception("Network Error Exception");
            }

            return folderFiles;
        }

        private static List<DriveItem> ReadAllPages(CollectionPage<DriveItem> page)
        {
            // Seeds the list with the first page, then each pass fetches and appends the next page
            // until Graph returns no next link; e.g. if the children arrive as pages of 200, 200
            // and 50, two extra requests run and the list ends with 450 items.
            List<DriveItem> items = new List<DriveItem>(page);
            while (page.NextPageRequest != null)
            {
                // Blocks on each page request; a failure propagates to the caller's catch.
                page = page.NextPageRequest.GetAsync().Result;
                items.AddRange(page);
            }
            return items;
        }

        public bool UploadFile(Drive drive, string filePath, int refLinkType, ref string referenceLink, DriveItem driveItem = null)
        {
            try
            {
                DriveItem uploadedFile = null;
                // A missing local file returns false rather than throwing.
                if (!System.IO.File.Exists(filePath))
                {
                    return false;
                }

                using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filePath))
                {
                    // Hands off while this stream is still open; File.OpenRead shares read access,
                    // so the second OpenRead in UploadLargeFile can still open the file.
                    if (fileStream.Length > SmallSizeIdentifcation)
                        return UploadLargeFile(drive, filePath, refLinkType, ref referenceLink, driveItem);

                    // Only the bare file name is used, so the item is placed under that name in
                    // the drive root or in the given folder.
                    string fileName = System.IO.Path.GetFileName(filePath);

                    if (driveItem == null)
                        uploadedFile = graphClient.Drives[drive.Id].Root.ItemWithPath(fileName).Content.Request().PutAsync<DriveItem>(fileStream).Result;
                    else
                        uploadedFile = graphClient.Drives[drive.Id].Items[driveItem.Id].ItemWithPath(fileName).Content.Request().PutAsync<DriveItem>(fileStream).Result;

                    if (uploadedFile != null)
                    {
                        try
                        {
                            // refLinkType selects the returned link: 0 gives an empty string, 2
                            // gives a view link created without a scope argument, and any other
                            // value gives a view link limited to the organization.
                            if (refLinkType == 0)
                            {
                                referenceLink = "";
                            }
                            else if (refLinkType == 2)
                            {
                                var createdLink = graphClient.Drives[drive.Id].Items[uploadedFile.Id].CreateLink("view").Request().PostAsync().Result;
                                referenceLink = createdLink.Link.WebUrl;
                            }
                            else
                            {
                                var createdLink = graphClient.Drives[drive.Id].Items[uploadedFile.Id].CreateLink("view", "organization").Request().PostAsync().Result;
                                referenceLink = createdLink.Link.WebUrl;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed link request still counts as a successful upload: the
                            // method returns true with an empty link.
                            referenceLink = "";
                        }
                        return true;
                    }
                    // False when the PUT returned no item.
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any other failure, a cancelled sign-in included, is reported as GenericError.
                throw new Exception("GenericError");
            }
        }

        /// <summary>
        /// Also callable directly for a file of any size; refLinkType and referenceLink follow the
        /// same rules as in UploadFile.
        /// </summary>
        public bool UploadLargeFile(Drive drive, string filePath, int refLinkType, ref string referenceLink, DriveItem driveItem = null)
        {
            try
            {
                DriveItem uploadedFile = null;
                if (!System.IO.File.Exists(filePath))
                {
                    return false;
                }

                UploadSession uploadSession;
                using (System.IO.Stream largeStream = System.IO.File.OpenRead(filePath))
                {
                    string fileName = System.IO.Path.GetFileName(filePath);

                    // Create a session
                    if (driveItem == null)
                        uploadSession = graphClient.Drives[drive.Id].Root.ItemWithPath(fileName).CreateUploadSession().Request().PostAsync().Result;
                    else
                        uploadSession = graphClient.Drives[drive.Id].Items[driveItem.Id].ItemWithPath(fileName).CreateUploadSession().Request().PostAsync().Result;

                    // 327680 bytes per chunk, since Graph upload sessions take chunk sizes in
                    // multiples of 320 KiB; a 4194304-byte file gives 12 full chunks and a last
                    // one of 262144 bytes, 13 requests in all.
                    int maxChunkSize = 320 * 1024;
                    // 320 KB chunk size

                    var provider = new ChunkedUploadProvider(uploadSession, graphClient, largeStream, maxChunkSize);

                    var chunkRequests = provider.GetUploadChunkRequests();
                    // Create a list of requests
                    byte[] readBuffer = new byte[maxChunkSize];
                    // Collects the errors the provider records while sending chunks.
                    var exceptions = new List<Exception>();

                    foreach (var request in chunkRequests)
                    {
                        // Upload chunks
                        var result = provider.GetChunkRequestResponseAsync(request, readBuffer, exceptions).Result;
                        // Only the response that completes the upload carries the created item, so
                        // uploadedFile stays null, and the method returns false, unless the whole
                        // upload finishes.
                        if (result.UploadSucceeded)
                        {
                            uploadedFile = result.ItemResponse;
                        }
                    }
                    if (uploadedFile != null)
                    {
                        try
                        {
                            if (refLinkType == 0)
                            {
                                referenceLink = "";
                            }
                            else if (refLinkType == 2)
                            {
                                var createdLink = graphClient.Drives[drive.Id].Items[uploadedFile.Id].CreateLink("view").Request().PostAsync().Result;
                                referenceLink = createdLink.Link.WebUrl;
                            }
                            else
                            {
                                var createdLink = graphClient.Drives[drive.Id].Items[uploadedFile.Id].CreateLink("view", "organization").Request().PostAsync().Result;
                                referenceLink = createdLink.Link.WebUrl;
                            }
                        }
                        catch (Exception e)
                        {
                            referenceLink = "";
                        }
                        return true;
                    }
                    return false;
                }

            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        public bool DownloadFile(Drive drive, string id, string fileName)
        {
            try
            {
                // Fetches the file body by item id from the given drive.
                System.IO.Stream content = graphClient.Drives[drive.Id].Items[id].Content.Request().GetAsync().Result;

                if (content != null)
                {
                    // Never overwrites: if the local file already exists, the content is fetched
                    // but false is returned.
                    if (!System.IO.File.Exists(fileName))
                    {
                        using (System.IO.FileStream fileStreamFile = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                        {
                            content.CopyTo(fileStreamFile);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        public bool DownloadFile(DriveItem drive, string id, string fileName)
        {
            try
            {
                System.IO.Stream content = graphClient.Drives[drive.Id].Items[id].Content.Request().GetAsync().Result;

                if (content != null)
                {
                    // Unlike the Drive overload, FileMode.Create here overwrites an existing local
                    // file.
                    using (System.IO.FileStream fileStreamFile = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        content.CopyTo(fileStreamFile);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        /// <summary>
        /// Same listing as GetFoldersAndFiles, but against the signed-in user's own drive, and a
        /// cancelled sign-in is reported as such instead of as GenericError.
        /// </summary>
        public IEnumerable<DriveItem> GetFoldersAndFilesOneDrive(DriveItem driveItem = null)
        {
            IEnumerable<DriveItem> folderFiles = Enumerable.Empty<DriveItem>();

            if (Utility.IsInternetConnectionAvailable() == true)
            {
                try
                {
                    if (driveItem == null)
                    {
                        folderFiles = ReadAllPages(graphClient.Me.Drive.Root.Children.Request().GetAsync().Result);
                    }
                    else
                    {
                        folderFiles = ReadAllPages(graphClient.Me.Drive.Items[driveItem.Id].Children.Request().GetAsync().Result);
                    }
                }
                catch (Exception e)
                {
                    if (e.InnerException.ToString().Contains("User Cancelled Process"))
                        throw new Exception("User Cancelled Process");
                    else
                        throw new Exception("GenericError");
                }
            }
            else
            {
                throw new Exception("Network Error Exception");
            }

            return folderFiles;
        }

        /// <summary>
        /// Upload a file to onedrive
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="driveItem"></param>
        /// <returns></returns>
        public bool UploadFileOneDrive(string filePath, int refLinkType, ref string referenceLink, DriveItem driveItem = null)
        {
            try
            {
                DriveItem uploadedFile = null;
                if (!System.IO.File.Exists(filePath))
                {
                    return false;
                }

                using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filePath))
                {
                    // Same size split as UploadFile: above 3 MiB the upload goes through
                    // UploadLargeFileOneDrive.
                    if (fileStream.Length > SmallSizeIdentifcation)
                        return UploadLargeFileOneDrive(filePath, refLinkType, ref referenceLink, driveItem);
                    else
                    {
                        string fileName = System.IO.Path.GetFileName(filePath);
                        // Items["root"] addresses the root folder of the user's drive.
                        if (driveItem == null)
                            uploadedFile = graphClient.Me.Drive.Items["root"].ItemWithPath(fileName).Content.Request().PutAsync<DriveItem>(fileStream).Result;
                        else
                            uploadedFile = graphClient.Me.Drive.Items[driveItem.Id].ItemWithPath(fileName).Content.Request().PutAsync<DriveItem>(fileStream).Result;

                        if (uploadedFile != null)
                        {
                            try
                            {
                                if (refLinkType == 0)
                                {
                                    referenceLink = "";
                                }
                                else if (refLinkType == 2)
                                {
                                    var createdLink = graphClient.Me.Drive.Items[uploadedFile.Id].CreateLink("view").Request().PostAsync().Result;
                                    referenceLink = createdLink.Link.WebUrl;
                                }
                                else
                                {
                                    var createdLink = graphClient.Me.Drive.Items[uploadedFile.Id].CreateLink("view", "organization").Request().PostAsync().Result;
                                    referenceLink = createdLink.Link.WebUrl;
                                }
                            }
                            catch (Exception e)
                            {
                                referenceLink = "";
                            }
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        /// <summary>
        /// Upload a large file in one drive
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="driveItem"></param>
        /// <returns></returns>
        public bool UploadLargeFileOneDrive(string filePath, int refLinkType, ref string referenceLink, DriveItem driveItem = null)
        {
            try
            {
                DriveItem uploadedFile = null;
                if (!System.IO.File.Exists(filePath))
                {
                    return false;
                }

                UploadSession uploadSession;
                using (System.IO.Stream largeStream = System.IO.File.OpenRead(filePath))
                {
                    string fileName = System.IO.Path.GetFileName(filePath);

                    // Create a session
                    if (driveItem == null)
                        uploadSession = graphClient.Me.Drive.Items["root"].ItemWithPath(fileName).CreateUploadSession().Request().PostAsync().Result;
                    else
                        uploadSession = graphClient.Me.Drive.Items[driveItem.Id].ItemWithPath(fileName).CreateUploadSession().Request().PostAsync().Result;

                    // Same 320 KiB chunking as UploadLargeFile, so the same chunk counts apply.
                    int maxChunkSize = 320 * 1024;
                    // 320 KB chunk size

                    var provider = new ChunkedUploadProvider(uploadSession, graphClient, largeStream, maxChunkSize);

                    var chunkRequests = provider.GetUploadChunkRequests();
                    // Create a list of requests
                    byte[] readBuffer = new byte[maxChunkSize];
                    var exceptions = new List<Exception>();

                    foreach (var request in chunkRequests)
                    {
                        // Upload chunks
                        var result = provider.GetChunkRequestResponseAsync(request, readBuffer, exceptions).Result;
                        if (result.UploadSucceeded)
                        {
                            uploadedFile = result.ItemResponse;
                        }
                    }
                    if (uploadedFile != null)
                    {
                        try
                        {
                            if (refLinkType == 0)
                            {
                                referenceLink = "";
                            }
                            else if (refLinkType == 2)
                            {
                                var createdLink = graphClient.Me.Drive.Items[uploadedFile.Id].CreateLink("view").Request().PostAsync().Result;
                                referenceLink = createdLink.Link.WebUrl;
                            }
                            else
                            {
                                var createdLink = graphClient.Me.Drive.Items[uploadedFile.Id].CreateLink("view", "organization").Request().PostAsync().Result;
                                referenceLink = createdLink.Link.WebUrl;
                            }
                        }
                        catch (Exception e)
                        {
                            referenceLink = "";
                        }
                        return true;
                    }
                    return false;
                }

            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        /// <summary>
        /// Downloads a file from one drive
        /// </summary>
        /// <param name="drive"></param>
        /// <param name="fileName"></param>
        /// <param name="driveitem"></param>
        /// <returns></returns>
        public bool DownloadFileOneDrive(DriveItem drive, string fileName, DriveItem driveitem = null)
        {
            try
            {
                System.IO.Stream content = null;
                // Resolves the file by path: with no driveitem, drive names a file directly under
                // the root; otherwise drive is the parent folder whose Id is used, and driveitem
                // names the file inside it.
                if (driveitem == null)
                    content = graphClient.Me.Drive.Items["root"].ItemWithPath(drive.Name).Content.Request().GetAsync().Result;
                else
                    content = graphClient.Me.Drive.Items[drive.Id].ItemWithPath(driveitem.Name).Content.Request().GetAsync().Result;


                if (content != null)
                {
                    // As with the Drive overload of DownloadFile, an existing local file is left
                    // untouched and false is returned.
                    if (!System.IO.File.Exists(fileName))
                    {
                        using (System.IO.FileStream fileStreamFile = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                        {
                            content.CopyTo(fileStreamFile);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        /// <summary>
        /// get account information
        /// </summary>
        /// <returns></returns>
        public async Task<IAccount> GetAccountInformation()
        {
            // Returns the first account in the MSAL cache, or null when none is cached.
            IEnumerable<IAccount> accounts = await IdentityClientApp.GetAccountsAsync();
            IAccount firstAccount = accounts.FirstOrDefault();
            return firstAccount;
        }

        /// <summary>
        /// Create folder in One Drive
        /// </summary>
        /// <param name="name"></param>
        /// <param name="driveItem"></param>
        public void CreateFolderOneDrive(string name, DriveItem driveItem = null)
        {
            // The empty Folder facet makes Graph create a folder rather than a file.
            DriveItem driveDetails = new DriveItem
            {
                Name = name,
                Folder = new Microsoft.Graph.Folder
                {
                }
            };

            try
            {
                if (driveItem==null)
                {
                    // Blocks until the folder is created; a failure arrives wrapped in an
                    // AggregateException and is reported as GenericError.
                    Task.Run(() => graphClient.Me.Drive.Root.Children.Request().AddAsync(driveDetails)).Wait();
                }
                else
                {
                    Task.Run(() => graphClient.Me.Drive.Items[driveItem.Id].Children.Request().AddAsync(driveDetails)).Wait();
                }

            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }

        /// <summary>
        /// Create folder in SharePoint
        /// </summary>
        /// <param name="name"></param>
        /// <param name="drive"></param>
        /// <param name="driveItem"></param>
        public void CreateFolderSharePoint(string name,Drive drive, DriveItem driveItem = null)
        {
            DriveItem driveDetails = new DriveItem
            {
                Name = name,
                Folder = new Microsoft.Graph.Folder
                {
                }
            };

            try
            {
                if (driveItem == null)
                {
                    // Same request shape as CreateFolderOneDrive, addressed to a site drive's root
                    // or to the given folder.
                    Task.Run(() => graphClient.Drives[drive.Id].Items["root"].Children.Request().AddAsync(driveDetails)).Wait();
                }
                else
                {
                    Task.Run(() => graphClient.Drives[drive.Id].Items[driveItem.Id].Children.Request().AddAsync(driveDetails)).Wait();
                }

            }
            catch (Exception e)
            {
                throw new Exception("GenericError");
            }
        }
    }
}
