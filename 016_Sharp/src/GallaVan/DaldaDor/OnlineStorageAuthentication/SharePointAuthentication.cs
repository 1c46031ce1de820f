using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;
using Sharp.CustomDialog;
using Sharp.CustomDialog.GallaVanUtility;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    /// <summary>
    /// SharePoint sign-in and the Graph calls on its sites, drives and items. The site chosen in the
    /// site dialog (or the signed-in site) becomes SelectedSite, the one the storage lists.
    /// </summary>
    public class SharePointAuthentication : BaseAuthentication
    {
        private readonly CloudConnectHelper helper = CloudConnectHelper.GetInstance();

        public SharePointAuthentication()
        {
            secretFolder = "GallaVan";
            secretFileName = "SharePoint.dat";
        }

        /// <summary>
        /// Asks for the site, signs in to Microsoft, and lets the user pick one of the site's
        /// subsites; without a pick the site itself is used.
        /// </summary>
        public override AuthenticationResult Authenticate()
        {
            Initialize();
            AuthenticationResult result = LaunchAuthenticationWindow();
            // After "Sign out" the window has already run a whole new sign-in, which chose the site.
            if (result != AuthenticationResult.SUCCESS || SelectedSite != null)
                return result;
            if (!helper.Authenticate())
                return AuthenticationResult.FAILURE;

            Site site;
            try
            {
                site = string.IsNullOrEmpty(logininfo.SiteUrl) ? helper.GetRoot() : helper.GetSitebyUrl(ToSiteKey(logininfo.SiteUrl));
            }
            catch (Exception e)
            {
                return e.Message == "User Cancelled Process" ? AuthenticationResult.CANCEL : AuthenticationResult.WRONGSITEURL;
            }
            if (site == null)
                return AuthenticationResult.WRONGSITEURL;
            Globals.SiteUrl = site.WebUrl;

            List<Site> subSites = GetSites(site).ToList();
            Site chosen = null;
            if (subSites.Count > 0)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var dialog = new SiteSelectiondialog(subSites);
                    dialog.ShowDialog();
                    if (dialog.CloseResult == System.Windows.Forms.DialogResult.OK)
                        chosen = Utility.SharePointSelectedSite;
                }));
            }
            // The storage lists this instance's site; the file view shows paths from the shared one.
            SelectedSite = Utility.SharePointSelectedSite = chosen ?? site;

            // Kept so that the sign-in window can show who is signed in and offer to sign out.
            try
            {
                logininfo.UserName = helper.GetCurrentUser();
                logininfo.SiteUrl = SelectedSite.WebUrl;
                SaveCredentials();
            }
            catch (Exception)
            { }
            return AuthenticationResult.SUCCESS;
        }

        /// <summary>
        /// Drops the Microsoft sign-in and the chosen site as well as the stored details, then
        /// signs in again.
        /// </summary>
        public override AuthenticationResult SignOut()
        {
            helper.SignOut();
            SelectedSite = Utility.SharePointSelectedSite = null;
            return base.SignOut();
        }

        /// <summary>
        /// Graph addresses a site by "host:/path"; "https://contoso.sharepoint.com/sites/team" gives
        /// "contoso.sharepoint.com:/sites/team".
        /// </summary>
        private static string ToSiteKey(string siteUrl)
        {
            Uri uri;
            if (!Uri.TryCreate(siteUrl.Trim(), UriKind.Absolute, out uri))
                return siteUrl;
            string path = uri.AbsolutePath.TrimEnd('/');
            return string.IsNullOrEmpty(path) ? uri.Host : uri.Host + ":" + path;
        }

        public Site GetRootSite()
        {
            return helper.GetRoot();
        }

        public IEnumerable<Site> GetSites(Site site)
        {
            return helper.GetSiteCollection(site);
        }

        public IEnumerable<Drive> GetFolderCollection(Site site)
        {
            return helper.GetFolders(site);
        }

        public IEnumerable<DriveItem> GetFoldersAndFiles(Drive drive, DriveItem driveItem = null)
        {
            return helper.GetFoldersAndFiles(drive, driveItem);
        }

        public bool UploadFile(Drive drive, string filePath, int refLinkType, ref string referenceLink, DriveItem driveItem = null)
        {
            return helper.UploadFile(drive, filePath, refLinkType, ref referenceLink, driveItem);
        }

        public bool Downloadfile(Drive drive, string id, string fileName)
        {
            return helper.DownloadFile(drive, id, fileName);
        }

        public void CreateFolder(string name, Drive drive, DriveItem driveItem)
        {
            helper.CreateFolderSharePoint(name, drive, driveItem);
        }
    }
}
