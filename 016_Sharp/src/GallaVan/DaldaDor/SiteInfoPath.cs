/*
 * Holds the site path shown to the user and raises PropertyChanged whenever it is set, so a bound
 * WPF element refreshes with each new value.
 */
namespace GallaVan.DaldaDor
{
    using System.ComponentModel;

    public class SiteInfoPath : INotifyPropertyChanged
    {
        #region Member variables

        /// <summary>
        /// Starts as "root", so a bound label shows that text before any site has been chosen.
        /// </summary>
        private string displayDefaultSiteUrl = "root";
        #endregion

        #region Properties

        public string SelectedSiteUrl
        {
            get
            {
                return displayDefaultSiteUrl;
            }
            set
            {
                displayDefaultSiteUrl = value;
                this.NotifyOnPropertyChanged("SelectedSiteUrl");
            }
        }
        #endregion

        #region NotifyPropertyChnaged      
        protected void NotifyOnPropertyChanged(string property)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
