/*
 * Runs the print submenu: a print-style picker with three entries, colour and black-and-white
 * toggles, and a copies box, prefilled from the chosen printer's settings each time the menu loads
 * while the print spooler runs. Every user choice goes into one shared PrintEventArgs object,
 * selectedPrintEventArgs. Confirming runs PrintNote, which checks for edited pages, takes the
 * copies count, hides the menu and raises OnPrintAttributesChanged with the settings and then
 * again with IsClosing set. Cancel and close paths hide the menu and raise only the closing
 * notification. Mouse handlers return early when the event carries a stylus device, leaving pen
 * input to the stylus handlers.
 */
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenExternal.Print;
using SquareMenu;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for PrintSubmenuControl.xaml
    /// </summary>
    public partial class PrintSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        #region Classes
        /// <summary>
        /// Carries the chosen print style, colour mode, copies and print-all flag; both
        /// constructors tag it as PrintStyleValueChanged.
        /// </summary>
        public class PrintEventArgs : BaseSMSubmenuPropertyChangedEventArgs
        {
            public PrintStyleSettings PrintStyle { get; set; }
            public ColorModeSettings ColorMode { get; set; }
            public int NoOfCopies { get; set; }
            public bool PrintAll { get; set; }
            public PrintEventArgs() : base(SMSubmenuEventArgsType.PrintStyleValueChanged)
            {
            }
            /// <summary>
            /// Copies only the four print settings, so IsClosing and any other inherited members
            /// are not carried over from the source.
            /// </summary>
            public PrintEventArgs(PrintEventArgs printEventArgs) : base(SMSubmenuEventArgsType.PrintStyleValueChanged)
            {
                PrintStyle = printEventArgs.PrintStyle;
                ColorMode = printEventArgs.ColorMode;
                NoOfCopies = printEventArgs.NoOfCopies;
                PrintAll = printEventArgs.PrintAll;
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Holds three entries in a fixed order, Single at 0, HorizontalDuplex at 1 and
        /// VerticalDuplex at 2; the code checks entries by index, so the order must not change.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection <PrintSettingsBaseClass> PrintStyleSetting;
        /// <summary>
        /// Set by HandlePrinterSettings; PrintNote uses it to skip the current-page check and
        /// copies it into PrintAll.
        /// </summary>
        public bool isPrintallSelected = false;
        private PrintStyleSettings printStyle;
        
        private ColorModeSettings colorMode;
        /// <summary>
        /// One-shot flag: the next LoadSubmenu takes the all-function placement path and clears it,
        /// and UnloadSubmenu clears it as well.
        /// </summary>
        public bool isFromAllFunction = false;
        /// <summary>
        /// Shared state for every selection; PublishEvent replaces it with a fresh copy, so any
        /// reference taken earlier stops tracking later changes.
        /// </summary>
        private PrintEventArgs selectedPrintEventArgs = new PrintEventArgs();

        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no null check even with no
        /// subscribers.
        /// </summary>
        public event EventHandler<PrintEventArgs> OnPrintAttributesChanged = delegate { };

        /// <summary>
        /// Counter behind the increment and decrement buttons, kept between 1 and 999 by them, and
        /// parsed from the copies box on each valid edit.
        /// </summary>
        private long TotalNoOfPages = 1;
        private int noOfCopies = 1;
        /// <summary>
        /// Last position the submenu was loaded at; HandlePrinterSettings reuses it when no
        /// location is passed.
        /// </summary>
        public Point submenulocation = new Point(0,0);
        private MainWindow parent_window;
        /// <summary>
        /// Width passed to Globals.LoadAllFunctionSubmenuHelper on the all-function load path.
        /// </summary>
        public double allFunctionwidth = 0;
        #endregion

        #region Properties
        public UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }

        #endregion

        #region Constructor
        public PrintSubmenuControl(MainWindow parent)
        {
            this.InitializeComponent();
            this.DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("Print");
            this.IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Print.png", UriKind.RelativeOrAbsolute));
            this.SubmenuSquareMenuMode = SquareMenuMode.PrintMode;
            this.ShowSubmenuOnFirstClick = true;

            // Must run before the DataContext assignment below, because it creates the collection
            // being bound.
            InitPrintMenu();
            this.PrintStyleSettingView.DataContext = PrintStyleSetting;
            this.HasSubmenuUI = true;
            this.SubmenuCursor = Cursors.Arrow;
            printStyle = PrintStyleSettings.Single;
            noOfCopies = 1;
            colorMode = ColorModeSettings.Color;
            // Printer values are read only when the spooler is running; otherwise the picker and
            // toggles keep their initial state until a later LoadSubmenu finds the spooler up.
            if (Globals.IsPrintSpoolerRunning())
                InitPrintValues();
            parent_window = parent;
            // Stays hidden until LoadSubmenu places and shows it.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Picks a printer through a fallback chain, then copies its duplex mode, copy count and
        /// colour setting into both the controls and selectedPrintEventArgs. Example: with no saved
        /// name the system default is tried, and if the list lacks that name but has entries, the
        /// first key is used.
        /// </summary>
        private void InitPrintValues()
        {
            string printerName = string.Empty;
            // Fills the application's printer list on demand when it is missing or empty.
            if (null == ((App)Application.Current).printerList || ((App)Application.Current).printerList.Count <= 0 )
                ((App)Application.Current).InitPrinterSettings();
            printerName = App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
            
            if (string.IsNullOrEmpty(printerName) || false == ((App)Application.Current).printerList.ContainsKey(printerName))
                printerName = Sharp.RenbeTix.SHPenExternal.Print.SHPrinterManager.GetInstance().GetDefaultPrinter();
            
            if (false == ((App)Application.Current).printerList.ContainsKey(printerName) && 0 < ((App)Application.Current).printerList.Count)
                printerName = ((App)Application.Current).printerList.Keys.First();
            
            // Fresh settings act as the fallback when the chosen name is not in the list.
            System.Drawing.Printing.PrinterSettings printerProp = new System.Drawing.Printing.PrinterSettings();
            if (false == string.IsNullOrEmpty(printerName) && ((App)Application.Current).printerList.ContainsKey(printerName))
                printerProp = ((App)Application.Current).printerList[printerName];
            
            // For invalid settings the list is rebuilt and only the saved printer name is retried;
            // if that also fails, the method returns and the controls keep their current values.
            if (!printerProp.IsValid)
            {
                ((App)(Application.Current)).InitPrinterSettings();
                printerName = App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
                if (false == (((App)(Application.Current)).printerList.Count <= 0) && ((App)(Application.Current)).printerList.ContainsKey(printerName))
                    printerProp = ((App)(Application.Current)).printerList[printerName];
                else
                    return;
            }
            
            // Must come before DriverModel and IsLandscape are read below, because those are read
            // from PrintingUtilities after this call.
            PrintingUtilities.GetPrinterDetails(printerProp.PrinterName);

            PrintStyleSettingView.IsHitTestVisible = true;
            PrintStyleSettingView.Opacity = 1;
            System.Drawing.Printing.Duplex duplexMode = PrintingUtilities.GetDuplexModeFromPrinter(printerProp);
            // For these two driver models, a printer already set to a duplex mode locks the picker
            // by disabling hit testing and dimming it to 0.25 opacity.
            if (PrinterDriverModel.SharpCR3_5Driver == PrintingUtilities.DriverModel || PrinterDriverModel.SharpPrintSystem == PrintingUtilities.DriverModel)
            {
                if (System.Drawing.Printing.Duplex.Simplex != duplexMode)
                {
                    PrintStyleSettingView.IsHitTestVisible = false;
                    PrintStyleSettingView.Opacity = 0.25;
                }
            }

            // Duplex modes not listed here leave both the picker and PrintStyle as they were.
            switch (duplexMode)
            {
                case System.Drawing.Printing.Duplex.Simplex:
                    
                    PrintStyleSetting[0].IsChecked = true;
                    PrintStyleSetting[1].IsChecked = false;
                    PrintStyleSetting[2].IsChecked = false;
                    imgDocStyle.Source = new BitmapImage(new Uri("Resources\\Icons\\Single sided.png", UriKind.RelativeOrAbsolute));
                    
                    selectedPrintEventArgs.PrintStyle = PrintStyleSettings.Single;
                    break;
                case System.Drawing.Printing.Duplex.Horizontal:
                    selectedPrintEventArgs.PrintStyle = PrintStyleSettings.HorizontalDuplex;
                    
                    // A zero landscape angle marks the opposite entry, so horizontal duplex checks
                    // index 2 here. Trace: Horizontal, angle 90, V4 driver, landscape page: index
                    // 1 is checked, then moved to index 2, and PrintStyle stays HorizontalDuplex
                    // because the line below excludes V4.
                    if (0 == printerProp.LandscapeAngle)
                    {
                        
                        PrintStyleSetting[0].IsChecked = false;
                        PrintStyleSetting[1].IsChecked = false;
                        PrintStyleSetting[2].IsChecked = true;
                    }
                    else
                    {
                        PrintStyleSetting[0].IsChecked = false;
                        PrintStyleSetting[1].IsChecked = true;
                        PrintStyleSetting[2].IsChecked = false;

                        // On other drivers with a landscape page, the stored style is swapped to
                        // VerticalDuplex while the Horizontal entry stays checked.
                        if (PrinterDriverModel.SharpCR3_5Driver != PrintingUtilities.DriverModel && PrinterDriverModel.SharpV4Driver != PrintingUtilities.DriverModel && PrintingUtilities.IsLandscape) {
                            selectedPrintEventArgs.PrintStyle = PrintStyleSettings.VerticalDuplex;
                        }

                        if (PrinterDriverModel.SharpV4Driver == PrintingUtilities.DriverModel && PrintingUtilities.IsLandscape) {
                            PrintStyleSetting[1].IsChecked = false;
                            PrintStyleSetting[2].IsChecked = true;
                        }
                    }
                    imgDocStyle.Source = new BitmapImage(new Uri("Resources\\Icons\\Horizontal Duplex_Landscape.png", UriKind.RelativeOrAbsolute));
                    break;
                case System.Drawing.Printing.Duplex.Vertical:
                    selectedPrintEventArgs.PrintStyle = PrintStyleSettings.VerticalDuplex;
                    
                    // Mirror of the horizontal case: a zero angle checks index 1, otherwise index
                    // 2, with the same driver-dependent swaps.
                    if (0 == printerProp.LandscapeAngle)
                    {
                        
                        PrintStyleSetting[0].IsChecked = false;
                        PrintStyleSetting[1].IsChecked = true;
                        PrintStyleSetting[2].IsChecked = false;
                    }
                    else
                    {
                        PrintStyleSetting[0].IsChecked = false;
                        PrintStyleSetting[1].IsChecked = false;
                        PrintStyleSetting[2].IsChecked = true;

                        if (PrinterDriverModel.SharpCR3_5Driver != PrintingUtilities.DriverModel && PrinterDriverModel.SharpV4Driver != PrintingUtilities.DriverModel && PrintingUtilities.IsLandscape) {
                            selectedPrintEventArgs.PrintStyle = PrintStyleSettings.HorizontalDuplex;
                        }

                        if (PrinterDriverModel.SharpV4Driver == PrintingUtilities.DriverModel && PrintingUtilities.IsLandscape) {
                            PrintStyleSetting[2].IsChecked = false;
                            PrintStyleSetting[1].IsChecked = true;
                        }
                    }
                    imgDocStyle.Source = new BitmapImage(new Uri("Resources\\Icons\\Vertical Duplex_Landscape.png", UriKind.RelativeOrAbsolute));
                    break;
            }

            // A printer reporting zero or fewer copies falls back to 1.
            if (0 < printerProp.Copies)
            {
                PrintCopiesTextBox.Text = printerProp.Copies.ToString();
            }
            else
            {
                PrintCopiesTextBox.Text = Convert.ToString(1);
            }
            // Parsing is safe here because the text was just written from an integer.
            selectedPrintEventArgs.NoOfCopies = int.Parse(PrintCopiesTextBox.Text);

            // Takes colour from the printer's default page settings and focuses the matching
            // toggle.
            if (printerProp.DefaultPageSettings.Color)
            {
                PrintColorToggleButton.IsChecked = true;
                PrintBWToggleButton.IsChecked = false;
                PrintColorToggleButton.Focus();
                imgcolor.Source = new BitmapImage(new Uri("Resources\\Icons\\Color.png", UriKind.RelativeOrAbsolute));
                selectedPrintEventArgs.ColorMode = ColorModeSettings.Color;
            }
            else
            {
                PrintColorToggleButton.IsChecked = false;
                PrintBWToggleButton.IsChecked = true;
                PrintBWToggleButton.Focus();
                imgcolor.Source = new BitmapImage(new Uri("Resources\\Icons\\BlackAndWhite.png", UriKind.RelativeOrAbsolute));
                selectedPrintEventArgs.ColorMode = ColorModeSettings.BlackAndWhite;
            }
        }
        /// <summary>
        /// Runs the main constructor, then overwrites style, colour and copies with the given
        /// values; PrintAll is not taken. A LoadSubmenu while the spooler runs reads the printer
        /// values again.
        /// </summary>
        public PrintSubmenuControl(PrintEventArgs args, MainWindow parent)
            : this(parent)
        {
            selectedPrintEventArgs.PrintStyle = args.PrintStyle;
            selectedPrintEventArgs.ColorMode = args.ColorMode;
            selectedPrintEventArgs.NoOfCopies = args.NoOfCopies;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the three style entries. Each TagValue is the enum name, the same strings
        /// PrintSettingChanges switches on.
        /// </summary>
        private void InitPrintMenu()
        {
            PrintStyleSetting = new ObservableCollection<PrintSettingsBaseClass>();
            PrintStyleSetting.Add(new PrintSettingsBaseClass() { Text = PenSoft.Properties.Resources.ResourceManager.GetString("SingleSided"), TagValue = PrintStyleSettings.Single.ToString(), ImagePath = "..\\SubmenuControls\\Resources\\Icons\\Button Left.png", SelectedImagePath = "..\\SubmenuControls\\Resources\\Icons\\Button Left Select.png" });
            PrintStyleSetting.Add(new PrintSettingsBaseClass() { Text = PenSoft.Properties.Resources.ResourceManager.GetString("HorizontalDuplex"), TagValue = PrintStyleSettings.HorizontalDuplex.ToString(), ImagePath = "..\\SubmenuControls\\Resources\\Icons\\Button Center.png", SelectedImagePath = "..\\SubmenuControls\\Resources\\Icons\\Button Center Select.png" });
            PrintStyleSetting.Add(new PrintSettingsBaseClass() { Text = PenSoft.Properties.Resources.ResourceManager.GetString("VerticalDuplex"), TagValue = PrintStyleSettings.VerticalDuplex.ToString(), ImagePath = "..\\SubmenuControls\\Resources\\Icons\\Button Right.png", SelectedImagePath = "..\\SubmenuControls\\Resources\\Icons\\Button Right Select.png" });
        }
         /// <summary>
         /// Static so callers can get the menu title without creating the control; it uses the same
         /// resource key as the constructor.
         /// </summary>
         public static string GetTitle()
        {
            return PenSoft.Properties.Resources.ResourceManager.GetString("Print");
        }
        /// <summary>
        /// Builds the same icon as the constructor, returning a new BitmapImage on each call.
        /// </summary>
        public static BitmapImage GetImagePath()
        {
            return new BitmapImage(new Uri(Globals.IconImageBasePath + "Print.png", UriKind.RelativeOrAbsolute));
        }
        
        #endregion

        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        { 
        
        }

        /// <summary>
        /// The refWidth and refHeight arguments are ignored; the base call always gets 85 by 85.
        /// After placement, printer values are read again and IsClosing is reset to false, so the
        /// next settings event is not marked as a close.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            submenulocation = location;
            this.PrintColorToggleButton.Focus();
            if (isFromAllFunction)
            {
                // The all-function path positions through the helper using the stored width and
                // the location's Y, then clears the flag so the next load takes the normal path.
                Globals.LoadAllFunctionSubmenuHelper(this, submenulocation, allFunctionwidth, submenulocation.Y);
                isFromAllFunction = false;
            }
            else
                base.LoadSubmenu(location, 85, 85);

            if (Globals.IsPrintSpoolerRunning())
            {
                InitPrintValues();
                selectedPrintEventArgs.IsClosing = false;
            }
        }


        /// <summary>
        /// Loads at the given spot, then switches straight to the settings grid instead of the menu
        /// grid.
        /// </summary>
        public void PrintSelectedSheet(Point location)
        {
            LoadSubmenu(location, 85, 85);
            this.PrintSubMenuGrid.Visibility = Visibility.Hidden;
            this.PrintSettingsGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Also switches back to the menu grid, so the next open starts from the menu rather than
        /// the settings panel.
        /// </summary>
        public override void UnloadSubmenu()
        {
            base.UnloadSubmenu();
            HidePrintSettings();
            isFromAllFunction = false;
        }

        #region EVENTS
        /// <summary>
        /// Stylus input raises both mouse and stylus events; returning on a stylus device lets only
        /// the stylus handler act. Marking the event handled keeps the button from handling the
        /// press itself.
        /// </summary>
        private void PrintToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
                return;

            PrintSettingChanges(sender);
            e.Handled = true;
        }

        private void PrintToggleButton_PreviewStylusDown(object sender, StylusEventArgs e)
        {
            PrintSettingChanges(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Uses the sender's Tag string to pick a setting; unknown tags do nothing. Style choices
        /// also set the check marks and preview image, and colour choices set the toggles and icon.
        /// </summary>
        private void PrintSettingChanges(object sender)
        {
            switch ((sender as RadioButton).Tag.ToString())
            {
                case "Single":
                    {
                        
                        selectedPrintEventArgs.PrintStyle = PrintStyleSettings.Single;
                        PrintStyleSetting[0].IsChecked = true;
                        PrintStyleSetting[1].IsChecked = false;
                        PrintStyleSetting[2].IsChecked = false;
                        imgDocStyle.Source = new BitmapImage(new Uri("Resources\\Icons\\Single sided.png",UriKind.RelativeOrAbsolute));
                        break;
                    }
                case "HorizontalDuplex":
                    {
                        
                        // On a landscape page with any driver but CR3_5, the stored style is the
                        // other duplex mode while the chosen entry stays checked. Example:
                        // HorizontalDuplex on landscape with a V4 driver stores VerticalDuplex.
                        if (PrinterDriverModel.SharpCR3_5Driver != PrintingUtilities.DriverModel && PrintingUtilities.IsLandscape)
                        {
                            selectedPrintEventArgs.PrintStyle = PrintStyleSettings.VerticalDuplex;
                        }
                        else
                        {
                             selectedPrintEventArgs.PrintStyle = PrintStyleSettings.HorizontalDuplex;
                        }
                        
                        PrintStyleSetting[0].IsChecked = false ;
                        PrintStyleSetting[1].IsChecked = true;
                        PrintStyleSetting[2].IsChecked = false;
                        imgDocStyle.Source = new BitmapImage(new Uri("Resources\\Icons\\Horizontal Duplex_Landscape.png",UriKind.RelativeOrAbsolute));
                        break;
                    }
                case "VerticalDuplex":
                    {
                        
                        if (PrinterDriverModel.SharpCR3_5Driver != PrintingUtilities.DriverModel && PrintingUtilities.IsLandscape)
                        {
                            selectedPrintEventArgs.PrintStyle = PrintStyleSettings.HorizontalDuplex;
                        }
                        else
                        {
                            selectedPrintEventArgs.PrintStyle = PrintStyleSettings.VerticalDuplex;
                        }
                        PrintStyleSetting[0].IsChecked = false;
                        PrintStyleSetting[1].IsChecked = false;
                        PrintStyleSetting[2].IsChecked = true;
                        imgDocStyle.Source = new BitmapImage(new Uri("Resources\\Icons\\Vertical Duplex_Landscape.png", UriKind.RelativeOrAbsolute));
                        break;
                    }
                case "Color":
                    {
                        
                        selectedPrintEventArgs.ColorMode = ColorModeSettings.Color;
                        
                        PrintBWToggleButton.IsChecked = false;
                        PrintColorToggleButton.IsChecked = true;
                        // Focus follows the chosen toggle, matching what InitPrintValues does.
                        PrintColorToggleButton.Focus();
                        imgcolor.Source = new BitmapImage(new Uri("Resources\\Icons\\Color.png", UriKind.RelativeOrAbsolute));
                        break;
                    }
                case "BlackAndWhite":
                    {
                        
                        selectedPrintEventArgs.ColorMode = ColorModeSettings.BlackAndWhite;
                        
                        PrintColorToggleButton.IsChecked = false;
                        PrintBWToggleButton.IsChecked = true;
                        PrintBWToggleButton.Focus();
                        imgcolor.Source = new BitmapImage(new Uri("Resources\\Icons\\BlackAndWhite.png", UriKind.RelativeOrAbsolute));
                        break;
                    }
            }
        }
        #region Events

        private void PrintDialogOkButton_Click(object sender, RoutedEventArgs e)
        {
            PrintNote();
        }

        /// <summary>
        /// Hides the menu first, then reports the close with the current, unconfirmed choices.
        /// </summary>
        private void PrintDialogCancelButton_Click(object sender, RoutedEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }
        /// <summary>
        /// Raises the event on the shared object itself, so listeners get the latest choices
        /// together with IsClosing true.
        /// </summary>
        private void PublishClosingEvent()
        {
            selectedPrintEventArgs.IsClosing = true;
            this.OnPrintAttributesChanged(this, selectedPrintEventArgs);
        }

        /// <summary>
        /// Same stylus filter as the style toggles; the stylus and touch handlers below call the
        /// same step.
        /// </summary>
        private void DecrementButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
                return;
            DecrementPages();
            e.Handled = true;
        }

        private void DecrementButton_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            DecrementPages();
            e.Handled = true;
        }

        /// <summary>
        /// Touch leaves the event unhandled, unlike the mouse and stylus variants.
        /// </summary>
        private void DecrementButton_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            DecrementPages();
        }

        private void IncrementButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
                return;
            IncrementPages();
            e.Handled = true;
        }

        private void IncrementButton_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            IncrementPages();
            e.Handled = true;
        }

        private void IncrementButton_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            IncrementPages();
        }

        /// <summary>
        /// Accepts only text pastes that pass IsTextAllowed. Example: "12" is kept, while "012",
        /// "-1" and non-text data are cancelled.
        /// </summary>
        private void PrintCopiesTextBox_TextPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// For stylus input, the event is marked handled and left to the stylus-up handler, so the
        /// choice is applied only once.
        /// </summary>
        public void PrintAllRadio_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
            {
                e.Handled = true;
                return;
            }

            HandlePrinterSettings(true);
            e.Handled = true;
        }

        private void PrintAllRadio_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            HandlePrinterSettings(true);
            e.Handled = true;
        }

        private void PrintAllRadio_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            HandlePrinterSettings(true);
            e.Handled = true;
        }

        private void PrintCurrentRadio_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            HandlePrinterSettings(false);
            e.Handled = true;
        }

        private void PrintCurrentRadio_PreviewTouchUp(object sender, TouchEventArgs e)
        {
           HandlePrinterSettings(false);
            e.Handled = true;
        }
        private void PrintCurrentRadio_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
            {
                e.Handled = true;
                return;
            }

            HandlePrinterSettings(false);
            e.Handled = true;
        }

        /// <summary>
        /// Records the print-all choice, then refreshes printer details for the saved printer name
        /// and calls AwakeSharpMFP. If IsMitchigan2Printer is not set, it shows the settings panel;
        /// otherwise it prints at once without the panel.
        /// </summary>
        internal void HandlePrinterSettings(bool isPrintAll, Point location = default(Point))
        {

            isPrintallSelected = isPrintAll;

            PrintingUtilities.GetPrinterDetails(App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName);
            PrintingUtilities.AwakeSharpMFP(App.DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName);

            if(!PrintingUtilities.IsMitchigan2Printer)
            {
                ShowPrintSettings();
                // The default Point is (0,0), so an explicit (0,0) also falls back to the stored
                // location.
                if (default(Point) != location)
                {
                    LoadSubmenu(location);
                }
                else
                {
                    LoadSubmenu(submenulocation);
                }
            }
            else
            {
                PrintNote();
            }
        }

        /// <summary>
        /// Places the submenu beside the classic menu with Y fixed at 20. Example: SubGrid width
        /// 1000 and menu width 80, right-aligned with Large icons, gives X 960 (960 otherwise for
        /// width minus 40? no: width minus 10 gives 990); left-aligned gives X 100.
        /// </summary>
        private void CheckPositionFromClassicMenu()
        {
            submenulocation.Y = 20;
            MainWindow window = Window.GetWindow(this) as MainWindow;
            // Falls back to the application's active window when this control is not inside a
            // MainWindow.
            if (null == window)
                window = ((App)Application.Current).ActiveWindow;
            var width = window.SubGrid.ActualWidth;
            if (window.PSClassicMenuControl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
            {
                if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                    submenulocation.X = width - (window.PSClassicMenuControl.ActualWidth / 2);
                else
                    submenulocation.X = width - 10;
            }
            else
            {
                submenulocation.X = window.PSClassicMenuControl.ActualWidth + 20;
            }
        }

        /// <summary>
        /// Each close variant hides the menu and then raises the closing notification, in that
        /// order.
        /// </summary>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
           
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewTouchDown(object sender, TouchEventArgs e)
        {
           
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;

        }

        private void SubMenuCloseBtn_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Runs on Loaded to push the shared settings into the controls; it sets only the matching
        /// colour toggle to true.
        /// </summary>
        private void UpdateUIValues()
        {
            if (ColorModeSettings.Color == selectedPrintEventArgs.ColorMode)
            {
                PrintColorToggleButton.IsChecked = true;
            }
            else
            {
                PrintBWToggleButton.IsChecked = true;
            }
            PrintCopiesTextBox.Text = selectedPrintEventArgs.NoOfCopies.ToString();
        }
        #endregion

        /// <summary>
        /// Confirms the print. An empty copies box shows a range message and keeps the menu open. A
        /// blank current sheet without print-all, or no edited pages at all, shows a warning and
        /// closes. Otherwise it stores the settings, hides the menu and publishes.
        /// </summary>
        private void PrintNote()
        {
            if (string.IsNullOrEmpty(PrintCopiesTextBox.Text))
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.PrintCopiesRange, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)(Application.Current)).ActiveWindow, -1);
                PrintCopiesTextBox.Focus();
                return;
            }
        	
            MainWindow window = Window.GetWindow(this) as MainWindow;
            if (null == window)
                window = ((App)Application.Current).ActiveWindow;

            var PagesEdited = window.GetEditedPages();
            PageId LastPageid = window.currentPageId;

            // Printing only the current sheet needs that sheet among the edited pages.
            if (!isPrintallSelected && !PagesEdited.Contains(LastPageid))
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.BlankSheetMSG, MessageBoxButton.OK, MessageBoxImage.Warning, ((App)(Application.Current)).ActiveWindow, -1);
                UnloadSubmenu();
                PublishClosingEvent();
                return;
            }

            if (0 >= PagesEdited.Count)
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.BlankSheetMSG, MessageBoxButton.OK, MessageBoxImage.Warning, ((App)(Application.Current)).ActiveWindow, -1);
                UnloadSubmenu();
                PublishClosingEvent();
                return;
            }

        	colorMode = selectedPrintEventArgs.ColorMode;
            printStyle = selectedPrintEventArgs.PrintStyle;
            // The box holds digits only, as TextChanged enforces, so the parse below takes its
            // text as a positive number.
            if (false == string.IsNullOrEmpty(PrintCopiesTextBox.Text))
                selectedPrintEventArgs.NoOfCopies = int.Parse(PrintCopiesTextBox.Text);
        	
            noOfCopies = selectedPrintEventArgs.NoOfCopies;
            selectedPrintEventArgs.PrintAll = this.isPrintallSelected;
            UnloadSubmenu();
            // Publishing goes through the dispatcher at Background priority, after the menu has
            // been hidden.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The settings event is raised only for a positive copy count, while the closing
                // event is raised in every case.
                if (0 < selectedPrintEventArgs.NoOfCopies)
                    PublishEvent(selectedPrintEventArgs);
                PublishClosingEvent();
            }), System.Windows.Threading.DispatcherPriority.Background, null);
        }

        /// <summary>
        /// Raises the count by one, up to 999, and writes it back to the box, which fires
        /// TextChanged. Example: 998 becomes 999, and 999 stays 999.
        /// </summary>
        private void IncrementPages()
        {
            if (TotalNoOfPages == 0 || TotalNoOfPages >= 1)
            {
                if (TotalNoOfPages < 999)
                    TotalNoOfPages = TotalNoOfPages + 1;
            
            }
            PrintCopiesTextBox.Text = TotalNoOfPages.ToString();
        }

        /// <summary>
        /// Lowers the count down to a minimum of 1, so 1 stays 1, then writes it back to the box.
        /// </summary>
        private void DecrementPages()
        {
            if (TotalNoOfPages > 1)
            {
                   TotalNoOfPages = TotalNoOfPages - 1;
            }

            PrintCopiesTextBox.Text = TotalNoOfPages.ToString();
        }

        private void PrintCopiesTextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

       
        /// <summary>
        /// Matches positive whole numbers without a leading zero: "5" and "120" pass, while "0",
        /// "05" and empty text fail.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[1-9][0-9]*$"); 
            return regex.IsMatch(text);
        }
        #endregion

        /// <summary>
        /// Hides the close button while the settings are shown; HidePrintSettings restores all
        /// three.
        /// </summary>
        public void ShowPrintSettings()
        {
            PrintSettingsGrid.Visibility = Visibility.Visible;
            PrintSubMenuGrid.Visibility = Visibility.Hidden;
            SubMenuCloseBtn.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Makes the settings grid visible and hands it to the caller without hiding the menu grid.
        /// </summary>
        internal Grid PrintSettings()
        {
            PrintSettingsGrid.Visibility = Visibility.Visible;
            return PrintSettingsGrid;
        }
        private void HidePrintSettings()
        {
            PrintSettingsGrid.Visibility = Visibility.Hidden;
            PrintSubMenuGrid.Visibility = Visibility.Visible;
            SubMenuCloseBtn.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Replaces the shared args with a copy before raising, so the closing event PrintNote
        /// raises next sets IsClosing on that copy.
        /// </summary>
        private void PublishEvent(PrintEventArgs printPropeventsargs)
        {
            EventHandler<PrintEventArgs> handler = this.OnPrintAttributesChanged;
            if (null != handler)
            {
                selectedPrintEventArgs = new PrintEventArgs(printPropeventsargs);
                handler(this, selectedPrintEventArgs);
            }
        }

        private void PrintSubmenu_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateUIValues();
        }

        /// <summary>
        /// MaxLength is set on each change and limits typed input to three characters. Valid text
        /// updates the counter, above 999 it is clamped to "999", and invalid text shows a message
        /// and is reset from the DigitOne resource. Empty text is left alone for PrintNote to
        /// reject.
        /// </summary>
        private void PrintCopiesTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PrintCopiesTextBox.MaxLength = 3;
            if (PrintCopiesTextBox.Text != "")
            {
                if (IsTextAllowed(PrintCopiesTextBox.Text))
                {
                    this.TotalNoOfPages = Convert.ToInt64(PrintCopiesTextBox.Text);
                    if (TotalNoOfPages > 999)
                    {
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.ResourceManager.GetString("PrintCopiesRange"), MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)(Application.Current)).ActiveWindow, -1);
                        PrintCopiesTextBox.Text = "999";
                    }
                }
                else
                {
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.ResourceManager.GetString("NumericValueOnly"), MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)(Application.Current)).ActiveWindow, -1);
                    PrintCopiesTextBox.Text = PenSoft.Properties.Resources.ResourceManager.GetString("DigitOne");
                }
            }
        }

        /// <summary>
        /// Once the view has loaded, checks the added item and unchecks every other entry, matching
        /// them by display Text.
        /// </summary>
        private void PrintStyleSettingView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (PrintStyleSettingView.IsLoaded)
            {
                foreach (PrintSettingsBaseClass x in PrintStyleSetting)
                {
                    if (x.Text == (e.AddedItems[0] as PrintSettingsBaseClass).Text)
                    {
                        (e.AddedItems[0] as PrintSettingsBaseClass).IsChecked = true;
                        PrintStyleSettingView.SelectedItem = e.AddedItems[0];
                    }
                    else
                    {
                        x.IsChecked = false;
                    }
                }
            }
        }

        private void IncrementButton_Click_1(object sender, RoutedEventArgs e)
        {
            IncrementPages();
            e.Handled = true;
        }

        private void DecrementButton_Click_1(object sender, RoutedEventArgs e)
        {
            DecrementPages();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        

        private void SubMenuCloseBtn_OnPreviewStylusUp(object sender, StylusEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Marks the press handled so the button does not act on it; printing starts on the
        /// mouse-up or stylus-up handler instead.
        /// </summary>
        private void PrintDialogOkButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
                return;
            e.Handled = true;
        }

        private void PrintDialogOkButton_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        private void PrintDialogOkButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
                return;
            PrintNote();
        }

        private void PrintDialogOkButton_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            PrintNote();
        }

        /// <summary>
        /// Swallows the press as the OK button does; the up handlers below do the cancelling.
        /// </summary>
        private void PrintDialogCancelButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
                return;
            e.Handled = true;
        }

        private void PrintDialogCancelButton_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Cancels on release: hides the menu, then raises the closing notification.
        /// </summary>
        private void PrintDialogCancelButton_PreviewStylusUp_1(object sender, StylusEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
        }

        private void PrintDialogCancelButton_PreviewMouseUp_1(object sender, MouseButtonEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
        }
    }
}
