using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Timer = System.Timers.Timer;

namespace SquareMenu
{
    /// <summary>
    /// Interaction logic for SquareMenuMainControl.xaml
    /// </summary>
    public partial class SquareMenuMainControl:UserControl,INotifyPropertyChanged,IDisposable
    {
        #region DATA MEMBERS
        /// <summary>
        /// To set hide/show square menu Title
        /// </summary>
        public bool showSquareMenuTitle { get; set; }
        /// <summary>
        /// To set Square menu size for Large / Small
        /// </summary>
        public bool isLargeSquaremenu { get; set; }
        /// <summary>
        /// Backing field for IsLongPress. bw_DoWork writes it through the property from the worker
        /// thread, so LongPressChanged subscribers can run off the UI thread.
        /// </summary>
        private bool isLongPress = false;
        /// <summary>
        /// To get long press status of the square menu
        /// </summary>
        public bool IsLongPress 
        {
            get { return isLongPress; }
            // Unlike SqmenuState, the setter does not compare values, so LongPressChanged fires
            // with DeviceId on every assignment, even when the value stays the same.
            set 
            {
                isLongPress = value;
                if(LongPressChanged!=null)
                {
                    LongPressChanged(this.DeviceId, value);
                }
            }
        }
        /// <summary>
        /// Filled from grdSquareMenuFront.ActualHeight inside InitilizeStoryboards, so it stays 0
        /// until the control has loaded and laid out.
        /// </summary>
        public double SquaremenuSize { get; set; }

        /// <summary>
        /// To get the Square menu Mode
        /// </summary>
        public SquareMenuMode Mode
        {
            get { return mode; }
            // Raises PropertyChanged on every assignment, including when the same mode is assigned
            // again.
            set
            {
                mode = value;
                OnPropertyChanged("Mode");
            }
        }

        /// <summary>
        /// Set the Square menu mode state.
        /// </summary>
        public SquaremenuState SqmenuState
        {
            get { return sqmenuState; }
            set
            {
                // Only a real change raises PropertyChanged, so repeated Completed handlers for
                // the same state stay silent.
                if (value != sqmenuState)
                {
                    sqmenuState = value;
                    OnPropertyChanged("SqmenuState");
                }
            }
        }

        /// <summary>
        /// To iterate thought the List of SquareMenuButtonAssignment and rertive the data accordingly
        /// </summary>
        public IDictionary<int, ISMSubmenuControl> SquareMenuButtonAssignmentList = new Dictionary<int,  ISMSubmenuControl>();
        /// <summary>
        /// To get the Square menu position.
        /// </summary>
        public Point SquareMenuPosition
        {
            get { return _squareMenuPosition; }
            // Raises the name "PositionChanged" instead of the property name. Any binding or
            // listener must match that string, which is the same name
            // IndicatorControl1_PropertyChanged watches for on the indicator.
            private set
            {
                _squareMenuPosition = value;
                OnPropertyChanged("PositionChanged");
            }
        }

        /// <summary>
        /// To get the second previous mode of the Square menu.
        /// </summary>
        public SquareMenuMode SecondPreviousMode
        {
            // Read-only from outside. Only SetSecondPreviousMode writes the backing field, and the
            // private SetSquareMenuCurrentMode overload uses it as a fallback when the requested
            // mode has no matching button.
            get { return secondPreviousMode; }
        }

        /// <summary>
        /// Sets the Long Press Previous location
        /// </summary>
        public Point LongPressPreviousPoint = new Point(-1, -1);
        /// <summary>
        /// To check the SquareMenu if Zoomed in or not.
        /// </summary>
        public bool isZoomIn = true;
        /// <summary>
        /// Current page of the expanded menu: 1 means the front grid and 2 means the back grid.
        /// TurnPage, ZoomIn and IndicatorControlHandleUp read and switch it.
        /// </summary>
        private int pageNo = 1;

        /// <summary>
        /// To set the Selected backgroung while tapping on the Squaremenu icon
        /// </summary>
        public ImageBrush SelectedBackground = new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/SquareMenu;component/Resources/Icons/Base_Focus.png",UriKind.RelativeOrAbsolute)));
        /// <summary>
        /// To set the background.
        /// </summary>
        public ImageBrush DefaultBackground = new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/SquareMenu;component/Resources/Icons/Base.png",UriKind.RelativeOrAbsolute)));
        /// <summary>
        /// To set the Selected background icon image of the Squaremenu icon is Small
        /// </summary>
        public ImageBrush SelectedBackgroundSmall = new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/SquareMenu;component/Resources/Icons/Base Focus_small.png",UriKind.RelativeOrAbsolute)));
        /// <summary>
        /// Sets and Gets the Indicator Size based on the Gridsize
        /// </summary>
        public double indicatorSmallSize = 56;
        //Indicator icon image for large square menu
        /// <summary>
        /// /Sets and Gets the Indicator Size based on the Gridsize if the size is LARGE
        /// </summary>
        public double indicatorlargeSize = 72;

        /// <summary>
        /// Runs bw_DoWork on a pool thread to time a long press. StartLongPressTimer starts it only
        /// when it is not already busy.
        /// </summary>
        private BackgroundWorker longPressBackgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Starts unsignalled. StartLongPressTimer resets it before each run, and any Set before
        /// the timeout ends the wait, which cancels the long press.
        /// </summary>
        private ManualResetEvent longPressMre = new ManualResetEvent(false);
        /// <summary>
        /// Starts ZoomedOut, which matches the constructor hiding every menu button.
        /// </summary>
        private SquaremenuState sqmenuState = SquaremenuState.ZoomedOut;

        /// <summary>
        /// The index of the previously clicked Square menu button.
        /// </summary>
        public string previousSquareMenuButtonIndex = "1";
        /// <summary>
        /// Maximum stroke distance for a long press.
        /// </summary>
        public int LongPressStrokeMaxDistance = 15;

        public bool IsLongPressTimerStarted;
        public bool IsMoving;
        /// <summary>
        /// Gate shared by ZoomIn, ZoomOut, TurnPage, the page-arrow handlers and the submenu
        /// animations. It is set when a storyboard begins and cleared only in Completed handlers or
        /// in the CheckBounds completion.
        /// </summary>
        public bool isAnimating;
        /// <summary>
        /// The last real tool mode. IndicatorControlHandleDown never overwrites it with Moving, so
        /// releasing the indicator can restore it.
        /// </summary>
        public SquareMenuMode previousMode;
        /// <summary>
        /// The button that shows the active tool. One-shot actions such as Save or Undo
        /// re-highlight it through SetPreviousMode, so the highlight returns to the tool.
        /// </summary>
        public Button previousSelectedButton;
        /// <summary>
        /// Canvas position of canInner as last recorded by the constructor, ShowDefaultIndicator, a
        /// drag release or a long press.
        /// </summary>
        public Point SquareMenuLocation;
        public Polyline LassoSelectionLine;
        public DeviceType deviceType;
        public int DeviceId;
        public bool ChangePosition;
        /// <summary>
        /// Mode selected through the private SetSquareMenuCurrentMode overload when the storyboards
        /// are first initialised on Loaded.
        /// </summary>
        public SquareMenuMode PrimaryMode;
        public int defaultButtonIndex;
        public bool IsBigPad2PenOn;
        /// <summary>
        /// The pen entry whose icon the indicator shows when several buttons carry PenMode. The
        /// SetSquareMenuCurrentMode overloads fill it with the first selected entry when it is
        /// null.
        /// </summary>
        public ISMSubmenuControl SelectedPenSubmenuControl;
        /// <summary>
        /// Seconds used by the long-press slide. Left at 0, the storyboard completes at once and
        /// the menu jumps to the press point.
        /// </summary>
        public double LongPressAnimationDuration;
        public bool IsSapphireConnected;
        public bool indicatorVisibility;
        public bool checkClickOnSquareMenu;
        /// <summary>
        /// Button of the most recent click or mode selection. ZoomIn uses its Tag to choose the
        /// page, and SetAllSquaermneuButtonsHideSubMenu keeps it visible.
        /// </summary>
        public Button selectedButton;
        /// <summary>
        /// Submenu returned by the previous click. HandleUpEvent updates it only after
        /// SetPreviousMode, so the PasteMode branch there still sees the earlier click.
        /// </summary>
        public ISMSubmenuControl previousSelectedSubmenu;
        /// <summary>
        /// Set on any mouse press inside canInner and cleared on release. It decides whether
        /// dragging shows a drop shadow.
        /// </summary>
        public bool isSqmenuClicked;
        private Point longpressPoint;
        
        #region EVENTS
        /// <summary>
        /// To invoke the click on the Square menu and pass to the parent form
        /// </summary>
        public event EventHandler<SHSquareMenuEventArgs> OnSHSquareMenuClick;

        /// <summary>
        /// To invoke the showing of Indicator on the Square menu and pass it to the parent form
        /// </summary>
        public event EventHandler<SHSquareMenuEventArgs> OnLongPressIndicatorShown;

        /// <summary>
        /// To invoke when the indicator is released
        /// </summary>
        public event EventHandler<EventArgs> OnindicatorUp;

        /// <summary>
        /// To invoke delegate for Stylus up
        /// </summary>
        public delegate void IndicatorStylusUpDelegate();
        /// <summary>
        /// To invoke event for Stylus Up
        /// </summary>
        public event IndicatorStylusUpDelegate IndicatorStylusUp;

        /// <summary>
        /// To invoke event for stylus up
        /// </summary>
        public event EventHandler<StylusEventArgs> OnIndicatorStylusUp;

        /// <summary>
        /// To Change the longpress value when triggered.
        /// </summary>
        public delegate void LongPressChange(int menuID, bool longpressValue);

        /// <summary>
        /// To change the longpress value when triggered
        /// </summary>
        public event LongPressChange LongPressChanged;
        /// <summary>
        /// To change the menu mode when changed.
        /// </summary>
        public delegate void MenuModeChange(SquareMenuMode menuMode, int deviceID);
        /// <summary>
        /// To change the menu mode when triggered
        /// </summary>
        public event MenuModeChange MenuModeChanged;

        /// <summary>
        /// To notify the property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion //EVENTS
        #region ANIMATION
        /// <summary>
        /// Ten of these come from XAML resources in InitilizeStoryboards. The two submenu
        /// storyboards are built in code from clones of the zoom animations, and stTemp and
        /// stTempZoomin hold the animations taken out for the tapped button.
        /// </summary>
        private Storyboard stZoomIn;
        private Storyboard stZoomOut;
        private Storyboard stZoomInPg2;
        private Storyboard stZoomOutPg2;
        private Storyboard stPgNxt1;
        private Storyboard stPgNxt2;
        private Storyboard stSubMenuZoomOut;
        private Storyboard stSubmenuZoomIn;
        private Storyboard stTemp;
        private Storyboard stTempZoomin;
        private Storyboard stPgNxt1Visibility;
        private Storyboard stPgNxt2Visibility;
        private Storyboard stPgNxt1Immediate;
        private Storyboard stPgNxt2Immediate;

        #endregion //ANIMATION
        #region PROPERTIES
        /// <summary>
        /// The mode in which the Sqaure Menu have to operate.
        /// </summary>
        private SquareMenuMode mode;
        /// <summary>
        /// Backing field for SquareMenuPosition. The constructor writes it directly and then
        /// through the property, so the PositionChanged notification still fires.
        /// </summary>
        private Point _squareMenuPosition;
        // Second Previous Mode backup
        private SquareMenuMode secondPreviousMode;
        #endregion //PROPERTIES
        #endregion //DATA MEMBERS
        #region CONSTRUCTOR
        /// <summary>
        ///  Squaremenu parameterized constructor
        /// </summary>
        /// <param name="position">position to show a Squaremenu</param>
        /// <param name="_deviceType">Device type is for defining the button configuration</param>
        /// <param name="_deviceId">DeviceID is for instance identification</param>
        public SquareMenuMainControl(Point position, DeviceType _deviceType, int _deviceId, bool isLargeSquareMenu, Globals.MenuSize4K menuSize4K,bool isSapphireConnected,bool isLastSavedPosition = true)
        {
            // Must come first, because every named element used below (grids, canvas, indicator)
            // exists only after the XAML is loaded.
            InitializeComponent();
            // Assigned through the type name, so every instance shares this value, and the most
            // recently constructed menu decides it.
            Globals.MenuSizeFor4K = menuSize4K;
            DeviceId = _deviceId;
            deviceType = _deviceType;
            showSquareMenuTitle = true;
            // This method is called first to set all button to hide because when the size chage this need to be updated
            SetAllSquaermneuButtonsHide();
            // Highlights the first front-grid button. First() throws if the front grid holds no
            // Button.
            SetSelectedBackgroundIcon(grdSquareMenuFront.Children.OfType<Button>().ToList().First());

            this.isLargeSquaremenu = isLargeSquareMenu;
            // Styles are applied before the position is worked out, so whatever size the chosen
            // style gives the back grid is in place when MaxWidth and MaxHeight are read below.
            SetSuaremenuStyles();
            if (isLastSavedPosition)
            {
                SquareMenuLocation = position;
            }
            else
            {
                // Centres the menu on the given point. For example, position (500, 400) with a
                // 300×300 maximum size gives a top-left corner of (350, 250).
                SquareMenuLocation = new Point(position.X - grdSquareMenuBack.MaxWidth / 2, position.Y - grdSquareMenuBack.MaxHeight / 2);
            }
            Canvas.SetLeft(canInner, SquareMenuLocation.X);
            Canvas.SetTop(canInner, SquareMenuLocation.Y);
            this.IndicatorControl1.PenID = this.DeviceId;

            /* Background worker for detecting long press for opening menu */
            longPressBackgroundWorker.WorkerReportsProgress = true;
            longPressBackgroundWorker.WorkerSupportsCancellation = true;
            // Removing the handler before adding it keeps bw_DoWork attached only once. Delegate
            // equality compares target and method, so the new delegate instance matches.
            longPressBackgroundWorker.DoWork -= new DoWorkEventHandler(bw_DoWork);
            longPressBackgroundWorker.DoWork += new DoWorkEventHandler(bw_DoWork);

            // Save the initial squaremenu Position so that it will bring again to same place if longpress is short press
            _squareMenuPosition = position;
            // The property assignment repeats the field value in order to raise the
            // "PositionChanged" notification.
            SquareMenuPosition = position;
            this.IndicatorControl1.IndicatorPosition = position;
            // Keeps SquareMenuPosition following the indicator whenever the indicator reports that
            // it has moved. Dispose detaches this handler.
            this.IndicatorControl1.PropertyChanged += new PropertyChangedEventHandler(IndicatorControl1_PropertyChanged);
            IsSapphireConnected = isSapphireConnected;
        }

