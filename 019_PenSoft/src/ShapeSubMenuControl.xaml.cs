/*
 * Defines the items behind the shape submenu buttons, an event-args type that carries a shape's
 * selected settings, a base class that closes a submenu when the user presses elsewhere in the
 * main window, and a submenu for choosing a sticky note's color. The button items raise change
 * notifications through the inherited OnPropertyChanged. SubMenuBase reacts to its own visibility:
 * showing it attaches preview mouse and stylus handlers to the main window's root grid, and hiding
 * it detaches them and raises OnSubMenuClosed. While those handlers are attached, a press outside
 * the submenu unloads it and zooms out its square menu, which is found by Id. The sticky-note
 * control lists five colors and reports a selection, or the close button, through OnColorChanged.
 */
using SquareMenu;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace PenSoft
{
    /// <summary>
    /// Item for a shape choice; SelShape and SelectedImagePath are plain auto-properties and raise
    /// no change notification, unlike the other button items.
    /// </summary>
    public class ShapeMenuButton : ShapesClass
    {
        public ShapeSubmenuControl.ShapeMode SelShape { get; set; }
        public string SelectedImagePath { get; set; }
        public ShapeMenuButton()
        {

        }
        public ShapeMenuButton(ShapeSubmenuControl.ShapeMode _selectedShape)
        {
            SelShape = _selectedShape;

        }
    }

    /// <summary>
    /// Item for a color choice; ShapePropertyType is a plain int with no notification.
    /// </summary>
    public class ShapeColorButton : ShapesClass
    {
        private Color colorValue;
        public int ShapePropertyType { get; set; }
        public Color ColorValue
        {
            get
            {
                return colorValue;
            }
            set
            {
                // The value is stored and announced only when it differs, so assigning the same
                // color raises nothing; the constructor goes through this setter, so a color
                // different from the field's default is announced once at construction.
                if (value != colorValue)
                {
                    colorValue = value;
                    OnPropertyChanged("ColorValue");
                }

            }
        }

        public ShapeColorButton(Color colorValue)
        {
            ColorValue = colorValue;
        }
        public ShapeColorButton()
        {

        }
    }

    public class ShapeThicknessButton : ShapesClass
    {
        private double thicknessValue;

        public double ThicknessValue
        {
            get
            {
                return thicknessValue;
            }
            set
            {
                // Same compare-then-notify rule as ColorValue: an unchanged thickness raises no
                // notification.
                if (value != thicknessValue)
                {
                    thicknessValue = value;
                    OnPropertyChanged("ThicknessValue");
                }

            }
        }

        public ShapeThicknessButton(double thicknessValue)
        {
            ThicknessValue = thicknessValue;
        }
        public ShapeThicknessButton()
        {

        }

    }

    public class BorderLineStyleButton : ShapesClass
    {
        private ShapeSubmenuControl.ShapeBorderLineStyle borderLineStyleValue;
        public ShapeSubmenuControl.ShapeBorderLineStyle BorderLineStyleValue
        {
            get
            {
                return borderLineStyleValue;
            }
            set
            {
                if (value != borderLineStyleValue)
                {
                    borderLineStyleValue = value;
                    OnPropertyChanged("BorderLineStyle");
                }

            }
        }

        /// <summary>
        /// Assigns the field directly and bypasses the setter, so building the item raises no
        /// change notification.
        /// </summary>
        public BorderLineStyleButton(ShapeSubmenuControl.ShapeBorderLineStyle borderLineStyleValue)
        {
            this.borderLineStyleValue = borderLineStyleValue;
        }
        public BorderLineStyleButton()
        {

        }
    }

    public class LinePointStyleButton : ShapesClass
    {
        private ShapeSubmenuControl.LinePointStyle linePointStyleValue;
        /// <summary>
        /// Plain int with no notification; only the style value below notifies.
        /// </summary>
        public int LinePointPosition { get; set; }
        public ShapeSubmenuControl.LinePointStyle LinePointStyleValue
        {
            get
            {
                return linePointStyleValue;
            }
            set
            {
                if (value != linePointStyleValue)
                {
                    linePointStyleValue = value;
                    OnPropertyChanged("LinePointStyle");
                }

            }
        }

        /// <summary>
        /// Writes the field directly, so no notification is raised while the item is built.
        /// </summary>
        public LinePointStyleButton(ShapeSubmenuControl.LinePointStyle linePointStyleValue)
        {
            this.linePointStyleValue = linePointStyleValue;
        }
        public LinePointStyleButton()
        {

        }
    }


    /// <summary>
    /// Carries a shape's chosen settings with the event type ShapeChanged; unset fields keep the
    /// defaults below: thickness 2, solid border, flat start and end points, black border line and
    /// a transparent background.
    /// </summary>
    public class ShapePropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public ShapeSubmenuControl.ShapeMode SelectedShape;
        public bool ShapeTranslucent;

        public Color SelectedBorderLineColor
        {
            get
            {
                return selectedblcolor;
            }
            // Stores the color with no comparison and no notification.
            set
            {
                
                
                    selectedblcolor = value;
                  
            }
        }

        public double SelectedThickness = 2;
        public ShapeSubmenuControl.ShapeBorderLineStyle SelectedBorderLineStyle = ShapeSubmenuControl.ShapeBorderLineStyle.Solid;
        public ShapeSubmenuControl.LinePointStyle SelectedLinePointStartStyle = ShapeSubmenuControl.LinePointStyle.Flat;
        public ShapeSubmenuControl.LinePointStyle SelectedLinePointEndStyle = ShapeSubmenuControl.LinePointStyle.Flat;
        private Color selectedblcolor = Color.FromRgb(0, 0, 0);
        public Color SelectedBackgroundColor = Colors.Transparent;
        public bool isContextMenu;

        public ShapePropertyEventArgs() :
            base(SMSubmenuEventArgsType.ShapeChanged)
        {

        }
        /// <summary>
        /// Copies the eight shape settings from the source; isContextMenu is not among them, so the
        /// copy keeps its default of false.
        /// </summary>
        public ShapePropertyEventArgs(ShapePropertyEventArgs shapeEventArgs) :
            base(SMSubmenuEventArgsType.ShapeChanged)
        {
            SelectedShape = shapeEventArgs.SelectedShape;
            SelectedBorderLineColor = shapeEventArgs.SelectedBorderLineColor;
            SelectedBackgroundColor = shapeEventArgs.SelectedBackgroundColor;
            SelectedThickness = shapeEventArgs.SelectedThickness;
            ShapeTranslucent = shapeEventArgs.ShapeTranslucent;
            SelectedBorderLineStyle = shapeEventArgs.SelectedBorderLineStyle;
            SelectedLinePointStartStyle = shapeEventArgs.SelectedLinePointStartStyle;
            SelectedLinePointEndStyle = shapeEventArgs.SelectedLinePointEndStyle;
        }
    }

    /// <summary>
    /// Base for submenus that close themselves when a press lands outside them; it keeps the main
    /// window and a flag that records whether its handlers are on the root grid.
    /// </summary>
    public class SubMenuBase : PensoftAllMenusBase
    {

        /// <summary>
        /// Id defaults to 0 and is the key passed to RetrieveSquareMenu to find the square menu
        /// that owns this submenu.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
          DependencyProperty.Register("Id", typeof(int), typeof(SubMenuBase), new PropertyMetadata(0));
        public static readonly DependencyProperty DisplayTitleProperty =
           DependencyProperty.Register("DisplayTitle", typeof(string), typeof(SubMenuBase), new PropertyMetadata(null));
        public int Id
        {
            get
            {
                return (int)GetValue(IdProperty);
            }
            set
            {
                SetValue(IdProperty, value);
            }
        }
        public string DisplayTitle
        {
            get
            {
                return (string)GetValue(DisplayTitleProperty);
            }
            set
            {
                SetValue(DisplayTitleProperty, value);
            }
        }
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check when the submenu
        /// hides.
        /// </summary>
        public event EventHandler OnSubMenuClosed = (sender, args) => { };
        /// <summary>
        /// When true, becoming visible attaches no press handlers, so such a submenu is not closed
        /// by presses elsewhere.
        /// </summary>
        public bool isMaintabSettings = false;

        public SubMenuBase()
        {
            this.IsVisibleChanged += SubMenuBase_IsVisibleChanged;
            this.Unloaded += SubMenuBase_Unloaded;
            
        }
        /// <summary>
        /// Only drops the window reference; afterwards the unregister step finds mainWnd null and
        /// leaves the root grid as it is.
        /// </summary>
        public virtual void Clear()
        {
            mainWnd = null;
        }
        private void SubMenuBase_Unloaded(object sender, RoutedEventArgs e)
        {

            UnRegisterForClick();
            
        }


        /// <summary>
        /// Attaches handlers only when the control has a parent and sits in a window, which is cast
        /// to MainWindow. The registeredEventHandlers flag stops a second subscription, which would
        /// make each handler run twice per press.
        /// </summary>
        private void RegisterForClick()
        {


            if (this.Parent != null)
            {
                var wnd = Window.GetWindow(this);
                if (wnd != null)
                {
                    mainWnd = (MainWindow)wnd;

                    if (mainWnd != null)
                    {
                        if (!registeredEventHandlers)
                        {
                            mainWnd.RootGrid.PreviewMouseDown += uiElement_PreviewMouseDown;
                            mainWnd.RootGrid.PreviewStylusDown += uiElement_PreviewStylusDown;
                            mainWnd.RootGrid.PreviewStylusMove += uiElement_PreviewStylusMove;
                            mainWnd.RootGrid.PreviewStylusUp += uiElement_PreviewStylusUp;
                            registeredEventHandlers = true;   
                        }
                        

                    }
                }
            }

        }

        private void UnRegisterForClick()
        {
            // The handlers are removed while a parent exists or while they are still attached to
            // the root grid.
            if (this.Parent != null || registeredEventHandlers)
            {
                // The flag is reset only once the handlers are actually removed from the root
                // grid.
                if(mainWnd != null)
                {
                    if(mainWnd.RootGrid != null)
                    {
                        mainWnd.RootGrid.PreviewMouseDown -= uiElement_PreviewMouseDown;
                        mainWnd.RootGrid.PreviewStylusDown -= uiElement_PreviewStylusDown;
                        mainWnd.RootGrid.PreviewStylusMove -= uiElement_PreviewStylusMove;
                        mainWnd.RootGrid.PreviewStylusUp -= uiElement_PreviewStylusUp;
                        registeredEventHandlers = false;
                    }
                    
                }
            }

        }


        /// <summary>
        /// Acts only on real transitions: false to true registers unless isMaintabSettings is set;
        /// true to false unregisters first and then raises OnSubMenuClosed.
        /// </summary>
        private void SubMenuBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true && (bool)e.OldValue == false && isMaintabSettings == false)
            {
                RegisterForClick();
            }
            else if ((bool)e.NewValue == false && (bool)e.OldValue == true)
            {
                UnRegisterForClick();
                OnSubMenuClosed(this, new EventArgs());

              
                
            }
        }

        /// <summary>
        /// Hook for subclasses: returning true for a press keeps the submenu open; the base never
        /// cancels.
        /// </summary>
        public virtual bool CancelSubmenuUnload(RoutedEventArgs e)
        {
            return false;
       }

        /// <summary>
        /// A press on a submenu's item or close button, raised as mouse, stylus and touch up: the
        /// action runs once (a mouse event promoted from a stylus is left to the stylus event) and
        /// the event is marked handled.
        /// </summary>
        protected static void OnPress(InputEventArgs e, Action action)
        {
            if (!(e is MouseEventArgs mouse) || mouse.StylusDevice == null)
            {
                action();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Set by RegisterForClick and used by the handlers for hit tests and square-menu lookup.
        /// </summary>
        private MainWindow mainWnd = null;
        private bool registeredEventHandlers;

        /// <summary>
        /// Preview (tunnelling) handler on the root grid, so it sees a press anywhere in the window
        /// before the element under it does.
        /// </summary>
        private void uiElement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this is ISMSubmenuControl)
            {


                // Compares the press point, in drawingCanvas coordinates, with the submenu's
                // Canvas.Left/Top and actual size. Example: a submenu at (100,50) sized 200×150
                // and a press at (250,120) intersect, so the press is inside and the submenu stays
                // open.
                var submenurect = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), ActualWidth, ActualHeight);
                var p = e.GetPosition(mainWnd.drawingCanvas);
                var mouserect = new Rect(p.X, p.Y, 0, 0);

                if (submenurect.IntersectsWith(mouserect))
                    return;
            }


            // && binds tighter than ||: this returns for any mouse event promoted from a stylus,
            // left to the stylus handlers, or for a press on the square menu while this is
            // AllFunctionControl.
            if (e.StylusDevice != null || e.Source is SquareMenuMainControl && this is AllFunctionControl)
                return;

            if (CancelSubmenuUnload(e))
                return;
          

            if (e.MouseDevice == null)
                return;

            if (this is ISMSubmenuControl)
            {
                if (e.Source != this)
                {
                    if (sender is FrameworkElement fe)
                    {
                        // Detaches the handlers before the early return below, so for
                        // AllFunctionControl or ExternalApplicationControl this press detaches
                        // them but leaves the submenu shown.
                        UnRegisterForClick();
                        var sqrMenu = mainWnd.RetrieveSquareMenu(this.Id);

                        if (sqrMenu != null)
                        {
                            if (sqrMenu.squareMenuControl != null)
                            {
                                if (!CancelSubmenuUnload(e))
                                {
                                    if (this is AllFunctionControl || this is ExternalApplicationControl)
                                        return;
                                }
                                    

                                // While the square menu animates the unload is skipped, but the
                                // zoom-out below still runs.
                                if (!sqrMenu.squareMenuControl.isAnimating)
                                    ((ISMSubmenuControl)this).UnloadSubmenu();

                                if (!(this is DynamicSquaremenuControl))
                                {
                                    // Zooms out unless the square menu is in DragStart and the
                                    // press was on the square menu itself, so starting a drag on
                                    // it does not zoom it out.
                                    if ((sqrMenu.squareMenuControl.SqmenuState != SquareMenuMainControl.SquaremenuState.DragStart ||
                                         e.Source != sqrMenu.squareMenuControl))
                                        sqrMenu.squareMenuControl.ZoomOut();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stylus down, move and up all go through the same check, so stylus movement over the
        /// window can also close the submenu.
        /// </summary>
        private void uiElement_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            CheckForClick(sender, e);
        }

        private void uiElement_PreviewStylusMove(object sender, StylusEventArgs e)
        {
            CheckForClick(sender, e);
        }

        private void uiElement_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            CheckForClick(sender, e);
        }

        /// <summary>
        /// Stylus version of the outside-press check; it uses the same hit test and cancel hook
        /// and, with the big-pad setting, closes only for the pen that owns the square menu.
        /// </summary>
        private void CheckForClick(object sender, StylusEventArgs e)
        {
            if (this is ISMSubmenuControl)
            {


                var submenurect = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), ActualWidth, ActualHeight);
                var p = e.GetPosition(mainWnd.drawingCanvas);
                var mouserect = new Rect(p.X, p.Y, 0, 0);

                if (submenurect.IntersectsWith(mouserect))
                    return;


            }

            if (e.Source is SquareMenuMainControl && this is AllFunctionControl)
                return;
            if (CancelSubmenuUnload(e))
                return;

            if (this is ISMSubmenuControl)
            {
                if (e.Source != this)
                {
               
                    if (sender is FrameworkElement fe && mainWnd != null)
                    {
                        var sqrMenu = mainWnd.RetrieveSquareMenu(this.Id);
                        // An external-application submenu is never closed by a stylus press.
                        if (this is ExternalApplicationControl)
                              return;
                        // With several pens on one pad, the pen is told apart by the pressure
                        // factor of its stylus points.
                        if (mainWnd.IsBigPad2PenOn)
                        {
                            // A press on the note manager, or any press while the square menu is
                            // in shape mode, closes the submenu whichever pen made it.
                            if (e.Source is NoteManagerControl || (sqrMenu != null && sqrMenu.squareMenuControl != null && sqrMenu.squareMenuControl.Mode == SquareMenu.SquareMenuMode.ShapeMode))
                            {
                                this.UnRegisterSubmenu(sqrMenu, e.Source);
                                return;
                            }
                            // Takes the first stylus point's pressure factor and maps it to a pen
                            // id through the main window.
                            var x = e.GetStylusPoints(mainWnd.drawingCanvas)[0].PressureFactor;
                            int id = mainWnd.GetPenIdinPressureFactor(x);
                            // With the classic or floating menu style the window's local square
                            // menu replaces the one found by Id; no source is passed, so a menu in
                            // DragStart is not zoomed out.
                            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu || App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.FloatingMenu)
                            {
                                if (mainWnd.localSquareMenu != null)
                                {
                                    sqrMenu = mainWnd.localSquareMenu;
                                    this.UnRegisterSubmenu(sqrMenu);
                                    return;
                                }
                            }

                            // Pen id 0 pressing on the square menu closes a board-list submenu.
                            if ((e.Source is SquareMenu.SquareMenuMainControl && (ISMSubmenuControl)this is BoardListControl && id == 0))
                            {
                                this.UnRegisterSubmenu(sqrMenu);
                                return;
                            }
                            // A press that maps to pen 0 or has zero pressure is not tied to a pen
                            // and is ignored.
                            if (id == 0 || x == 0)
                                return;
                            if (sqrMenu != null && sqrMenu.squareMenuControl != null)
                            {
                                // Only the pen that opened the square menu closes it. Example: a
                                // square menu whose DeviceId is 2 ignores a press from pen 1; a
                                // press from pen 2 unloads the submenu and zooms out.
                                if (sqrMenu.squareMenuControl.DeviceId == id)
                                {
                                    if (!sqrMenu.squareMenuControl.isAnimating)
                                        ((ISMSubmenuControl)this).UnloadSubmenu();


                                    if (!(this is DynamicSquaremenuControl))
                                    {
                                         sqrMenu.squareMenuControl.ZoomOut();
                                    }



                                    // Also unloads the square menu's own AllFunction entry so that
                                    // it closes together with this control.
                                    if (this is AllFunctionControl && sqrMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction] != null)
                                    {
                                        sqrMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                                    }



                                    // Here the handlers are detached last, after the unload, while
                                    // the mouse path detaches them first.
                                    UnRegisterForClick();
                                }

                            }
                        }
                        else
                        {
                            // Without multiple pens, any stylus press outside the submenu closes
                            // it, with the source passed on for the drag check.
                            this.UnRegisterSubmenu(sqrMenu, e.Source);
                        }
                    }

                }

            }
        }


        /// <summary>
        /// Shared closing step. A null square menu, or one without a control, does nothing and
        /// leaves the handlers attached. With no source, the zoom-out happens only when the menu is
        /// not in DragStart.
        /// </summary>
        private void UnRegisterSubmenu(Squaremenu squrMenu, object source = null)
        {
            if (squrMenu != null)
            {
                if (squrMenu.squareMenuControl != null)
                {
                    if (!squrMenu.squareMenuControl.isAnimating)
                        ((ISMSubmenuControl)this).UnloadSubmenu();


                    if (!(this is DynamicSquaremenuControl))
                    {
                        if ((squrMenu.squareMenuControl.SqmenuState != SquareMenuMainControl.SquaremenuState.DragStart || (source != null && source != squrMenu.squareMenuControl)))
                            squrMenu.squareMenuControl.ZoomOut();
                    }
                    UnRegisterForClick();
                }
            }
        }


        /// <summary>
        /// Detaches both the grid handlers and this control's own visibility and unload handlers,
        /// so later visibility changes attach nothing.
        /// </summary>
        public virtual void Unload()
        {
            UnRegisterForClick();
            this.IsVisibleChanged -= SubMenuBase_IsVisibleChanged;
            this.Unloaded -= SubMenuBase_Unloaded;
        }
    }

    /// <summary>
    /// Interaction logic for StickyNoteSubMenuControl.xaml
    /// </summary>
    public partial class StickyNoteSubMenuControl : SubMenuBase, ISMSubmenuControl, IDisposable
    {
        /// <summary>
        /// isClosing is true only when the notice comes from the close button; selection changes
        /// use the default false.
        /// </summary>
        public delegate void OnColorChange(int squareMenuId, PenSoft.StickyNotes.ModelService.StickyNoteColor stickyNoteColorItem, bool isClosing = false);
        public event OnColorChange OnColorChanged;
       
        /// <summary>
        /// Filled with five colors by InitStickyNoteColorMenu and bound as the data context of
        /// StickyNoteColorView.
        /// </summary>
        public ObservableCollection<StickyNoteColorMenuItem> StickynoteColorList;
        public BitmapImage IconImage { get; set; }

        #region ISquareMenuSubMenu Interface Methods
        private UIElement buttonContent;
        public UIElement ButtonContent
        {
            get
            {
                return buttonContent;
            }
            set
            {
                // Stores the content only; nothing else reacts to the change.
                if (value != buttonContent)
                    buttonContent = value;
            }
        }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        public SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        /// <summary>
        /// Also removes the selection handler that the constructor added.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            StickyNoteColorView.SelectionChanged -= StickyNoteColorView_SelectionChanged;
            
        }

        /// <summary>
        /// Close button for mouse; the stylus and touch overloads below do the same steps: unload,
        /// report the current color with isClosing true, and mark the event handled.
        /// </summary>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            this.UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Reads the localized title stored under the key "StickyNote".
        /// </summary>
        public static string GetTitle()
        {
            return PenSoft.Properties.Resources.ResourceManager.GetString("StickyNote");
        }

        /// <summary>
        /// Chooses the icon from the license type: locked for TrialExpired or Basic, the trial
        /// image for Trial, the plain image for Paid; any other type returns null.
        /// </summary>
        public static BitmapImage GetImagePath()
        {
            BitmapImage img = null;

            switch (((App)Application.Current).licenseContoller.GetLicenseType())
            {
                case LicenseRegistration.LicenseContoller.EnumLicenseType.TrialExpired:
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Basic:
                        img = new BitmapImage(new Uri(Globals.IconImageBasePath + "stickynote_locked.png", UriKind.RelativeOrAbsolute));
                    break;
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Trial:
                    img = new BitmapImage(new Uri(Globals.IconImageBasePath + "stickynote_trail.png", UriKind.RelativeOrAbsolute));
                    break;

                case LicenseRegistration.LicenseContoller.EnumLicenseType.Paid:
                    img = new BitmapImage(new Uri(Globals.IconImageBasePath + "stickynote.png", UriKind.RelativeOrAbsolute));
                    break;
            }

            return img;
        }

        public void SetID(int id)
        {
            this.Id = id;
        }
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, TouchEventArgs e)
        {
            this.UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

  
        /// <summary>
        /// Ignores the sizes it is given and always lays the submenu out at 85 by 85.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            base.LoadSubmenu(location, 85, 85);

        }
        /// <summary>
        /// Selects the list item whose color matches the controller's color for this Id; with no
        /// match Find returns null and the selection is cleared. A changed selection raises
        /// SelectionChanged and so OnColorChanged.
        /// </summary>
        public override void PublishEvent()
        {
            StickyNoteColorMenuItem selectedItem = StickynoteColorList.ToList().Find(item => item.StickyNoteColorType.Equals(((App)Application.Current).ActiveWindow.stickyNoteController.GetStickynoteColor(this.Id)));
            this.StickyNoteColorView.SelectedItem = selectedItem;
        }

        /// <summary>
        /// The insertion order here is the order the colors appear in the view.
        /// </summary>
        private void InitStickyNoteColorMenu()
        {
            StickynoteColorList = new ObservableCollection<StickyNoteColorMenuItem>();
            StickynoteColorList.Add(new StickyNoteColorMenuItem { StickyNoteColorType = PenSoft.StickyNotes.ModelService.StickyNoteColor.Red });
            StickynoteColorList.Add(new StickyNoteColorMenuItem { StickyNoteColorType = PenSoft.StickyNotes.ModelService.StickyNoteColor.Blue });
            StickynoteColorList.Add(new StickyNoteColorMenuItem { StickyNoteColorType = PenSoft.StickyNotes.ModelService.StickyNoteColor.Green });
            StickynoteColorList.Add(new StickyNoteColorMenuItem { StickyNoteColorType = PenSoft.StickyNotes.ModelService.StickyNoteColor.Yellow });
            StickynoteColorList.Add(new StickyNoteColorMenuItem { StickyNoteColorType = PenSoft.StickyNotes.ModelService.StickyNoteColor.White });
        }

        /// <summary>
        /// A mouse click promoted from a stylus is only marked handled, because the stylus overload
        /// has already made the selection.
        /// </summary>
        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            ItemSelected(sender);
            e.Handled = true;

        }
        /// <summary>
        /// Unlike the mouse and touch overloads, this one leaves the event unhandled.
        /// </summary>
        private void Item_PreviewClick(object sender, StylusEventArgs e)
        {
            ItemSelected(sender);

        }

        private void Item_PreviewClick(object sender, TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }


        /// <summary>
        /// Reads the color item from the clicked element's DataContext; elements bound to anything
        /// else are ignored. Choosing an item that is already selected raises no SelectionChanged,
        /// so no notice is sent.
        /// </summary>
        public void ItemSelected(object sender)
        {
            var customerObj = (sender as FrameworkElement).DataContext;
            if (customerObj is StickyNoteColorMenuItem)
            {
                StickyNoteColorView.SelectedItem = StickynoteColorList[StickynoteColorList.IndexOf(customerObj as StickyNoteColorMenuItem)];
            }

        }
        private void PublishClosingEvent()
        {
            if (this.OnColorChanged != null && StickyNoteColorView.SelectedItem != null)
            {
                // Raised only when an item is selected.
                this.OnColorChanged(Id, ((StickyNoteColorMenuItem)StickyNoteColorView.SelectedItem).StickyNoteColorType, true);
            }
        }
        #endregion

        /// <summary>
        /// Releases nothing; handlers are detached in Unload.
        /// </summary>
        public void Dispose()
        {
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {

        }

        /// <summary>
        /// A cleared selection sends no notice; any other selection reports the color with
        /// isClosing false.
        /// </summary>
        private void StickyNoteColorView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StickyNoteColorView.SelectedItem == null)
                return;

            if (this.OnColorChanged != null)
            {
                this.OnColorChanged(Id, ((StickyNoteColorMenuItem)StickyNoteColorView.SelectedItem).StickyNoteColorType);
            }
        }

        /// <summary>
        /// Order matters: InitializeComponent creates StickyNoteColorView before it is used, and
        /// the list exists before it is bound. The icon defaults to the plain image and is replaced
        /// for TrialExpired, Basic and Trial. The control starts collapsed, so its first showing is
        /// a false-to-true change that attaches the press handlers.
        /// </summary>
        public StickyNoteSubMenuControl()
        {
            InitializeComponent();
            this.InitStickyNoteColorMenu();
            this.HasSubmenuUI = true;
            SubmenuSquareMenuMode = SquareMenu.SquareMenuMode.StickyNoteMode;
            ShowSubmenuOnFirstClick = false;
            StickyNoteColorView.DataContext = StickynoteColorList;
            DisplayTitle = PenSoft.Properties.Resources.ResourceManager.GetString("StickyNote");
            IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "stickynote.png", UriKind.RelativeOrAbsolute));
            switch (((App)Application.Current).licenseContoller.GetLicenseType())
            {
                case LicenseRegistration.LicenseContoller.EnumLicenseType.TrialExpired:
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Basic:
                    IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "stickynote_locked.png", UriKind.RelativeOrAbsolute));
                    break;
                case LicenseRegistration.LicenseContoller.EnumLicenseType.Trial:
                    IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "stickynote_trail.png", UriKind.RelativeOrAbsolute));
                    break;
            }
            StickyNoteColorView.SelectionChanged += StickyNoteColorView_SelectionChanged;
            this.Loaded += StickyNoteSubMenuControl_Loaded;
            

            this.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// On load, shows the sticky note's current color with the same lookup as PublishEvent.
        /// </summary>
        private void StickyNoteSubMenuControl_Loaded(object sender, RoutedEventArgs e)
        {
            StickyNoteColorMenuItem selectedItem = StickynoteColorList.ToList().Find(item => item.StickyNoteColorType.Equals(((App)Application.Current).ActiveWindow.stickyNoteController.GetStickynoteColor(this.Id)));
            this.StickyNoteColorView.SelectedItem = selectedItem;
        }
    }

    /// <summary>
    /// A color choice in the sticky-note submenu; setting its color type also fills ColorValue from
    /// StickyNoteColorValue.
    /// </summary>
    public class StickyNoteColorMenuItem
    {
        public Color ColorValue { get; set; }
        /// <summary>
        /// ColorValue keeps its default until StickyNoteColorType is assigned, because only that
        /// setter fills it.
        /// </summary>
        private PenSoft.StickyNotes.ModelService.StickyNoteColor stickynoteColorType = 0;
        public PenSoft.StickyNotes.ModelService.StickyNoteColor StickyNoteColorType
        {
            get
            {
                return stickynoteColorType;
            }
            set
            {
                stickynoteColorType = value;
                this.ColorValue = new PenSoft.StickyNote.Model.StickyNoteColorValue(value).GetBackgroundColor();
            }
        }

    }


}
