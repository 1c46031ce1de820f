/*
 * Lets the user browse SharePoint sites level by level and pick one, with the OK or Cancel choice
 * kept in CloseResult. Each list of sites is wrapped in SiteInfo entries and cached in
 * collectionOfSiteInfo under its parent URL, and the first list defines homeSiteUrl. Selecting an
 * entry fetches its child sites, caches them and shows them. Back and Home go up by trimming the
 * last URL segment and reloading a cached list. The current choice is kept in
 * Utility.SharePointSelectedSite and shown on a path label through SiteInfoPath, with homeSiteUrl
 * displayed as "root".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Graph;
using Sharp.CustomDialog;
using Sharp.CustomDialog.GallaVanUtility;
using GallaVan.DaldaDor.OnlineStorageAuthentication;


namespace GallaVan.DaldaDor
{
    public partial class SiteSelectiondialog : Window
    {
        #region Member variables
        private const string ROOT = "root";
        private SharePointAuthentication sharePointAuthentication = new SharePointAuthentication();
        /// <summary>
        /// Cache of displayed lists keyed by parent web URL. Back and Home only reload from it, so
        /// a level must have been loaded once before it can be returned to.
        /// </summary>
        private Dictionary<string, ObservableCollection<SiteInfo>> collectionOfSiteInfo = new Dictionary<string, ObservableCollection<SiteInfo>>();
        private string homeSiteUrl = string.Empty;
        private SiteInfoPath sitePath = new SiteInfoPath();
        #endregion

        #region Properties

        /// <summary>
        /// Stays Cancel unless OK is clicked, so closing the window any other way reports Cancel.
        /// </summary>
        public System.Windows.Forms.DialogResult CloseResult { get; set; } = System.Windows.Forms.DialogResult.Cancel;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SiteSelectiondialog(IEnumerable<Site> lstSites)
        {
            InitializeComponent();

            lblrootPath.DataContext = this.sitePath;

            if (Utility.MoveOverlayBoardToFront)
            {
                Topmost = true;
                Utility.ActiveWindow.Owner.Topmost = true;
            }

            // Cleared so no earlier choice carries over; it stays null until the user selects a
            // site.
            Utility.SharePointSelectedSite = null;

            // Scales the designed size by the current scaling factor on each axis.
            this.Width = this.Width * Globals.GetCurrentScalingFactor().X;
            this.Height = this.Height * Globals.GetCurrentScalingFactor().Y;

            // No parent URL is passed, so the home URL is derived from the first site and the list
            // is cached under it.
            LoadSiteInfo(lstSites);

            // Load root site imformation
            LoadSiteCollection(homeSiteUrl);

            this.Loaded += SiteSelectiondialog_Loaded;
        }

        #endregion


        #region Events

        /// <summary>
        /// OKbtn click event
        /// </summary>
        private void OKbtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(System.Windows.Forms.DialogResult.OK);
        }

        /// <summary>
        /// Cancel click event
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(System.Windows.Forms.DialogResult.Cancel);
        }


        /// <summary>
        /// To close the dilog
        /// </summary>
        private void CloseWindow(System.Windows.Forms.DialogResult dialogResult)
        {
            CloseResult = dialogResult;
            this.Loaded -= SiteSelectiondialog_Loaded;
            this.Close();
        }
       

        /// <summary>
        /// On site selection
        /// </summary>
        private void lstview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var seletedSite = ((ListView)sender).SelectedItem as SiteInfo;
            // A null selection with removed items happens when the selection is cleared; the
            // removed entry is then used to go back to its parent's level.
            if (seletedSite == null && 0 < e.RemovedItems.Count)
            {
                LoadPreviousSite(e.RemovedItems[0] as SiteInfo);
                return;
            }
            else if (seletedSite == null)
            {
                return;
            }

            Utility.SharePointSelectedSite = seletedSite.SiteData;

            // Child sites of the chosen site. If there are none, the current list stays on screen
            // and only the selection and the path label change.
            var result = sharePointAuthentication.GetSites(seletedSite.SiteData);

            if (0 < result.Count())
            {
                // Caches the children under the chosen site's URL so Back and Home can find this
                // level again.
                LoadSiteInfo(result, seletedSite.WebUrl);

                // Load root site imformation
                LoadSiteCollection(seletedSite.WebUrl);
                
                SetVisibility(true);
            }
            SettingRootForHomeSiteUrl(Utility.SharePointSelectedSite.WebUrl);
        }


        /// <summary>
        /// On Back button click event
        /// </summary>
        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the current site's entry in its parent's cached list, so LoadPreviousSite
            // moves up to the list that contains it.
            var parentSiteUrl = GetParentSiteUrl(Utility.SharePointSelectedSite);
            // Got previous site information from parentsite to reach current site
            var previousSite = collectionOfSiteInfo[parentSiteUrl].ToList().Find(x => x.WebUrl.Equals(Utility.SharePointSelectedSite.WebUrl));
            LoadPreviousSite(previousSite);
        }


        /// <summary>
        /// On Home button click event
        /// </summary>
        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            // An entry built from homeSiteUrl with no site data, handed to LoadPreviousSite in the
            // same way as the entries that Back uses.
            LoadPreviousSite(new SiteInfo(this.homeSiteUrl, null));
        }


        /// <summary>
        /// On Dialog loaded event
        /// </summary>
        void SiteSelectiondialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers the dialog on the wide board, shifted by LeftMargin, only when both board
            // dimensions are non-zero.
            if (0d != Globals.WIDEBOARDWIDTH && 0d != Globals.WIDEBOARDHEIGHT)
            {
                this.Left = Globals.LeftMargin + ((Globals.WIDEBOARDWIDTH - this.Width) / 2);
                this.Top = (Globals.WIDEBOARDHEIGHT - this.Height) / 2;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Back and Home button visibility
        /// </summary>
        private void SetVisibility(bool visibilityStatus)
        {
            var status = visibilityStatus ? Visibility.Visible : Visibility.Collapsed;
            this.backButton.Visibility = status;
            this.homeButton.Visibility = status;
        }


        /// <summary>
        /// To get parent site
        /// </summary>
        private Site GetParentUrlSite(string parentwebUrl, string selectedwebUrl)
        {
            Site result = null;
            try
            {
                // Any exception, such as a missing cache key or no entry with a matching URL, is
                // swallowed and the method returns null.
                result = collectionOfSiteInfo[parentwebUrl].ToList().Find(x => x.WebUrl.Equals(selectedwebUrl)).SiteData;
            }
            catch { }
            return result;
        }


        /// <summary>
        /// Load site imformation of previous site
        /// </summary>
        private void LoadPreviousSite(SiteInfo previousSite)
        {
            // To check whether root site
            var parentSiteName = previousSite.ParentSiteName;
            // An entry whose parent is the home URL belongs to the top list, so no site stays
            // selected and Back and Home are hidden.
            if (this.homeSiteUrl.Equals(parentSiteName))
            {
                // If root site, back and home button hided
                Utility.SharePointSelectedSite = null;
                SetVisibility(false);
            }
            else
            {
                var lastNameLength = GetParentLastNameLength(parentSiteName); // To get lastname length
                // Example: parent "a/b/c" gives length 2 and grandparent "a/b"; the parent's Site
                // is then found in the grandparent's cached list.
                var gradParentUrl = GetParentSiteUrl(parentSiteName, lastNameLength); // Grand parent url
                Utility.SharePointSelectedSite = GetParentUrlSite(gradParentUrl, parentSiteName); // Backtracking to site ==> parent site
            }

            // load parent context
            LoadSiteCollection(parentSiteName);

            SettingRootForHomeSiteUrl(parentSiteName);
        }


        /// <summary>
        /// Load site information
        /// </summary>
        private void LoadSiteInfo(IEnumerable<Site> siteCollection, string parentSiteUrl = "")
        {
            var siteInfoList = new ObservableCollection<SiteInfo>();

            // Only a call without a parent URL and with at least one site sets homeSiteUrl; later
            // calls keep it.
            if (string.IsNullOrEmpty(parentSiteUrl) && 0 < siteCollection.Count())
            {
                parentSiteUrl = GetParentSiteUrl(siteCollection.FirstOrDefault());
                this.homeSiteUrl = parentSiteUrl;
            }

            foreach (var item in siteCollection)
            {
                siteInfoList.Add(new SiteInfo(parentSiteUrl, item));
            }
            // Indexer assignment replaces any earlier list under the same key, so revisiting a
            // site refreshes its children.
            collectionOfSiteInfo[parentSiteUrl] = siteInfoList;
        }


        /// <summary>
        /// To get parent url of site information
        /// </summary>
        private string GetParentSiteUrl(Site siteInfo)
        {
            return GetParentSiteUrl(siteInfo.WebUrl, GetParentLastNameLength(siteInfo.WebUrl));
        }


        /// <summary>
        /// To get grand parent url
        /// </summary>
        private string GetParentSiteUrl(string siteWebUrl, int displayNameLength)
        {
            // Removes everything from the last slash to the end, so "a/b/c" with length 2 becomes
            // "a/b". A URL without a slash gives index -1, and Remove then throws
            // ArgumentOutOfRangeException.
            var result = siteWebUrl.Remove(siteWebUrl.LastIndexOf("/"), displayNameLength);
            return result;
        }


        /// <summary>
        /// load site collection to listview via using sitewebUrl
        /// </summary>
        private void LoadSiteCollection(string siteUrl)
        {
            // An empty URL or one not in the cache leaves the list unchanged.
            if (!string.IsNullOrEmpty(siteUrl) && collectionOfSiteInfo.ContainsKey(siteUrl))
            {
                // The handler is detached while ItemsSource is swapped, so clearing the old
                // selection does not fire lstview_SelectionChanged and start another navigation.
                this.lstview.SelectionChanged -= lstview_SelectionChanged;
                this.lstview.ItemsSource = null;
                this.lstview.ItemsSource = collectionOfSiteInfo[siteUrl];
                this.lstview.SelectionChanged += lstview_SelectionChanged;
            }
        }


        /// <summary>
        /// To get previous site name
        /// </summary>
        private int GetParentLastNameLength(string webUrl)
        {
            var result = webUrl.Length;
            // Counts from the last slash to the end, slash included: "a/b/c" has length 5 and its
            // last slash at index 3, giving 2.
            return  result - webUrl.LastIndexOf("/");
        }
        

        /// <summary>
        /// Display Home Site Url path
        /// </summary>
        private void SettingRootForHomeSiteUrl(string siteUrlPath)
        {
            this.sitePath.SelectedSiteUrl = ReplaceHomeUrlPathWithRoot(siteUrlPath);
        }


        /// <summary>
        /// Replacing Home url with root
        /// </summary>
        private string ReplaceHomeUrlPathWithRoot(string urlPath)
        {
            // Replaces every occurrence of the home URL, so with home "a/b" the path "a/b/c"
            // becomes "root/c".
            return urlPath.Replace(this.homeSiteUrl, ROOT);
        }

        #endregion
    }
}