        /// <summary>
        /// Mirrors the indicator's position into SquareMenuPosition. The result of the as-cast is
        /// dereferenced directly, so the event is expected to come from an IndicatorControl.
        /// </summary>
        void IndicatorControl1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PositionChanged":
                    SquareMenuPosition = (sender as IndicatorControl).IndicatorPosition;
                    break;
            }
        }
        #endregion //CONSTRUCTOR


        #region Dispose
        /// <summary>
        /// To unload the square menu and to clear the storyboard and correlaton and references to it's event
        /// </summary>
        public void Dispose()
        {
            // CancelAsync only raises the worker's cancellation flag. A wait that is already
            // running still ends through its timeout or a signal on the reset event.
            longPressBackgroundWorker.CancelAsync();
            longPressBackgroundWorker.DoWork -= new DoWorkEventHandler(bw_DoWork);
            longPressBackgroundWorker.Dispose();
            this.IndicatorControl1.PropertyChanged -= new PropertyChangedEventHandler(IndicatorControl1_PropertyChanged);
            #region Storyboard Dispose
            // Each check guards a storyboard that exists only after InitilizeStoryboards has run
            // on Loaded. A menu disposed before loading skips all of them.
            if (stZoomIn != null)
            {
                this.stZoomIn.Completed -= new EventHandler(stZoomIn_Completed);
                // Clearing the children drops the animation timelines, including the clones added
                // by SetSubMenuAnimation and the submenu start methods.
                this.stZoomIn.Children.Clear();
            }
            if (stZoomOut != null)
            {
                this.stZoomOut.Completed -= new EventHandler(stZoomOut_Completed);
                this.stZoomOut.Children.Clear();
            }
            if (stZoomInPg2 != null)
            {
                this.stZoomInPg2.Completed -= new EventHandler(stZoomInPg2_Completed);
                this.stZoomInPg2.Children.Clear();
            }
            if (stZoomOutPg2 != null)
            {
                this.stZoomOutPg2.Completed -= new EventHandler(stZoomOutPg2_Completed);
                this.stZoomOutPg2.Children.Clear();
            }
            if (stPgNxt1 != null)
            {
                this.stPgNxt1.Completed -= new EventHandler(stPgNxt1_Completed);
                this.stPgNxt1.Children.Clear();
            }
            if (stPgNxt2 != null)
            {
                this.stPgNxt2.Completed -= new EventHandler(stPgNxt2_Completed);
                this.stPgNxt2.Children.Clear();
            }
            if (stPgNxt1Visibility != null)
            {
                this.stPgNxt1Visibility.Completed -= new EventHandler(stPgNxt1Visibility_Completed);
                this.stPgNxt1Visibility.Children.Clear();
            }
            if (stPgNxt2Visibility != null)
            {
                this.stPgNxt2Visibility.Completed -= new EventHandler(stPgNxt2Visibility_Completed);
                this.stPgNxt2Visibility.Children.Clear();
            }
            if (stPgNxt1Immediate != null)
            {
                this.stPgNxt1Immediate.Completed -= new EventHandler(stPgNxt1Immediate_Completed);
                this.stPgNxt1Immediate.Children.Clear();
            }
            if (stPgNxt2Immediate != null)
            {
                this.stPgNxt2Immediate.Completed -= new EventHandler(stPgNxt2Immediate_Completed);
                this.stPgNxt2Immediate.Children.Clear();
            }
            if (stSubMenuZoomOut != null)
            {
                this.stSubMenuZoomOut.Completed -= new EventHandler(stSubMenuZoomOut_Completed);
                this.stSubMenuZoomOut.Children.Clear();
            }
            if (stSubmenuZoomIn != null)
            {
                this.stSubmenuZoomIn.Completed -= new EventHandler(stSubmenuZoomIn_Completed);
                this.stSubmenuZoomIn.Children.Clear();
            }
            SelectedPenSubmenuControl = null;
            LassoSelectionLine = null;
            previousSelectedButton = null;
            #endregion
        }
        #endregion
        #region XML operaration for Button configuration
        /// <summary>
        /// To set the new Squaremenu Id for the Square menu
        /// </summary>
        /// <param name="UpdatedId"></param>
        public void UpdateSquaremenuId(int UpdatedId)
        {
            // The chained assignment gives the control and the indicator the same new id before
            // the indicator refreshes its label and its visibility.
            DeviceId = IndicatorControl1.PenID = UpdatedId;
            IndicatorControl1.UpdatePenId(UpdatedId);
            IndicatorControl1.UpdatePenIdVisibility(IsBigPad2PenOn, IsSapphireConnected);
        }

        /// <summary>
        /// To update the icon image for the updated Mode.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="iconImage"></param>
        public void UpdateDefaultSquaremenuIcon(int index, BitmapImage iconImage)
        { 
            // Button assignment keys start at 1, as button Tags do, so a zero-based index is
            // shifted by one. Index 0 updates key 1. A missing key throws KeyNotFoundException.
            SquareMenuButtonAssignmentList[index+1].IconImage = iconImage;
        }

        /// <summary>
        /// To update the Display Title of the Updated mode
        /// </summary>
        /// <param name="index"></param>
        /// <param name="title"></param>
        public void UpdateDefaultSquaremenuTitle(int index, string title)
        {
            // Uses the same index-plus-one mapping as UpdateDefaultSquaremenuIcon.
            SquareMenuButtonAssignmentList[index + 1].DisplayTitle = title;
        }

        /// <summary>
        /// To update the pen id visibility of the indicator.
        /// </summary>
        /// <param name="IsBigPad2"></param>
        public void PenIdVisibility(bool IsBigPad2)
        {
            IndicatorControl1.UpdatePenIdVisibility(IsBigPad2, IsSapphireConnected);
        }
        #endregion 

        #region Set square menu Style
        /// <summary>
        /// To set square menu icons  
        /// When we use normal squaremenu , the squaremenu updated with large icons and text
        /// When we use their smallsquaremenu , the squaremenu updated with smallicons and no text
        /// When we change the squaremenu size from small to large we should update the squaremenu icons
        /// </summary>
        /// <param name="isUpdated">to set the indicator icon large or small when we change the squaremenu size</param>
        public void SetSuaremenuStyles(bool isUpdated = false)
        {
            // Each button's Content must be a Grid holding a StackPanel with a Viewbox, or the
            // casts below throw. The large layout shows the Viewbox title and the small layout
            // collapses it, so the small menu shows icons only.
            var sqMenuButtonList = GetSquareMenuButtonList();
            
            if (isLargeSquaremenu)
            {
                foreach (var child in sqMenuButtonList)
                {
                    child.Style = this.Resources["buttonSqMenuStyle"] as Style;
                    ((Grid)child.Content).Style = this.Resources["gridSqMenuStyle"] as Style;
                    ((((Grid)child.Content).Children.OfType<StackPanel>().First()).Style) = this.Resources["stackPanelStyleLarge"] as Style;
                    (((Grid)child.Content).Children.OfType<StackPanel>().First()).Children.OfType<Viewbox>().First().Visibility = Visibility.Visible;
                }
                
                // Both pages get one shared style, so the front and back grids always match in
                // size.
                grdSquareMenuFront.Style = grdSquareMenuBack.Style = this.Resources["SqMenuLarge"] as Style;

                ImgPgNxt.Style = this.Resources["ImgPgNxtLarge"] as Style;
                ImgPgNxt_1.Style = this.Resources["ImgPgNxt1Large"] as Style;

                IndicatorControl1.Style = this.Resources["IndicatorLargeStyle"] as Style;
                // Only the stored icon size changes here. The indicator redraws at the new size
                // only when isUpdated is true.
                IndicatorControl1.indicatoriconSize = indicatorlargeSize;
                if (isUpdated)
                {
                    // Passed as true when the size is switched on a live menu, so the indicator
                    // resizes immediately instead of waiting for its next icon change.
                    IndicatorControl1.IndicatorIconSizeChange(indicatorlargeSize);
                }

            }
            else
            {
                foreach (var child in sqMenuButtonList)
                {
                    child.Style = this.Resources["buttonSqMenuStyleSmall"] as Style;

                    ((Grid)child.Content).Style = this.Resources["gridSqMenuStyleSmall"] as Style;

                    ((((Grid)child.Content).Children.OfType<StackPanel>().First()).Style) = this.Resources["stackPanelStyleSmall"] as Style;

                    (((Grid)child.Content).Children.OfType<StackPanel>().First()).Children.OfType<Viewbox>().First().Visibility = Visibility.Collapsed;


                }
                grdSquareMenuFront.Style = grdSquareMenuBack.Style = this.Resources["SqMenuSmall"] as Style;

                ImgPgNxt.Style = this.Resources["ImgPgNxtSmall"] as Style;
                ImgPgNxt_1.Style = this.Resources["ImgPgNxt1Small"] as Style;

                IndicatorControl1.Style = this.Resources["IndicatorSmallStyle"] as Style;
                IndicatorControl1.indicatoriconSize = indicatorSmallSize;
                if (isUpdated)
                {
                    IndicatorControl1.IndicatorIconSizeChange(indicatorSmallSize);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// To show the indicator on the Square menu.
        /// </summary>
        public void ShowIndicator()
        {
            // The page arrows are collapsed first, so only the indicator remains visible.
            ImgPgNxt.Visibility = ImgPgNxt_1.Visibility = Visibility.Collapsed;
            IndicatorControl1.ShowIndicator();
        }
        /// <summary>
        /// To retrieve the canvas object from the Squaremenu
        /// </summary>
        /// <returns>Square menu canvas object</returns>
        public Canvas GetinnerCanvas()
        {
            return this.canInner;
        }

        /// <summary>
        /// To get the size of the Grid 
        /// </summary>
        /// <returns>Grid size for the Squaremenu</returns>
        public Point GetGridSize()
        {
            // Packs the maximum width into X and the maximum height into Y, as a size and not a
            // screen position.
            return new Point(grdSquareMenuBack.MaxWidth, grdSquareMenuBack.MaxHeight);
        }

        /// <summary>
        /// To get the Indicator location
        /// </summary>
        /// <returns></returns>
        public Point GetIndicatorLocation(UIElement elem = null)
        {
            // With no element, the method returns (0, 0).
            Point point = new Point();
            // This is because when button moved to system button (script notes) we need to get the proper location 
            //method is called to get the exact location where the indicator and square menu
            //are called from the script notes.
            if (elem != null)
            {
                if (isLargeSquaremenu)
                {
                    // Large menu. For example, with scale 1, indicator left 100, a 300×300 canvas
                    // and a transformed point of (172, 172): X = 172 + 150 − 100 − 20 = 202 and Y
                    // = 172 + 150 − 72 = 250.
                    var canvasXAxisPosition = Canvas.GetLeft(this.IndicatorControl1) * Globals.GetCurrentScalingFactor().X;
                    point = this.canInner.TransformToAncestor(elem).Transform(new Point(indicatorlargeSize, indicatorlargeSize));
                    point.X = point.X + ((canInner.ActualWidth * Globals.GetCurrentScalingFactor().X) / 2) - canvasXAxisPosition - (canvasXAxisPosition / 5);
                    point.Y = point.Y + ((canInner.ActualHeight * Globals.GetCurrentScalingFactor().Y) / 2) - (indicatorlargeSize * Globals.GetCurrentScalingFactor().X);
                }
                else
                {
                    // When click the indicator from the script notes we need to get the exact location from the indicator so calculating the location.
                    point = this.canInner.TransformToAncestor(elem).Transform(new Point(indicatorSmallSize, indicatorSmallSize)); // Indicator small size
                    // Small menu: the transformed point is divided by the scale before the offsets
                    // are added. With scale 1.5, a transformed point of (84, 84), canvas width 300
                    // and indicator left 100: X = 56 + 150 + 100 − 36 = 270.
                    point.X = point.X / Globals.GetCurrentScalingFactor().X + canInner.ActualWidth / 2
                        + Canvas.GetLeft(this.IndicatorControl1) - (indicatorlargeSize / 2);
                    // Same example with canvas height 300: Y = 56 + 150 − 56 = 150.
                    point.Y = point.Y / Globals.GetCurrentScalingFactor().Y + canInner.ActualHeight / 2 - indicatorSmallSize;
                }
            }
            return point;
        }

        /// <summary>
        /// To get the squaremenu location.
        /// </summary>
        public Point GetSqurareMenuLocation
        {
            // Reads the attached Canvas values, which the constructor always sets, so the result
            // is never NaN.
            get { return new Point(Canvas.GetLeft(canInner), Canvas.GetTop(canInner)); }
        }

        /// <summary>
        /// To get the horizontal center of the Square menu.
        /// </summary>
        public double SquareXAxisCenter
        {
            // Works from SquareMenuPosition, not the live canvas left, so it can lag during a drag
            // until the indicator reports PositionChanged.
            get { return SquareMenuPosition.X + grdSquareMenuBack.MaxWidth / 2; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// To display the Squaremenu
        /// </summary>
        /// <param name="displayLocation">Location for the squaremenu to be launched.</param>
        public void ShowDefaultIndicator(Point displayLocation)
        {
            // The canvas moves only when ChangePosition is set, but the recorded location and
            // position below are updated either way.
            if (ChangePosition)
            {
                Canvas.SetLeft(canInner, displayLocation.X);
                Canvas.SetTop(canInner, displayLocation.Y );
            }
            // Signalling the reset event ends any pending long-press wait, so the worker cannot
            // slide the menu after it has been shown directly.
            SignallongPressMre();
            IndicatorControl1.ShowIndicator();
            

            SquareMenuLocation = displayLocation;
            SquareMenuPosition = SquareMenuLocation;
            indicatorVisibility = true;
            // Passes false for Animation, so any correction has zero duration and zero delay and
            // the menu snaps inside the window.
            CheckBounds(canInner, true, 0);
        }

        // to Check whether the squaremenu is out of system boundary
        /// <summary>
        /// To check whethet the Squaremenu position is Out of Screen
        /// </summary>
        /// <returns></returns>
        public bool CheckSquaremenuPositionoutOfScreen()
        {
            // Returns false when the top or left edge is negative and true otherwise. The bottom
            // and right edges are not checked.
            if (Canvas.GetTop(canInner) < 0 || Canvas.GetLeft(canInner) < 0)
                return false;
            return true;
        }

        /// <summary>
        /// Makes both pages' buttons and both page arrows visible. Each zoom-in path calls it
        /// before its storyboards start.
        /// </summary>
        private void SetAllSquaremenuButtonsVisible()
        {
            grdSquareMenuFront.Children.OfType<Button>().ToList().ForEach(p =>
            {
                p.Visibility = Visibility.Visible;
            });
            grdSquareMenuBack.Children.OfType<Button>().ToList().ForEach(p =>
            {
                p.Visibility = Visibility.Visible;
            });
            ImgPgNxt.Visibility = ImgPgNxt_1.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the buttons keep their layout space and the grid
        /// keeps its size while zoomed out.
        /// </summary>
        private void SetAllSquaermneuButtonsHide()
        {
            grdSquareMenuFront.Children.OfType<Button>().ToList().ForEach(p =>
            {
                p.Visibility = Visibility.Hidden;
            });
            grdSquareMenuBack.Children.OfType<Button>().ToList().ForEach(p =>
            {
                p.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Runs when the submenu zoom-out completes. Every button except selectedButton is hidden,
        /// so selectedButton must not be null when this runs.
        /// </summary>
        private void SetAllSquaermneuButtonsHideSubMenu()
        {
            grdSquareMenuFront.Children.OfType<Button>().ToList().ForEach(p =>
            {
                if (p != selectedButton)
                    p.Visibility = Visibility.Hidden;
            });
            grdSquareMenuBack.Children.OfType<Button>().ToList().ForEach(p =>
            {
                if (p != selectedButton)
                    p.Visibility = Visibility.Hidden;
            });
            if (selectedButton.Visibility == Visibility.Visible)
            {
                // An opacity below 1 means the selected button was partly faded by a zoom
                // storyboard. Clearing each opacity animation with null returns the buttons and
                // the indicator to their base values before a full zoom-out.
                if (selectedButton.Opacity != 1)
                {
                    grdSquareMenuFront.Children.OfType<Button>().ToList().ForEach(p =>
                    {
                        p.BeginAnimation(Button.OpacityProperty, null);
                    });
                    grdSquareMenuBack.Children.OfType<Button>().ToList().ForEach(p =>
                    {
                        p.BeginAnimation(Button.OpacityProperty, null);
                    });
                    IndicatorControl1.BeginAnimation(UIElement.OpacityProperty, null);
                    IndicatorControl1.Visibility = Visibility.Visible;
                    // ZoomOut acts only when isZoomIn is false and nothing is animating, and this
                    // handler runs after the submenu storyboard has cleared isAnimating.
                    ZoomOut();
                }
            }
            ImgPgNxt_1.Visibility = Visibility.Collapsed;
            ImgPgNxt.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region Button selection and Xml retrieve

        /// <summary>
        /// To set the initial UserControlls based on the SquareMenuButtonAssignmentList List.
        /// </summary>
        public void InitButtonUserControls(bool setTextOpacity = false)
        {
            // Buttons are matched to assignments by comparing the Tag string with the dictionary
            // key. First() throws if an assignment has no button with that Tag.
            var sqMenuButtonList = GetSquareMenuButtonList();
            foreach (var sqMenuButtonItem in SquareMenuButtonAssignmentList)
            {
                var individualButton = sqMenuButtonList.Where(buttonTemp => buttonTemp.Tag.ToString() == sqMenuButtonItem.Key.ToString()).First();
                if (individualButton.Content.GetType() == typeof(Grid))
                {

                    (((Grid)individualButton.Content).Children.OfType<StackPanel>().First()).Children.OfType<Image>().First().Source = sqMenuButtonItem.Value.IconImage;

                    var tbElmntButton = (((Grid)individualButton.Content).Children.OfType<StackPanel>().First()).Children.OfType<Viewbox>().First().Child as
                        System.Windows.Controls.TextBlock;
                    // Shows the title in the Viewbox and also publishes it as the automation item
                    // type through SetAutomationValues.
                    tbElmntButton.Text = sqMenuButtonItem.Value.DisplayTitle; 
                    SetAutomationValues(individualButton, sqMenuButtonItem.Value.DisplayTitle);
                    // When requested, SwitchButton titles are dimmed to 0.6. Every other title,
                    // and every title when the flag is off, is reset to full opacity.
                    if (setTextOpacity)
                    {
                        if (sqMenuButtonItem.Value.SubmenuSquareMenuMode == SquareMenuMode.SwitchButton)
                            tbElmntButton.Opacity = 0.6;
                        else
                            tbElmntButton.Opacity = 1;
                    }
                    else
                    {
                        tbElmntButton.Opacity = 1;
                    }
                }
            }
            var xmlResource = GetResource("Icons.xml");
            IEnumerable<XElement> resourceImages;
            // Each descendant of Icons.xml must carry a name attribute, or reading .Value throws.
            // The page-arrow image whose Name matches gets its path attribute as the image source.
            resourceImages = xmlResource.Descendants().Where(xElmtTemp =>
                                                             xElmtTemp.Attribute("name").Value == ImgPgNxt.Name);
            ImgPgNxt.Source = new BitmapImage(new Uri(resourceImages.First().Attribute("path").Value, UriKind.RelativeOrAbsolute));
            resourceImages = xmlResource.Descendants().Where(xElmtTemp =>
                                                             xElmtTemp.Attribute("name").Value == ImgPgNxt_1.Name);
            ImgPgNxt_1.Source = new BitmapImage(new Uri(resourceImages.First().Attribute("path").Value, UriKind.RelativeOrAbsolute));
            // The indicator starts with the icon of the entry ElementAt(0) returns, the first one
            // in the dictionary's enumeration.
            IndicatorControl1.IndicatorBitMapImage = SquareMenuButtonAssignmentList.ElementAt(0).Value.IconImage;
        }

        /// <summary>
        /// To get the SquareMenuButtonList for the left(grdSquareMenuFront) and right(grdSquareMenuBack) square menu buttons
        /// </summary>
        /// <returns></returns>
        public IList<Button> GetSquareMenuButtonList()
        {
            var frontButtons = grdSquareMenuFront.Children.OfType<Button>().ToList();
            var backButtons = grdSquareMenuBack.Children.OfType<Button>().ToList();

            // Front buttons come before back buttons. Callers take ElementAt(Key − 1), so button
            // order in the grids must match Tag order, and ZoomIn treats Tags 1–8 as the front
            // page.
            return frontButtons.Union(backButtons).ToList();
        }

        /// <summary>
        /// To change the selection icon according to the user preferences.
        /// </summary>
        /// <param name="updatedIconImage"></param>
        public void UpdateSelectionIcon(BitmapImage updatedIconImage)
        {
            // Iterates a ToList copy and changes only the entry values, never the dictionary.
            // Every selection-mode entry (point, rectangle, lasso) gets the same icon.
            SquareMenuButtonAssignmentList.ToList().ForEach(
                p =>
                {
                    if ((p.Value.SubmenuSquareMenuMode == SquareMenuMode.PointSelect) ||
                        (p.Value.SubmenuSquareMenuMode == SquareMenuMode.RectSelect) ||
                        (p.Value.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect)
                        )
                    {
                        p.Value.IconImage = updatedIconImage;
                    }
                });
        }

        /// <summary>
        /// To call the Resource xml file and get all the image icons and set it acordingly
        /// </summary>
        /// <param name="strRescourceName"></param>
        /// <returns></returns>
        private XElement GetResource(String strRescourceName)
        {
            // Reads Resources\Icons.xml relative to the current working directory and parses the
            // file again on every call.
            return XElement.Load(@"Resources\\Icons.xml");
        }   
        #endregion

        /// <summary>
        /// To check whether the canvas object is outside the Parent object.
        /// </summary>
        /// <param name="chkElmnt"></param>
        /// <param name="Animation"></param>
        /// <param name="timeDuration"></param>
        private void CheckBounds(FrameworkElement chkElmnt, bool Animation = true, double timeDuration = 0.4)
        {
            // Returns without changes when the control is not hosted in a window, for example
            // before it is attached.
            Window win = System.Windows.Window.GetWindow(this);
            if (win == null)
                return;
            // Window content size converted by the scaling factor, with 10 added to the height.
            // For example, a height of 1080 at scale 1.5 gives (1090 / 1.5) = 727.
            int intY = Convert.ToInt32((((UIElement)win.Content).RenderSize.Height + 10) / Globals.GetCurrentScalingFactor().X);
            int intX = Convert.ToInt32(((UIElement)win.Content).RenderSize.Width / Globals.GetCurrentScalingFactor().Y);
            bool needsCorrection = false;
            Storyboard stBoundAnim = new Storyboard();
            EventHandler animCompleted = null;


            // Once the correction finishes, each To value is written into Canvas.Top or
            // Canvas.Left. The animations are then stopped and removed, so the element keeps plain
            // local values that later Canvas.Set calls can change.
            animCompleted = new EventHandler((object sendera, EventArgs ea) =>
            {
                if (stBoundAnim != null)
                {
                    // The handler unsubscribes itself first, so the closure cannot fire again for
                    // this storyboard.
                    stBoundAnim.Completed -= animCompleted;
                    foreach (var animItem in stBoundAnim.Children.OfType<DoubleAnimation>())
                    {
                        var toValue = animItem.To.Value;
                        // PathParameters[0] is the animated DependencyProperty, whose string form
                        // is its name, so it lowercases to "top" or "left" for the properties
                        // animated here.
                        string propertyPath = Storyboard.GetTargetProperty(animItem).PathParameters[0].ToString().ToLower() + "";
                        switch (propertyPath)
                        {
                            case "top":
                                Canvas.SetTop(chkElmnt, toValue);
                                break;
                            case "bottom":
                                Canvas.SetTop(chkElmnt, toValue);
                                break;
                            case "left":
                                Canvas.SetLeft(chkElmnt, toValue);
                                break;
                            case "right":
                                Canvas.SetLeft(chkElmnt, toValue);
                                break;
                        }
                    }
                    stBoundAnim.Stop(this);
                    stBoundAnim.Children.Clear();
                    isAnimating = false;
                    chkElmnt.BeginAnimation(Canvas.TopProperty, null);
                    chkElmnt.BeginAnimation(Canvas.LeftProperty, null);
                }
            });
            stBoundAnim.Completed += animCompleted;
            // By default, a correction waits half a second and then runs for timeDuration seconds.
            double aniBeginTime = 0.5;

            if (Animation == false)
            {
                timeDuration = 0;
                aniBeginTime = 0;
            }
            // Above the top edge: slide back down to 10.
            if (0 > Convert.ToInt32(Canvas.GetTop(chkElmnt)))
            {

                DoubleAnimation daBndAnimTop = new DoubleAnimation
                {
                    To = 10, // 10 pixel padding from top
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(aniBeginTime),
                    DecelerationRatio = 0.9
                };
                // Targeting by name resolves in this control's namescope, so the element being
                // checked must have a registered Name.
                Storyboard.SetTargetName(daBndAnimTop, chkElmnt.Name);
                Storyboard.SetTargetProperty(daBndAnimTop, new PropertyPath(Canvas.TopProperty));
                stBoundAnim.Children.Add(daBndAnimTop);
                needsCorrection = true;
            }
            else if ((intY < Convert.ToInt32(Canvas.GetTop(chkElmnt) + chkElmnt.Height + 70)))
            {

                DoubleAnimation daBndAnimBottom = new DoubleAnimation
                {
                    To = intY - chkElmnt.Height - 80,
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(aniBeginTime),
                    DecelerationRatio = 0.9
                };
                Storyboard.SetTargetName(daBndAnimBottom, chkElmnt.Name);
                Storyboard.SetTargetProperty(daBndAnimBottom, new PropertyPath(Canvas.TopProperty));
                stBoundAnim.Children.Add(daBndAnimBottom);
                needsCorrection = true;
            }

            // Checked separately from the vertical case, so a corner overflow corrects both axes
            // in one storyboard.
            if (0 > Convert.ToInt32(Canvas.GetLeft(chkElmnt)))
            {

                DoubleAnimation daBndAnimLeft = new DoubleAnimation
                {
                    To = 10,// 10 pixel padding from left
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(aniBeginTime),
                    DecelerationRatio = 0.9
                };
                Storyboard.SetTargetName(daBndAnimLeft, chkElmnt.Name);
                Storyboard.SetTargetProperty(daBndAnimLeft, new PropertyPath(Canvas.LeftProperty));
                stBoundAnim.Children.Add(daBndAnimLeft);
                needsCorrection = true;
            }
            else if ((intX < Convert.ToInt32(Canvas.GetLeft(chkElmnt) + chkElmnt.Width)))
            {

                DoubleAnimation daBndAnimRight = new DoubleAnimation
                {
                    To = intX - chkElmnt.Width - 10,// 10 pixel padding from right
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(aniBeginTime),
                    DecelerationRatio = 0.9
                };
                Storyboard.SetTargetName(daBndAnimRight, chkElmnt.Name);
                Storyboard.SetTargetProperty(daBndAnimRight, new PropertyPath(Canvas.LeftProperty));
                stBoundAnim.Children.Add(daBndAnimRight);
                needsCorrection = true;
            }
            if (needsCorrection)
            {
                // Begun as controllable with this control as owner, so that Stop(this) in the
                // completion handler can reach it.
                stBoundAnim.Begin(this, true);
            }
            else
            {
                // With nothing to correct, any animation still holding Top or Left is removed, so
                // the current local values take effect.
                chkElmnt.BeginAnimation(Canvas.TopProperty, null);
                chkElmnt.BeginAnimation(Canvas.LeftProperty, null);
            }

        }

        #region Square Menu Loaded
        private void sqMenuCntrl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Storyboards are built on the first load only. Later loads find stZoomIn set and skip
            // the rebuild.
            InitilizeStoryboards();
            this.IndicatorControl1.PenID = this.DeviceId;
            IndicatorControl1.UpdatePenIdVisibility(IsBigPad2PenOn, IsSapphireConnected);
            // A negative DeviceId skips the initial bounds correction.
            if (DeviceId >= 0)
            {

                CheckBounds(canInner);
            }
        }
        #endregion

        #region Animation and squaremenu zoom in/out movements
        /// <summary>
        /// To Initilize all the StoryBoards for setting animations
        /// </summary>
        private void InitilizeStoryboards()
        {
            // stZoomIn serves as the "already initialised" flag for every storyboard. FindResource
            // throws if any key is missing from the resources.
            if (stZoomIn == null)
            {
                stZoomIn = this.FindResource("ZoomIn") as Storyboard;
                this.stZoomIn.Completed += new EventHandler(stZoomIn_Completed);



                stZoomOut = this.FindResource("ZoomOut") as Storyboard;
                this.stZoomOut.Completed += new EventHandler(stZoomOut_Completed);

                stZoomInPg2 = this.FindResource("ZoomInPg2") as Storyboard;
                this.stZoomInPg2.Completed += new EventHandler(stZoomInPg2_Completed);

                stZoomOutPg2 = this.FindResource("ZoomOutPg2") as Storyboard;
                this.stZoomOutPg2.Completed += new EventHandler(stZoomOutPg2_Completed);

                stPgNxt1 = this.FindResource("PgNxt1") as Storyboard;
                this.stPgNxt1.Completed += new EventHandler(stPgNxt1_Completed);

                stPgNxt2 = this.FindResource("PgNxt2") as Storyboard;
                this.stPgNxt2.Completed += new EventHandler(stPgNxt2_Completed);

                stPgNxt1Visibility = this.FindResource("PgNxt1Visibility") as Storyboard;
                this.stPgNxt1Visibility.Completed += new EventHandler(stPgNxt1Visibility_Completed);

                stPgNxt2Visibility = this.FindResource("PgNxt2Visibility") as Storyboard;
                this.stPgNxt2Visibility.Completed += new EventHandler(stPgNxt2Visibility_Completed);


                stPgNxt1Immediate = this.FindResource("PgNxt1Immediate") as Storyboard;
                this.stPgNxt1Immediate.Completed += new EventHandler(stPgNxt1Immediate_Completed);

                stPgNxt2Immediate = this.FindResource("PgNxt2Immediate") as Storyboard;
                this.stPgNxt2Immediate.Completed += new EventHandler(stPgNxt2Immediate_Completed);


                // SpeedRatio 2 plays the one-second timeline in half a second.
                stSubMenuZoomOut = new Storyboard { Duration = new Duration(TimeSpan.FromSeconds(1)), SpeedRatio = 2 };
                this.stSubMenuZoomOut.Completed += new EventHandler(stSubMenuZoomOut_Completed);

                stSubmenuZoomIn = new Storyboard { Duration = new Duration(TimeSpan.FromSeconds(1)), SpeedRatio = 2, AccelerationRatio = 1 };
                this.stSubmenuZoomIn.Completed += new EventHandler(stSubmenuZoomIn_Completed);

                // The clone sources exist only after the FindResource calls above, so these two
                // calls must stay after them.
                SetSubMenuAnimation();
                SetSubMenuAnimationZoomIn();

                // Selects the button for PrimaryMode and highlights it without raising
                // OnSHSquareMenuClick, because callSHSquareMenuClick is false.
                SetSquareMenuCurrentMode(PrimaryMode, true, false, false);
                SquaremenuSize = grdSquareMenuFront.ActualHeight;
            }
        }

        #endregion Animation

        #region SHAPI events for the indicator
        private void ImgCenter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press as started on the centre image, so the following mouse-up does not
            // also raise OnindicatorUp.
            checkClickOnSquareMenu = true;
            IndicatorControlHandleDown();
        }

        /// <summary>
        /// To setup the page navigation icon on the Squaremenu
        /// </summary>
        private void SetSquremenuPageNavigation()
        {
            {
                // Shows the arrow for whichever page grid is visible. ImgPgNxt is then made
                // visible regardless.
                if (grdSquareMenuFront.Visibility == Visibility.Visible)
                {
                    ImgPgNxt_1.Visibility = Visibility.Visible;
                }
                if (grdSquareMenuBack.Visibility == Visibility.Visible)
                {
                    ImgPgNxt.Visibility = Visibility.Visible;
                }
            }
            ImgPgNxt.Visibility = Visibility.Visible;
            // Reports the current Mode, which at this point is normally Moving, set when the
            // indicator was pressed.
            if (MenuModeChanged != null)
            {
                MenuModeChanged(Mode, DeviceId);
            }
        }

        private void ImgCenter_PreviewStylusDown_1(object sender, StylusDownEventArgs e)
        {
            // A second stylus press while already Moving is treated as a release with isToZoomOut
            // false, so a zoomed-out menu does not zoom in.
            if (SquareMenuMode.Moving == Mode)
            {
                IndicatorControlHandleUp(e.GetPosition(this), false);
            }
            else
            {
                // Enters Moving and reports it to the host straight away, before any release
                // decides between a zoom and a page turn.
                IndicatorControlHandleDown();
                if (MenuModeChanged != null)
                {
                    MenuModeChanged(SquareMenuMode.Moving, DeviceId);
                }
            }
        }

        private void Image_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (OnindicatorUp != null)
            {
                // OnindicatorUp is raised only for a press that did not start on the centre image,
                // that ends inside the square, and whose mouse button is released.
                if (checkClickOnSquareMenu == false)
                {
                    if (CheckClickOnSquareMenu(e.GetPosition(this)))
                    {
                        if (e.ButtonState == MouseButtonState.Released)
                        {
                            OnindicatorUp(this, e);
                        }
                    }
                }
            }

            if (IndicatorStylusUp != null)
            {
                // To Delete Unwanted Shape invoke it only when submenu set from its oreginal mode
                if (selectedButton != previousSelectedButton)
                {
                    IndicatorStylusUp();
                }

            }
            // The flag is cleared before the release is handled, so the next press starts clean.
            checkClickOnSquareMenu = false;
            IndicatorControlHandleUp(e.GetPosition(this), true);
        }
        /// <summary>
        /// Stylus counterpart of Image_MouseUp_1. It always handles the release with zoom allowed
        /// and then forwards the raw stylus event.
        /// </summary>
        private void ImgCenter_PreviewStylusUp_1(object sender, StylusEventArgs e)
        {
            if (IndicatorStylusUp != null)
            {
                // To Delete Unwanted Shape invoke it only when submenu set from its oreginal mode
                if (selectedButton != previousSelectedButton)
                {
                    IndicatorStylusUp();
                }
            }
            IndicatorControlHandleUp(e.GetPosition(this), true);
            if (OnIndicatorStylusUp != null)
            {
                OnIndicatorStylusUp(this, e);
            }
        }

        private void IndicatorControlHandleDown()
        {
            // to save the last mode of squaremenu when the long press happens.
            if (Mode != SquareMenuMode.Moving)
                previousMode = Mode;

            Mode = SquareMenuMode.Moving;
        }

        public void IndicatorControlHandleUp(Point currentLoaction,bool isToZoomOut)
        {
            //this condition is to check whether the sqaure is on zoom in or out for checking long press
            switch (SqmenuState)
            {
                case SquaremenuState.ZoomedIn:
                case SquaremenuState.SubmenuZoomedIn:
                    {
                        if (!IndicatorControl1.IsMoving)
                        {
                            // Flips between the two pages: pageNo 1 gives 2 and pageNo 2 gives 1.
                            // The turn happens only when the release lands inside the square.
                            var inttoPgNo = pageNo == 1 ? 2 : 1;
                            if (CheckClickOnSquareMenu(currentLoaction))
                            {
                                TurnPage(inttoPgNo);
                            }
                        }
                        else
                        {
                            // When the indicator was being dragged, the release point becomes the
                            // new menu location instead of turning the page.
                            SquareMenuLocation = currentLoaction;
                        }
                        // With a single argument this resolves to the public overload, which
                        // restores previousMode without raising a click event.
                        SetSquareMenuCurrentMode(previousMode);
                    }
                    break;
                case SquaremenuState.ZoomedOut:
                case SquaremenuState.SubmenuZoomedOut:
                    if(isToZoomOut)
                    {
                        if (SquareMenuMode.Moving == Mode)
                        { 
                            // Zooms in and then uses the private overload with IstoSetButton true,
                            // which re-highlights the tool button and raises OnSHSquareMenuClick.
                            ZoomIn();
                            Mode = previousMode;
                            SetSquareMenuCurrentMode(previousMode, true);
                        }
                    }
                  break;
            }
        }
        private bool CheckClickOnSquareMenu(Point currentLoaction)
        {
            // Uses ActualWidth for both sides, treating canInner as a square.
            var rectCanvas = new Rect(Canvas.GetLeft(canInner), Canvas.GetTop(canInner), canInner.ActualWidth, canInner.ActualWidth); // Square 
            Rect rectCurrentPostion = new Rect(currentLoaction.X, currentLoaction.Y, 0, 0);
            // IntersectsWith includes the edges. For example, with left 100, top 50 and width 300,
            // the point (400, 350) still counts as inside.
            if (rectCanvas.IntersectsWith(rectCurrentPostion))
            {
                return true;
            }
            return false;
        }

        public void CancelSquaremenuMoving()
        {
            // Only a zoomed-out menu leaves Moving here. A zoomed-in menu keeps its mode until the
            // indicator is released.
            switch (SqmenuState)
            {
                case SquaremenuState.ZoomedIn:
                case SquaremenuState.SubmenuZoomedIn:
                    break;
                case SquaremenuState.ZoomedOut:
                case SquaremenuState.SubmenuZoomedOut:
                    {
                        if (SquareMenuMode.Moving == Mode)
                        {
                            Mode = previousMode;
                        }
                    }
                    break;
            }
        }

        private void ImgPgNxt_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Ignored while a zoom or page animation runs, so a turn cannot start halfway through
            // another.
            if (isAnimating)
                return;
            TurnPage(2);
        }

        private void ImgPgNxt_1_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (isAnimating)
                return;
            TurnPage(1);
        }

        private void ImgPgNxt_1_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (isAnimating)
                return;
            TurnPage(1);
        }

        private void ImgPgNxt_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (isAnimating)
                return;
            TurnPage(2);
        }
        #endregion SHAPI events for the indicator
        #region SHAPI events for the Button
        private void btnMenu_Click_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Highlights the pressed button at once. Marking the event handled keeps it from
            // reaching the canvas and indicator handlers.
            SetSelectedBackgroundIcon(sender as Button);
            e.Handled = true;

        }

        private void HandleUpEvent(Button buttonSender)
        {
            if (isAnimating)
                return;
            // selectedButton is recorded before the event is raised, so subscribers can already
            // read the clicked button.
            selectedButton = buttonSender;
            SHSquareMenuEventArgs e = new SHSquareMenuEventArgs();
            e.UIElement = buttonSender;
            e.squareMenuMainControl = this;
            // The subscriber must fill in e.SelectedSubmenuControl, because SetPreviousMode reads
            // its SubmenuSquareMenuMode right after this call.
            OnSHSquareMenuClick(buttonSender, e);
            SetPreviousMode(buttonSender,e.SelectedSubmenuControl);
            this.Cursor = Cursors.Arrow;
            // The submenu is stored only after SetPreviousMode, so PasteMode handling there sees
            // the submenu of the earlier click.
            previousSquareMenuButtonIndex = buttonSender.Tag.ToString();
            previousSelectedSubmenu = e.SelectedSubmenuControl;
        }

        public void ModifyShowSubmenuOnFirstClickValue(int buttonIndex)
        {
            // Only entries that already have ShowSubmenuOnFirstClick set and use one of the six
            // tool modes are considered. Other entries are left as they are.
            var squareMenuButtonAssignments =
                SquareMenuButtonAssignmentList.Where(p => p.Value.ShowSubmenuOnFirstClick &&
                                                          (p.Value.SubmenuSquareMenuMode == SquareMenuMode.PenMode ||
                                                           p.Value.SubmenuSquareMenuMode ==
                                                           SquareMenuMode.EraseMode ||
                                                           p.Value.SubmenuSquareMenuMode == SquareMenuMode.TextMode ||
                                                           p.Value.SubmenuSquareMenuMode == SquareMenuMode.RectSelect ||
                                                           p.Value.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect ||
                                                           p.Value.SubmenuSquareMenuMode == SquareMenuMode.StickyNoteMode));
            foreach (var squareMenuButtonAssignment in squareMenuButtonAssignments)
            {
                // Of those entries, only the given key stays flagged. For example, with keys 2
                // (pen) and 5 (text) flagged and buttonIndex 5, key 2 is cleared and key 5 keeps
                // its flag.
                if (buttonIndex == squareMenuButtonAssignment.Key)
                {
                    squareMenuButtonAssignment.Value.ShowSubmenuOnFirstClick = true;
                }
                else
                {
                    squareMenuButtonAssignment.Value.ShowSubmenuOnFirstClick = false;
                }
            }
        }

        private void SetPreviousMode(Button buttonClicked,ISMSubmenuControl selectedSubmenuControl)
        {
            // One-shot actions do not become the current tool. Paste returns to a selection mode.
            // Any other mode becomes the new tool, with its icon and button remembered.
            switch (selectedSubmenuControl.SubmenuSquareMenuMode)
            {
                case SquareMenuMode.SaveMode:
                case SquareMenuMode.FolderMode:
                case SquareMenuMode.CaptureMode:
                case SquareMenuMode.PrintMode:
                case SquareMenuMode.DeleteMode:
                case SquareMenuMode.UndoMode:
                case SquareMenuMode.RedoMode:
                case SquareMenuMode.InsertImage:
                case SquareMenuMode.SheetMode:
                case SquareMenuMode.ExtAppSetting:
                case SquareMenuMode.AllFunctionMode:
                case SquareMenuMode.WebSearch:
                case SquareMenuMode.ScreenShadeMode:
                case SquareMenuMode.SpotLightMode:
                case SquareMenuMode.SendEmailMode:
                case SquareMenuMode.ImportImages:
                case SquareMenuMode.SwitchButton:
                case SquareMenuMode.GroupMode:
                case SquareMenuMode.CustomExtAppMode:
                case SquareMenuMode.ExitMode:
                case SquareMenuMode.BookMarkMode:
                    // If Text mode, shape mode  are in previous mode earlier and provide print/save/folder for the tap interactions then set the mode as pointselect or rectselect or lassoselect
                    if (selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.PrintMode|| selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.FolderMode ||selectedSubmenuControl.SubmenuSquareMenuMode == SquareMenuMode.SaveMode)
                    {
                        if (previousMode == SquareMenuMode.TextMode || previousMode == SquareMenuMode.ShapeMode)
                        {
                            GetSquareMenuButtonList();
                            var individualButton =
                                SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.PointSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.RectSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect);
                            if (individualButton.Count() > 0)
                            {
                                previousMode = individualButton.FirstOrDefault().Value.SubmenuSquareMenuMode;
                                SetSelectedCenterIcon(individualButton.FirstOrDefault().Value.IconImage);
                            }
                        }
                    }
                    // The mode goes back to the remembered tool, and the highlight returns to that
                    // tool's button.
                    Mode = previousMode;
                    SetSelectedBackgroundIcon(previousSelectedButton);
                    break;
                case SquareMenuMode.PasteMode:
                    // Paste returns to lasso or rectangle selection when the earlier submenu was
                    // one of those, and otherwise falls back to point selection.
                    if (previousSelectedSubmenu != null &&
                        previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect)
                        SetSquareMenuCurrentMode(SquareMenuMode.LassoSelect);
                    else if (previousSelectedSubmenu != null &&
                        previousSelectedSubmenu.SubmenuSquareMenuMode == SquareMenuMode.RectSelect)
                        SetSquareMenuCurrentMode(SquareMenuMode.RectSelect);
                    else
                        SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                    break;
                default:
                    // A tool mode: the indicator takes the submenu icon, the clicked button
                    // becomes the one to return to, and the current Mode is copied into
                    // previousMode.
                    SetSelectedCenterIcon(selectedSubmenuControl.IconImage);
                    previousSelectedButton = buttonClicked;
                    previousMode = Mode;
                    SetSelectedBackgroundIcon(buttonClicked);
                    break;
            }
        }
        /// <summary>
        /// To set the current mode of the Square menu and select the button assigned to it.
        /// </summary>
        /// <param name="modeToBeAssigned"></param>
        /// <param name="penId"></param>
        /// <param name="isForceFully"></param>
        /// <param name="iconImage"></param>
        public void SetSquareMenuCurrentMode(SquareMenuMode modeToBeAssigned, int penId = -1, bool isForceFully = false, BitmapImage iconImage = null)
        {
            // Asking for the current mode again does nothing, except PenMode, because several
            // buttons can hold pens and the chosen pen may differ.
            if (modeToBeAssigned == mode && modeToBeAssigned!=SquareMenuMode.PenMode)
                return;
            var squareMenuButtonList = GetSquareMenuButtonList();
            var individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == modeToBeAssigned);
            // Point, rectangle and lasso selection share their buttons, so any selection mode
            // matches every selection entry.
            if (modeToBeAssigned == SquareMenuMode.PointSelect || modeToBeAssigned == SquareMenuMode.RectSelect || modeToBeAssigned == SquareMenuMode.LassoSelect)
            {
                individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.PointSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.RectSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect);
            }
            // Records the outgoing mode as the second previous one before previousMode is
            // overwritten below.
            if (previousMode != modeToBeAssigned)
            {
                SetSecondPreviousMode();
            }
            KeyValuePair<int, ISMSubmenuControl> itemSelect = new KeyValuePair<int, ISMSubmenuControl>();
            if ((individualButton).Count() != 0)
            {
                if (modeToBeAssigned == SquareMenuMode.PenMode)
                {
                    // Counts entries until the selected pen entry. If the pen is not found, the
                    // counter equals Count and becomes −1. For example, a selected pen third in
                    // enumeration gives penId 2, which is used with ElementAt(2) below.
                    var buttonTempVar = 0;
                    foreach (var sqMenuButtonItem in SquareMenuButtonAssignmentList)
                    {
                        if (SelectedPenSubmenuControl == sqMenuButtonItem.Value)
                        {
                            break;
                        }
                        else
                            buttonTempVar++;
                    }
                    if (SquareMenuButtonAssignmentList.Count() <= buttonTempVar)
                        buttonTempVar = -1;
                    penId = buttonTempVar;
                }

                // For the selection group, the mode stored on the first matching entry is used,
                // which can differ from the mode requested.
                previousMode = Mode = individualButton.First().Value.SubmenuSquareMenuMode;
                if (penId == -1)
                    itemSelect = individualButton.First();
                else
                    itemSelect = SquareMenuButtonAssignmentList.ElementAt(penId);

                // Flagged so that the next tap on this button opens its submenu right away.
                itemSelect.Value.ShowSubmenuOnFirstClick = true;

                {
                    // Dictionary keys match button Tags, which start at 1, while the button list
                    // is zero-based, hence Key − 1.
                    var individualSelectedButton =
                        squareMenuButtonList.ElementAt(
                            itemSelect.Key - 1);
                    previousSelectedButton =selectedButton =
                        individualSelectedButton;
                    // The centre icon comes from the first case that applies: a pen request whose
                    // entry is not the selected pen uses the given icon, or else the selected
                    // pen's icon; any other non-pen entry uses a supplied icon; otherwise the
                    // entry's own icon is used.
                    if(SelectedPenSubmenuControl!=null && SquareMenuButtonAssignmentList[itemSelect.Key]!=SelectedPenSubmenuControl
 && modeToBeAssigned == SquareMenuMode.PenMode)
                    {
                        if (iconImage != null)
                            SetSelectedCenterIcon(iconImage);
                        else
                            SetSelectedCenterIcon(SelectedPenSubmenuControl.IconImage);
                    }
                    else if (SquareMenuButtonAssignmentList[itemSelect.Key] != SelectedPenSubmenuControl && iconImage != null)
                    {
                        SetSelectedCenterIcon(iconImage);
                    }
                    else
                    {
                       SetSelectedCenterIcon(SquareMenuButtonAssignmentList[itemSelect.Key].IconImage);
                    }
                    SetSelectedBackgroundIcon(individualSelectedButton);
                    // The first entry ever selected becomes SelectedPenSubmenuControl when none is
                    // set yet.
                    if (SelectedPenSubmenuControl == null)
                    {
                        SelectedPenSubmenuControl = itemSelect.Value;
                    }
                }
            }
            else if (SquareMenuMode.AreaZoomMode == modeToBeAssigned)
            {
                previousMode = Mode = modeToBeAssigned;
                if (iconImage != null)
                    SetSelectedCenterIcon(iconImage);
            }
            else
            {
                // A mode with no button is accepted only when an AllFunctionMode button exists,
                // presumably as a mode reached through that menu. Without such a button, nothing
                // changes.
                individualButton =
                    SquareMenuButtonAssignmentList.Where(
                        itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.AllFunctionMode);

                if (individualButton.Count() != 0)
                {
                    if (iconImage != null)
                        SetSelectedCenterIcon(iconImage);
                    previousMode = Mode = modeToBeAssigned;
                }
            }

            // interior shape will not be consider inside all function
            if (individualButton.Count() != 0)
            {
                // After a pick from the AllFunctionMode submenu, only the first matching entry
                // keeps its first-click flag.
                if (previousSelectedSubmenu != null && SquareMenuMode.AllFunctionMode == previousSelectedSubmenu.SubmenuSquareMenuMode)
                {
                    ModifyShowSubmenuOnFirstClickValue(individualButton.FirstOrDefault().Key);
                }
            }
           
            // The non-short-circuit & evaluates both sides, with the same result as &&. A forced
            // call with exactly one match sets exactly the requested mode, not the stored one.
            if (individualButton.Count() == 1 & isForceFully)
            {
                previousMode = this.Mode = modeToBeAssigned;
            }

            // Keeps the control from staying in Moving when the requested mode has no button.
            if (Mode == SquareMenuMode.Moving && individualButton.Count() == 0)
                previousMode = this.Mode = modeToBeAssigned;
        }

        private void SetSecondPreviousMode()
        {
            // A mode is stored as second previous only when a button (or the shared selection
            // group) carries it.
            var individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == previousMode);
            if (previousMode == SquareMenuMode.PointSelect || previousMode == SquareMenuMode.RectSelect || previousMode == SquareMenuMode.LassoSelect)
            {
                individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.PointSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.RectSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect);
            }
            if (individualButton.Count() != 0)
            {
                secondPreviousMode = previousMode;
            }
        }
        #region Forseful apis
        /// <summary>
        /// To set the squaremenu butons and the values forcefully since there might be multiple buttons with the same squaremenu mode.
        /// </summary>
        /// <param name="modeToBeAssigned"></param>
        private void SetSquareMenuCurrentMode(SquareMenuMode modeToBeAssigned, bool IstoSetButton, bool callSHSquareMenuClick = true, bool isForceFully = false)
        {
            // Skipped during an indicator drag, because the drag release selects the mode itself.
            if (IndicatorControl1.IsMoving)
                return;
            // Defaults to Tag 1 when no button has been selected yet.
            int selectedButtonTag = previousSelectedButton == null ? 1 : Convert.ToInt32(previousSelectedButton.Tag);
            var squareMenuButtonList = GetSquareMenuButtonList();
            // Matching both mode and key picks the same button again when several buttons share a
            // mode.
            var individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == modeToBeAssigned && itemTemp.Key == selectedButtonTag);
            if (modeToBeAssigned == SquareMenuMode.PointSelect || modeToBeAssigned == SquareMenuMode.RectSelect || modeToBeAssigned == SquareMenuMode.LassoSelect)
            {
                individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.PointSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.RectSelect || itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.LassoSelect);
                // Writes the requested selection mode onto the first selection entry, so that
                // button now reports, for example, LassoSelect. At least one selection entry must
                // exist, or First() throws.
                var firstIndividualButton = individualButton.First();
                firstIndividualButton.Value.SubmenuSquareMenuMode = modeToBeAssigned;
            }
            KeyValuePair<int, ISMSubmenuControl> itemSelect = new KeyValuePair<int, ISMSubmenuControl>();
            // No direct match: falls back to the button of secondPreviousMode, or for pens the
            // entry holding SelectedPenSubmenuControl.
            if (individualButton.Count() == 0)
            {
                foreach (var sqMenuButtonItem in SquareMenuButtonAssignmentList)
                {
                    if (secondPreviousMode == sqMenuButtonItem.Value.SubmenuSquareMenuMode)
                    {
                        if (secondPreviousMode == SquareMenuMode.PenMode)
                        {
                            itemSelect = SquareMenuButtonAssignmentList.FirstOrDefault(sqMenuButtonItemTemp => sqMenuButtonItemTemp.Value == SelectedPenSubmenuControl);
                        }
                        else
                        {
                            itemSelect = sqMenuButtonItem;
                        }
                        break;
                    }
                }
                // A default KeyValuePair has a null Value, so when no fallback entry is found the
                // method returns without changing anything.
                if (itemSelect.Value == null)
                {
                    return;
                }
                previousMode = Mode = itemSelect.Value.SubmenuSquareMenuMode;
            }
            else
            {
                previousMode = Mode = individualButton.First().Value.SubmenuSquareMenuMode;
                itemSelect = individualButton.First();
            }
            itemSelect.Value.ShowSubmenuOnFirstClick = true;
            // Same Key − 1 mapping from dictionary key to button list position as in the public
            // overload.
            var buttonSelected = squareMenuButtonList.ElementAt(itemSelect.Key - 1);
            previousSelectedButton = selectedButton = buttonSelected;

            SetSelectedCenterIcon(SquareMenuButtonAssignmentList[itemSelect.Key].IconImage);
            SetSelectedBackgroundIcon(buttonSelected);
            if (SelectedPenSubmenuControl == null)
                SelectedPenSubmenuControl = itemSelect.Value;
            var eleArg = new SHSquareMenuEventArgs();
            eleArg.SelectedSubmenuControl = itemSelect.Value;
            eleArg.squareMenuMainControl = this;
            // Raised so the host learns which submenu, and so which pen, is now active. Callers
            // such as InitilizeStoryboards pass false to stay silent.
            if (OnSHSquareMenuClick != null & callSHSquareMenuClick)
            {
                // The click is raised here since the squaremenu control will not know the pen id changed in the case of single pen support along with big pad with pen.
                OnSHSquareMenuClick(buttonSelected, eleArg);
            }

            if (individualButton.Count() == 1 & isForceFully)
            {
                previousMode = this.Mode = modeToBeAssigned;
            }
        }

        /// <summary>
        /// To set the Squaremenu button icon and title forcefuly when the system needs to be forced from the other application.
        /// </summary>
        /// <param name="modeTobeSet"></param>
        public void SetSquareMenuModeForAllSquareMenuInActivePenB(SquareMenuMode modeTobeSet,BitmapImage iconImage=null)
        {
            // One-shot modes only re-highlight the remembered tool button, Paste moves to point
            // selection through the private overload, and every other mode goes through the public
            // overload with the optional icon.
            switch (modeTobeSet)
            {
                case SquareMenuMode.SaveMode:
                case SquareMenuMode.FolderMode:
                case SquareMenuMode.CaptureMode:
                case SquareMenuMode.PrintMode:
                case SquareMenuMode.DeleteMode:
                case SquareMenuMode.UndoMode:
                case SquareMenuMode.RedoMode:
                case SquareMenuMode.InsertImage:
                case SquareMenuMode.ExtAppSetting:
                case SquareMenuMode.AllFunctionMode:
                case SquareMenuMode.WebSearch:
                case SquareMenuMode.ScreenShadeMode:
                case SquareMenuMode.SpotLightMode:
                case SquareMenuMode.SendEmailMode:
                case SquareMenuMode.ImportImages:
                case SquareMenuMode.SwitchButton:
                case SquareMenuMode.ExitMode:
                    modeTobeSet = previousMode;
                    SetSelectedBackgroundIcon(previousSelectedButton);
                    break;
                case SquareMenuMode.PasteMode:
                    modeTobeSet = SquareMenuMode.PointSelect;
                    SetSquareMenuCurrentMode(modeTobeSet, true);
                    break;
                default:
                    SetSquareMenuCurrentMode(modeTobeSet, -1, false, iconImage);
                    break;
            }

        }
        #endregion


        /// <summary>
        /// To set the selected cursor profile to the drawing area.
        /// </summary>
        /// <param name="selectedSquareMenuButton"></param>
        public Cursor GetSelectedSubmenuCursor(Button selectedSquareMenuButton)
        {
            // A null button is treated as Tag 1. When no assignment has that key, the arrow cursor
            // is returned.
            int selectedButtonTag = selectedSquareMenuButton == null ? 1 : Convert.ToInt32(selectedSquareMenuButton.Tag);
            var squareMenuButtonList = GetSquareMenuButtonList();
            var individualButton = SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Key == selectedButtonTag);
            if (individualButton.Count() != 0)
            {
                return individualButton.FirstOrDefault().Value.SubmenuCursor;
            }
            else
            {
                return Cursors.Arrow;
            }
        }
        /// <summary>
        /// To set the center indicator icon based on the submenu values. Especially for the pen Submenu
        /// </summary>
        /// <param name="selectedSubmenuChangedImage"></param>
        public void SetSelectedCenterIcon(BitmapImage selectedSubmenuChangedImage)
        {
            // Stores the image on the indicator and also asks it to redraw with that image.
            IndicatorControl1.IndicatorBitMapImage = selectedSubmenuChangedImage;
            IndicatorControl1.IndicatorIconChange(selectedSubmenuChangedImage);
        }

        /// <summary>
        /// To get the currently selected button Id.
        /// </summary>
        /// <returns></returns>
        public int GetselectedButtonId()
        {
            int intSelectedTag;
            IEnumerable<Button> buttonList = GetSquareMenuButtonList();
            // Compares Background by reference with the exact brush instances that
            // SetSelectedBackgroundIcon assigns. First() throws if no button is highlighted.
            if (isLargeSquaremenu)
                intSelectedTag = Convert.ToInt32(buttonList.Where(buttonTemp => buttonTemp.Background == SelectedBackground).First().Tag);
            else
                intSelectedTag = Convert.ToInt32(buttonList.Where(buttonTemp => buttonTemp.Background == SelectedBackgroundSmall).First().Tag);
            return intSelectedTag;
        }

        #region Sets the background image based on the Squaremenu button Clicked
        /// <summary>
        /// To set the Selected background.
        /// </summary>
        /// <param name="button"></param>
        private void SetSelectedBackgroundIcon(Button button)
        {
            //this is the method where it set the button icons when squaremenu is clicked
            var senderButtonFront = grdSquareMenuFront.Children.OfType<Button>();
            // A null argument leaves every button unhighlighted, because no button equals it.
            var senderButtonBack = grdSquareMenuBack.Children.OfType<Button>();
            senderButtonFront.Union(senderButtonBack).ToList().ForEach(item =>
            {
                if (item != button)
                {
                    // Unselected buttons get a transparent outer background, the default base
                    // image on their inner grid, and a disabled title.
                    item.Background = Brushes.Transparent;
                    if (item.Content.GetType() == typeof(Grid))
                    {
                        ((Grid)item.Content).Background = DefaultBackground;
                        var viewBox = ((Grid)item.Content).Children.OfType<StackPanel>().First().Children.OfType<Viewbox>().First();
                        (viewBox.Child as System.Windows.Controls.TextBlock).IsEnabled = false;
                    }
                }
                else
                {
                    if (item.Content.GetType() == typeof(Grid))
                    {
                        ((Grid)item.Content).Background = Brushes.Transparent;
                        // The selected button's inner grid goes transparent so the selected brush
                        // set on the button itself shows through, and its title is enabled.
                        var viewBox = ((Grid)item.Content).Children.OfType<StackPanel>().First().Children.OfType<Viewbox>().First();
                        (viewBox.Child as System.Windows.Controls.TextBlock).IsEnabled = true;
                    }
                    if (isLargeSquaremenu)
                        item.Background = SelectedBackground;
                    else
                        item.Background = SelectedBackgroundSmall;
                }
            });

        }
        #endregion
        #endregion

        #region SHAPI Events for the Button
        private void btnMenu_Click_MouseUp(object sender, MouseButtonEventArgs e)
        {
            HandleUpEvent(sender as Button);
            // Runs after HandleUpEvent, so the page-arrow refresh sees any state that the click
            // changed.
            DisplayPageNumber(e.GetPosition(this));
            e.Handled = true;
        }

        private void DisplayPageNumber(Point point)
        {
            // Only a zoomed-in menu shows page arrows. A release inside the square replays the
            // arrow-visibility storyboard for the current page.
            switch (SqmenuState)
            {
                case SquaremenuState.ZoomedIn:
                case SquaremenuState.SubmenuZoomedIn:
                    {
                        if (!IndicatorControl1.IsMoving)
                        {
                            if (CheckClickOnSquareMenu(point))
                            {
                                // pageNo keeps its value in both branches. Only the choice of
                                // storyboard depends on it.
                                if (pageNo == 1)
                                {
                                    pageNo = 1;
                                    stPgNxt1Visibility.Begin();
                                }
                                else
                                {
                                    pageNo = 2;
                                    stPgNxt2Visibility.Begin();
                                }
                            }
                        }
                    }
                    break;
            }

        }

        private void btnMenu_Click_StylusDown(object sender, StylusEventArgs e)
        {
            SetSelectedBackgroundIcon(sender as Button);
            e.Handled = true;
        }

        private void btnMenu_Click_StylusUp(object sender, StylusEventArgs e)
        {
            HandleUpEvent(sender as Button);

            DisplayPageNumber(e.GetPosition(this));
            // BookMarkMode and AllFunctionMode let the stylus-up bubble on. The empty catch also
            // covers a null previousSelectedSubmenu, in which case the event stays unhandled.
            try
            {
                if (previousSelectedSubmenu.SubmenuSquareMenuMode != SquareMenuMode.BookMarkMode && previousSelectedSubmenu.SubmenuSquareMenuMode != SquareMenuMode.AllFunctionMode)
                    e.Handled = true;
            }
            catch
            { }
        }

        #endregion
        #region Next and previous page navigation and its storyboard

        /// <summary>
        /// To set the Page number based on the current selection.
        /// </summary>
        /// <param name="pageNo"></param>
        private void SetPageVisible(int pageNo)
        {
            // Shows one page grid and collapses the other, then runs the storyboard that switches
            // to the matching page arrow.
            if (pageNo == 1)
            {
                grdSquareMenuFront.Visibility = Visibility.Visible;
                grdSquareMenuBack.Visibility = Visibility.Collapsed;
                stPgNxt1Visibility.Begin();
            }
            else
            {
                grdSquareMenuFront.Visibility = Visibility.Collapsed;
                grdSquareMenuBack.Visibility = Visibility.Visible;
                stPgNxt2Visibility.Begin();
            }
        }

        /// <summary>
        /// To Set the Page number to the Squaremenu when the Animation is completed.
        /// </summary>
        /// <param name="setPageNo"></param>
        private void TurnPage(int setPageNo)
        {
            // While a turn is running, the request is ignored, but the navigation arrows and
            // MenuModeChanged below still update.
            if (!isAnimating)
            {
                // Reports Moving so the host treats the page turn as an interaction with the menu.
                if (MenuModeChanged != null)
                    MenuModeChanged(SquareMenuMode.Moving, DeviceId);
                if (setPageNo == 1)
                {
                    // The target page is made visible before its storyboard starts. The Completed
                    // handler later collapses the other page.
                    grdSquareMenuFront.Visibility = Visibility.Visible;
                    pageNo = 1;
                    stPgNxt1.Begin();
                    stPgNxt1Visibility.Begin();
                    isAnimating = true;
                }
                else
                {
                    pageNo = 2;
                    grdSquareMenuBack.Visibility = Visibility.Visible;
                    stPgNxt2.Begin();
                    stPgNxt2Visibility.Begin();
                    isAnimating = true;
                }
            }
            SetSquremenuPageNavigation();
        }

        /// <summary>
        /// To Display the zoomed in squaremenu page without animation.
        /// </summary>
        /// <param name="setPageNo"></param>
        private void TurnPageImmediate(int setPageNo)
        {
            // Builds the storyboards on demand, because this can run before the Loaded handler has
            // built them.
            if (stPgNxt1Immediate == null)
            {
                InitilizeStoryboards();
            }
            // Neither pageNo nor isAnimating is touched here. Callers such as ZoomIn set pageNo
            // themselves.
            if (!isAnimating)
            {
                if (setPageNo == 1)
                {
                    grdSquareMenuFront.Visibility = Visibility.Visible;
                    stPgNxt1Immediate.Begin();
                    stPgNxt1Visibility.Begin();
                }
                else
                {
                    grdSquareMenuBack.Visibility = Visibility.Visible;
                    stPgNxt2Immediate.Begin();
                    stPgNxt2Visibility.Begin();
                }
            }
        }


        /// <summary>
        /// To get the Submenu location based on the button position
        /// </summary>
        /// <param name="btnSender"></param>
        /// <param name="userControl"></param>
        /// <returns></returns>
        public Point GetLocationSubMneu(FrameworkElement btnSender, FrameworkElement userControl)
        {
            Window win = System.Windows.Window.GetWindow(this);
            int intHeight = Convert.ToInt32(((UIElement)win.Content).RenderSize.Height);
            int intWidth = Convert.ToInt32(((UIElement)win.Content).RenderSize.Width);
            // The submenu opens at the button's bottom-right corner. For example, with a window
            // 1280 wide, a button at X 1100 and 100 wide, and a submenu 200 wide, 1400 > 1280, so
            // X becomes 1100 − 200 = 900.
            Point outerPoint = btnSender.TransformToAncestor(this).Transform(new Point(0, 0));
            Point newPoint = new Point(outerPoint.X + btnSender.ActualWidth, outerPoint.Y + btnSender.ActualHeight);
            //Condition to check whether the submenu will go out of area on right side and left side
            if (intWidth < Convert.ToInt32(newPoint.X + userControl.Width))
            {
                newPoint.X = outerPoint.X - userControl.Width;
            }
            // When flipping to the left still leaves it off-screen, the submenu is pinned 10 from
            // the edge.
            if (0 > newPoint.X)
            {
                newPoint.X = 10;
            }

            //Condition to check whether the submenu will go out of area on downs and above   side
            if (intHeight < Convert.ToInt32(newPoint.Y + userControl.Height))
            {
                // Flips the submenu above the button when it would pass the bottom, and pins it to
                // 10 when that goes above the top.
                newPoint.Y = outerPoint.Y - userControl.Height;
            }
            if (0 > newPoint.Y)
            {
                newPoint.Y = 10;
            }

            return newPoint;
        }

        #endregion
        #region Zoom in and out
        private void SetSubMenuAnimation()
        {
            // Copies both pages' zoom-out animations, except those that target the indicator, into
            // the submenu zoom-out storyboard.
            foreach (var ditr in stZoomOut.Children.OfType<DoubleAnimationUsingKeyFrames>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                stSubMenuZoomOut.Children.Add((Timeline)ditr.Clone());

            }
            foreach (var ditr in stZoomOut.Children.OfType<DoubleAnimation>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                stSubMenuZoomOut.Children.Add((Timeline)ditr.Clone());
            }
            foreach (var ditr in stZoomOutPg2.Children.OfType<DoubleAnimationUsingKeyFrames>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                stSubMenuZoomOut.Children.Add((Timeline)ditr.Clone());

            }
            foreach (var ditr in stZoomOutPg2.Children.OfType<DoubleAnimation>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                stSubMenuZoomOut.Children.Add((Timeline)ditr.Clone());

            }
            // Starts empty. It later holds the animations taken out for the tapped button, so they
            // can be put back on the next call.
            stTemp = new Storyboard();
        }


        /// <summary>
        /// To start the sub menu animation
        /// </summary>
        /// <param name="strTag"></param>
        public void StartSubMenuAnimation(string strTag)
        {
            // Builds the storyboards on demand, because stTemp exists only after
            // InitilizeStoryboards.
            if (stTemp == null)
            {
                InitilizeStoryboards();
            }
            // First puts back the animations removed on the previous call, so each call starts
            // from the full set.
            foreach (Timeline ele in stTemp.Children)
            {
                this.stSubMenuZoomOut.Children.Add(ele);
            }
            stTemp.Children.Clear();
            // strTag must contain an underscore. The part after it names the keyframe-animation
            // target, while the whole tag names the target of a plain DoubleAnimation.
            string[] split = strTag.Split('_');
            // ToList copies the matches so they can be removed from the collection while it is
            // iterated. The tapped button's animations are parked in stTemp, so that button keeps
            // its place while the rest zoom out.
            foreach (var ditr in stSubMenuZoomOut.Children.OfType<DoubleAnimationUsingKeyFrames>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() == split[1]).ToList())
            {
                stTemp.Children.Add((Timeline)ditr.Clone());
                stSubMenuZoomOut.Children.Remove(ditr);
            }
            foreach (var ditr in stSubMenuZoomOut.Children.OfType<DoubleAnimation>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() == strTag).ToList())
            {
                stTemp.Children.Add((Timeline)ditr.Clone());
                stSubMenuZoomOut.Children.Remove(ditr);
            }

            // Fades both page arrows from 1 to 0 over 0.2 s along with the zoom-out.
            var daDisplayOn = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.2)),
                From = 1,
                To = 0
            };
            Storyboard.SetTargetName(daDisplayOn, ImgPgNxt_1.Name);
            Storyboard.SetTargetProperty(daDisplayOn, new PropertyPath(UIElement.OpacityProperty));
            stSubMenuZoomOut.Children.Add(daDisplayOn);


            var daDisplayOn1 = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.2)),
                From = 1,
                To = 0
            };
            Storyboard.SetTargetName(daDisplayOn1, ImgPgNxt.Name);
            Storyboard.SetTargetProperty(daDisplayOn1, new PropertyPath(UIElement.OpacityProperty));
            stSubMenuZoomOut.Children.Add(daDisplayOn1);
            // Only the storyboard start is skipped during another animation. The timeline changes
            // above have already been made.
            if (!isAnimating)
            {
                stSubMenuZoomOut.Begin(this);
                isAnimating = true;
            }
        }
        private void SetSubMenuAnimationZoomIn()
        {
            // Besides the indicator, the page-one keyframe animations on "ImgTrCenter" are
            // excluded from the submenu zoom-in.
            foreach (var ditr in stZoomIn.Children.OfType<DoubleAnimationUsingKeyFrames>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name).Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != "ImgTrCenter"))
            {
                stSubmenuZoomIn.Children.Add((Timeline)ditr.Clone());
            }
            foreach (var ditr in stZoomIn.Children.OfType<DoubleAnimation>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                stSubmenuZoomIn.Children.Add((Timeline)ditr.Clone());
            }
            foreach (var ditr in stZoomInPg2.Children.OfType<DoubleAnimationUsingKeyFrames>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                {
                    stSubmenuZoomIn.Children.Add((Timeline)ditr.Clone());
                }
            }
            foreach (var ditr in stZoomInPg2.Children.OfType<DoubleAnimation>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() != IndicatorControl1.Name))
            {
                {
                    stSubmenuZoomIn.Children.Add((Timeline)ditr.Clone());
                }
            }


            stTempZoomin = new Storyboard();
        }

        /// <summary>
        /// To start the Animation for zoom in.
        /// </summary>
        /// <param name="strTag"></param>
        public void StartSubMenuAnimationZoomIn(string strTag)
        {
            // Mirrors StartSubMenuAnimation for zooming back in: parked animations are restored,
            // the tapped button's are parked again, and the arrows fade from 0 to 1 over 0.1 s.
            foreach (Timeline ele in stTempZoomin.Children)
            {
                this.stSubmenuZoomIn.Children.Add(ele);
            }
            stTempZoomin.Children.Clear();
            string[] split = strTag.Split('_');
            foreach (var ditr in stSubmenuZoomIn.Children.OfType<DoubleAnimationUsingKeyFrames>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() == split[1]).ToList())
            {
                stTempZoomin.Children.Add((Timeline)ditr.Clone());
                stSubmenuZoomIn.Children.Remove(ditr);
            }
            foreach (var ditr in stSubmenuZoomIn.Children.OfType<DoubleAnimation>().Where(ditr => ditr.GetValue(Storyboard.TargetNameProperty).ToString() == strTag).ToList())
            {
                stTempZoomin.Children.Add((Timeline)ditr.Clone());
                stSubmenuZoomIn.Children.Remove(ditr);
            }
            var daDisplayOn = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.1)),
                From = 0,
                To = 1
            };
            Storyboard.SetTargetName(daDisplayOn, ImgPgNxt_1.Name);
            Storyboard.SetTargetProperty(daDisplayOn, new PropertyPath(UIElement.OpacityProperty));
            stSubmenuZoomIn.Children.Add(daDisplayOn);

            var daDisplayOn1 = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.1)),
                From = 0,
                To = 1
            };
            Storyboard.SetTargetName(daDisplayOn1, ImgPgNxt.Name);
            Storyboard.SetTargetProperty(daDisplayOn1, new PropertyPath(UIElement.OpacityProperty));
            stSubmenuZoomIn.Children.Add(daDisplayOn1);
            // Every button is made visible before the storyboard runs, because the submenu
            // zoom-out left all but the selected one hidden.
            SetAllSquaremenuButtonsVisible();
            if (!isAnimating)
            {
                IndicatorControl1.Visibility = Visibility.Visible;
                stSubmenuZoomIn.Begin(this);
                isAnimating = true;
            }
        }

        /// <summary>
        /// To get Squaremenu state to zoomin.
        /// </summary>
        public void ZoomIn(int pageNoLocal = 0)
        {
            // Ignored during an indicator drag, a menu move or another animation.
            if (!IndicatorControl1.IsMoving && !IsMoving && !isAnimating)
            {
                SetAllSquaremenuButtonsVisible();
                if (selectedButton != null)
                {
                    if (pageNoLocal == 0)
                    {
                        // Buttons with Tag below 9 are on the front page. For example, a selected
                        // Tag of 11 opens page 2 and a Tag of 3 opens page 1.
                        pageNoLocal = pageNo = Convert.ToInt32(selectedButton.Tag) < 9 ? 1 : 2;
                    }
                    else
                    {
                        pageNo = pageNoLocal;
                    }
                    SetPageForExtApp(pageNoLocal);
                }
                else
                {
                    // With no selected button, the stored pageNo decides which page is shown.
                    SetPageVisible(pageNo);
                }
                stZoomIn.Begin();
                stZoomInPg2.Begin();
                ImgPgNxt.Visibility = ImgPgNxt_1.Visibility = Visibility.Visible;
                // Corrected with animation, after the default 0.5 s delay, so the expanded menu is
                // pulled back inside the window.
                CheckBounds(canInner);
                isAnimating = true;
                IndicatorControl1.ZoomOut();
                IndicatorControl1.IsDragable = true;
            }
        }

        private void SetPageForExtApp(int pageNoLocal)
        {
            TurnPageImmediate(pageNoLocal);
            SetPageVisible(pageNoLocal);
        }

        /// <summary>
        /// To get Squaremenu state to Zoomout.
        /// </summary>
        public void ZoomOut()
        {
            // Runs only after a zoom-in has completed, because only stZoomIn_Completed clears
            // isZoomIn. A zoom-out requested earlier is ignored.
            if (!IndicatorControl1.IsMoving && !isAnimating && !isZoomIn)
            {
                IndicatorControl1.Visibility = Visibility.Visible;
                stZoomOut.Begin();
                stZoomOutPg2.Begin();
                ImgPgNxt.Visibility = ImgPgNxt_1.Visibility = Visibility.Collapsed;
                IndicatorControl1.ZoomIn();
                // Set as the zoom-out starts, which blocks a second zoom-out until the next
                // zoom-in completes.
                isZoomIn = true;
                isAnimating = true;
                IndicatorControl1.IsDragable = true;
            }
        }
        /// <summary>
        /// Only the page-one storyboards change SqmenuState. Whichever of the paired storyboards
        /// completes first clears isAnimating.
        /// </summary>
        void stZoomIn_Completed(object sender, EventArgs e)
        {
            isZoomIn = false;
            SqmenuState = SquaremenuState.ZoomedIn;
            isAnimating = false;
        }
        void stZoomInPg2_Completed(object sender, EventArgs e)
        {
            isZoomIn = false;
            isAnimating = false;
        }
        void stZoomOut_Completed(object sender, EventArgs e)
        {
            // Buttons are hidden only after the zoom-out finishes, so they stay visible while they
            // animate away.
            SetAllSquaermneuButtonsHide();
            SqmenuState = SquaremenuState.ZoomedOut;
            ImgPgNxt.Visibility = ImgPgNxt_1.Visibility = Visibility.Collapsed;
            isAnimating = false;
            IndicatorControl1.Visibility = Visibility.Visible;
        }
        void stZoomOutPg2_Completed(object sender, EventArgs e)
        {
            isAnimating = false;
        }
        void stSubmenuZoomIn_Completed(object sender, EventArgs e)
        {
            isAnimating = false;
            SqmenuState = SquaremenuState.SubmenuZoomedIn;
        }
        void stSubMenuZoomOut_Completed(object sender, EventArgs e)
        {
            // Once the submenu has zoomed out, the indicator is collapsed and every button except
            // the selected one is hidden.
            IndicatorControl1.Visibility = Visibility.Collapsed;
            isAnimating = false;
            SetAllSquaermneuButtonsHideSubMenu();
            SqmenuState = SquaremenuState.SubmenuZoomedOut;
        }


        /// <summary>
        /// A page turn ends with only the target page visible, because TurnPage made it visible
        /// without collapsing the other page.
        /// </summary>
        void stPgNxt1_Completed(object sender, EventArgs e)
        {
            isAnimating = false;
            grdSquareMenuFront.Visibility = Visibility.Visible;
            grdSquareMenuBack.Visibility = Visibility.Collapsed;
        }

        void stPgNxt2_Completed(object sender, EventArgs e)
        {
            isAnimating = false;
            grdSquareMenuFront.Visibility = Visibility.Collapsed;
            grdSquareMenuBack.Visibility = Visibility.Visible;
        }
        void stPgNxt1Visibility_Completed(object sender, EventArgs e)
        {
            ImgPgNxt.Visibility = Visibility.Visible;
            ImgPgNxt_1.Visibility = Visibility.Collapsed;
        }

        void stPgNxt2Visibility_Completed(object sender, EventArgs e)
        {
            ImgPgNxt.Visibility = Visibility.Collapsed;
            ImgPgNxt_1.Visibility = Visibility.Visible;
        }
        void stPgNxt1Immediate_Completed(object sender, EventArgs e)
        {
            // The immediate storyboards can leave buttons faded, so their opacity is reset to 1
            // here.
            grdSquareMenuFront.Visibility = Visibility.Visible;
            grdSquareMenuBack.Visibility = Visibility.Collapsed;
            grdSquareMenuFront.Children.OfType<Button>().ToList().ForEach(p =>
            {
                p.Opacity = 1;
            });
        }

        void stPgNxt2Immediate_Completed(object sender, EventArgs e)
        {
            grdSquareMenuBack.Children.OfType<Button>().ToList().ForEach(p =>
            {
                p.Opacity = 1;
            });
            grdSquareMenuFront.Visibility = Visibility.Collapsed;
            grdSquareMenuBack.Visibility = Visibility.Visible;
        }

        private void canInner_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isSqmenuClicked = true;
        }
       
        private void canInner_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Shows a drop shadow only while a press inside the canvas is dragging the indicator.
            // A new effect object is assigned on every move event.
            if (isSqmenuClicked && IndicatorControl1.IsMoving)
            {
                canInner.Effect = new DropShadowEffect
                {
                    Color = Colors.Black,
                    Direction = -45,
                    BlurRadius = 5,
                    ShadowDepth = 10,
                    Opacity = 1
                };
            }
        }
        private void canInner_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Removes the shadow only when this canvas saw the press.
            if (isSqmenuClicked)
            {
                canInner.Effect = null;
            }
            isSqmenuClicked = false;
        }
        #endregion
        #region Property Changed
        /// <summary>
        /// To raise the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region Auto Automation
        /// <summary>
        /// To enable the ItemType Property.
        /// </summary>
        /// <param name="controlElement"></param>
        /// <param name="valueString"></param>
        internal void SetAutomationValues(UIElement controlElement, string valueString)
        {
            // Exposes the button title as its UI Automation item type.
            controlElement.SetValue(AutomationProperties.ItemTypeProperty, valueString);
        }
        #endregion
        #region LongPress
        /// <summary>
        /// To start a Long Press Timer 
        /// </summary>
        /// <param name="interval"></param>
        public void StartLongPressTimer(Point position,int interval = 1500)
        {
            // Converts the press point out of scaled units. For example, at scale 1.25, the point
            // (500, 250) becomes (400, 200).
            position.X = position.X / Globals.GetCurrentScalingFactor().X;
            position.Y = position.Y / Globals.GetCurrentScalingFactor().Y;
            // An interval of 0 falls back to the default of 1500 ms.
            if (interval == 0)
                interval = 1500;
            //Longpress timer used to setup the longpress check.
            if (!longPressBackgroundWorker.IsBusy)
            {
                longpressPoint = position;
                longPressMre.Reset();
                longPressBackgroundWorker.RunWorkerAsync(interval);
            }
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // WaitOne returns false on timeout, which means no signal arrived within the
                // interval and the press counts as a long press.
                if (!longPressMre.WaitOne(Convert.ToInt32(e.Argument)))
                {
                    //to set the Long Press is occuring
                    IsLongPress = true;
                    // Invoke blocks the worker until the slide has started on the UI thread. The
                    // reset event is signalled afterwards, so the event is left set once the
                    // worker ends.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        
                        ShowIndicatorLongPress();
                    }));
                    SignallongPressMre();
                }
            }
            catch (Exception)
            {
                // Any failure is swallowed and the event is set, so no later wait blocks on it.
                SignallongPressMre();
            }
        }

        /// <summary>
        /// To signal the Manual Reset event 
        /// </summary>
        private void SignallongPressMre()
        {
            longPressMre.Set();
        }
        
        /// <summary>
        /// To show the square menu while the long press occurs
        /// </summary>
        public void ShowIndicatorLongPress()
        {
            //Storyboard to bring the squaremenu center to stylus/mouse position 
            if (ChangePosition)
            {
                // Centres the menu on the press point. For example, a press at (400, 200) with a
                // 300×300 grid gives a target top-left of (250, 50). Nothing moves when
                // ChangePosition is false.
                double LongPressX = longpressPoint.X - grdSquareMenuFront.MaxWidth / 2;
                double LongPressY = longpressPoint.Y - grdSquareMenuFront.MaxHeight / 2;

                TranslateTransform tr = new TranslateTransform();
                // Replaces any earlier render transform with an identity translation, so only the
                // Canvas.Left/Top animation moves the menu.
                this.canInner.RenderTransform = tr;


                var daLPX = new DoubleAnimation(LongPressX, TimeSpan.FromSeconds(LongPressAnimationDuration));
                var daLPY = new DoubleAnimation(LongPressY, TimeSpan.FromSeconds(LongPressAnimationDuration));
                var stLongPress = new Storyboard
                {
                    Duration = new Duration(TimeSpan.FromSeconds(LongPressAnimationDuration)),
                    DecelerationRatio = 1
                };
                // These animations target canInner by reference through SetTarget, so unlike
                // CheckBounds they do not need a namescope.
                Storyboard.SetTarget(daLPX, canInner);
                Storyboard.SetTarget(daLPY, canInner);
                Storyboard.SetTargetProperty(daLPX, new PropertyPath(Canvas.LeftProperty));
                Storyboard.SetTargetProperty(daLPY, new PropertyPath(Canvas.TopProperty));
                stLongPress.Children.Add(daLPX);
                stLongPress.Children.Add(daLPY);
                EventHandler stLongPress_Completed = null;
                stLongPress_Completed = new EventHandler((object sender, EventArgs e) =>
                {
                    // The handler unsubscribes itself, because a new storyboard and handler are
                    // built on every long press.
                    stLongPress.Completed -= stLongPress_Completed;
                    IndicatorControl1.ShowIndicator();
                    Canvas.SetLeft(canInner, LongPressX);
                    Canvas.SetTop(canInner, LongPressY);
                    // The slide can end partly off-screen, so the bounds are corrected with
                    // animation afterwards.
                    CheckBounds(canInner);
                    indicatorVisibility = true;
                    // To Disable long press
                    IsLongPressTimerStarted = false;
                    LongPressPreviousPoint = new Point(-1, -1);
                    SquareMenuPosition = new Point(Canvas.GetLeft(canInner), Canvas.GetTop(canInner));
                    //To Invoke click event when the longpress occurs
                    {
                        if (OnLongPressIndicatorShown != null)
                        {
                            // Subscribers receive the menu's DeviceId as InstanceID, which tells
                            // them which menu opened.
                            OnLongPressIndicatorShown(this, new SHSquareMenuEventArgs() { InstanceID = this.DeviceId });
                        }
                    }
                    SquareMenuLocation = new Point(Canvas.GetLeft(canInner), Canvas.GetTop(canInner));
                });
                stLongPress.Completed += stLongPress_Completed;

                stLongPress.Begin();
            }
        }
        /// <summary>
        /// To stop the long press and set the Squaremenu position to the current mouse/stylus down position.
        /// </summary>
        /// <param name="endPoint"></param>
        public void StopLongPressTimer(Point endPoint,bool isFromUpEvent=false)
        {
            // To Cancel the longpress operation
            if (!isFromUpEvent)
            {
                // A cancel that does not come from an up event moves the long-press point to the
                // end point. The signal then ends a pending wait before its timeout, so no long
                // press fires.
                longpressPoint = endPoint;
            }
            SignallongPressMre();
        }

        public void StopLongPressTimer()
        {
            // Ends any pending wait without changing the stored long-press point.
            SignallongPressMre();
        }
        public bool DistanceLongPress(Point curPoint)
        {
            // Reports movement of more than 10 units on either axis from LongPressPreviousPoint.
            // For example, from (100, 100) to (105, 112), the Y change of 12 gives true.
            if (Math.Abs(LongPressPreviousPoint.X - curPoint.X) > 10 ||
                Math.Abs(LongPressPreviousPoint.Y - curPoint.Y) > 10)
            {
                return true;
            }
            return false;
        }
        #endregion
        // This function is used to set the indicator icon updated when the indicator is to be set at the time user drags and drops on 
        // the workspace from shortcut window.
        public void SetIndicatorIcon(BitmapImage bitmapImage, int btnIndex)
        {
            // btnIndex is a zero-based position in the button list, not a Tag key as used in the
            // assignment dictionary.
            var squareMenuButtonList = GetSquareMenuButtonList();
            // Only the indicator's image property is set. The redraw call that
            // SetSelectedCenterIcon also makes is not made here.
            IndicatorControl1.IndicatorBitMapImage = bitmapImage;
            var individualSelectedButton = squareMenuButtonList.ElementAt(btnIndex);
            SetSelectedBackgroundIcon(individualSelectedButton);
            // The highlighted button becomes the one to return to only when none was remembered
            // yet.
            if (previousSelectedButton == null)
                previousSelectedButton = individualSelectedButton;
        }

        /// <summary>
        /// The zoom state of the Square menu.
        /// </summary>
        public enum SquaremenuState
        {
            /// <summary>
            /// The first four values have fixed numbers, 0 to 3, and they are the states the zoom
            /// Completed handlers assign.
            /// </summary>
            ZoomedIn = 0,
            ZoomedOut = 1,
            SubmenuZoomedIn = 2,
            SubmenuZoomedOut = 3,
            // The states below are the program's own; the menu itself sets only the four above.
            OpenedByZoomTap,
            DragStart,
            Inking,
            FocusState,
            NoteState,
        }
    }
}
