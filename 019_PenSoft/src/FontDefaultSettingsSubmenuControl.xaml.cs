/*
 * Font settings submenu that shows the current text defaults and writes the user's picks back into
 * MainTab.currentSettings.PensoftAppSettings.FontSettings, the state shared by every handler here.
 * The constructor builds collections for text colours, fill colours, style toggles and installed
 * font names, and binds them to the list views. InitFontPropertyValues then selects the entries
 * that match the stored settings, so it can only run after the constructor has filled those
 * collections. Mouse, stylus and touch input all end in ItemSelected, SetSelectedFont or
 * SetTransparency, which update FontSettings. Two arrow buttons show one colour picker at a time,
 * and closing saves both brightness slider values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for FontDefaultSettingsSubmenuControl.xaml
    /// </summary>
    public partial class FontDefaultSettingsSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        /// <summary>
        /// Text colours: six presets, then the Custom entry when Globals.IsCUD() is false.
        /// InitFontPropertyValues treats the last item as the custom slot, so new entries must not
        /// be appended after Custom.
        /// </summary>
        public ObservableCollection<FontColorClass> FontColorItems;
        /// <summary>
        /// Fill colours: six presets, then Custom when Globals.IsCUD() is false, then the No Fill
        /// entry last. The custom slot is therefore at Count - 2, not at the end.
        /// </summary>
        public ObservableCollection<FontColorClass> FontBgColorItems;
        /// <summary>
        /// Style toggles in fixed order: index 0 Bold, 1 Italic, 2 Underline.
        /// InitFontPropertyValues reads them by these indexes, so reordering InitFontPropertyMenu
        /// changes which setting drives which item.
        /// </summary>
        public ObservableCollection<FontStyleClass> FontStyleItems;
        /// <summary>
        /// Installed font families, sorted by their display name. Selection is matched on
        /// OriginalFontFamilyName, never on the display name.
        /// </summary>
        public ObservableCollection<FontItem> FontNameItems; 

        /// <summary>
        /// The same object that sits in FontColorItems, so setting its ColorValue also changes the
        /// list entry the view shows. It is only assigned in InitFontColorMenu, and only when
        /// Globals.IsCUD() is false.
        /// </summary>
        FontColorClass CustomFontColorButton;
        /// <summary>
        /// Fill counterpart of CustomFontColorButton; it is the same object as the entry at
        /// FontBgColorItems[Count - 2].
        /// </summary>
        FontColorClass CustomFontBgColorButton;
        private const double fontTransparency = 0.5;

        #region ISMSubmenuControl

        public bool HasSubmenuUI { get; set; } //Will there be any submenu UI?
        public System.Windows.Input.Cursor SubmenuCursor { get; set; }
        public UIElement ButtonContent { get; set; }
        public BitmapImage IconImage { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        /// <summary>
        /// Stores the id in the inherited Id property; GetID returns the same value.
        /// </summary>
        public void SetID(int id)
        {
            this.Id = id;
        }

        public int GetID()
        {
            return this.Id;
        }

        #endregion

        /// <summary>
        /// The order matters: InitializeComponent must run first because InitFontColorMenu hides
        /// named picker and grid elements, and the collections must exist before they are bound to
        /// the views.
        /// </summary>
        public FontDefaultSettingsSubmenuControl()
        {
            InitializeComponent();

            // Paired with the removals in Unload, which drops these handlers when the submenu is
            // torn down.
            FontColorArrow.ArrowClicked += FontColorArrow_ArrowClicked;
            BackgroundColorArrow.ArrowClicked += BackgroundColorArrow_ArrowClicked;

            //Setup color data collection
            FontColorItems = InitFontColorMenu((int)FontPropertyType.COLOR);
            // Each call also creates its own custom entry field: the COLOR call sets
            // CustomFontColorButton and the BGCOLOR call sets CustomFontBgColorButton.
            FontBgColorItems = InitFontColorMenu((int)FontPropertyType.BGCOLOR);

            // Enumerates the system font families once. Fonts installed later will not show until
            // the control is built again.
            FontNameItems = listFontNames();

            //Setup font property data collection
            InitFontPropertyMenu();

            // The colour and style views read their collections through DataContext, while the
            // font list is given its ItemsSource directly.
            FontPropertyView.DataContext = FontStyleItems;
            FontBgColorView.DataContext = FontBgColorItems;
            FontColorView.DataContext = FontColorItems;
            listFontName.ItemsSource = FontNameItems;

            //Define title
            this.DisplayTitle = Properties.Resources.Text;
            // The control starts hidden. UnloadSubmenu and PublishClosingEvent save brightness
            // values only while it is Visible.
            this.SubmenuCursor = Cursors.Arrow;      
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        //Clean up binding for GC
        public override void Unload()
        {
            // Runs the base cleanup first, then detaches the two arrow handlers that the
            // constructor attached.
            base.Unload();
            FontColorArrow.ArrowClicked -= FontColorArrow_ArrowClicked;
            BackgroundColorArrow.ArrowClicked -= BackgroundColorArrow_ArrowClicked;
        }

        /// <summary>
        /// Pushes the stored FontSettings into every view: colours, fill, style toggles, font name,
        /// size and transparency. Selections made here can raise SelectionChanged. The colour
        /// handlers ignore those events unless the view is loaded and visible, so a call made
        /// before the submenu is shown does not write the same values back.
        /// </summary>
        public void InitFontPropertyValues()
        {
            #region Font Color
            //Set font color
            FontColorView.SelectedItem = FontColorItems.FirstOrDefault(p => p.ColorValue == MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor);
 
            // When Globals.IsCUD() is false, a stored colour that matches no preset goes into the
            // Custom entry. For example, a colour that is not one of the six presets makes
            // FirstOrDefault return null, so the last entry takes that colour and becomes the
            // selection.
            if (Globals.IsCUD() == false)
            {
                if (FontColorView.SelectedItem == null)
                {
                    // In this branch the last item is CustomFontColorButton itself, so this line
                    // and the next write to the same object.
                    FontColorItems[FontColorItems.Count - 1].ColorValue = MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor;
                    CustomFontColorButton.ColorValue = MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor;
                    colorPicker.SelectedCurrentColor = MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor;
                    FontColorView.SelectedItem = FontColorItems[FontColorItems.Count - 1];
                }

                //Load the last selected custom color from macro
                colorPicker.SelectedCurrentColor = CustomFontColorButton.ColorValue;
                colorPicker.AddColorMarker();
            }
            else
            {
                // When Globals.IsCUD() is true there is no Custom entry, so an unmatched colour
                // falls back to the first entry, the Black preset.
                if (FontColorView.SelectedItem == null)
                    FontColorView.SelectedItem = FontColorItems.First();
            }
            #endregion

            #region Font Background Color
            //Set font background color
            FontBgColorView.SelectedItem = FontBgColorItems.FirstOrDefault(p => p.ColorValue == MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor);


            // Same rules as the text colour section, except that the custom slot is Count - 2
            // because No Fill occupies the last position.
            if (Globals.IsCUD() == false)
            {
                if (FontBgColorView.SelectedItem == null)
                {//Load custom color in the preference
                    FontBgColorItems[FontBgColorItems.Count - 2].ColorValue = MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor;
                    CustomFontBgColorButton.ColorValue = MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor;
                    BackgroundColorPicker.SelectedCurrentColor = MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor;
                    FontBgColorView.SelectedItem = FontBgColorItems[FontBgColorItems.Count - 2];
                }

                BackgroundColorPicker.SelectedCurrentColor = CustomFontBgColorButton.ColorValue;
                BackgroundColorPicker.AddColorMarker();
            }
            else
            {
                if (FontBgColorView.SelectedItem == null)
                    FontBgColorView.SelectedItem = FontBgColorItems.First();
            }
               
            #endregion                

            #region FontProperty
            //Set the Bold setting if True
            if (MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBlock)
            {
                // FontBlock drives the Bold item at index 0. Add and Remove keep the multi-select
                // view in step with the stored flag, in either direction.
                FontPropertyView.SelectedItems.Add(FontStyleItems[0]);
            }
            else
            {
                FontPropertyView.SelectedItems.Remove(FontStyleItems[0]);
            }


            //Set the Italic setting if True
            if (MainTab.currentSettings.PensoftAppSettings.FontSettings.FontItalic)
            {
                FontPropertyView.SelectedItems.Add(FontStyleItems[1]);
            }
            else
            {
                FontPropertyView.SelectedItems.Remove(FontStyleItems[1]);
            }


            //Set the Underline setting if True
            if (MainTab.currentSettings.PensoftAppSettings.FontSettings.FontUnderline)
            {
                FontPropertyView.SelectedItems.Add(FontStyleItems[2]);
            }
            else
            {
                FontPropertyView.SelectedItems.Remove(FontStyleItems[2]);
            }

            #endregion

            #region FontName

            //Set the font name            
            try
            {
                // Matches on the family Source name, which is what SetSelectedFont saves. Matching
                // the localised display name would fail on machines where the two differ.
                listFontName.SelectedItem = FontNameItems.FirstOrDefault(p => p.OriginalFontFamilyName == MainTab.currentSettings.PensoftAppSettings.FontSettings.FontName);
                if (listFontName.SelectedItem != null)
                    listFontName.ScrollIntoView(listFontName.SelectedItem);
                else//Set the font to system defaults   
                {
                    // If the stored name is not installed, the font named by
                    // System.Drawing.SystemFonts.DefaultFont is tried next. If that is also
                    // missing, nothing is selected.
                    listFontName.SelectedItem = FontNameItems.FirstOrDefault(p => p.OriginalFontFamilyName == System.Drawing.SystemFonts.DefaultFont.Name.ToString());
                    if (listFontName.SelectedItem != null)
                        listFontName.ScrollIntoView(listFontName.SelectedItem);
                }
            }
            catch (Exception)
            {
                //Set it to the first value
                listFontName.SelectedIndex = 0;
                listFontName.ScrollIntoView(listFontName.SelectedIndex);
            }

            #endregion


            #region FontSize
            //Set the Fontsize setting for the PensoftAppSettings in points       
            double FontSizeInPoints = Globals.PixelsToPoints(MainTab.currentSettings.PensoftAppSettings.FontSettings.FontSize);

            // FirstOrDefault over doubles returns 0 when nothing matches, so 0 means "not in the
            // list". For example, a converted value of 11 against items 8, 10 and 12 gives 0, and
            // the selection is cleared.
            double fontSizeToSelect = fontSizeView.Items.OfType<double>().FirstOrDefault(p => Globals.IsDoubleValuesSame(p, FontSizeInPoints));
            if (Globals.IsDoubleValuesSame(fontSizeToSelect, 0)) //fontSizeToSelect == 0
                fontSizeView.SelectedIndex = -1;
            else
                fontSizeView.SelectedItem = fontSizeToSelect;

            // Scrolls only when a match was found. A cleared selection leaves the list where it
            // was.
            if (fontSizeView.SelectedItem != null)
                fontSizeView.ScrollIntoView(fontSizeView.SelectedItem);

            #endregion   

            #region Transparent
            //Set the transparent setting for the MainTab.PenSoftAppSettings.FontSettings   
            if (MainTab.currentSettings.PensoftAppSettings.FontSettings.FontTransparent)
                TranslucentCheckBox.IsChecked = true;
            else
                TranslucentCheckBox.IsChecked = false;

            #endregion   
        }

        #region ISMSubmenuControl
        //This method is used to change the SquareMenu overlay. 
        //The SquareMenu overlay is usually an Image which sits on top of a shape.
        //This method is usually used with control specific changes such as mouse button values.
        //Please take a look at the ClassicPensMouseControl's simulated overlay for example code
        public void SetSquaremenuIcon(System.Windows.Media.Brush titleColor, bool updateSquaremenuIcon)
        {

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one colour collection for the given FontPropertyType. The text list gets 6
        /// presets, plus Custom when Globals.IsCUD() is false, for 6 or 7 items. The fill list also
        /// gets No Fill, for 7 or 8 items. Every entry carries FontPropertyValue, which
        /// ItemSelected uses to tell which view a tapped entry belongs to.
        /// </summary>
        private ObservableCollection<FontColorClass> InitFontColorMenu(int FontPropertyValue)
        {
            ObservableCollection<FontColorClass> FontColorItems = new ObservableCollection<FontColorClass>();
            // Preset values come from Globals.GetColorValueBasedOnCUDSetting, so the same named
            // colour can have a different value depending on that setting.
            FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.Black, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Black), FontPropertyType = FontPropertyValue });
            FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.Red, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Red), FontPropertyType = FontPropertyValue});
            FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.Blue, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Blue), FontPropertyType = FontPropertyValue});
            FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.Green, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Green), FontPropertyType = FontPropertyValue});
            FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.Yellow, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.Yellow), FontPropertyType = FontPropertyValue});
            FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.White, ColorValue = Globals.GetColorValueBasedOnCUDSetting(Globals.ColorsList.White), FontPropertyType = FontPropertyValue});

            // Only one of the two custom fields is created per call, chosen by FontPropertyValue.
            if (Globals.IsCUD() == false)
            {
                if (FontPropertyValue == (int)FontPropertyType.COLOR)
                {
                    CustomFontColorButton = new FontColorClass();
                    // Initial custom colour before any saved setting is applied.
                    // InitFontPropertyValues replaces it only when the stored colour matches no
                    // preset.
                    CustomFontColorButton.ColorValue = System.Windows.Media.Color.FromRgb(148, 09, 235);
                    CustomFontColorButton.ColorName = Properties.Resources.Custom;
                    CustomFontColorButton.FontPropertyType = FontPropertyValue;
                    FontColorItems.Add(CustomFontColorButton);
                }
                else
                {
                    CustomFontBgColorButton = new FontColorClass();
                    CustomFontBgColorButton.ColorValue = System.Windows.Media.Color.FromRgb(148, 09, 235);
                    CustomFontBgColorButton.ColorName = Properties.Resources.Custom;
                    CustomFontBgColorButton.FontPropertyType = FontPropertyValue;
                    FontColorItems.Add(CustomFontBgColorButton);
                }
            }

            // No Fill exists only in the fill list. Its Colors.Transparent value is what
            // FontBackgroundColor receives when the entry is chosen.
            if (FontPropertyValue != (int)FontPropertyType.COLOR)
                FontColorItems.Add(new FontColorClass() { ColorName = Properties.Resources.NoFill, ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\NoColor.png", SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\NoColor.png", ColorValue = Colors.Transparent, FontPropertyType = FontPropertyValue });

            #region CUD Settings
            // Runs on both constructor calls. The second call hides the same four elements again.
            if (Globals.IsCUD() == true)
            {
                gridCustomTextColor.Visibility = Visibility.Hidden;
                colorPicker.Visibility = Visibility.Hidden;
                gridCustomFillColor.Visibility = Visibility.Hidden;
                BackgroundColorPicker.Visibility = Visibility.Hidden;
            }
            #endregion

            return FontColorItems;
        }

        /// <summary>
        /// The insertion order defines the indexes 0, 1 and 2 that InitFontPropertyValues uses.
        /// </summary>
        private void InitFontPropertyMenu()
        {
            FontStyleItems = new ObservableCollection<FontStyleClass>();
            // The FontStyle strings are matched literally in the ItemSelected switch, so they must
            // stay as "Bold", "Italic" and "Underline".
            FontStyleItems.Add(new FontStyleClass() { ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Bold.png", SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Bold_selected.png", Text = Properties.Resources.Bold, FontStyle = "Bold" });
            FontStyleItems.Add(new FontStyleClass() { ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Italic.png", SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Italic_selected.png", Text = Properties.Resources.Italic, FontStyle = "Italic" });
            FontStyleItems.Add(new FontStyleClass() { ImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\Underline.png", SelectedImagePath = "..\\..\\SubmenuControls\\Resources\\Icons\\underline_selected.png", Text = Properties.Resources.Underline, FontStyle = "Underline" });
        }

        /// <summary>
        /// Builds the font list with a display name in the UI language where the font provides one.
        /// Entries whose display name ends up null or empty are left out.
        /// </summary>
        private ObservableCollection<FontItem> listFontNames()
        {
            ObservableCollection<FontItem> FontNameItems = new ObservableCollection<FontItem>();

            //get current language such as ja-JP for Japanese Language
            string sCurrentCulturalInfo = System.Globalization.CultureInfo.CurrentCulture.Parent.ToString();

            XmlLanguage CurrentXmlLanguage;
            XmlLanguage SecondaryXmlLanguage;

            // Two lookup keys: the full UI culture name, such as ja-JP, and the name of that
            // culture's CompareInfo as a second choice.
            CurrentXmlLanguage = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.Name); //ja-JP for example
            SecondaryXmlLanguage = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.CompareInfo.Name);

            foreach (FontFamily item in Fonts.SystemFontFamilies)
            {
                // FontItem keeps the family Source as the value to save. FontLocalisedName is
                // filled in just below.
                FontItem fi = new FontItem(item);
                try
                {
                    // Lookup order is the primary language, then the secondary language, then the
                    // family Source as a last resort.
                    if (item.FamilyNames.ContainsKey(CurrentXmlLanguage))
                        fi.FontLocalisedName = item.FamilyNames[CurrentXmlLanguage];
                    else if (item.FamilyNames.ContainsKey(SecondaryXmlLanguage))
                        fi.FontLocalisedName = item.FamilyNames[SecondaryXmlLanguage];
                    else
                        fi.FontLocalisedName = item.Source.ToString();
                }
                catch
                {
                    // Any failure while reading FamilyNames also falls back to the Source name, so
                    // one bad font does not stop the loop.
                    fi.FontLocalisedName = item.Source.ToString();
                }

                //We will show only the available font names for the language
                //In other words, if CurrentXmlLanguage is empty or SecondaryXmlLanguage is empty, we won't show them.
                if (!string.IsNullOrEmpty(fi.FontLocalisedName))
                    FontNameItems.Add(fi);
            }

            //Order by font localised name so the font items will be displayed in alphabetic order.
            FontNameItems = new ObservableCollection<FontItem>(FontNameItems.OrderBy(i => i.FontLocalisedName));

            // The returned collection is a new, sorted copy. OrderBy uses the default string
            // comparer, which compares by the current culture.
            return FontNameItems;
        }


        /// <summary>
        /// In WPF, we will change the appearance of the FontFamily, ex: "Malgun Gothic, Gulim, Dotum" and will show Malgun Gothic
        /// But, we need to save the original font name not the changed name so it will work when we set the font in our menu.
        /// 
        /// Alternatively, we can change all the fonts to default font: "Segoe UI" so it won't show different font. However, it's not 
        /// good solution since different languages have different fonts in a machine so we want to show their default fonts.
        /// </summary>
        public class FontItem
        {
            /// <summary>
            /// Only the Source name is captured here. The display name is set by listFontNames
            /// after construction.
            /// </summary>
            public FontItem(FontFamily font)
            {
                OriginalFontFamilyName = font.Source;
            }

            public string FontLocalisedName { get; set; }
            public string OriginalFontFamilyName { get; private set; }

            /// <summary>
            /// SetSelectedFont saves listFontName.SelectedItem.ToString(), so returning the Source
            /// name here is what keeps the saved FontName independent of the display name.
            /// </summary>
            public override string ToString()
            {
                return OriginalFontFamilyName;
            }
        }

        private void listFontName_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void fontSizeView_Loaded(object sender, RoutedEventArgs e)
        {
          
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Placement is left to Globals.LoadDefaultSubMenuHelper. refWidth and refHeight are not
        /// passed on.
        /// </summary>
        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            Globals.LoadDefaultSubMenuHelper(this, location);
        }

        /// <summary>
        /// Does not call base.UnloadSubmenu. It only records both brightness slider values, and
        /// only while the control is Visible.
        /// </summary>
        public override void UnloadSubmenu()
        {
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                //Save the brightness value once when the submenu is being closed.
                MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBrightnessSliderValue = colorPicker.brightnessSlider.Value;
                MainTab.currentSettings.PensoftAppSettings.FontSettings.BackgroundBrightnessSliderValue = BackgroundColorPicker.brightnessSlider.Value;
            }
        }

        #endregion


        #region EventHandlers

        /// <summary>
        /// The font list and the size list share SetSelectedFont, which tells them apart by the
        /// sender.
        /// </summary>
        private void listFontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetSelectedFont(sender);
        }

        private void fontSizeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetSelectedFont(sender);
        }

        /// <summary>
        /// Mouse events promoted from a stylus carry a StylusDevice and are skipped, so a pen tap
        /// is handled once by the stylus overload. Handling it twice would toggle a style twice and
        /// cancel the change.
        /// </summary>
        private void Item_PreviewClick(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                return;

            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// The stylus overload handles the pen tap that the mouse overload skips.
        /// </summary>
        private void Item_PreviewClick(object sender, StylusEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Touch input goes through the same path as stylus input.
        /// </summary>
        private void Item_PreviewClick(object sender, TouchEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Close the submenu when close button is pressed.
        /// </summary>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // UnloadSubmenu and PublishClosingEvent both save the slider values while visible, so
            // the same values are written twice before base.UnloadSubmenu runs.
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Saves the brightness values, then hands over to base.UnloadSubmenu to close the submenu.
        /// </summary>
        private void PublishClosingEvent()
        {                        
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                //Save the brightness value once when the submenu is being closed.
                MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBrightnessSliderValue = colorPicker.brightnessSlider.Value;
                MainTab.currentSettings.PensoftAppSettings.FontSettings.BackgroundBrightnessSliderValue = BackgroundColorPicker.brightnessSlider.Value;
            }

            base.UnloadSubmenu();                      
        }

       
        private void FontColorView_Loaded(object sender, RoutedEventArgs e)
        {
          
        }

       
        /// <summary>
        /// Updates the shared Custom entry, stores the colour, and selects Custom. That selection
        /// may raise FontColorView_SelectionChanged, which writes the same colour again when the
        /// view is loaded and visible.
        /// </summary>
        private void colorPicker_colorChanged(object sender, RoutedEventArgs args)
        {
            CustomFontColorButton.ColorValue = colorPicker.SelectedCurrentColor;
            MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor = colorPicker.SelectedCurrentColor;
            FontColorView.SelectedItem = CustomFontColorButton;
        }

        /// <summary>
        /// Fill counterpart of colorPicker_colorChanged, working on the Count - 2 custom slot
        /// through the shared CustomFontBgColorButton object.
        /// </summary>
        private void BackgroundColorPicker_ColorChanged(object sender, RoutedEventArgs args)
        {
            CustomFontBgColorButton.ColorValue = BackgroundColorPicker.SelectedCurrentColor;
            MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor = BackgroundColorPicker.SelectedCurrentColor;
            FontBgColorView.SelectedItem = CustomFontBgColorButton;
        }

        private void colorPicker_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void colorPicker_PreviewStylusUp(object sender, StylusEventArgs e)
        {
        }

        private void colorPicker_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }


        /// <summary>
        /// Writes the selected font name or size into FontSettings. When a list's selection is
        /// empty, it does not store a null. Instead it reselects the entry that matches the stored
        /// value, so the setting stays unchanged.
        /// </summary>
        private void SetSelectedFont(object sender)
        {
            object dataContext = (sender as FrameworkElement).DataContext;

            if ((sender as ListView) == listFontName)
            {
                if (listFontName.SelectedItem != null)
                    MainTab.currentSettings.PensoftAppSettings.FontSettings.FontName = listFontName.SelectedItem.ToString();
                else
                {
                    listFontName.SelectedItem = FontNameItems.FirstOrDefault(p => p.OriginalFontFamilyName == MainTab.currentSettings.PensoftAppSettings.FontSettings.FontName);
                    if (listFontName.SelectedItem != null)
                        MainTab.currentSettings.PensoftAppSettings.FontSettings.FontName = listFontName.SelectedItem.ToString();
                }
                 

                if (listFontName.SelectedItem != null)
                    listFontName.ScrollIntoView(listFontName.SelectedItem);
            }
            else if ((sender as ListView) == fontSizeView)
            {
                // The list items must be doubles in points. The cast would throw for any other
                // item type, and the value is converted to pixels before storing.
                if (fontSizeView.SelectedValue  != null)
                    MainTab.currentSettings.PensoftAppSettings.FontSettings.FontSize = Globals.PointsToPixels((double)fontSizeView.SelectedValue);
                else
                {
                    // Same lookup as in InitFontPropertyValues: a result of 0 means no list item
                    // matches the stored size.
                    double FontSizeInPoints = Globals.PixelsToPoints(MainTab.currentSettings.PensoftAppSettings.FontSettings.FontSize);

                    double fontSizeToSelect = fontSizeView.Items.OfType<double>().FirstOrDefault(p => Globals.IsDoubleValuesSame(p, FontSizeInPoints));
                    if(Globals.IsDoubleValuesSame(fontSizeToSelect, 0)) //fontSizeToSelect == 0
                        fontSizeView.SelectedIndex = -1;
                    else
                        fontSizeView.SelectedItem = fontSizeToSelect;
                }

                if (fontSizeView.SelectedItem != null)
                    fontSizeView.ScrollIntoView(fontSizeView.SelectedItem);
            }
        }

        //Method to set the checkbox when clicked in the checkbox section.
        private void SetTransparency()
        {
            // Flips both the box and the stored flag together, using the box's current state as
            // the source of truth.
            if (TranslucentCheckBox.IsChecked == true)
            {
                TranslucentCheckBox.IsChecked = false;
                MainTab.currentSettings.PensoftAppSettings.FontSettings.FontTransparent = false;
            }
            else
            {
                TranslucentCheckBox.IsChecked = true;
                MainTab.currentSettings.PensoftAppSettings.FontSettings.FontTransparent = true;
            }
        }

        private void FontBgColorView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made while the view is not loaded or not visible are not written back.
            // This filters out changes set from code before the submenu is shown.
            if (FontBgColorView.IsLoaded && FontBgColorView.IsVisible)
            {                
                FontColorClass selectedObject = FontBgColorView.SelectedItem as FontColorClass;
                // A selection change to nothing leaves the stored background colour unchanged.
                if (selectedObject != null)
                    MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor = selectedObject.ColorValue;
            }           
        }

        private void FontColorView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guard as the fill handler: only selections made on a loaded, visible view reach
            // FontColor.
            if (FontColorView.IsLoaded && FontColorView.IsVisible)
            { 
                FontColorClass selectedObject = FontColorView.SelectedItem as FontColorClass;
                if (selectedObject != null)
                    MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor = selectedObject.ColorValue;
            }
        }

        /// <summary>
        /// Handles a tap on any colour or style item, found through the element's DataContext.
        /// Colour entries are only selected here, and the SelectionChanged handlers store the
        /// value. Style entries flip their flag directly.
        /// </summary>
        private void ItemSelected(object sender)
        {
            object dataContext = (sender as FrameworkElement).DataContext;

            if (dataContext is FontColorClass)
            {
                // FontPropertyType decides the target view. The entry was created for that
                // collection, so IndexOf finds the same object.
                if ((dataContext as FontColorClass).FontPropertyType == (int)FontPropertyType.COLOR)
                    FontColorView.SelectedItem = FontColorItems[FontColorItems.IndexOf(dataContext as FontColorClass)];
                else
                    FontBgColorView.SelectedItem = FontBgColorItems[FontBgColorItems.IndexOf(dataContext as FontColorClass)];

            }
            else if (dataContext is FontStyleClass)
            {
                // Each case toggles its flag and then adds or removes the item to match. For
                // example, with FontBlock false, tapping Bold sets it true and adds item 0 to the
                // selection. A FontStyle string not listed here does nothing.
                switch ((dataContext as FontStyleClass).FontStyle)
                {
                    case "Bold":

                        MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBlock = !MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBlock;

                        if (MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBlock)
                            FontPropertyView.SelectedItems.Add(FontStyleItems[FontStyleItems.IndexOf(dataContext as FontStyleClass)]);
                        else
                            FontPropertyView.SelectedItems.Remove(FontStyleItems[FontStyleItems.IndexOf(dataContext as FontStyleClass)]);
                        break;

                    case "Italic":
                        MainTab.currentSettings.PensoftAppSettings.FontSettings.FontItalic = !MainTab.currentSettings.PensoftAppSettings.FontSettings.FontItalic;

                        if(MainTab.currentSettings.PensoftAppSettings.FontSettings.FontItalic)                        
                            FontPropertyView.SelectedItems.Add(FontStyleItems[FontStyleItems.IndexOf(dataContext as FontStyleClass)]);                        
                        else
                            FontPropertyView.SelectedItems.Remove(FontStyleItems[FontStyleItems.IndexOf(dataContext as FontStyleClass)]);

                        break;

                    case "Underline":
                        MainTab.currentSettings.PensoftAppSettings.FontSettings.FontUnderline = !MainTab.currentSettings.PensoftAppSettings.FontSettings.FontUnderline;

                        if (MainTab.currentSettings.PensoftAppSettings.FontSettings.FontUnderline)
                            FontPropertyView.SelectedItems.Add(FontStyleItems[FontStyleItems.IndexOf(dataContext as FontStyleClass)]);                        
                        else
                            FontPropertyView.SelectedItems.Remove(FontStyleItems[FontStyleItems.IndexOf(dataContext as FontStyleClass)]);
            
                        break;
                }

                
                
            }
        }

        private void SetFontAttributeSettings(object attributeValue)
        {
            if (attributeValue is FontColorClass)
            {
                MainTab.currentSettings.PensoftAppSettings.FontSettings.FontColor = (attributeValue as FontColorClass).ColorValue;
            }
            else if (attributeValue is FontColorClass)
            {
                MainTab.currentSettings.PensoftAppSettings.FontSettings.FontBackgroundColor = (attributeValue as FontColorClass).ColorValue;
            }
        }

        private void TranslucentCheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A stylus-promoted mouse event is marked handled without toggling, because the stylus
            // overload below does the toggle.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            SetTransparency();
            e.Handled = true;
        }

        private void TranslucentCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetTransparency();
        }

        private void FontBgColorView_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Close the submenu when close button is pressed.
        /// </summary>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, TouchEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// Close the submenu when close button is pressed.
        /// </summary>
        private void SubMenuCloseBtn_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            UnloadSubmenu();
            PublishClosingEvent();
            e.Handled = true;
        }

        /// <summary>
        /// This is the function to handle events from the arrow button control.
        /// </summary>
        /// <param name="sender"></param>
        private void BackgroundColorArrow_ArrowClicked(object sender)
        {            
            // When this arrow is not in its normal state, the fill picker is shown. If the text
            // arrow is turned, with a non-zero Angle, that arrow is reset to 0 and its picker
            // hidden, so only one picker is open at a time.
            if (BackgroundColorArrow.IsNormalState == false)
            {
                if (FontColorArrow.Angle != 0)
                {
                    FontColorArrow.Angle = 0;
                    colorPicker.Visibility = Visibility.Hidden;
                }

                BackgroundColorPicker.Visibility = Visibility.Visible;
                return;
            }

            // Returning this arrow to its normal state simply hides the fill picker.
            BackgroundColorPicker.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This is the function to handle events from the arrow button control.
        /// </summary>
        /// <param name="sender"></param>
        private void FontColorArrow_ArrowClicked(object sender)
        {
            // Mirror of BackgroundColorArrow_ArrowClicked: opening the text picker resets the fill
            // arrow and hides the fill picker.
            if (FontColorArrow.IsNormalState == false)
            {
                if (BackgroundColorArrow.Angle != 0)
                {
                    BackgroundColorArrow.Angle = 0;
                    BackgroundColorPicker.Visibility = Visibility.Hidden;
                }

                colorPicker.Visibility = Visibility.Visible;
                return;
            }

            colorPicker.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Pen taps on the checkbox toggle here, paired with the mouse handler that ignores
        /// stylus-promoted events.
        /// </summary>
        private void TranslucentCheckBox_PreviewMouseDown(object sender, StylusEventArgs e)
        {
            SetTransparency();
            e.Handled = true;
        }
        #endregion
    }



}
