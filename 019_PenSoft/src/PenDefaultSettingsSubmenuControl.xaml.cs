/*
 * Lets the user edit one pen's type, colour, thickness, translucency and smoothing, either in the
 * global Pen1–Pen3 settings or in one entry of the per-stylus settings list. The constructor
 * builds three button lists and binds them to PenView, ColorView and ThicknessView. A caller then
 * runs one of the InitPenPropertyValues overloads, which assigns the stored PenSettings to
 * mSettingPenData and pushes it onto the controls. While the submenu is shown, the selection,
 * slider, checkbox and colour-picker handlers record changes in mSettingPenData; IgnorePressure
 * alone is written straight into the stored slot. UnloadSubmenu puts mSettingPenData back where it
 * came from and raises OnPenPropertyAttributeChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for PenDefaultSettingsSubmenuControl.xaml
    /// </summary>
    public partial class PenDefaultSettingsSubmenuControl : PensoftAllMenusBase
    {
        /// <summary>
        /// Pen-type buttons bound to PenView. InitPenMenu builds them, and UpdatePenItemSettings
        /// keeps their translucency and smoothing flags in step with the checkboxes.
        /// </summary>
        public ObservableCollection<PenTypeButton> PenItemsList;
        /// <summary>
        /// Colour buttons bound to ColorView. Outside CUD mode the last entry is CustomColorButton,
        /// and SetPenData relies on that position to tell a custom colour from a preset.
        /// </summary>
        public ObservableCollection<PenColorButton> ColorItemsList;
        public ObservableCollection<PenThicknessButton> ThicknessItemsList;
        /// <summary>
        /// The custom colour entry, whose colour follows the colour picker. It is created only when
        /// Globals.IsCUD() is false, so in CUD mode it stays null.
        /// </summary>
        private PenColorButton CustomColorButton;

        /// <summary>
        /// Chooses which of Pen1, Pen2 or Pen3 is edited, and every pen switch in this class reads
        /// it. It defaults to Pen1, and the one-argument constructor replaces it.
        /// </summary>
        public PenIndexList PenIndex;
        /// <summary>
        /// True while SetPenData pushes stored values into the controls, so
        /// CustomThicknessSlider_ValueChanged does not treat those slider moves as user edits. It
        /// starts true, so slider changes before the first InitPenPropertyValues call are ignored
        /// as well.
        /// </summary>
        bool isInitializing = true;
        /// <summary>
        /// A value of -1 means the global Pen1–Pen3 settings are edited. A value of 0 or more is
        /// the index into IndividualPenSettings.Setting that UnloadSubmenu and
        /// SetIgnorePressureProperty write to.
        /// </summary>
        private int mTabIndex = -1;

        /// <summary>
        /// Working settings for the pen being edited, which the handlers update and UnloadSubmenu
        /// stores back. It starts as a fresh PenSettings, so the IsTranslucentCheck and
        /// IsSmoothingCheck getters used by InitPenMenu in the constructor have something to read.
        /// </summary>
        private PenSettings mSettingPenData = new PenSettings();
        private PenSettings mSettingPen2 = new PenSettings();
        private PenSettings mSettingPen3 = new PenSettings();

        /// <summary>
        /// Chains to the parameterless constructor first, so the lists and handlers already exist
        /// when the Pen1 default is overwritten with the chosen pen.
        /// </summary>
        public PenDefaultSettingsSubmenuControl(PenIndexList Penselected) : this()
        {
            PenIndex = Penselected;
        }


        /// <summary>
        /// Contructor
        /// </summary>
        public PenDefaultSettingsSubmenuControl()
        {
            // Must run before InitPenProperty, which uses named XAML elements such as
            // LineColorArrow, PenView and gridCustomColor.
            InitializeComponent();
            InitPenProperty();
            // Set after InitPenProperty has run; the one-argument constructor overrides it once
            // this body returns.
            PenIndex = PenIndexList.Pen1;
            this.Unloaded += PenDefaultSettingsSubmenuControl_Unloaded;
        }

        /// <summary>
        /// Detaches the arrow and selection handlers added in InitPenProperty, and this handler
        /// itself. The control then stops reacting to those events unless InitPenProperty runs
        /// again to reattach them.
        /// </summary>
        void PenDefaultSettingsSubmenuControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= PenDefaultSettingsSubmenuControl_Unloaded;
            this.LineColorArrow.ArrowClicked -= LineColorArrow_ArrowClicked;
            this.CustomThicknessArrow.ArrowClicked -= CustomThicknessArrow_ArrowClicked;
            this.ColorView.SelectionChanged -= ColorView_SelectionChanged;
            this.PenView.SelectionChanged -= PenView_SelectionChanged;
            this.ThicknessView.SelectionChanged -= ThicknessView_SelectionChanged;            
        }

        /// <summary>
        /// Initializing values for Penview, colorview, thicknessview and add eventhandlers
        /// </summary>
        public void InitPenProperty()
        {
            LineColorArrow.ArrowClicked += LineColorArrow_ArrowClicked;
            CustomThicknessArrow.ArrowClicked += CustomThicknessArrow_ArrowClicked;
            // The three lists must exist before they become the views' DataContext below.
            InitPenMenu();
            InitColorMenu();
            InitThicknessMenu();
                        
            PenView.DataContext = PenItemsList;
            ThicknessView.DataContext = ThicknessItemsList;
            ColorView.DataContext = ColorItemsList;
            // Removing each handler before adding it keeps it attached only once if
            // InitPenProperty is called again.
            ColorView.SelectionChanged -= ColorView_SelectionChanged;
            ColorView.SelectionChanged += ColorView_SelectionChanged;
            PenView.SelectionChanged -= PenView_SelectionChanged;
            PenView.SelectionChanged += PenView_SelectionChanged;
            ThicknessView.SelectionChanged -= ThicknessView_SelectionChanged;
            ThicknessView.SelectionChanged += ThicknessView_SelectionChanged;
        }

        /// <summary>
        /// Gets current value of pen property settings and set pen property values
        /// </summary>
        public void InitPenPropertyValues(PenIndexList penIndex)
        {
            // isInitializing stays raised while SetPenData runs. Resetting mTabIndex to -1 makes
            // UnloadSubmenu and SetIgnorePressureProperty target the global Pen1–Pen3 slots.
            isInitializing = true;
            mTabIndex = -1;
            // The slot is chosen by the PenIndex field set at construction. If PenIndex is none of
            // the three cases, mSettingPenData and the controls are left as they were.
            switch (PenIndex)
            {
                case PenIndexList.Pen1:
                    mSettingPenData = MainTab.currentSettings.PensoftAppSettings.Pen1;
                    SetPenData(mSettingPenData);
                    break;
                case PenIndexList.Pen2:
                    mSettingPenData = MainTab.currentSettings.PensoftAppSettings.Pen2;
                    SetPenData(mSettingPenData);
                    break;
                case PenIndexList.Pen3:
                    mSettingPenData = MainTab.currentSettings.PensoftAppSettings.Pen3;
                    SetPenData(mSettingPenData);
                    break;
            }
            isInitializing = false;
            // After loading ends, the checkboxes are set once more from mSettingPenData. These
            // setters change only the checkboxes, not the settings.
            IsTranslucentCheck = mSettingPenData.IsPenTranslucent;
            IsSmoothingCheck = mSettingPenData.IsPenSmoothing;
        }

        /// <summary>
        /// Loads the pen named by PenIndex from the per-stylus entry
        /// IndividualPenSettings.Setting[penNo] and keeps penNo in mTabIndex, so later writes go
        /// back to that entry. penNo must be a valid index into Setting. Unlike the other overload,
        /// this one does not reapply the checkboxes after loading.
        /// </summary>
        public void InitPenPropertyValues(PenIndexList penIndex, int penNo)
        {
            isInitializing = true;
            mTabIndex = penNo;
            switch (PenIndex)
            {
                case PenIndexList.Pen1:
                    mSettingPenData = MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[penNo].Pen1;
                    SetPenData(mSettingPenData);
                    break;
                case PenIndexList.Pen2:
                    mSettingPenData = MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[penNo].Pen2;
                    SetPenData(mSettingPenData);
                    break;
                case PenIndexList.Pen3:
                    mSettingPenData = MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[penNo].Pen3;
                    SetPenData(mSettingPenData);
                    break;
            }
            
            isInitializing = false;
        }

        /// <summary>
        /// Assigns pen property settings
        /// </summary>
        /// <param name="penSetting"></param>
        private void SetPenData(PenSettings penSetting)
        {
            // The three cases run the same steps and differ only in the pen number passed to
            // SetTransparencyForMarker.
            switch (PenIndex)
            {
                case PenIndexList.Pen1:

                    // Assigning the selection raises the views' SelectionChanged handlers. Those
                    // handlers write back only while their view is loaded and visible.
                    PenView.SelectedItem = PenItemsList.FirstOrDefault(p => p.SelectedPen == penSetting.PenType);
                    // The stored thickness is rounded to an integer before it is compared with the
                    // presets. For example, 3.6 rounds to 4 and selects the 4 preset, while 5.0
                    // matches no preset outside CUD mode and falls through to the custom slider.
                    ThicknessView.SelectedValue = ThicknessItemsList.FirstOrDefault(p => p.PenThickness == Convert.ToInt32(penSetting.PenThickness));
                    
                    if (!Globals.IsCUD())
                    {
                        // No preset matched, so the custom thickness is marked selected and the
                        // slider takes the stored value. isInitializing stops the slider's
                        // ValueChanged handler from clearing ThicknessView or rewriting
                        // PenThickness here.
                        if (ThicknessView.SelectedValue == null)
                        {
                            this.CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as System.Windows.Style;
                            this.CustomThicknessSlider.Value = penSetting.PenThickness;
                        }
                        else
                        {
                            // A preset matched, so the custom border is shown unselected and the
                            // slider is reset to 1.
                            this.CustomThicknessButtonBorder.Style = this.Resources["CustomUnSelRectBorderStyle"] as System.Windows.Style;
                            this.CustomThicknessSlider.Value = 1;
                        }
                    }
                    else if (ThicknessView.SelectedValue == null)
                    {
                          // CUD mode has no custom thickness, so an unmatched value falls back to
                          // the first preset. That selection changes PenThickness only if
                          // ThicknessView is loaded and visible.
                          ThicknessView.SelectedValue = ThicknessItemsList.First();
                    }


                    // Colours are compared against the mode-dependent preset values built in
                    // InitColorMenu.
                    ColorView.SelectedItem = ColorItemsList.FirstOrDefault(p => p.ColorValue == penSetting.PenColor);

                    if (!Globals.IsCUD())
                    {
                        // With no match, or when the match is the last item (the custom button),
                        // the custom button is selected and takes the stored colour. Otherwise it
                        // goes back to the default colour InitColorMenu gives it. For example, a
                        // stored colour equal to the Red preset selects Red and resets the custom
                        // button.
                        if (ColorView.SelectedItem == null || ColorView.SelectedItem == ColorItemsList.ElementAt(ColorItemsList.Count - 1))
                        {
                            ColorView.SelectedItem = ColorItemsList[ColorItemsList.Count - 1];
                            CustomColorButton.ColorValue = penSetting.PenColor;
                        }
                        else
                        { 
                            CustomColorButton.ColorValue = Color.FromRgb(148,9,235);
                        }
                        
                        // Both branches leave the picker showing the custom button's colour before
                        // AddColorMarker is called.
                        colorPicker.SelectedCurrentColor = CustomColorButton.ColorValue;
                        colorPicker.AddColorMarker();
                    }
                    else if (ColorView.SelectedItem == null)
                    {
                        // In CUD mode an unmatched colour falls back to the first preset in the
                        // list.
                        ColorView.SelectedItem = ColorItemsList.First();
                    }
                    // The checkboxes take the stored flags. SetTransparencyForMarker may then
                    // force them for Marker or Figure and writes the checkbox state back into
                    // mSettingPenData.
                    TranslucentCheckBox.IsChecked = penSetting.IsPenTranslucent;
                    SmoothingCheckBox.IsChecked = penSetting.IsPenSmoothing;
                    // Passing a pen number instead of -1 keeps the checkbox state from being
                    // replaced by the selected PenTypeButton's flags.
                    SetTransparencyForMarker(penSetting.PenType, 1);

                    break;
                case PenIndexList.Pen2:
                    
                    PenView.SelectedItem = PenItemsList.FirstOrDefault(p => p.SelectedPen == penSetting.PenType);
                    ThicknessView.SelectedValue = ThicknessItemsList.FirstOrDefault(p => p.PenThickness == Convert.ToInt32(penSetting.PenThickness));

                    if (!Globals.IsCUD())
                    {
                        if (ThicknessView.SelectedValue == null)
                        {
                            this.CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as System.Windows.Style;
                            this.CustomThicknessSlider.Value = penSetting.PenThickness;
                        }
                        else
                        {
                            this.CustomThicknessButtonBorder.Style = this.Resources["CustomUnSelRectBorderStyle"] as System.Windows.Style;
                            this.CustomThicknessSlider.Value = 1;
                        }
                    }
                    else if (ThicknessView.SelectedValue == null)
                    {
                        ThicknessView.SelectedValue = ThicknessItemsList.First();
                    }


                    ColorView.SelectedItem = ColorItemsList.FirstOrDefault(p => p.ColorValue == penSetting.PenColor);

                    if (!Globals.IsCUD())
                    {
                        if (ColorView.SelectedItem == null || ColorView.SelectedItem == ColorItemsList.ElementAt(ColorItemsList.Count - 1))
                    {
                        ColorView.SelectedItem = ColorItemsList[ColorItemsList.Count - 1];
                        CustomColorButton.ColorValue = penSetting.PenColor;
                    }
                    else
                    {
                        CustomColorButton.ColorValue = Color.FromRgb(148,9,235);
                    }

                    colorPicker.SelectedCurrentColor = CustomColorButton.ColorValue;
                    colorPicker.AddColorMarker();
                    }
                    else if (ColorView.SelectedItem == null)
                    {
                        ColorView.SelectedItem = ColorItemsList.First();
                    }

                    
                    TranslucentCheckBox.IsChecked = penSetting.IsPenTranslucent;
                    SmoothingCheckBox.IsChecked = penSetting.IsPenSmoothing;
                    // SetTransparencyForMarker treats every value other than -1 the same way, so
                    // 1, 2 and 3 only label the pen here.
                    SetTransparencyForMarker(penSetting.PenType, 2);

                    break;
                case PenIndexList.Pen3:
                    
                    PenView.SelectedItem = PenItemsList.FirstOrDefault(p => p.SelectedPen == penSetting.PenType);
                    ThicknessView.SelectedValue = ThicknessItemsList.FirstOrDefault(p => p.PenThickness == Convert.ToInt32(penSetting.PenThickness));

                    if (!Globals.IsCUD())
                    {
                        if (ThicknessView.SelectedValue == null)
                        {
                            this.CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as System.Windows.Style;
                            this.CustomThicknessSlider.Value = penSetting.PenThickness;
                        }
                        else
                        {
                            this.CustomThicknessButtonBorder.Style = this.Resources["CustomUnSelRectBorderStyle"] as System.Windows.Style;
                            this.CustomThicknessSlider.Value = 1;
                        }
                    }
                    else if (ThicknessView.SelectedValue == null)
                    {
                        ThicknessView.SelectedValue = ThicknessItemsList.First();
                    }

                    ColorView.SelectedItem = ColorItemsList.FirstOrDefault(p => p.ColorValue == penSetting.PenColor);

                    if (!Globals.IsCUD())
                    {
                        if (ColorView.SelectedItem == null || ColorView.SelectedItem == ColorItemsList.ElementAt(ColorItemsList.Count - 1))
                    {
                        ColorView.SelectedItem = ColorItemsList[ColorItemsList.Count - 1];
                        CustomColorButton.ColorValue = penSetting.PenColor;
                    }
                    else
                    {
                        CustomColorButton.ColorValue = Color.FromRgb(148,9,235);
                    }

                    colorPicker.SelectedCurrentColor = CustomColorButton.ColorValue;                    
                    colorPicker.AddColorMarker();
                    }
                    else if (ColorView.SelectedItem == null)
                    {
                        ColorView.SelectedItem = ColorItemsList.First();
                    }
                    TranslucentCheckBox.IsChecked = penSetting.IsPenTranslucent;
                    SmoothingCheckBox.IsChecked = penSetting.IsPenSmoothing;
                    SetTransparencyForMarker(penSetting.PenType, 3);
                    break;
            }

            // Runs after every branch. Outside CUD mode the slider now holds either the stored
            // custom thickness or 1, and the preview rectangle follows it.
            ThicknessRectangle.Height = CustomThicknessSlider.Value;
            // Pushes the loaded flags into the pen-type buttons, so a later pen-type switch
            // restores the checkboxes from them.
            UpdatePenItemSettings(penSetting);
        }

        /// <summary>
        /// Copies the smoothing flag to every pen-type button and the translucency flag to every
        /// button except Marker, whose IsTranslucent stays true from InitPenMenu.
        /// PenView_SelectionChanged reads these flags back into the checkboxes through
        /// SetTransparencyForMarker(-1).
        /// </summary>
        private void UpdatePenItemSettings(PenSettings penSetting)
        {
            foreach (var item in PenItemsList)
            {
                item.IsSmoothing = penSetting.IsPenSmoothing;
                if (item.SelectedPen != PenPropertyEventArgs.PenType.Marker)
                {
                    item.IsTranslucent = penSetting.IsPenTranslucent;
                }
            }
        }

        /// <summary>
        /// Init Pen Menu using list.
        /// </summary>
        private void InitPenMenu()
        {
            // Four buttons are added in fixed order: Normal, Brush, Marker and Figure.
            // IsTranslucentCheck and IsSmoothingCheck read mSettingPenData, which during
            // construction is a fresh PenSettings, so the buttons start from its defaults until
            // UpdatePenItemSettings runs.
            PenItemsList = new ObservableCollection<PenTypeButton>();
            PenItemsList.Add(new PenTypeButton
            {
                ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen1.png",
                SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen1-select.png",
                SelectedPen = PenPropertyEventArgs.PenType.Normal,
                Text = Properties.Resources.Pen,
                DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                IsTranslucent = IsTranslucentCheck,
                IsSmoothing = IsSmoothingCheck,
            });
            PenItemsList.Add(new PenTypeButton
            {
                ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen2.png",
                SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen2-select.png",
                SelectedPen = PenPropertyEventArgs.PenType.Brush,
                Text = Properties.Resources.Brush,
                DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                IsTranslucent = IsTranslucentCheck,
                IsSmoothing = IsSmoothingCheck,
            });
            // Marker starts translucent and unsmoothed, matching what SetTransparencyForMarker
            // forces for it.
            PenItemsList.Add(new PenTypeButton
            {
                ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen3.png",
                SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen3-select.png",
                SelectedPen = PenPropertyEventArgs.PenType.Marker,
                Text = Properties.Resources.Marker,
                DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                IsTranslucent = true,
                IsSmoothing = false,
            });
            // Figure starts unsmoothed, matching the smoothing checkbox that
            // SetTransparencyForMarker disables for Figure.
            PenItemsList.Add(new PenTypeButton
            {
                ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen4.png",
                SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Pensub-pen4-select.png",
                SelectedPen = PenPropertyEventArgs.PenType.Figure,
                Text = Properties.Resources.Figure,
                DefaultBackgroundImage = new BitmapImage(new Uri(Globals.IconImageBasePath + "Base.png", UriKind.RelativeOrAbsolute)),
                IsTranslucent = IsTranslucentCheck,
                IsSmoothing = false,
            });
        }

        /// <summary>
        /// Init Color Menu.
        /// </summary>
        private void InitColorMenu()
        {
            ColorItemsList = new ObservableCollection<PenColorButton>();
            // The six preset values come from Globals.GetColorValueBasedOnCUDSetting, so the same
            // stored colour can match a preset in one mode and miss in the other.
            ColorItemsList.Add(new PenColorButton { Text = Properties.Resources.Black, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Black) });
            ColorItemsList.Add(new PenColorButton { Text = Properties.Resources.Red, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Red) });
            ColorItemsList.Add(new PenColorButton { Text = Properties.Resources.Blue, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Blue) });
            ColorItemsList.Add(new PenColorButton { Text = Properties.Resources.Green, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Green) });
            ColorItemsList.Add(new PenColorButton { Text = Properties.Resources.Yellow, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Yellow) });
            ColorItemsList.Add(new PenColorButton { Text = Properties.Resources.White, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.White) });

            // Outside CUD mode a seventh, custom button is appended last. SetPenData's last-item
            // checks and colorPicker_colorChanged depend on it being there.
            if (!Globals.IsCUD())
            {
                CustomColorButton = new PenColorButton();
                CustomColorButton.ColorValue = Color.FromRgb(148,9,235);

                CustomColorButton.Text = Properties.Resources.Custom;
                ColorItemsList.Add(CustomColorButton);
            }

            // CUD mode hides the custom colour grid and the custom thickness panel, so the picker
            // path that uses CustomColorButton is out of reach.
            if (Globals.IsCUD())
            {
                gridCustomColor.Visibility = Visibility.Hidden;
                stackPanelCustomThickness.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Init Thickness Menu.
        /// </summary>
        private void InitThicknessMenu()
        {
            // Five presets whose values depend on the mode: CUD uses 4, 8, 16, 24 and 32, and the
            // other mode uses 2, 4, 8, 16 and 24. A stored thickness of 32 therefore selects a
            // preset in CUD mode but falls to the custom slider otherwise.
            ThicknessItemsList = new ObservableCollection<PenThicknessButton>();
            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness1CUD.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness1CUD.png",
                    PenThickness = 4,
                    Text = Properties.Resources.WidthOne
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness1.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness1.png",
                    PenThickness = 2,
                    Text = Properties.Resources.WidthOne
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness2CUD.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness2CUD.png",
                    PenThickness = 8,
                    Text = Properties.Resources.WidthTwo
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness2.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness2.png",
                    PenThickness = 4,
                    Text = Properties.Resources.WidthTwo
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness3CUD.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness3CUD.png",
                    PenThickness = 16,
                    Text = Properties.Resources.WidthThree
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness3.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness3.png",
                    PenThickness = 8,
                    Text = Properties.Resources.WidthThree
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness4CUD.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness4CUD.png",
                    PenThickness = 24,
                    Text = Properties.Resources.WidthFour
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness4.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness4.png",
                    PenThickness = 16,
                    Text = Properties.Resources.WidthFour
                });
            }

            if (Globals.IsCUD())
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness5CUD.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness5CUD.png",
                    PenThickness = 32,
                    Text = Properties.Resources.WidthFive
                });
            }
            else
            {
                ThicknessItemsList.Add(new PenThicknessButton
                {
                    ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness5.png",
                    SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\pensub-thickness5.png",
                    PenThickness = 24,
                    Text = Properties.Resources.WidthFive
                });
            }
            
            // CUD mode offers presets only, so the custom width grid is hidden.
            if (Globals.IsCUD())
            {
                gridCustomWidth.Visibility = Visibility.Hidden;
            }

            if (!Globals.IsCUD())
            {
                CustomThicknessText.Text = Properties.Resources.Custom;
            }
            
        }

        /// <summary>
        /// Raised when the pen settings are stored on closing the submenu.
        /// </summary>
        public delegate void PenPropertyEventHandler(object sender);
        /// <summary>
        /// Raised by UnloadSubmenu after the edited settings have been stored back.
        /// </summary>
        public event PenDefaultSettingsSubmenuControl.PenPropertyEventHandler OnPenPropertyAttributeChanged;

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // Placement is left to Globals.LoadDefaultSubMenuHelper; refWidth and refHeight are
            // not passed on.
            Globals.LoadDefaultSubMenuHelper(this, location);
        }

        public override void UnloadSubmenu()
        {
            // Settings are stored only while the submenu is visible. Calling this on a hidden
            // submenu just runs the base unload.
            if (this.Visibility == Visibility.Visible)
            {
                // The picker's brightness is read only at this point and stored with the pen.
                mSettingPenData.BrightnessSliderValue = colorPicker.brightnessSlider.Value;
                // mTabIndex picks the destination. The value -1, set by the one-argument
                // InitPenPropertyValues, writes the global slot; any other value writes
                // Setting[mTabIndex].
                if (mTabIndex < 0)
                {
                    switch (PenIndex)
                    {
                        case PenIndexList.Pen1:
                            MainTab.currentSettings.PensoftAppSettings.Pen1 = mSettingPenData;
                            break;
                        case PenIndexList.Pen2:
                            MainTab.currentSettings.PensoftAppSettings.Pen2 = mSettingPenData;
                            break;
                        case PenIndexList.Pen3:
                            MainTab.currentSettings.PensoftAppSettings.Pen3 = mSettingPenData;
                            break;
                    }
                }
                else
                {
                    switch (PenIndex)
                    {
                        case PenIndexList.Pen1:
                            MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen1 = mSettingPenData;
                            break;
                        case PenIndexList.Pen2:
                            MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen2 = mSettingPenData;
                            break;
                        case PenIndexList.Pen3:
                            MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen3 = mSettingPenData;
                            break;
                    }
                }
                
                // The event is invoked without a null check, so a handler must be attached before
                // the submenu is closed while visible.
                OnPenPropertyAttributeChanged(this);
            }

            // The base unload runs whether or not settings were stored.
            base.UnloadSubmenu();           
        }

        public PenSettings GetPenSettings()
        {
            // Includes edits made since the last InitPenPropertyValues call, even if UnloadSubmenu
            // has not stored them yet.
            return mSettingPenData;
        }

        /// <summary>
        /// Called on pressing submenu close button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMenuCloseBtn_PreviewMouseUp_1(object sender, MouseButtonEventArgs e)
        {
            // The mouse, touch and stylus versions each call UnloadSubmenu and mark the event
            // handled, so it stops routing.
            this.UnloadSubmenu();            
            e.Handled = true;
        }

        /// <summary>
        /// Called on pressing submenu close button for touch input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMenuCloseBtn_PreviewMouseUp_1(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // This overload shares its name with the mouse handler and is picked by its
            // TouchEventArgs parameter.
            this.UnloadSubmenu();            
            e.Handled = true;
        }

        /// <summary>
        /// Called on pressing submenu close button for pen input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMenuCloseBtn_PreviewMouseUp_1(object sender, StylusEventArgs e)
        {
            this.UnloadSubmenu();            
            e.Handled = true;
        }

        /// <summary>
        /// Called when pen menu pressed and selects the pen type / color / thickness in menu items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus input carry a StylusDevice. They are dropped here
            // so that a pen tap is handled once, by the stylus overload.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Called when pen menu pressed using pen device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Item_PreviewClick(object sender, StylusEventArgs e)
        {
            // Stylus input reaches ItemSelected directly; the promoted mouse event that follows is
            // dropped by the mouse overload.
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Called when pen menu pressed using touch input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Item_PreviewClick(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Updates the clicked menu item values.
        /// </summary>
        /// <param name="sender">Current menu sender item.</param>
        private void ItemSelected(object sender)
        {
            // Maps PenIndex to the numbers 1–3 for SetPenAttributeSettings. Any other PenIndex
            // value does nothing.
            switch (PenIndex)
            {
                case PenIndexList.Pen1:
                    SetPenAttributeSettings(sender, 1);
                    break;
                case PenIndexList.Pen2:
                    SetPenAttributeSettings(sender, 2);
                    break;
                    case PenIndexList.Pen3:
                    SetPenAttributeSettings(sender, 3);
                    break;
            }
        }

        /// <summary>
        /// Event help to setting selected Pen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PenView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reacts only while PenView is loaded and visible, so selections SetPenData makes on a
            // hidden submenu do not touch the settings.
            if (PenView.IsLoaded == true && PenView.IsVisible == true)
            {
                PenTypeButton penpreperty = PenView.SelectedItem as PenTypeButton;
                if (penpreperty == null)
                {
                    // A cleared selection leaves the pen type unchanged.
                    return;
                }
                this.mSettingPenData.PenType = penpreperty.SelectedPen;
                switch (PenIndex)
                {
                    case PenIndexList.Pen1:
                        // Passing -1 makes SetTransparencyForMarker restore the checkboxes from
                        // the newly selected button's stored flags.
                        SetTransparencyForMarker(mSettingPenData.PenType, -1);
                        // IgnorePressure is written straight into the stored settings slot, not
                        // into mSettingPenData.
                        SetIgnorePressureProperty(mSettingPenData.PenType, 1);
                        break;
                    case PenIndexList.Pen2:
                        SetTransparencyForMarker(mSettingPenData.PenType, -1);
                        SetIgnorePressureProperty(mSettingPenData.PenType, 2);
                        break;
                    case PenIndexList.Pen3:
                        SetTransparencyForMarker(mSettingPenData.PenType, -1);
                        SetIgnorePressureProperty(mSettingPenData.PenType, 3);
                        break;
                    // Any other PenIndex value is handled as Pen1.
                    default:
                        SetTransparencyForMarker(mSettingPenData.PenType, 1);
                        SetIgnorePressureProperty(mSettingPenData.PenType, 1);

                        break;
                }
            }
        }

        /// <summary>
        /// IgnorePressure is true for every pen type except Brush and PressureSensitive. It is
        /// written to the pen being edited: the global Pen1–Pen3 settings, or the per-stylus
        /// entry at mTabIndex when one is loaded. Any other penId updates Pen1.
        /// </summary>
        private void SetIgnorePressureProperty(PenPropertyEventArgs.PenType penType, int penId)
        {
            // Example: Figure gives IgnorePressure true and Brush gives false. With mTabIndex 2
            // and penId 3, Setting[2].Pen3 is updated; with mTabIndex -1, the global Pen3 is
            // updated.
            switch (penId)
            {
                case 1:
                    (mTabIndex < 0 ? MainTab.currentSettings.PensoftAppSettings.Pen1 : MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen1).IgnorePressure = ((penType != PenPropertyEventArgs.PenType.Brush)
                                                                                      && (penType != PenPropertyEventArgs.PenType.PressureSensitive)) ?
                        true : false;
                    break;
                case 2:
                    (mTabIndex < 0 ? MainTab.currentSettings.PensoftAppSettings.Pen2 : MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen2).IgnorePressure = ((penType != PenPropertyEventArgs.PenType.Brush)
                                                                                      && (penType != PenPropertyEventArgs.PenType.PressureSensitive)) ?
                        true : false;
                    break;
                case 3:
                    (mTabIndex < 0 ? MainTab.currentSettings.PensoftAppSettings.Pen3 : MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen3).IgnorePressure = ((penType != PenPropertyEventArgs.PenType.Brush)
                                                                                      && (penType != PenPropertyEventArgs.PenType.PressureSensitive)) ?
                        true : false;
                    break;
                default:
                    (mTabIndex < 0 ? MainTab.currentSettings.PensoftAppSettings.Pen1 : MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings.Setting[mTabIndex].Pen1).IgnorePressure = ((penType != PenPropertyEventArgs.PenType.Brush)
                                                                                      && (penType != PenPropertyEventArgs.PenType.PressureSensitive)) ?
                        true : false;
                    break;
            }
        }

        /// <summary>
        /// Event help to setting selected thickness.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThicknessView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A preset selection unmarks the custom border and sets PenThickness to that preset. A
            // null selection, which the custom thickness paths set, is ignored, so the custom
            // value stays.
            if (ThicknessView.IsLoaded == true && ThicknessView.IsVisible == true)
            {
                PenThicknessButton penThickness = ThicknessView.SelectedItem as PenThicknessButton;
                if (penThickness != null)
                {
                    this.CustomThicknessButtonBorder.Style = this.Resources["CustomUnSelRectBorderStyle"] as System.Windows.Style;
                    this.mSettingPenData.PenThickness = penThickness.PenThickness;
                }
            }
        }

        /// <summary>
        /// Event help to setting selected color.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guarded like the other views; a null selection leaves PenColor unchanged.
            if (ColorView.IsLoaded == true && ColorView.IsVisible == true)
            {
                PenColorButton penColor = ColorView.SelectedItem as PenColorButton;
                if (penColor != null)
                {
                    // Selecting the custom button applies whatever colour it holds at that moment,
                    // which may have been set by the picker or by SetPenData.
                    mSettingPenData.PenColor = penColor.ColorValue;
                }
            }
        }

        /// <summary>
        /// For Custom pen Marker type manadory set particular option for different Pens.
        /// </summary>
        /// <param name="penType"></param>
        private void SetTransparencyForMarker(PenPropertyEventArgs.PenType penType, int penIndex)
        {
            // Marker forces translucency on and smoothing off and locks both checkboxes. Figure
            // forces smoothing off and locks only that box. Every other type unlocks both boxes
            // without changing their state.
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
                TranslucentCheckBox.IsEnabled = true;
            }
            else
            {
                TranslucentCheckBox.IsEnabled = true;
                SmoothingCheckBox.IsEnabled = true;
            }

            // With -1 the caller is a pen-type change, and the checkboxes are set from the
            // selected button's flags. This runs after the forced values above, so the button's
            // flags decide the final state.
            if (null != PenView.SelectedItem && PenView.SelectedItem is PenTypeButton && -1 == penIndex)
            {
                SmoothingCheckBox.IsChecked = (PenView.SelectedItem as PenTypeButton).IsSmoothing;
                TranslucentCheckBox.IsChecked = (PenView.SelectedItem as PenTypeButton).IsTranslucent;
            }

            // The checkbox state, however it was reached, becomes the working settings. IsChecked
            // must not be null here.
            mSettingPenData.IsPenSmoothing = SmoothingCheckBox.IsChecked.Value;
            mSettingPenData.IsPenTranslucent = TranslucentCheckBox.IsChecked.Value;
        }

        /// <summary>
        /// Set pen attributes for all pen menu.
        /// </summary>
        /// <param name="objSender"></param>

        private void SetPenAttributeSettings(object objSender, int penNo)
        {
            // The clicked element's DataContext tells which list it belongs to. Selecting the
            // button raises the matching SelectionChanged handler, which updates mSettingPenData.
            var tagObj = (objSender as FrameworkElement).DataContext;

            if (tagObj is PenTypeButton)
            {
                PenView.SelectedItem = PenItemsList[PenItemsList.IndexOf(tagObj as PenTypeButton)];
            }
            else if (tagObj is PenColorButton)
            {
                ColorView.SelectedItem = ColorItemsList[ColorItemsList.IndexOf(tagObj as PenColorButton)];
            }
            else if (tagObj is PenThicknessButton)
            {
                ThicknessView.SelectedItem = ThicknessItemsList[ThicknessItemsList.IndexOf(tagObj as PenThicknessButton)];
            }
            else if ((objSender as FrameworkElement).Tag != null && ((objSender as FrameworkElement).Tag.ToString() == "CustomThickness"))
            {
                // The custom thickness element has no button DataContext and is recognised by its
                // Tag. It takes the slider's current value and clears the preset selection, which
                // ThicknessView_SelectionChanged ignores, so this value stands.
                mSettingPenData.PenThickness = CustomThicknessSlider.Value;
                this.CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as System.Windows.Style;
                this.ThicknessView.SelectedItem = null;
            }

            // penNo is 1–3 here, so the current checkbox state is written to mSettingPenData
            // rather than reloaded from the pen-type button.
            SetTransparencyForMarker(mSettingPenData.PenType, penNo);

        }

        /// <summary>
        /// Called when custom pen thickness value is updated. It will updatethe custom thickness pen value
        /// and updates the view. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomThicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignored before the slider is loaded and while SetPenData is loading values. A user
            // move selects the custom thickness, clears the preset selection and stores the value.
            if (CustomThicknessSlider.IsLoaded == true && !isInitializing)
            {
                this.CustomThicknessButtonBorder.Style = this.Resources["CustomSelRectBorderStyle"] as System.Windows.Style;
                // The preview rectangle follows values only up to 50. For example, a value of 60
                // stores thickness 60 but keeps the previous rectangle height.
                if (CustomThicknessSlider.Value <= 50)
                {
                    ThicknessRectangle.Height = (float)CustomThicknessSlider.Value;
                }
                this.ThicknessView.SelectedItem = null;
                this.mSettingPenData.PenThickness = (float)CustomThicknessSlider.Value;
            }

            // The tooltip tracks the value even during initialization.
            CustomThicknessSlider.ToolTip = CustomThicknessSlider.Value;
        }

        private void CustomThicknessSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void CustomThicknessSlider_PreviewStylusUp(object sender, StylusEventArgs e)
        {
        }

        /// <summary>
        /// Called when the line color arrow button is pressed. It changes the visibility of color picker.
        /// </summary>
        /// <param name="sender"></param>
        void LineColorArrow_ArrowClicked(object sender)
        {
            // When IsNormalState is false the picker is shown. If the custom thickness arrow is
            // turned, it is reset and its panel hidden, so only one of the two panels is open at a
            // time.
            if (!(LineColorArrow.IsNormalState))
            {
                if (CustomThicknessArrow.Angle != 0)
                {
                    CustomThicknessArrow.Angle = 0;
                    CustomThicknessPanel.Visibility = Visibility.Hidden;
                }
                colorPicker.Visibility = Visibility.Visible;
            }
            else
            {
                colorPicker.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Called when the custom thickness arrow button is pressed. It changes the visibility of the custom thickness panel.
        /// </summary>
        /// <param name="sender"></param>
        void CustomThicknessArrow_ArrowClicked(object sender)
        {
            // Mirrors LineColorArrow_ArrowClicked: opening the custom thickness panel resets the
            // colour arrow and hides the picker.
            if (!(CustomThicknessArrow.IsNormalState))
            {
                if (LineColorArrow.Angle != 0)
                {
                    LineColorArrow.Angle = 0;
                    colorPicker.Visibility = Visibility.Hidden;
                }
                CustomThicknessPanel.Visibility = Visibility.Visible;
            }
            else
            {
                CustomThicknessPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// translucent check box effects .
        /// </summary>
        public bool IsTranslucentCheck
        { 
            // The getter reads the working settings, while the setter changes only the checkbox. A
            // value set here shows up in a later get only after a handler copies the checkbox into
            // mSettingPenData.
            get
            {
                return this.mSettingPenData.IsPenTranslucent;
            }
            set
            {
                this.TranslucentCheckBox.IsChecked = value;
            }

        }

        /// <summary>
        /// Smoothing check box effects .
        /// </summary>
        public bool IsSmoothingCheck 
        {
            get
            {
                return this.mSettingPenData.IsPenSmoothing;
            }
            set
            {
                this.SmoothingCheckBox.IsChecked = value;
            }

        }

        private void TranslucentCheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stylus-promoted mouse events are dropped so the stylus overload toggles once.
            // Marking the event handled keeps it from reaching the checkbox, whose state
            // SetTransparency sets itself.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            SetTransparency(PenIndex);
            e.Handled = true;
        }

        private void TranslucentCheckBox_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            SetTransparency(PenIndex);
            e.Handled = true;
        }

        private void SetTransparency(PenIndexList penIndex)
        {
            // Toggles by hand: an unchecked box becomes checked, and a checked box becomes
            // unchecked unless the pen is a Marker, which stays translucent.
            if (TranslucentCheckBox.IsChecked.Value == false)
            {
                TranslucentCheckBox.IsChecked = true;
                mSettingPenData.IsPenTranslucent = this.TranslucentCheckBox.IsChecked.Value;
            }
            else
            {
                if (mSettingPenData.PenType != PenPropertyEventArgs.PenType.Marker)
                {
                    TranslucentCheckBox.IsChecked = false;
                    mSettingPenData.IsPenTranslucent = this.TranslucentCheckBox.IsChecked.Value;
                }
            }
            // Passes the flag to the non-Marker pen-type buttons, so switching pen type keeps it.
            UpdatePenItemSettings(mSettingPenData);
        }
               
        private void SmoothingCheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same stylus filtering as the translucency checkbox, so the stylus overload toggles
            // smoothing once.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            SmoothingSelectionChanged(PenIndex);
            e.Handled = true;
        }
              
        private void SmoothingCheckBox_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            SmoothingSelectionChanged(PenIndex);
            e.Handled = true;
        }

        private void SmoothingSelectionChanged(PenIndexList penIndex)
        {
          
            // A plain toggle with no pen-type exception. For Marker and Figure the checkbox is
            // disabled by SetTransparencyForMarker.
            if (SmoothingCheckBox.IsChecked.Value == true)
            {
                SmoothingCheckBox.IsChecked = false;
                mSettingPenData.IsPenSmoothing = SmoothingCheckBox.IsChecked.Value;
            }
            else
            {
                SmoothingCheckBox.IsChecked = true;
                mSettingPenData.IsPenSmoothing = this.SmoothingCheckBox.IsChecked.Value;
            }
            // Passes the flag to every pen-type button, Marker included.
            UpdatePenItemSettings(mSettingPenData);
           
            
        }

        private void colorPicker_colorChanged(object sender, RoutedEventArgs args)
        {
            // A picked colour goes into the custom button, which is then selected, and straight
            // into PenColor, so the pen takes the colour even when ColorView's guarded handler
            // does not run. This relies on CustomColorButton, which exists only outside CUD mode.
            CustomColorButton.ColorValue = colorPicker.SelectedCurrentColor;
            ColorView.SelectedItem = CustomColorButton;
            mSettingPenData.PenColor = colorPicker.SelectedCurrentColor;
        }

        private void CustomThicknessSlider_StylusMove(object sender, StylusEventArgs e)
        {
            // Maps the stylus X position linearly onto 0 through Maximum, ignoring Minimum, and
            // rounds to an integer. Example: ActualWidth 200, X 50 and Maximum 50 give a ratio of
            // 0.25 and 12.5, which Convert.ToInt32 rounds to even, 12. Positions past either end
            // give values the Slider coerces into its range.
            Slider slider = (Slider)sender;
            // Only the first stylus point of the move is used.
            StylusPoint p = e.GetStylusPoints(slider)[0];
            double ratio = 1.0 / slider.ActualWidth * p.X;
            int val = Convert.ToInt32(slider.Maximum * ratio);
            slider.Value = val;
            // Marked handled so the move event stops routing after the value is set.
            e.Handled = true;
        }

        private void CustomThicknessSlider_TouchMove(object sender, TouchEventArgs e)
        {
            // Same mapping for touch: X 100 on a slider 200 wide with Maximum 50 gives 25.
            Slider slider = (Slider)sender;
            TouchPoint touchPoint = e.GetTouchPoint(slider);
            double ratio = 1.0 / slider.ActualWidth * touchPoint.Position.X;
            int val = Convert.ToInt32(slider.Maximum * ratio);
            slider.Value = val;
            e.Handled = true;
        }
    }
}
