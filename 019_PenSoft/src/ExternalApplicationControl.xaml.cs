/*
 * Two classes live here. ExternalApplicationControl is a submenu panel with five numbered slots
 * for external programs; each slot has a label, an icon, an add button and a remove button.
 * Opening the panel reads each slot from App.DefaultSettings.PensoftAppSettings. The add dialog's
 * event writes a chosen program into the settings, into App.externalApplicationList and into the
 * slot's controls, and removal clears all three. While the panel is visible, the surrounding
 * MainTab's settings tab and Restore/OK/Cancel buttons are disabled. LongPressMenu feeds pointer
 * events into a LongPressManager timer: a press starts it, a mouse move or a large stylus move
 * cancels it, and a release stops it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Interop;
using ElnoVo;
using PenSoft.UtilityClasses;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using Cursors = System.Windows.Input.Cursors;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for ExternalApplicationControl.xaml
    /// </summary>
    public partial class ExternalApplicationControl : PenSoft.SubMenuBase, SquareMenu.ISMSubmenuControl
    {
        /// <summary>
        /// Label text that Reset puts back into a cleared slot.
        /// </summary>
        private string defaultlblApp = Properties.Resources.NotSet;
        /// <summary>
        /// Placeholder icon that Reset puts back into a cleared slot. InitExternalSettings builds
        /// its own pack URI to an Add.png instead of using this field.
        /// </summary>
        private ImageSource defaulticon = new BitmapImage(new Uri(@"Resources\Icons\Add.png", UriKind.RelativeOrAbsolute));

        #region ISMSubmenuControl Members

        /// <summary>
        /// Set to true by the constructor, with an arrow cursor, so the square menu treats this
        /// control as having its own submenu UI.
        /// </summary>
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }

        #endregion

        /// <summary>
        /// Static counterparts of the title and icon the constructor assigns to the instance, so
        /// callers can read them without creating the control.
        /// </summary>
        public static string GetTitle() { return Properties.Resources.ExtAppReg; }
        public static BitmapImage GetImagePath() { return new BitmapImage(new Uri(PenSoft.Globals.IconImageBasePath + "47_External app.png", UriKind.RelativeOrAbsolute)); }

        /// <summary>
        /// The control starts collapsed and is shown through the submenu machinery. The
        /// IsVisibleChanged handler is what locks and unlocks the MainTab buttons around it.
        /// </summary>
        public ExternalApplicationControl()
        {
            InitializeComponent();

            IsVisibleChanged += ExternalApplicationControl_IsVisibleChanged;
            this.DisplayTitle = PenSoft.Properties.Resources.ExtAppReg;
            this.IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "47_External app.png", UriKind.RelativeOrAbsolute));
            this.SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.ExternalApplication;
            this.ShowSubmenuOnFirstClick = true;
            Visibility = Visibility.Collapsed;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Expects the control to sit inside a MainTab. GetTopParent otherwise returns the topmost
        /// visual, and the cast then gives null. The branch reads the control's own Visibility
        /// property rather than e.NewValue, so the buttons follow Visibility == Visible, not the
        /// effective IsVisible.
        /// </summary>
        private void ExternalApplicationControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mainTab = GetTopParent(this) as MainTab;
            if (Visibility == Visibility.Visible)
            {
                mainTab.tabSettings.IsEnabled = false;
                mainTab.btnRestore.IsEnabled = false;
                mainTab.btnOK.IsEnabled = false;
                mainTab.btnCancel.IsEnabled = false;
            }
            else
            {
                mainTab.tabSettings.IsEnabled = true;
                mainTab.btnRestore.IsEnabled = true;
                mainTab.btnOK.IsEnabled = true;
                mainTab.btnCancel.IsEnabled = true;
            }
        }

        #region ISMSubmenuControl Members

        /// <summary>
        /// Id is inherited from the base class. SetID and GetID only pass it through for the square
        /// menu interface.
        /// </summary>
        public void SetID(int id)
        {
            this.Id = id;
        }

        public int GetID()
        {
            return this.Id;
        }

		public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        {
        	
        }
        public UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenu.SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        #endregion

        /// <summary>
        /// Only location is forwarded, so the base call uses its own width and height. Every time
        /// the submenu opens, all five slots are refreshed from the saved settings.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85d, double refHeight = 85d)
        {
            base.LoadSubmenu(location);

            InitExternalSettings();
        }

        /// <summary>
        /// Runs the same steps for slots 1 to 5, using keys 1 to 5 in externalApplicationList to
        /// match the button Tags and name suffixes. If a path is set and the file exists, the slot
        /// shows the saved name and the file's associated icon, its remove button is enabled and a
        /// fresh ExternalApplication is stored under the slot's key. If the path is empty, the
        /// placeholder icon is shown and remove is disabled. If the path is set but the file is
        /// missing, nothing in that slot is touched and it keeps its earlier state.
        /// </summary>
        internal void InitExternalSettings()
        {
            // Pack URI into the SHPenSoftware assembly, used for the placeholder icon of empty
            // slots in this method.
            string defaulticonsultedpath = "pack://application:,,,/SHPenSoftware;component/submenucontrols/" + @"Resources/Icons/Add.png";
            
            // Example: ApplicationPath "C:\Tools\calc.exe" that exists fills slot 1 and sets
            // list[1]. An empty path falls to the else branch. A non-empty path to a deleted file
            // skips both branches.
            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.ExternalApp1.ApplicationPath))
            {
                if (File.Exists(App.DefaultSettings.PensoftAppSettings.ExternalApp1.ApplicationPath))
                {
                    labelApp1.Text = App.DefaultSettings.PensoftAppSettings.ExternalApp1.Name;
                    // Icon.ExtractAssociatedIcon runs twice per slot: once here for the WPF image
                    // and once for the ExternalApplication record below.
                    icon1.Source = ToImageSource(Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp1.ApplicationPath));
                    remove1.IsEnabled = true;
                    (App.Current as App).externalApplicationList[1] = new ExternalApplication(App.DefaultSettings.PensoftAppSettings.ExternalApp1.ApplicationPath, Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp1.ApplicationPath), App.DefaultSettings.PensoftAppSettings.ExternalApp1.Name, App.DefaultSettings.PensoftAppSettings.ExternalApp1.Parameters);
                }      
            }
            else
            {
                // The label text is not reset here. An empty slot keeps whatever text the XAML or
                // an earlier Reset gave it.
                icon1.Source = new BitmapImage(new Uri(defaulticonsultedpath, UriKind.RelativeOrAbsolute));
                remove1.IsEnabled = false;
            }

            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.ExternalApp2.ApplicationPath))
            {
                if (File.Exists(App.DefaultSettings.PensoftAppSettings.ExternalApp2.ApplicationPath))
                {
                    labelApp2.Text = App.DefaultSettings.PensoftAppSettings.ExternalApp2.Name;
                    icon2.Source = ToImageSource(Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp2.ApplicationPath));
                    remove2.IsEnabled = true;
                    (App.Current as App).externalApplicationList[2] = new ExternalApplication(App.DefaultSettings.PensoftAppSettings.ExternalApp2.ApplicationPath, Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp2.ApplicationPath), App.DefaultSettings.PensoftAppSettings.ExternalApp2.Name, App.DefaultSettings.PensoftAppSettings.ExternalApp2.Parameters);
                }
            }
            else
            {
                icon2.Source = new BitmapImage(new Uri(defaulticonsultedpath, UriKind.RelativeOrAbsolute));
                remove2.IsEnabled = false;
            }

            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.ExternalApp3.ApplicationPath))
            {
                if (File.Exists(App.DefaultSettings.PensoftAppSettings.ExternalApp3.ApplicationPath))
                {
                    labelApp3.Text = App.DefaultSettings.PensoftAppSettings.ExternalApp3.Name;
                    icon3.Source = ToImageSource(Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp3.ApplicationPath));
                    remove3.IsEnabled = true;
                    (App.Current as App).externalApplicationList[3] = new ExternalApplication(App.DefaultSettings.PensoftAppSettings.ExternalApp3.ApplicationPath, Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp3.ApplicationPath), App.DefaultSettings.PensoftAppSettings.ExternalApp3.Name, App.DefaultSettings.PensoftAppSettings.ExternalApp3.Parameters);
                }
            }
            else
            {
                icon3.Source = new BitmapImage(new Uri(defaulticonsultedpath, UriKind.RelativeOrAbsolute));
                remove3.IsEnabled = false;
            }

            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.ExternalApp4.ApplicationPath))
            {
                if (File.Exists(App.DefaultSettings.PensoftAppSettings.ExternalApp4.ApplicationPath))
                {
                    labelApp4.Text = App.DefaultSettings.PensoftAppSettings.ExternalApp4.Name;
                    icon4.Source = ToImageSource(Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp4.ApplicationPath));
                    remove4.IsEnabled = true;
                    (App.Current as App).externalApplicationList[4] = new ExternalApplication(App.DefaultSettings.PensoftAppSettings.ExternalApp4.ApplicationPath, Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp4.ApplicationPath), App.DefaultSettings.PensoftAppSettings.ExternalApp4.Name, App.DefaultSettings.PensoftAppSettings.ExternalApp4.Parameters);
                }
            }
            else
            {
                icon4.Source = new BitmapImage(new Uri(defaulticonsultedpath, UriKind.RelativeOrAbsolute));
                remove4.IsEnabled = false;
            }

            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.ExternalApp5.ApplicationPath))
            {
                if (File.Exists(App.DefaultSettings.PensoftAppSettings.ExternalApp5.ApplicationPath))
                {
                    labelApp5.Text = App.DefaultSettings.PensoftAppSettings.ExternalApp5.Name;
                    icon5.Source = ToImageSource(Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp5.ApplicationPath));
                    remove5.IsEnabled = true;
                    (App.Current as App).externalApplicationList[5] = new ExternalApplication(App.DefaultSettings.PensoftAppSettings.ExternalApp5.ApplicationPath, Icon.ExtractAssociatedIcon(App.DefaultSettings.PensoftAppSettings.ExternalApp5.ApplicationPath), App.DefaultSettings.PensoftAppSettings.ExternalApp5.Name, App.DefaultSettings.PensoftAppSettings.ExternalApp5.Parameters);
                }
            }
            else
            {
                icon5.Source = new BitmapImage(new Uri(defaulticonsultedpath, UriKind.RelativeOrAbsolute));
                remove5.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes the panel. Setting Handled stops the click from reaching elements underneath.
        /// </summary>
        private void SubMenuCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            UnloadSubmenu();
            e.Handled = true;
        }

        /// <summary>
        /// Wraps the Win32 icon handle in a WPF BitmapSource. Int32Rect.Empty takes the whole icon,
        /// and empty size options keep its native size.
        /// </summary>
        public static ImageSource ToImageSource(Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// appcount is the 1-based slot number given to the dialog, which echoes it back as
        /// SelectedAppIndex. The handler is removed before it is added so it is registered exactly
        /// once. ShowDialog blocks until the dialog closes, and the event is raised while it is
        /// open.
        /// </summary>
        private void AddApplication(int appcount)
        {

                AddExternalApplication addExternalApplication = new AddExternalApplication(appcount)
                    {Owner = (App.Current as App).ActiveWindow};
                addExternalApplication.OnExternalControlsAttributeChanged -= AddExtApp_OnExternalControlsAttributeChanged;
                addExternalApplication.OnExternalControlsAttributeChanged += AddExtApp_OnExternalControlsAttributeChanged;
                addExternalApplication.ShowDialog();
        }

        /// <summary>
        /// Receives the dialog's choice and updates the runtime list, the settings and the slot's
        /// controls, in that order. The settings values are copied from the list entry just
        /// created, so both always hold the same path, name and parameters.
        /// </summary>
        private void AddExtApp_OnExternalControlsAttributeChanged(object sender, ExternalEventArgs e)
        {
            // Do not allow shared application "\\"
            if (Path.GetFullPath(e.ExternalAppPath).StartsWith("\\"))
            {
                // Example: "\\server\share\app.exe" keeps its leading backslashes after
                // GetFullPath and is rejected. "C:\app.exe" starts with a drive letter and passes.
                // A rejected choice changes nothing.
                Globals.ShowPensoftMessage(Properties.Resources.ExternalAppSharedExeError,
                MessageBoxButton.OK, MessageBoxImage.Error, (App.Current as App).ActiveWindow);

                return;
            }
           
            (App.Current as App).externalApplicationList[e.SelectedAppIndex] = new ExternalApplication(e.ExternalAppPath, Icon.ExtractAssociatedIcon(e.ExternalAppPath), e.ExternalAppName, e.ExternalAppParameter);

            // The list entry above is written for any SelectedAppIndex. An index outside 1 to 5
            // adds a list key but matches no case below, so the settings and UI stay unchanged.
            var externalLabelText = e.ExternalAppName;
            var icon = ToImageSource(Icon.ExtractAssociatedIcon(e.ExternalAppPath));
            
            // Each case enables remove, shows the name and icon, and copies the new list entry
            // into the matching ExternalAppN settings object.
            switch (e.SelectedAppIndex)
            {
                case 1:
                    remove1.IsEnabled = true;
                    labelApp1.Text = externalLabelText;
                    icon1.Source = icon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp1.ApplicationPath = (App.Current as App).externalApplicationList[1].ExternalAppPath;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp1.Name = (App.Current as App).externalApplicationList[1].ExternalAppName;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp1.Parameters = (App.Current as App).externalApplicationList[1].ExternalAppParameters;
                    break;
                case 2:
                    remove2.IsEnabled = true;
                    labelApp2.Text = externalLabelText;
                    icon2.Source = icon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp2.ApplicationPath = (App.Current as App).externalApplicationList[2].ExternalAppPath;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp2.Name = (App.Current as App).externalApplicationList[2].ExternalAppName;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp2.Parameters = (App.Current as App).externalApplicationList[2].ExternalAppParameters;
                    break;
                case 3:
                            remove3.IsEnabled = true;
                            labelApp3.Text = externalLabelText;
                            icon3.Source = icon;
                            App.DefaultSettings.PensoftAppSettings.ExternalApp3.ApplicationPath = (App.Current as App).externalApplicationList[3].ExternalAppPath;
                            App.DefaultSettings.PensoftAppSettings.ExternalApp3.Name = (App.Current as App).externalApplicationList[3].ExternalAppName;
                            App.DefaultSettings.PensoftAppSettings.ExternalApp3.Parameters= (App.Current as App).externalApplicationList[3].ExternalAppParameters;
                    break;
                case 4:
                    remove4.IsEnabled = true;
                    labelApp4.Text = externalLabelText;
                    icon4.Source = icon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp4.ApplicationPath = (App.Current as App).externalApplicationList[4].ExternalAppPath;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp4.Name = (App.Current as App).externalApplicationList[4].ExternalAppName;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp4.Parameters = (App.Current as App).externalApplicationList[4].ExternalAppParameters;
                    break;
                case 5:
                    remove5.IsEnabled = true;
                    labelApp5.Text = externalLabelText;
                    icon5.Source = icon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp5.ApplicationPath = (App.Current as App).externalApplicationList[5].ExternalAppPath;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp5.Name = (App.Current as App).externalApplicationList[5].ExternalAppName;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp5.Parameters = (App.Current as App).externalApplicationList[5].ExternalAppParameters;
                    break;
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time, starting above current. It stops at the
        /// first MainTab ancestor or, if there is none, at the root, which has no parent. The
        /// starting element itself is never tested.
        /// </summary>
        private DependencyObject GetTopParent(DependencyObject current)
        {
            while (VisualTreeHelper.GetParent(current) != null)
            {
                current = VisualTreeHelper.GetParent(current);

                if (current is MainTab)
                    break;
            }

            return current;
        }

        /// <summary>
        /// Each add button's Tag holds its slot number as text, such as "3". A Tag that is not
        /// numeric makes int.Parse throw.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddApplication(int.Parse((sender as Button).Tag.ToString()));
            e.Handled = true;
        }

        /// <summary>
        /// Clears one slot. It re-enables the add button, disables remove, restores the placeholder
        /// label and icon, and replaces ExternalAppN with a new ExternalApplicationSettings, so the
        /// next InitExternalSettings sees an empty path. The slot's key is then dropped from
        /// externalApplicationList. The nested checks make the removal a no-op when the list is
        /// null, empty or lacks that key. Other slots are not touched.
        /// </summary>
        private void Reset(int appcount)
        {
           
            switch (appcount)
            {
                case 1:
                    btn1.IsEnabled = true;
                    remove1.IsEnabled = false;
                    labelApp1.Text = defaultlblApp;
                    icon1.Source = defaulticon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp1 = new ExternalApplicationSettings();
                    break;
                case 2:
                    btn2.IsEnabled = true;
                    remove2.IsEnabled = false;
                    labelApp2.Text = defaultlblApp;
                    icon2.Source = defaulticon;

                    App.DefaultSettings.PensoftAppSettings.ExternalApp2 = new ExternalApplicationSettings();
                    break;
                case 3:
                    btn3.IsEnabled = true;
                    remove3.IsEnabled = false;
                    labelApp3.Text = defaultlblApp;
                    icon3.Source = defaulticon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp3 = new ExternalApplicationSettings();
                    break;
                case 4:
                    btn4.IsEnabled = true;
                    remove4.IsEnabled = false;
                    labelApp4.Text = defaultlblApp;
                    icon4.Source = defaulticon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp4 = new ExternalApplicationSettings();
                    break;
                case 5:
                    btn5.IsEnabled = true;
                    remove5.IsEnabled = false;
                    labelApp5.Text = defaultlblApp;
                    icon5.Source = defaulticon;
                    App.DefaultSettings.PensoftAppSettings.ExternalApp5 = new ExternalApplicationSettings();
                    break;
            }
            if ((App.Current as App).externalApplicationList != null)
            {
                if ((App.Current as App).externalApplicationList.Keys.Count > 0)
                {
                    if ((App.Current as App).externalApplicationList.ContainsKey(appcount))
                    {
                        (App.Current as App).externalApplicationList.Remove(appcount);
                    }
                }
            }
        }

        private void remove_Click(object sender, RoutedEventArgs e)
        {
            // The slot number is the last character of the button's name, for example "remove4"
            // gives 4. This only works while slot numbers are single digits.
            int key = int.Parse((sender as Button).Name.Substring((sender as Button).Name.Length - 1));

            // The slot is cleared only when the user answers Yes. No leaves the slot, the settings
            // and the list as they were.
            if (MessageBoxResult.Yes == PenSoft.Globals.ShowPensoftMessage(PenSoft.Properties.Resources.DeleteObjectConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question, (App.Current as App).ActiveWindow))
            {
                Reset(key);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A pen lift on the close button unloads the panel here. The mouse-up handler below
        /// ignores the promoted mouse event, so the panel unloads once.
        /// </summary>
        private void SubMenuCloseBtn_OnPreviewStylusUp(object sender, StylusEventArgs e)
        {
            UnloadSubmenu();
        }

        private void SubMenuCloseBtn_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // stylus events are trumping the mouse event, but we don't want the mouse event to fire as well
            if (e.StylusDevice != null) return;
            UnloadSubmenu();
            e.Handled = true;
        }
    }
    /// <summary>
    /// Wraps a LongPressManager that receives this object as its owner. The window reference is
    /// used to mirror the long-press flag onto the window's drawingCanvas.
    /// </summary>
    public class LongPressMenu
    {
        public LongPressManager LongPressmanager;
        
        private bool isLongPress;
        private MainWindow window;

        /// <summary>
        /// Every assignment is also pushed to drawingCanvas.SetIsLongPressStatus, so the canvas
        /// always sees the same value as this property.
        /// </summary>
        public bool IsLongPress
        {
            get
            {
                return isLongPress;
            }
            set
            {
                isLongPress = value;
                window.drawingCanvas.SetIsLongPressStatus(0, value);
            }
        }

        /// <summary>
        /// The manager is created before the window field is assigned. It gets the window through
        /// its own constructor argument.
        /// </summary>
        public LongPressMenu(UIElement uiControl, MainWindow window, double longPressAnimationDuration)
        {
            LongPressmanager = new LongPressManager(uiControl, window, longPressAnimationDuration, this);
            this.window = window;
        }

        /// <summary>
        /// Maps each input event to a timer action. Any down event tries to start the timer, and
        /// any up event stops it and resets the tracking point. A mouse move cancels at once, with
        /// no distance check. A stylus move uses the manager's distance test, or starts the timer
        /// if none is running. A touch move is ignored.
        /// </summary>
        public void PerformLongPress(MainWindow.EventType eventType, Point position)
        {
            switch (eventType)
            {
                case MainWindow.EventType.MouseDown:
                case MainWindow.EventType.StylusDown:
                case MainWindow.EventType.TouchDown:
                    StartMenuLongpressTimer(position);
                    break;
                // Any mouse movement, however small, stops the timer and clears the long-press
                // flag.
                case MainWindow.EventType.MouseMove:
                    LongPressmanager.StopLongPressTimer();
                    IsLongPress = false;
                    window.drawingCanvas.SetIsLongPressStatus(0, false);
                    break;
                case MainWindow.EventType.MouseUp:
                case MainWindow.EventType.StylusUp:
                case MainWindow.EventType.TouchUp:
                    StopLongPressOperation(position);
                    break;
                case MainWindow.EventType.StylusMove:
                    // LongPressPreviousPoint is (-1,-1) after StopLongPressOperation and acts as
                    // "not yet recorded". With a running timer, a move for which DistanceLongPress
                    // returns true cancels only if a real point was recorded, meaning a coordinate
                    // truncates above 0. The check below seeds the point on the first move after a
                    // reset.
                    if (LongPressmanager.IsLongPressTimerStarted)
                    {
                        if (LongPressmanager.DistanceLongPress(position))
                        {
                            if ((int) (LongPressmanager.LongPressPreviousPoint.X) > 0 ||
                                (int) (LongPressmanager.LongPressPreviousPoint.Y) > 0)
                            {
                                LongPressmanager.StopLongPressTimer();
                                LongPressmanager.LongPressPreviousPoint = position;
                                IsLongPress = false;
                                window.drawingCanvas.SetIsLongPressStatus(0, false);

                            }
                        }
                        // Example: after a stop the point is (-1,-1), so the next stylus move
                        // stores its position here. A stored (0,0) is neither above nor below 0,
                        // so it can neither cancel nor be re-seeded.
                        if ((int) (LongPressmanager.LongPressPreviousPoint.X) < 0 ||
                            (int) (LongPressmanager.LongPressPreviousPoint.Y) < 0)
                        {
                            LongPressmanager.LongPressPreviousPoint = position;
                        }
                    }
                    else if (!LongPressmanager.IsLongPressTimerStarted &&
                             App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled)
                    {
                        // A stylus move with no timer running and long press enabled starts the
                        // timer with the configured interval, just as a down event would. Unlike
                        // StartMenuLongpressTimer, this path leaves IsLongPress unchanged.
                        LongPressTimerInterval longPressTime =
                            new LongPressTimerInterval(App.DefaultSettings.PensoftAppSettings.LongPressTimerInterval);
                        LongPressmanager.StartLongPressTimer(position, longPressTime.Interval);
                        LongPressmanager.IsLongPressTimerStarted = true;
                    }
                    break;
                case MainWindow.EventType.TouchMove:
                    break;
            }
        }

        /// <summary>
        /// Stops the timer with the release position and true. The started flag and the (-1,-1)
        /// sentinel are reset, so the next StylusMove re-seeds the tracking point.
        /// </summary>
        private void StopLongPressOperation(Point position)
        {
            LongPressmanager.StopLongPressTimer(position, true);
            LongPressmanager.IsLongPressTimerStarted = false;
            LongPressmanager.LongPressPreviousPoint = new Point(-1, -1);
        }

        /// <summary>
        /// Does nothing when long press is disabled in settings. Otherwise it starts the timer with
        /// the configured interval, marks it started and clears any earlier long-press flag, so
        /// each press begins from a not-long-pressed state.
        /// </summary>
        private void StartMenuLongpressTimer(Point position)
        {  
            if (App.DefaultSettings.PensoftAppSettings.IsLongPressEnabled)
            {
                LongPressTimerInterval longPressTime =
                    new LongPressTimerInterval(App.DefaultSettings.PensoftAppSettings.LongPressTimerInterval);
                LongPressmanager.StartLongPressTimer(position, longPressTime.Interval);
                LongPressmanager.IsLongPressTimerStarted = true;
                IsLongPress = false;
                window.drawingCanvas.SetIsLongPressStatus(0, false);
            }
        }
    }
}
