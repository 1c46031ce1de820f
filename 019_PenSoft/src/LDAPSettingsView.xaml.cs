/*
 * Code-behind for the LDAP settings control, which switches between two layouts by setting grid
 * column widths and row heights to zero or to star. The constructor shows only the first column.
 * ConvertSettings hides the first column, lets the second fill the space with its first search row
 * taking the height, resizes the control to 700 by 600 and hides the progress indicator. The other
 * methods toggle the fetching label and progress bar and the second search row.
 */
namespace PenSoft
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// LDAP Setting View.
    /// </summary>
    public partial class LDAPSettingsView : UserControl
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LDAPSettingsView" /> class.
        /// </summary>
        public LDAPSettingsView()
        {
            this.InitializeComponent();
            // A zero-width column keeps the second column out of view until ConvertSettings widens
            // it.
            this.grdMain.ColumnDefinitions[1].Width = new GridLength(0);
            this.btnsubFind.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Public method(s)

        /// <summary>
        /// When it gets Structured Search Result, it uses as conversion data.
        /// </summary>
        public void ConvertSettings()
        {
            this.Width = 700;
            this.Height = 600;
            this.grdMain.ColumnDefinitions[0].Width = new GridLength(0);
            this.grdMain.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            // Row 0 takes all remaining height and row 1 is collapsed to zero; DisplaySearchBox
            // later gives row 1 a star share.
            this.grdSearch.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            this.grdSearch.RowDefinitions[1].Height = new GridLength(0);

            this.CloseProgressBar();
        }

        public void LaunchProgressBar()
        {
            // Hidden, unlike Collapsed, keeps the label's and bar's layout space, so toggling them
            // does not shift the rest of the layout.
            this.lblFetching.Visibility = Visibility.Visible;
            this.prgBar.Visibility = Visibility.Visible;
        }

        public void CloseProgressBar()
        {
            this.lblFetching.Visibility = Visibility.Hidden;
            this.prgBar.Visibility = Visibility.Hidden;
        }

        public void DisplaySearchBox()
        {
            this.grdSearch.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
        }

        public void HideSearchBox()
        {
            this.grdSearch.RowDefinitions[1].Height = new GridLength(0);
        }
        #endregion
    }
}
