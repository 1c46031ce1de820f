using Sharp.CustomDialog;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    /// <summary>
    /// What the sign-in window shows and fills in.
    /// </summary>
    public interface ILoginInfo
    {
        string GetSiteUrl();

        string GetUserName();

        string GetPasswordString();

        bool GetRememberPasswordValue();

        bool IsValid();
    }

    /// <summary>
    /// Sign-in details of one cloud storage. Saved as one line "site,user,remember".
    /// </summary>
    public class LoginInfo : ILoginInfo
    {
        public string SiteUrl { get; set; }

        public string UserName { get; set; }

        public string PasswordString { get; set; }

        public bool RememberPassword { get; set; }

        public DialogResult.StorageType StorageType { get; set; }

        public LoginInfo()
        {
            StorageType = DialogResult.StorageType.SharePointStorage;
        }

        public LoginInfo(string siteUrl, string userName, DialogResult.StorageType storageType, bool rememberPassword)
        {
            SiteUrl = siteUrl;
            UserName = userName;
            StorageType = storageType;
            RememberPassword = rememberPassword;
        }

        public string GetSiteUrl() { return SiteUrl; }

        public string GetUserName() { return UserName; }

        public string GetPasswordString() { return PasswordString; }

        public bool GetRememberPasswordValue() { return RememberPassword; }

        /// <summary>
        /// A user name is needed, and for SharePoint the site as well.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(UserName)
                && (StorageType != DialogResult.StorageType.SharePointStorage || !string.IsNullOrEmpty(SiteUrl));
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2}", SiteUrl, UserName, RememberPassword);
        }
    }

    /// <summary>
    /// A cloud sign-in: the site it chose and the call that signs in.
    /// </summary>
    public interface IAuthentication
    {
        Microsoft.Graph.Site SelectedSite { get; set; }

        BaseAuthentication.AuthenticationResult Authenticate();
    }

    /// <summary>
    /// The encrypted credential file.
    /// </summary>
    public interface IFileHelper
    {
        System.Collections.Generic.List<string> ConvertBinData(string filename);

        void Write(string fName, System.Collections.Generic.IEnumerable<LoginInfo> loginInfoList);
    }
}
