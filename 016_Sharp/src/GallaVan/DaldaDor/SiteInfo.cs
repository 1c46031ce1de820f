using Microsoft.Graph;

namespace GallaVan.DaldaDor
{
    /// <summary>
    /// Site information to be stored
    /// </summary>
    public class SiteInfo
    {
        /// <summary>
        /// Starts empty, so ParentSiteName is never null unless null is passed in.
        /// </summary>
        private string parentSiteName = string.Empty;
        private Site site = null;

       
        /// <summary>
        /// Parameterized constructor 
        /// </summary>
        /// <param name="parentName"></param>
        /// <param name="siteData"></param>
        public SiteInfo(string parentName, Site siteData)
        {
            this.parentSiteName = parentName;
            // A null site is accepted here, but WebUrl and DisplayName then throw
            // NullReferenceException.
            this.site = siteData;
        }

        /// <summary>
        /// parent site name 
        /// </summary>
        public string ParentSiteName
        {
            get
            {
                return this.parentSiteName;
            }

            set
            {
                this.parentSiteName = value;
            }
        }

        /// <summary>
        /// Site information 
        /// </summary>
        public Site SiteData
        {
            get
            {
                return this.site;
            }

            set
            {
                this.site = value;
            }
        }

        /// <summary>
        /// Website URL.
        /// </summary>
        public string WebUrl
        {
            get
            {
                // Requires SiteData to be non-null.
                return this.site.WebUrl;
            }
        }

        /// <summary>
        /// Website name
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Requires SiteData to be non-null.
                return this.site.DisplayName;
            }
        }
    }
}
