/*
 * Drives a WPF pen submenu whose three list views (PenView, ColorView, ThicknessView) are bound to
 * collections built in code, plus a custom thickness slider, a color picker and translucent and
 * smoothing check boxes. Every user change is written into one reused PenPropertyEventArgs and
 * published through OnPenPropertyAttributeChanged, while CurrentPenAttributes holds the caller's
 * pen state. Outside code pushes state in through the constructor, SetPenAttributes and the
 * SetPenPropertiesFromExternalApp family, mostly by changing list selections, which runs the
 * selection handlers. Those handlers act only while the view is loaded and visible. Unload
 * detaches the constructor's handlers and Dispose clears the lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PenSoft.Properties;
using GallaVan;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for PenSubmenuControl.xaml
    /// </summary>
    public partial class PenSubmenuControl : SubMenuBase, ISMSubmenuControl, IDisposable
    {
        /// <summary>
        /// Default lists of available pen types, colors and thicknesses.
        /// </summary>
        public ObservableCollection<PenTypeButton> PenItemsList;

        /// <summary>
        /// Replaced by a new collection in InitColorMenu on every InitPenProperty call and bound as
        /// ColorView's DataContext; it holds six named colors plus, when Globals.IsCUD() is false,
        /// CustomColorButton as the last entry.
        /// </summary>
        public ObservableCollection<PenColorButton> ColorItemsList;
        /// <summary>
        /// Replaced by InitThicknessMenu on each InitPenProperty call; holds five presets whose
        /// PenThickness values are 4, 8, 16, 24, 32 when Globals.IsCUD() is true and 2, 4, 8, 16,
        /// 24 otherwise.
        /// </summary>
        public ObservableCollection<PenThicknessButton> ThicknessItemsList;
        private MainWindow parentMainWindow;

        /// <summary>
        /// Kept by reference: SetPenAttributes stores the caller's object, and the external-app
        /// setters and handlers below write into it, so the caller sees those changes. Handlers
        /// read type, color and thickness from it to fill the fields the user did not change.
        /// </summary>
        public PenSubmenuControlAttributes CurrentPenAttributes { get; set; }
        /// <summary>
        /// Set by SetPenIconImage and SetSquaremenuIcon from the current pen type, color and
        /// thickness; the Figure type always gets the same fixed image.
        /// </summary>
        public BitmapImage IconImage { get; set; }
        private UIElement buttonContent;

        /// <summary>
        /// Get or Set the color button content.
        /// </summary>
        public UIElement ButtonContent
        {
            get { return buttonContent; }

            // Stores the new element only when it is a different reference; no change notification
            // is raised either way.
            set
            {
                if (value != buttonContent)
                {
                    buttonContent = value;
                }
            }
        }

        public bool IsTranslucentCheck
        {
            // IsChecked is a bool?, so .Value throws InvalidOperationException if the box is ever
            // in the null (indeterminate) state.
            get { return TranslucentCheckBox.IsChecked.Value; }
            set { TranslucentCheckBox.IsChecked = value; }
        }

        public bool IsSmoothingCheck
        {
            // Reads and writes SmoothingCheckBox directly, with the same nullable rule as
            // IsTranslucentCheck.
            get { return SmoothingCheckBox.IsChecked.Value; }
            set { SmoothingCheckBox.IsChecked = value; }
        }

        public SquareMenuMode SubmenuSquareMenuMode { get; set; }

        public bool ShowSubmenuOnFirstClick { get; set; }

        public bool HasSubmenuUI { get; set; }

        public Cursor SubmenuCursor { get; set; }

        /// <summary>
        /// Custom color item, used when CUD mode is off.
        /// </summary>
        private PenColorButton CustomColorButton;

        public PenSubmenuControl()
        {
            // InitializeComponent must come first because everything after it uses named XAML
            // elements.
            InitializeComponent();
            //// Add all events.
            LineColorArrow.ArrowClicked += LineColorArrow_ArrowClicked;
            CustomThicknessArrow.ArrowClicked += CustomThicknessArrow_ArrowClicked;
            // Builds and binds the three lists and selects their first items; the SelectionChanged
            // handlers are attached only afterwards, so these initial selections publish nothing.
            this.InitPenProperty();
            this.DisplayTitle = Properties.Resources.Pen;
            //// Initialize variables
            this.SubmenuSquareMenuMode = SquareMenuMode.PenMode;
            this.ShowSubmenuOnFirstClick = false;
            ColorView.SelectionChanged += ColorView_SelectionChanged;
            PenView.SelectionChanged += PenView_SelectionChanged;
            ThicknessView.SelectionChanged += ThicknessView_SelectionChanged;

            // Starts collapsed; since every SelectionChanged handler checks IsVisible, selections
            // made while hidden, for example by the attribute constructor, only update the views
            // and raise no event.
            this.Visibility = Visibility.Collapsed;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Pen;
        }

        

        /// <summary>
        /// Initialize pen subMenu from main windows.
        /// </summary>
        /// <param name="penAttributes"></param>
        public PenSubmenuControl(PenSubmenuControlAttributes penAttributes)
            : this()
        {
            // Runs after the parameterless constructor has built the lists and selected their
            // first items. The check box values are set before InitPenProperty because InitPenMenu
            // copies them into the new pen buttons' IsTranslucent and IsSmoothing flags.
            CurrentPenAttributes = penAttributes;
            this.IsTranslucentCheck = penAttributes.IsPenTranslucent;
            this.IsSmoothingCheck = penAttributes.IsPenSmoothing;

            // Rebuilds all three lists and applies penAttributes through SetPenAttributes,
            // replacing the first-item selections made by the parameterless constructor.
            InitPenProperty(penAttributes);
            SetPenIconImage(penAttributes);
            // Fixes which check boxes are enabled for the starting pen type; for Marker it also
            // forces translucent on and smoothing off, whatever penAttributes said.
            InitTranslucentEnableStatus(penAttributes.PenType);
        }

        public override void Unload()
        {
            // Detaches only the five handlers attached in the constructor; handlers not attached
            // there stay as they are.
            base.Unload();
            LineColorArrow.ArrowClicked -= LineColorArrow_ArrowClicked;
            CustomThicknessArrow.ArrowClicked -= CustomThicknessArrow_ArrowClicked;
            ColorView.SelectionChanged -= ColorView_SelectionChanged;
            PenView.SelectionChanged -= PenView_SelectionChanged;
            ThicknessView.SelectionChanged -= ThicknessView_SelectionChanged;
        }

        public void Dispose()
        {
            // Empties the lists and drops references but detaches no handlers; afterwards
            // propEventArgs is null, and only the color picker release handlers and
            // SetPenThicknessFromSlider check for that.
            this.PenItemsList.Clear();
            this.ColorItemsList.Clear();
            this.ThicknessItemsList.Clear();
            this.propEventArgs = null;
            this.CurrentPenAttributes = null;
            this.IconImage = null;
            this.buttonContent = null;
            this.SubmenuCursor = null;
            this.CustomColorButton = null;
        }

        /// <summary>
        /// Get the display title for the given pen id.
        /// </summary>
        /// <returns> string Resource</returns>
        public static string GetTitle(string penId)
        {
            // Maps "Pen1" to Firstpen and "Pen2" to Secondpen; any other id, null included, falls
            // through to Thirdpen.
            if (penId == "Pen1")
            {
                return Properties.Resources.Firstpen;
            }
            else if (penId == "Pen2")
            {
                return Properties.Resources.Secondpen;
            }
            else
            {
                return Properties.Resources.Thirdpen;
            }

        }

        /// <summary>
        /// Builds the icon for a PenSettings value without reading or changing any instance state.
        /// </summary>
        public static BitmapImage GetImagePath(PenSettings penSettings)
        {
            // Color is a struct, so changing A below alters only this local copy. Alpha is forced
            // to 255 unless the pen is translucent, in which case Globals.GetAlphaValue() supplies
            // it; an input with A=80 on an opaque pen is drawn at A=255.
            Color tempPenColor = penSettings.PenColor;
            tempPenColor.A = 255;
            if (penSettings.IsPenTranslucent)
            {
                tempPenColor.A = Globals.GetAlphaValue();
            }

            if (penSettings.PenType == PenPropertyEventArgs.PenType.Brush)
            {
                // Brush, Marker and every other non-Figure type pass their base image, the value
                // from Globals.GetPenThicknessValue and the adjusted color to
                // Globals.SetpenColorImage, then wrap the result with Globals.Thumbnail.
                return Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Brush.png", Globals.GetPenThicknessValue(penSettings.PenThickness), tempPenColor));
            }
            else if (penSettings.PenType == PenPropertyEventArgs.PenType.Figure)
            {
                // Figure ignores color and thickness and always loads the same image file.
                return new BitmapImage(new Uri(Globals.IconImageBasePath + "PentypeFigure.png", UriKind.RelativeOrAbsolute));
            }
            else if (penSettings.PenType == PenPropertyEventArgs.PenType.Marker)
            {
                return Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Marker.png", Globals.GetPenThicknessValue(penSettings.PenThickness), tempPenColor));
            }
            else
            {
                return Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Pen.png", Globals.GetPenThicknessValue(penSettings.PenThickness), tempPenColor));
            }
        }

        /// <summary>
        /// Chooses the base image from penAttributes.PenType but takes thickness and color from
        /// CurrentPenAttributes, so callers set CurrentPenAttributes to that same object first, as
        /// the constructor and SetPenAttributes both do. Unlike GetImagePath, the stored color's
        /// alpha is used unchanged.
        /// </summary>
        private void SetPenIconImage(PenSubmenuControlAttributes penAttributes)
        {
            if (penAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
            {
                IconImage = Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Brush.png", Globals.GetPenThicknessValue(CurrentPenAttributes.PenThickness), CurrentPenAttributes.PenColor));
            }
            else if (penAttributes.PenType == PenPropertyEventArgs.PenType.Figure)
            {
                IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "PentypeFigure.png", UriKind.RelativeOrAbsolute));
            }
            else if (penAttributes.PenType == PenPropertyEventArgs.PenType.Marker)
            {
                IconImage = Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Marker.png", Globals.GetPenThicknessValue(CurrentPenAttributes.PenThickness), CurrentPenAttributes.PenColor));
            }
            else
            {
                IconImage = Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Pen.png", Globals.GetPenThicknessValue(CurrentPenAttributes.PenThickness), CurrentPenAttributes.PenColor));
            }
        }

        /// <summary>
        /// Sets both enabled state and checked values: Marker checks translucent, unchecks
        /// smoothing and disables both; Figure unchecks and disables only smoothing, leaving the
        /// translucent box as it was; every other type enables both and keeps their checked values.
        /// </summary>
        private void InitTranslucentEnableStatus(PenPropertyEventArgs.PenType penType)
        {
            if (penType == PenPropertyEventArgs.PenType.Marker)
            {
                SmoothingCheckBox.IsChecked = false;
                TranslucentCheckBox.IsChecked = true;
                TranslucentCheckBox.IsEnabled = false;
                SmoothingCheckBox.IsEnabled = false;
            }
            else if (penType == PenPropertyEventArgs.PenType.Figure)
            {
                SmoothingCheckBox.IsChecked = false;
                SmoothingCheckBox.IsEnabled = false;
            }
            else
            {
                TranslucentCheckBox.IsEnabled = true;
                SmoothingCheckBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enables or disables the check boxes for a pen type without touching their checked state,
        /// unlike InitTranslucentEnableStatus; Figure keeps translucency available but not
        /// smoothing.
        /// </summary>
        private void InitPenSubMenu(PenPropertyEventArgs.PenType type, Squaremenu squaremenu)
        {
            if (type == PenPropertyEventArgs.PenType.Marker)
            {
                TranslucentCheckBox.IsEnabled = false;
                SmoothingCheckBox.IsEnabled = false;
            }
            else if (type == PenPropertyEventArgs.PenType.Figure)
            {
                TranslucentCheckBox.IsEnabled = true;
                SmoothingCheckBox.IsEnabled = false;
            }
            else
            {
                TranslucentCheckBox.IsEnabled = true;
                SmoothingCheckBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Pushes an external pen state into CurrentPenAttributes and the views. Selection changes
        /// made here run the SelectionChanged handlers when the submenu is visible, so listeners
        /// may be notified once for each list whose selection changes.
        /// </summary>
        public void SetPenPropertiesFromExternalApp(ExternalPenProperties externalPenProperties, ExternalPenProperties.CurrentColorType currentColorType)
        {
            
            CurrentPenAttributes.PenThickness = externalPenProperties.PenThickness;
            CurrentPenAttributes.PenType = externalPenProperties.PenType;
            this.propEventArgs.PenAttributes.PenColor = externalPenProperties.PenColor;

            CurrentPenAttributes.PenColor = externalPenProperties.PenColor;
            CurrentPenAttributes.IsPenTranslucent = externalPenProperties.IsPenTranslucent;
            // Smoothing is set to true in the attributes regardless of the input, while
            // SmoothingCheckBox is left as it is.
            CurrentPenAttributes.IsPenSmoothing = true;

                // ToList copies the items before the loop; when several items match, the last one
                // wins, and when none matches the selection stays unchanged.
                PenItemsList.ToList().ForEach(p =>
                {
                    if (p.SelectedPen == externalPenProperties.PenType)
                    {
                        PenView.SelectedItem = p;
                    }
                });

                // In the UserSettable case color and thickness are looked up in the lists by exact
                // equality, and the custom thickness frame gets its unselected style.
                if (currentColorType == ExternalPenProperties.CurrentColorType.UserSettable)
                {
                    ColorItemsList.ToList().ForEach(p =>
                    {
                        if (p.ColorValue == externalPenProperties.PenColor)
                        {
                            ColorView.SelectedItem = p;
                        }
                    });

                    ThicknessItemsList.ToList().ForEach(p =>
                    {
                        if (p.PenThickness == externalPenProperties.PenThickness)
                        {
                            ThicknessView.SelectedItem = p;
                        }
                    });

                    CustomThicknessButtonBorder.Style = this.Resources["CustomUnSelRectBorderStyle"] as Style;
                }
                else
                {
                    // Otherwise the color goes into CustomColorButton, which exists only when
                    // Globals.IsCUD() was false as the lists were built, and the thickness is
                    // shown through the custom slider with no preset selected.
                    if (!Globals.IsCUD())
                    {
                        this.CustomColorButton.ColorValue = externalPenProperties.PenColor;
                        ColorView.SelectedItem = this.CustomColorButton;
                    }
                    ThicknessView.SelectedItem = null;
                    CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as Style;

                    // The check reads the slider's value before it is replaced, so the rectangle
                    // height and slider are updated only when the slider currently holds 50 or
                    // less.
                    if (CustomThicknessSlider.Value <= 50)
                    {
                        ThicknessRectangle.Height = externalPenProperties.PenThickness;
                        CustomThicknessSlider.Value = externalPenProperties.PenThickness;
                    }
                }

                // Sets only the check box; the pen buttons' IsTranslucent flags, which
                // PenView_SelectionChanged reads, are not changed here.
                this.TranslucentCheckBox.IsChecked = externalPenProperties.IsPenTranslucent;
        }

        /// <summary>
        /// Applies a color change from outside: type and thickness come from the current* fields,
        /// translucency and smoothing from the Squaremenu's properties. The list is matched against
        /// externalPenProperties.PenColor, while CurrentPenAttributes took currentColor; with no
        /// exact match ColorView keeps its selection.
        /// </summary>
        public void SetPenPropertiesFromExternalAppForChangingPenColor(ExternalPenProperties externalPenProperties, ExternalPenProperties.CurrentColorType currentColorType, Squaremenu squaremenu)
        {
           
            CurrentPenAttributes.PenThickness = externalPenProperties.currentThickness;
            CurrentPenAttributes.PenType = externalPenProperties.currentType;
            CurrentPenAttributes.PenColor = externalPenProperties.currentColor;

            this.propEventArgs.PenAttributes.PenColor = CurrentPenAttributes.PenColor;
            this.propEventArgs.PenAttributes.IsPenSmoothing = squaremenu.squaremenuProperties.PenAttributes.IsPenSmoothing;
            this.propEventArgs.PenAttributes.IsPenTranslucent = squaremenu.squaremenuProperties.PenAttributes.IsPenTranslucent;

            ColorItemsList.ToList().ForEach(p =>
            {
                if (p.ColorValue == externalPenProperties.PenColor)
                {
                    ColorView.SelectedItem = p;
                }
            });
        }

        /// <summary>
        /// Width counterpart of the color method: thickness comes from PenThickness and is matched
        /// exactly against ThicknessItemsList, so a width outside the five presets leaves
        /// ThicknessView's selection unchanged and the custom slider untouched.
        /// </summary>
        public void SetPenPropertiesFromExternalAppForChangingPenWidth(ExternalPenProperties externalPenProperties, ExternalPenProperties.CurrentColorType currentColorType, Squaremenu squaremenu)
        {
            CurrentPenAttributes.PenThickness = externalPenProperties.PenThickness;
            CurrentPenAttributes.PenType = externalPenProperties.currentType;
            CurrentPenAttributes.PenColor = externalPenProperties.currentColor;

            this.propEventArgs.PenAttributes.PenThickness = CurrentPenAttributes.PenThickness;
            this.propEventArgs.PenAttributes.IsPenSmoothing = squaremenu.squaremenuProperties.PenAttributes.IsPenSmoothing;
            this.propEventArgs.PenAttributes.IsPenTranslucent = squaremenu.squaremenuProperties.PenAttributes.IsPenTranslucent;
            ThicknessItemsList.ToList().ForEach(p =>
            {
                if (p.PenThickness == externalPenProperties.PenThickness)
                {
                    ThicknessView.SelectedItem = p;
                }
            });
        }

        /// <summary>
        /// Type counterpart: updates the enabled check boxes with InitPenSubMenu before selecting
        /// the pen, and when the view is visible PenView_SelectionChanged then applies its own
        /// enable rules and publishes the change.
        /// </summary>
        public void SetPenPropertiesFromExternalAppForChangingPenType(ExternalPenProperties externalPenProperties, ExternalPenProperties.CurrentColorType currentColorType, Squaremenu squaremenu)
        {
            CurrentPenAttributes.PenThickness = externalPenProperties.currentThickness;
            CurrentPenAttributes.PenType = externalPenProperties.PenType;
            CurrentPenAttributes.PenColor = externalPenProperties.currentColor;

            this.propEventArgs.PenAttributes.PenType = externalPenProperties.PenType;

            this.propEventArgs.PenAttributes.IsPenSmoothing = squaremenu.squaremenuProperties.PenAttributes.IsPenSmoothing;
            this.propEventArgs.PenAttributes.IsPenTranslucent = squaremenu.squaremenuProperties.PenAttributes.IsPenTranslucent;

            InitPenSubMenu(this.propEventArgs.PenAttributes.PenType, squaremenu);
            PenItemsList.ToList().ForEach(p =>
            {
                if (p.SelectedPen == externalPenProperties.PenType)
                {
                    PenView.SelectedItem = p;
                }
            });
        }

        /// <summary>
        /// Rebuilds IconImage from CurrentPenAttributes alone, using the stored color with its own
        /// alpha.
        /// </summary>
        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon = true)
        {
            if (CurrentPenAttributes.PenType == PenPropertyEventArgs.PenType.Figure)
            {
                IconImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "PentypeFigure.png", UriKind.RelativeOrAbsolute));
            }
            else if (CurrentPenAttributes.PenType == PenPropertyEventArgs.PenType.Brush)
            {
                IconImage = Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Brush.png", Globals.GetPenThicknessValue(CurrentPenAttributes.PenThickness), CurrentPenAttributes.PenColor));
            }
            else if (CurrentPenAttributes.PenType == PenPropertyEventArgs.PenType.Marker)
            {
                IconImage = Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Marker.png", Globals.GetPenThicknessValue(CurrentPenAttributes.PenThickness), CurrentPenAttributes.PenColor));
            }
            else
            {
                IconImage = Globals.Thumbnail(Globals.SetpenColorImage(Globals.IconImageBasePath + "Pen.png", Globals.GetPenThicknessValue(CurrentPenAttributes.PenThickness), CurrentPenAttributes.PenColor));
            }
        }
        #region Pen Menu

        /// <summary>
        /// Rebuilds the three lists as new collections and rebinds each view's DataContext, since
        /// the views would otherwise keep the old instances; the previous CustomColorButton is
        /// replaced too, so any custom color it held is gone before SetPenAttributes runs.
        /// </summary>
        public void InitPenProperty(PenSubmenuControlAttributes penAttributes)
        {
            // Pen list
            InitPenMenu();

            // Color list
            InitColorMenu();

            // Thickness list
            InitThicknessMenu();

            PenView.DataContext = PenItemsList;
            this.ThicknessView.DataContext = this.ThicknessItemsList;
            this.ColorView.DataContext = this.ColorItemsList;

            this.SetPenAttributes(penAttributes);
        }

        /// <summary>
        /// The order matters: the translucent check box is set before SetPenColorByPenattribute
        /// because that method reads it to decide the color's alpha.
        /// </summary>
        public void SetPenAttributes(PenSubmenuControlAttributes penAttributes)
        {
            this.CurrentPenAttributes = penAttributes;
            SetPenTypeByPenattribute(penAttributes.PenType);
            SetPenThicknessByPenattribute(penAttributes.PenThickness);
            TranslucentCheckBox.IsChecked = penAttributes.IsPenTranslucent;
            SetPenColorByPenattribute(penAttributes.PenColor);
            SmoothingCheckBox.IsChecked = penAttributes.IsPenSmoothing;
            // Translucency and smoothing are copied into propEventArgs here; type, thickness and
            // color are copied by the three helper calls above.
            this.propEventArgs.PenAttributes.IsPenSmoothing = penAttributes.IsPenSmoothing;
            this.propEventArgs.PenAttributes.IsPenTranslucent = penAttributes.IsPenTranslucent;

            SetPenIconImage(penAttributes);
        }

        private void SetPenTypeByPenattribute(PenPropertyEventArgs.PenType penType)
        {
            // FirstOrDefault yields null for a type with no button, such as StickyNote, which
            // clears PenView's selection while propEventArgs still records that type.
            PenView.SelectedValue = PenItemsList.FirstOrDefault(p => p.SelectedPen == penType);
            this.propEventArgs.PenAttributes.PenType = penType;
        }

        private void SetPenThicknessByPenattribute(double penWidth)
        {
            // Convert.ToInt32 rounds to the nearest integer with halves to even, so 5.6 becomes 6
            // and 4.5 becomes 4; only this rounded value is compared with the presets, while the
            // unrounded width is used everywhere else.
            int penWidthInt = Convert.ToInt32(penWidth);
            ThicknessView.SelectedValue = ThicknessItemsList.FirstOrDefault(p => p.PenThickness == penWidthInt);
            // No preset matched, so the custom thickness frame is marked selected. For example 5.6
            // on the non-CUD list (2, 4, 8, 16, 24) rounds to 6, finds nothing and lands here.
            if (ThicknessView.SelectedValue == null)
            {
                CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as Style;
                if (penWidth <= 50)
                {
                    ThicknessRectangle.Height = penWidth;
                }

                CustomThicknessSlider.Value = penWidth;
            }
            else
            {
                CustomThicknessSlider.Value = penWidth;
            }

            // Runs in both branches, so the rectangle always ends at the slider's value, which WPF
            // has already coerced into the slider's Minimum to Maximum range.
            ThicknessRectangle.Height = CustomThicknessSlider.Value;
            this.propEventArgs.PenAttributes.PenThickness = penWidth;
        }

        private void SetPenColorByPenattribute(Color color)
        {
            // Color is a struct, so color and listItemColor are independent copies. When
            // translucent, the published color gets Globals.GetAlphaValue() as alpha and the
            // lookup copy gets 255, so the exact-equality match against the list is made with full
            // alpha.
            Color listItemColor = color;
            if (TranslucentCheckBox.IsChecked == true)
            {
                color.A = Globals.GetAlphaValue();
                listItemColor.A = 255;
            }

            ColorView.SelectedValue = ColorItemsList.FirstOrDefault(p => p.ColorValue == listItemColor);
            this.propEventArgs.PenAttributes.PenColor = color;

            // No list entry matched; when Globals.IsCUD() is false the custom button is selected
            // and takes the published color, alpha included.
            if (ColorView.SelectedValue == null)
            {
                if (Globals.IsCUD())
                {
                    ColorView.SelectedValue = this.propEventArgs.PenAttributes.PenColor;
                }
                else
                {
                    ColorView.SelectedValue = this.CustomColorButton;
                    this.CustomColorButton.ColorValue = this.propEventArgs.PenAttributes.PenColor;
                }
            }

            // CustomColorButton is null when Globals.IsCUD() is true, which is why the picker sync
            // is skipped then; otherwise the picker marker follows the custom button's color even
            // when a preset matched.
            if (!Globals.IsCUD())
            {
                this.colorPicker.SelectedCurrentColor = this.CustomColorButton.ColorValue;
                this.colorPicker.AddColorMarker();
            }


        }

        /// <summary>
        /// Used by the parameterless constructor: builds and binds the lists and selects index 0 of
        /// each, which is the Normal pen, the thinnest preset and the color labelled Black.
        /// </summary>
        public void InitPenProperty()
        {
            // Pen list
            InitPenMenu();

            // Color list
            InitColorMenu();

            // Thickness list
            InitThicknessMenu();

            PenView.DataContext = PenItemsList;
            this.ThicknessView.DataContext = this.ThicknessItemsList;
            this.ColorView.DataContext = this.ColorItemsList;

            PenView.SelectedItem = PenItemsList[0];
            ThicknessView.SelectedItem = ThicknessItemsList[0];
            ColorView.SelectedItem = ColorItemsList[0];
        }

        /// <summary>
        /// Load the submenu control
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // refWidth and refHeight are ignored; the base always gets 85 by 85. IsClosing is
            // cleared because PublishClosingEvent set it on the shared args, and events after
            // reopening must not carry it.
            base.LoadSubmenu(location, 85, 85);
            this.propEventArgs.IsClosing = false;
        }

        /// <summary>
        /// Get the default selected pen thickness and set selected index.
        /// </summary>
        /// <param name="penWidth"></param>
        private void GetIndexOfPenThickness(double penWidth)
        {
            // Compares the double width with each preset's PenThickness exactly, without the
            // rounding SetPenThicknessByPenattribute applies.
            this.ThicknessView.SelectedValue = this.ThicknessItemsList.FirstOrDefault(p => p.PenThickness == penWidth);
        }

        /// <summary>
        /// Get the default selected color and set color index.
        /// </summary>
        /// <param name="color"></param>
        private void GetIndexOfPenColor(Color color)
        {
            this.ColorView.SelectedValue = this.ColorItemsList.FirstOrDefault(p => p.ColorValue == color);
        }

        private void InitPenMenu()
        {

            // Four buttons in a fixed order: Normal, Brush, Marker, Figure; index 0 is what
            // InitPenProperty selects by default. Their translucent and smoothing flags are copied
            // from the check boxes at build time, except that Marker is fixed translucent and
            // unsmoothed and Figure is fixed unsmoothed.
            PenItemsList = new ObservableCollection<PenTypeButton>();

            PenItemsList.Add(
               new PenTypeButton
               {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen1.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen1-select.png",
                   SelectedPen = PenPropertyEventArgs.PenType.Normal,
                   Text = Properties.Resources.Pen,
                   DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                   IsTranslucent = this.IsTranslucentCheck,
                   IsSmoothing = this.IsSmoothingCheck
               });
            PenItemsList.Add(
               new PenTypeButton
               {
                   ImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen2.png",
                   SelectedImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen2-select.png",
                   SelectedPen = PenPropertyEventArgs.PenType.Brush,
                   Text = Properties.Resources.Brush,
                   DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                   IsTranslucent = this.IsTranslucentCheck,
                   IsSmoothing = this.IsSmoothingCheck
               });

            PenItemsList.Add(
              new PenTypeButton
              {
                  ImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen3.png",
                  SelectedImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen3-select.png",
                  SelectedPen = PenPropertyEventArgs.PenType.Marker,
                  Text = Properties.Resources.Marker,
                  DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                  IsTranslucent = true,
                  IsSmoothing = false
              });

            PenItemsList.Add(
              new PenTypeButton
              {
                  ImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen4.png",
                  SelectedImagePath = @"..\SubmenuControls\Resources\Icons\Pensub-pen4-select.png",
                  SelectedPen = PenPropertyEventArgs.PenType.Figure,
                  Text = Properties.Resources.Figure,
                  DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                  IsTranslucent = this.IsTranslucentCheck,
                  IsSmoothing = false
              });
        }

        private void InitColorMenu()
        {
            // Six named colors whose values come from Globals.GetColorValueBasedOnCUDSetting, so
            // they depend on the same setting that decides the custom entry below.
            ColorItemsList = new ObservableCollection<PenColorButton>();

            ColorItemsList.Add(new PenColorButton
            {
                Text = Properties.Resources.Black,
                ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Black)
            });
            ColorItemsList.Add(new PenColorButton
            {
                Text = Properties.Resources.Red,
                ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Red)
            });
            ColorItemsList.Add(new PenColorButton
            {
                Text = Properties.Resources.Blue,
                ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Blue)
            });
            ColorItemsList.Add(new PenColorButton
            {
                Text = Properties.Resources.Green,
                ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Green)
            });
            ColorItemsList.Add(new PenColorButton
            {
                Text = Properties.Resources.Yellow,
                ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Yellow)
            });
            ColorItemsList.Add(new PenColorButton
            {
                Text = Properties.Resources.White,
                ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.White)
            });

            // The custom entry starts as Color.FromRgb(148, 9, 235), which has alpha 255, and is
            // always last in the list; when Globals.IsCUD() is true it is not created.
            if (!Globals.IsCUD())
            {
                //// custom Color
                CustomColorButton = new PenColorButton();
                CustomColorButton.ColorValue = Color.FromRgb(148, 9, 235);
                CustomColorButton.Text = Properties.Resources.Custom;
                ColorItemsList.Add(CustomColorButton);
            }

            // In that mode the extra color area is collapsed as well.
            if (Globals.IsCUD())
            {
                gridOtherColor.Visibility = Visibility.Collapsed;
            }
        }

        private void InitThicknessMenu()
        {
            // Each preset picks its image and thickness from Globals.IsCUD(); the text labels are
            // the same in both modes.
            ThicknessItemsList = new ObservableCollection<PenThicknessButton>();

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness1CUD.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness1CUD.png",
                    PenThickness = 4,
                    Text = Properties.Resources.WidthOne
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness1.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness1.png",
                    PenThickness = 2,
                    Text = Properties.Resources.WidthOne
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness2CUD.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness2CUD.png",
                    PenThickness = 8,
                    Text = Properties.Resources.WidthTwo
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness2.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness2.png",
                    PenThickness = 4,
                    Text = Properties.Resources.WidthTwo
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness3CUD.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness3CUD.png",
                    PenThickness = 16,
                    Text = Properties.Resources.WidthThree
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness3.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness3.png",
                    PenThickness = 8,
                    Text = Properties.Resources.WidthThree
                });
            }


            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness4CUD.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness4CUD.png",
                    PenThickness = 24,
                    Text = Properties.Resources.WidthFour
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness4.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness4.png",
                    PenThickness = 16,
                    Text = Properties.Resources.WidthFour
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness5CUD.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness5CUD.png",
                    PenThickness = 32,
                    Text = Properties.Resources.WidthFive
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness5.png",
                    SelectedImagePath = @"..\SubmenuControls\Resources\Icons\pensub-thickness5.png",
                    PenThickness = 24,
                    Text = Properties.Resources.WidthFive
                });
            }

            // Only the label is set here; in the Globals.IsCUD() case the custom thickness panel
            // and grid are collapsed instead.
            if (!Globals.IsCUD())
            {
                //// custom Thickness
                CustomThicknessText.Text = Properties.Resources.Custom;
            }
            if (Globals.IsCUD())
            {
                customThickNessPanel.Visibility = Visibility.Collapsed;
                customWidthGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A mouse event that carries a StylusDevice was promoted from pen or touch input; it is
        /// swallowed so the stylus and touch overloads below select the item only once.
        /// </summary>
        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
            else
            {
                ItemSelected(sender);
                e.Handled = true;
            }
        }

        private void Item_PreviewClick(object sender, StylusEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        private void Item_PreviewClick(object sender, TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        private void ItemSelected(object sender)
        {
            // The item is found through the clicked element's DataContext; it must be an entry of
            // the current list, because IndexOf returns -1 otherwise and the indexer then throws
            // ArgumentOutOfRangeException.
            var feSender = sender as FrameworkElement;
            object itemSelected = feSender.DataContext;
            // Pen
            if (itemSelected is PenTypeButton)
            {
                // Setting SelectedItem runs the matching SelectionChanged handler, which publishes
                // the change; reselecting the already selected item raises no SelectionChanged and
                // so publishes nothing.
                PenView.SelectedItem = PenItemsList[PenItemsList.IndexOf(itemSelected as PenTypeButton)];
            }
            //// Color
            else if (itemSelected is PenColorButton)
            {
                ColorView.SelectedItem = ColorItemsList[ColorItemsList.IndexOf(itemSelected as PenColorButton)];
            }
            // Thickness
            else if (itemSelected is PenThicknessButton)
            {
                ThicknessView.SelectedItem = ThicknessItemsList[ThicknessItemsList.IndexOf(itemSelected as PenThicknessButton)];
            }
            else if (feSender.Tag != null && feSender.Tag.ToString() == "CustomThickness")
            {
                CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as Style;
                propEventArgs.PenAttributes.PenThickness = (float)CustomThicknessSlider.Value;
                propEventArgs.PenAttributes.PenType = CurrentPenAttributes.PenType;
                propEventArgs.PenAttributes.PenColor = CurrentPenAttributes.PenColor;
                ThicknessRectangle.Height = (float)CustomThicknessSlider.Value;
                ThicknessView.SelectedItem = null;
                OnPenPropertyAttributeChanged(this, propEventArgs);


            }
        }

        private void PenView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made while the list is not loaded or hidden only update the view; nothing
            // is published, so the constructor and the setters used while collapsed stay silent.
            if (PenView.IsLoaded == true && PenView.IsVisible == true)
            {
                PenTypeButton currentItem = PenView.SelectedItem as PenTypeButton;
                if (currentItem != null)
                {
                    // A StickyNote selection leaves the published type as it was; the other fields
                    // below are still refreshed and published.
                    if (PenPropertyEventArgs.PenType.StickyNote != currentItem.SelectedPen)
                    {
                        //For setting current pen type.
                        propEventArgs.PenAttributes.PenType = currentItem.SelectedPen;
                    }
                    
                    // Thickness is re-published from CurrentPenAttributes so a type change keeps
                    // the pen's width.
                    propEventArgs.PenAttributes.PenThickness = CurrentPenAttributes.PenThickness;
                    CurrentPenAttributes.PenColor = CurrentPenAttributes.PenColor;

                    //Check if the selected pen is a marker and make translucent true automatically.
                    if (currentItem.SelectedPen == PenPropertyEventArgs.PenType.Marker)
                    {
                        // Marker forces translucency on its button and in propEventArgs and
                        // disables both check boxes without changing their checked state.
                        currentItem.IsTranslucent = true;
                        TranslucentCheckBox.IsEnabled = false;
                        this.propEventArgs.PenAttributes.IsPenTranslucent = true;
                        currentItem.IsSmoothing = false;
                        SmoothingCheckBox.IsEnabled = false;
                    }
                    else
                    {
                        TranslucentCheckBox.IsEnabled = true;
                        SmoothingCheckBox.IsEnabled = true;

                        // Figure re-enables translucency but keeps smoothing off on its button and
                        // disabled in the UI.
                        if (currentItem.SelectedPen == PenPropertyEventArgs.PenType.Figure)
                        {
                            SmoothingCheckBox.IsEnabled = false;
                            currentItem.IsSmoothing = false;
                        }
                    }
                    // The published flags come from the selected button, not from the check boxes;
                    // SetTransparency and SmoothingSelectionChanged keep the buttons in step with
                    // the boxes.
                    if (currentItem.IsTranslucent == true)
                    {
                        propEventArgs.PenAttributes.IsPenTranslucent = true;
                    }
                    else
                    {
                        propEventArgs.PenAttributes.IsPenTranslucent = false;
                    }

                    if (currentItem.IsSmoothing == true)
                    {
                        propEventArgs.PenAttributes.IsPenSmoothing = true;
                    }
                    else
                    {
                        propEventArgs.PenAttributes.IsPenSmoothing = false;
                    }
                    this.OnPenPropertyAttributeChanged(this, propEventArgs);
                }
            }
        }

        private void ThicknessView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ThicknessView.IsLoaded == true && ThicknessView.IsVisible == true)
            {
                // Publishes the preset width with type and color taken from CurrentPenAttributes;
                // CurrentPenAttributes.PenThickness itself is not updated here.
                PenThicknessButton currentItem = ThicknessView.SelectedItem as PenThicknessButton;
                if (currentItem != null)
                {
                    propEventArgs.PenAttributes.PenThickness = currentItem.PenThickness;
                    propEventArgs.PenAttributes.PenType = CurrentPenAttributes.PenType;
                    propEventArgs.PenAttributes.PenColor = CurrentPenAttributes.PenColor;
                    // A preset selection deselects the custom thickness frame; only non-Marker
                    // pens get the translucent box re-enabled, since Marker keeps it disabled.
                    CustomThicknessButtonBorder.Style = this.Resources["CustomUnSelRectBorderStyle"] as Style;
                    if (this.propEventArgs.PenAttributes.PenType != PenPropertyEventArgs.PenType.Marker)
                    {
                        TranslucentCheckBox.IsEnabled = true;
                    }

                    this.OnPenPropertyAttributeChanged(this, propEventArgs);
                }
            }
        }

        private void ColorView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ColorView.IsLoaded == true && ColorView.IsVisible == true)
            {
                // Unlike the thickness handler, this one also writes the chosen color back into
                // CurrentPenAttributes, which SetTransparency later uses for the RGB part.
                PenColorButton currentItem = ColorView.SelectedItem as PenColorButton;
                if (currentItem != null)
                {
                    // The button's color is published as stored, so its alpha is whatever the list
                    // entry carries, not the translucent alpha.
                    propEventArgs.PenAttributes.PenColor = currentItem.ColorValue;
                    propEventArgs.PenAttributes.PenType = CurrentPenAttributes.PenType;
                    propEventArgs.PenAttributes.PenThickness = CurrentPenAttributes.PenThickness;
                    CurrentPenAttributes.PenColor = currentItem.ColorValue;
                    if (this.propEventArgs.PenAttributes.PenType != PenPropertyEventArgs.PenType.Marker)
                    {
                        TranslucentCheckBox.IsEnabled = true;
                    }

                    this.OnPenPropertyAttributeChanged(this, propEventArgs);
                }
            }
        }

        private void colorPicker_colorChanged(object sender, RoutedEventArgs args)
        {
            // Needs CustomColorButton, which exists only when the lists were built with
            // Globals.IsCUD() false. Selecting it may run ColorView_SelectionChanged, which
            // already publishes when visible; the explicit call below covers the case where it was
            // already selected and no selection change occurs.
            this.CustomColorButton.ColorValue = this.colorPicker.SelectedCurrentColor;
            this.propEventArgs.PenAttributes.PenColor = this.colorPicker.SelectedCurrentColor;
            this.ColorView.SelectedItem = this.CustomColorButton;
            this.OnPenPropertyAttributeChanged(this, propEventArgs);
        }

        private void colorPicker_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Republishes the current args when the pointer is released over the picker; the null
            // check covers calls after Dispose.
            if (this.propEventArgs != null)
            {
                OnPenPropertyAttributeChanged(this, this.propEventArgs);
            }
        }

        private void colorPicker_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (this.propEventArgs != null)
            {
                OnPenPropertyAttributeChanged(this, this.propEventArgs);
            }
        }

        private void colorPicker_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (this.propEventArgs != null)
            {
                OnPenPropertyAttributeChanged(this, this.propEventArgs);
            }
        }

        private void CustomThicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            propEventArgs.PenAttributes.PenThickness = (float)CustomThicknessSlider.Value;

            // ValueChanged can fire before the slider is loaded, for instance while XAML sets its
            // initial value; styles and the list selection are only touched once it is loaded,
            // though the thickness is always recorded and published.
            if (CustomThicknessSlider.IsLoaded == true)
            {
                CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as Style;
                // The preview rectangle follows values up to 50 only; above that it keeps its last
                // height, so moving from 40 to 60 leaves it at 40.
                if (CustomThicknessSlider.Value <= 50)
                {
                    ThicknessRectangle.Height = (float)CustomThicknessSlider.Value;
                }

                ThicknessView.SelectedItem = null;
            }
            CustomThicknessSlider.ToolTip = CustomThicknessSlider.Value;
            
            // Publishes on every value step; the drag-completed and pointer-up handlers below
            // publish the final value again.
            this.SetPenThicknessFromSlider();
        }

        private void CustomThicknessSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this.SetPenThicknessFromSlider();
            e.Handled = true;
        }

        private void CustomThicknessSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Stylus-promoted mouse-ups are left to the stylus handler so that release is
            // published once.
            if (e.StylusDevice == null)
            {
                this.SetPenThicknessFromSlider();
                e.Handled = true;
            }
        }

        private void CustomThicknessSlider_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            this.SetPenThicknessFromSlider();
            e.Handled = true;
        }

        private void SetPenThicknessFromSlider()
        {
            // Guarded because Dispose sets propEventArgs to null.
            if (this.propEventArgs != null)
            {
                propEventArgs.PenAttributes.PenThickness = (float)CustomThicknessSlider.Value;
                this.OnPenPropertyAttributeChanged(this, propEventArgs);
            }
        }

        /// <summary>
        /// Toggles translucency by hand because the preview down handlers mark the event handled,
        /// which keeps the CheckBox from toggling itself. A Marker pen cannot be made opaque: when
        /// the box is checked and the type is Marker nothing changes and alpha stays at
        /// Globals.GetAlphaValue().
        /// </summary>
        private void SetTransparency()
        {
            Byte transparent = Globals.GetAlphaValue();
            if (TranslucentCheckBox.IsChecked == true)
            {
                if (PenPropertyEventArgs.PenType.Marker != this.propEventArgs.PenAttributes.PenType)
                {
                    TranslucentCheckBox.IsChecked = false;
                    this.propEventArgs.PenAttributes.IsPenTranslucent = false;
                    transparent = (Byte)(255);
                }
            }
            else
            {
                TranslucentCheckBox.IsChecked = true;
                this.propEventArgs.PenAttributes.IsPenTranslucent = true;
                transparent = Globals.GetAlphaValue();
            }

            // Marker buttons are skipped so they keep their fixed translucency; every other pen
            // button follows the new state.
            foreach (PenTypeButton items in PenItemsList)
            {
                if (items.SelectedPen != PenPropertyEventArgs.PenType.Marker)
                {
                    items.IsTranslucent = this.propEventArgs.PenAttributes.IsPenTranslucent;
                }
            }

            propEventArgs.PenAttributes.PenType = CurrentPenAttributes.PenType;
            // Rebuilds the published color from CurrentPenAttributes' RGB with the new alpha; red
            // (255, 0, 0) toggled to opaque becomes (255, 255, 0, 0) in ARGB.
            propEventArgs.PenAttributes.PenColor = Color.FromArgb(transparent, CurrentPenAttributes.PenColor.R, CurrentPenAttributes.PenColor.G, CurrentPenAttributes.PenColor.B);
            CurrentPenAttributes.IsPenTranslucent = this.propEventArgs.PenAttributes.IsPenTranslucent;
            propEventArgs.PenAttributes.PenThickness = CurrentPenAttributes.PenThickness;

            OnPenPropertyAttributeChanged(this, propEventArgs);
        }

        private void SmoothingCheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SmoothingSelectionChanged();
            e.Handled = true;
        }

        /// <summary>
        /// Toggles smoothing by hand like SetTransparency, then copies the state onto every pen
        /// button, Marker and Figure included, and republishes the other fields from
        /// CurrentPenAttributes.
        /// </summary>
        private void SmoothingSelectionChanged()
        {
            if (SmoothingCheckBox.IsChecked == true)
            {
                SmoothingCheckBox.IsChecked = false;
                this.propEventArgs.PenAttributes.IsPenSmoothing = false;
            }
            else
            {
                SmoothingCheckBox.IsChecked = true;
                this.propEventArgs.PenAttributes.IsPenSmoothing = true;
            }
            foreach (PenTypeButton items in PenItemsList)
            {
                items.IsSmoothing = this.propEventArgs.PenAttributes.IsPenSmoothing;
            }

            propEventArgs.PenAttributes.PenType = CurrentPenAttributes.PenType;
            propEventArgs.PenAttributes.PenColor = CurrentPenAttributes.PenColor;
            propEventArgs.PenAttributes.PenThickness = CurrentPenAttributes.PenThickness;
            propEventArgs.PenAttributes.IsPenTranslucent = CurrentPenAttributes.IsPenTranslucent;

            OnPenPropertyAttributeChanged(this, propEventArgs);
        }

        private void TranslucentCheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus or touch are swallowed here so the stylus and
            // touch handlers toggle only once.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
            else
            {
                SetTransparency();
                e.Handled = true;
            }
        }

        private void TranslucentCheckBox_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            SetTransparency();
            e.Handled = true;
        }

        private void TranslucentCheckBox_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            SetTransparency();
            e.Handled = true;
        }

        private void LineColorArrow_ArrowClicked(object sender)
        {
            // The two expanders are exclusive: opening the color picker closes the custom
            // thickness panel and resets its arrow angle to 0.
            if (this.LineColorArrow.IsNormalState == false)
            {
                if (CustomThicknessArrow.Angle != 0)
                {
                    CustomThicknessArrow.Angle = 0;
                    this.CustomThicknessPanel.Visibility = Visibility.Collapsed;
                }
                this.colorPicker.Visibility = Visibility.Visible;
                // UpdateLayout measures the newly shown picker before CheckBoundsSubmenu runs, so
                // the bounds check sees its new size.
                this.UpdateLayout();
                this.CheckBoundsSubmenu(new Size(85, 85), false, true);
            }
            else
            {
                this.colorPicker.Visibility = Visibility.Collapsed;
            }
        }

        private void CustomThicknessArrow_ArrowClicked(object sender)
        {
            // Mirror of LineColorArrow_ArrowClicked: opening the thickness panel closes the color
            // picker.
            if (this.CustomThicknessArrow.IsNormalState == false)
            {
                if (LineColorArrow.Angle != 0)
                {
                    LineColorArrow.Angle = 0;
                    this.colorPicker.Visibility = Visibility.Collapsed;
                }
                this.CustomThicknessPanel.Visibility = Visibility.Visible;
                this.UpdateLayout();
                this.CheckBoundsSubmenu(new Size(85, 85), false, true);
            }
            else
            {
                this.CustomThicknessPanel.Visibility = Visibility.Collapsed;
            }
        }

        public void OnPropertyChanged(Color changedPenColor, double changedPenWidth)
        {
        }

        #endregion // Pen Menu
        /// <summary>
        /// Initialized with an empty delegate so raising it needs no null check. The same
        /// propEventArgs instance is passed every time and then mutated, so a listener that keeps
        /// the reference sees later changes.
        /// </summary>
        public event EventHandler<PenPropertyEventArgs> OnPenPropertyAttributeChanged = delegate { };

        // Avoid creating object for events.
        private PenPropertyEventArgs propEventArgs = new PenPropertyEventArgs();

        /// <summary>
        /// To publish all the events when the user closes the sub menu.
        /// </summary>
        private void PublishClosingEvent()
        {
            // IsClosing stays true until LoadSubmenu clears it, so any event raised in between is
            // also marked as closing.
            propEventArgs.IsClosing = true;
            this.OnPenPropertyAttributeChanged(this, propEventArgs);
        }

        private void SubMenuCloseBtn_PreviewMouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
            else
            {
                // The submenu is unloaded before the closing event is published.
                this.UnloadSubmenu();
                this.PublishClosingEvent();
                e.Handled = true;
            }
        }

        private void SubMenuCloseBtn_PreviewMouseUp_1(object sender, TouchEventArgs e)
        {
            this.UnloadSubmenu();
            this.PublishClosingEvent();
            e.Handled = true;
        }

        private void SubMenuCloseBtn_PreviewMouseUp_1(object sender, StylusEventArgs e)
        {
            this.UnloadSubmenu();
            this.PublishClosingEvent();
            e.Handled = true;
        }


        /// <summary>
        /// Overloads for touch and stylus arguments under the mouse handler's name; they toggle
        /// unconditionally.
        /// </summary>
        private void TranslucentCheckBox_PreviewMouseDown(object sender, TouchEventArgs e)
        {
            SetTransparency();
            e.Handled = true;
        }

        private void TranslucentCheckBox_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            SetTransparency();
            e.Handled = true;
        }

        private void SmoothingCheckBox_PreviewMouseDown(object sender, TouchEventArgs e)
        {
            SmoothingSelectionChanged();
            e.Handled = true;
        }

        private void SmoothingCheckBox_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            SmoothingSelectionChanged();
            e.Handled = true;
        }

        /// <summary>
        /// Copies each field into the existing CurrentPenAttributes object rather than replacing
        /// it, syncs both check boxes, then selects exact list matches; a value with no match
        /// leaves that list's selection unchanged and does not show the custom slider.
        /// </summary>
        internal void SetPenPropertiesFromExternalApp(PenSubmenuControlAttributes penProperties)
        {
            this.CurrentPenAttributes.PenThickness = penProperties.PenThickness;
            this.CurrentPenAttributes.PenType = penProperties.PenType;

            this.CurrentPenAttributes.PenColor = penProperties.PenColor;
            this.CurrentPenAttributes.IsPenTranslucent = penProperties.IsPenTranslucent;
            this.TranslucentCheckBox.IsChecked = this.CurrentPenAttributes.IsPenTranslucent;

            CurrentPenAttributes.IsPenSmoothing = penProperties.IsPenSmoothing;
            SmoothingCheckBox.IsChecked = CurrentPenAttributes.IsPenSmoothing;

            PenItemsList.ToList().ForEach(p =>
            {
                if (p.SelectedPen == penProperties.PenType)
                {
                    PenView.SelectedItem = p;
                }
            });

            ColorItemsList.ToList().ForEach(p =>
            {
                if (p.ColorValue == penProperties.PenColor)
                {
                    ColorView.SelectedItem = p;
                }
            });

            ThicknessItemsList.ToList().ForEach(p =>
            {
                if (p.PenThickness == penProperties.PenThickness)
                {
                    ThicknessView.SelectedItem = p;
                }
            });
        }

        /// <summary>
        /// Selects the given type, then turns smoothing off and disables its box whatever the type;
        /// PenView_SelectionChanged, if it runs, enables the box first, and these lines then
        /// override that.
        /// </summary>
        internal void SetPenPropertiesFromExternalApp(PenPropertyEventArgs.PenType penType)
        {
            PenItemsList.ToList().ForEach(p =>
            {
                if (p.SelectedPen == penType)
                {
                    PenView.SelectedItem = p;
                }
            });

            CurrentPenAttributes.PenType = penType;
            SmoothingCheckBox.IsEnabled = false;
            CurrentPenAttributes.IsPenSmoothing = false;
            this.SmoothingCheckBox.IsChecked = false;
        }
        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // While a press on a list is held, mouse capture is released on each move, so the list
            // view does not keep the mouse captured during the drag.
            if (IsPressed == true)
            {
                (sender as ListView).ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Set by any preview mouse-down on a list and cleared on mouse-up; it is shared by every
        /// list that uses these handlers.
        /// </summary>
        private bool IsPressed = false;
        private void ListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsPressed = true;
        }

        private void ListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            IsPressed = false;
        }

        private void CustomThicknessSlider_StylusMove(object sender, StylusEventArgs e)
        {
            Slider slider = (Slider)sender;

            // Only the first stylus point of the packet is used.
            StylusPoint point = e.GetStylusPoints(slider)[0];

            // Maps the horizontal position linearly onto 0 to Maximum, ignoring Minimum: with
            // ActualWidth 200, X 50 and Maximum 100, ratio is 0.25 and the value 25. Positions
            // past either end give values outside the range, which the Slider coerces back.
            double ratio = 1.0 / slider.ActualWidth * point.X;

            // Convert.ToInt32 rounds to whole numbers with halves to even, so the pen and touch
            // paths only produce integer widths.
            int newValue = Convert.ToInt32(slider.Maximum * ratio);

            // Setting Value raises the slider's ValueChanged event with the new width.
            slider.Value = newValue;

            e.Handled = true;
        }

        private void CustomThicknessSlider_TouchMove(object sender, TouchEventArgs e)
        {
            Slider slider = (Slider)sender;

            // Same mapping as the stylus handler, using the touch point relative to the slider.
            var touchPoint = e.GetTouchPoint(slider);

            double ratio = 1.0 / slider.ActualWidth * touchPoint.Position.X;

            int newValue = Convert.ToInt32(slider.Maximum * ratio);

            slider.Value = newValue;

            e.Handled = true;
        }
    }
}
