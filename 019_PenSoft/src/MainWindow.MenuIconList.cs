/*
 * Builds the icon, title and mode record that each square-menu entry shows, and turns stored pen
 * settings into the attributes a pen submenu works with. CreateMenuIconList maps a submenu kind to
 * a SquaremenuSubmenuInfo by asking the matching control class for its image and title. The pen
 * and eraser entries first choose between per-device and shared settings. GetSelectMode converts
 * the stored selection kind into a menu mode. GetPenSubmenuControlAttributes picks one pen's
 * settings for a device from settingsForCurrentWindow and passes them to GetPenAttribute, which
 * copies them into a new attributes object with a derived alpha and pressure flag.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Configuration;
using System.Xml.Serialization;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {

        /// <summary>
        /// Returns the display record for one submenu slot, or null for DynamicSettings. deviceId
        /// selects a per-device pen or eraser setting when individual pen settings are on. A
        /// deviceId of zero or below, after the sign handling below, falls back to the shared
        /// settings, and so does any deviceId when individual settings are off.
        /// </summary>
        private SquaremenuSubmenuInfo CreateMenuIconList(Squaremenu.SubSquareMenu submenuType, ApplicationSettings applicationSettings, int deviceId)
        {
            // Stays null unless a case assigns it, so a DynamicSettings request returns null to
            // the caller.
            SquaremenuSubmenuInfo squaremenuSubmenuInfo = null;
            // Only the Pen1–Pen3 and Eraser cases fill this image; the other cases take their icon
            // straight from the control inside the initializer.
            BitmapImage bitmapImage = null;
            // With IsBigPad2PenOn a negative id is treated as its positive counterpart, so -2
            // becomes 2 and later reads Setting[1]. Without that flag -2 stays negative, deviceId
            // - 1 is -3, and the shared settings are used.
            if (deviceId < 0 && IsBigPad2PenOn)
                deviceId = Math.Abs(deviceId);

            // Each case sets the icon, the title and the mode that identifies the entry. Several
            // kinds share a mode, so the mode alone does not always tell which submenu was built.
            switch (submenuType)
            {
                // The three pen cases differ only in which pen property they read and in the enum
                // name passed to GetTitle. A change to one usually belongs in all three.
                case Squaremenu.SubSquareMenu.Pen1:
                    // Device ids are 1-based here: device 1 reads Setting[0]. Device 0 takes the
                    // shared Pen1, because deviceId - 1 is negative.
                    if (applicationSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        bitmapImage = PenSubmenuControl.GetImagePath(applicationSettings.IndividualPenSettings.Setting[deviceId - 1].Pen1);
                    else
                        bitmapImage = PenSubmenuControl.GetImagePath(applicationSettings.Pen1);

                    // The title comes from the enum name "Pen1" rather than from a resource key,
                    // unlike GetPenSubmenuControlAttributes, which uses the "Firstpen" resource
                    // string.
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = bitmapImage,
                        submenuTitle = PenSubmenuControl.GetTitle(Squaremenu.SubSquareMenu.Pen1.ToString()),
                        squareMenuMode = SquareMenu.SquareMenuMode.PenMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Pen2:
                    if (applicationSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        bitmapImage = PenSubmenuControl.GetImagePath(applicationSettings.IndividualPenSettings.Setting[deviceId - 1].Pen2);
                    else
                        bitmapImage = PenSubmenuControl.GetImagePath(applicationSettings.Pen2);

                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = bitmapImage,
                        submenuTitle = PenSubmenuControl.GetTitle(Squaremenu.SubSquareMenu.Pen2.ToString()),
                        squareMenuMode = SquareMenu.SquareMenuMode.PenMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Pen3:
                    if (applicationSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        bitmapImage = PenSubmenuControl.GetImagePath(applicationSettings.IndividualPenSettings.Setting[deviceId - 1].Pen3);
                    else
                        bitmapImage = PenSubmenuControl.GetImagePath(applicationSettings.Pen3);

                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = bitmapImage,
                        submenuTitle = PenSubmenuControl.GetTitle(Squaremenu.SubSquareMenu.Pen3.ToString()),
                        squareMenuMode = SquareMenu.SquareMenuMode.PenMode
                    };
                    break;
                // The eraser icon depends on the eraser size, taken per device or shared by the
                // same 1-based rule as the pens.
                case Squaremenu.SubSquareMenu.Eraser:
                    // Only EraserSize is read here. The icon does not reflect any other eraser
                    // property.
                    if (applicationSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        bitmapImage = EraserSubmenuControl.GetImagePath(applicationSettings.IndividualPenSettings.Setting[deviceId - 1].EraserSize);
                    else
                        bitmapImage = EraserSubmenuControl.GetImagePath(applicationSettings.EraserSize);
                    // EraseMode is also used by the Delete case below, so both entries report the
                    // same mode.
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = bitmapImage,
                        submenuTitle = EraserSubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.EraseMode
                    };
                    break;
                // Both the icon and the mode follow the stored SelectType, so the entry shows the
                // current selection kind without needing deviceId.
                case Squaremenu.SubSquareMenu.Select:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = SelectionSubmenuControl.GetImagePath(applicationSettings.SelectType),
                        submenuTitle = SelectionSubmenuControl.GetTitle(),
                        squareMenuMode = this.GetSelectMode(applicationSettings.SelectType)
                    };
                    break;
                // From here on, most cases need no settings: the icon and title come only from the
                // control class, and each maps to its own mode.
                case Squaremenu.SubSquareMenu.Undo:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = UndoControl.GetImagePath(),
                        submenuTitle = UndoControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.UndoMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.View:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = ViewModeControl.GetImagePath(),
                        submenuTitle = ViewModeControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ViewMode
                    };
                    break;
                // Undo and Redo use separate controls and separate modes, although their cases
                // have the same shape.
                case Squaremenu.SubSquareMenu.Redo:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = RedoControl.GetImagePath(),
                        submenuTitle = RedoControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.RedoMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Shape:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = ShapeSubmenuControl.GetImagePath(),
                        submenuTitle = ShapeSubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ShapeMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Paste:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = PasteControl.GetImagePath(),
                        submenuTitle = PasteControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.PasteMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Folder:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = FolderSubmenuControl.GetImagePath(),
                        submenuTitle = FolderSubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.FolderMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Save:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = SaveSubmenuControl.GetImagePath(),
                        submenuTitle = SaveSubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.SaveMode
                    };
                    break;
                // AllFunction maps to ListView, a mode whose name differs from the submenu's name.
                case Squaremenu.SubSquareMenu.AllFunction:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = AllFunctionControl.GetImagePath(),
                        submenuTitle = AllFunctionControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ListView
                    };
                    break;
                case Squaremenu.SubSquareMenu.Print:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = PrintSubmenuControl.GetImagePath(),
                        submenuTitle = PrintSubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.PrintMode
                    };
                    break;
                // No record is built for DynamicSettings, so the method returns null and callers
                // must handle a missing icon for this kind.
                case Squaremenu.SubSquareMenu.DynamicSettings:
                    break;
                case Squaremenu.SubSquareMenu.Text:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = FontSubmenuControl.GetImagePath(),
                        submenuTitle = FontSubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.TextMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.StickyNote:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = StickyNoteSubMenuControl.GetImagePath(),
                        submenuTitle = StickyNoteSubMenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.StickyNoteMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.BookMark:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = BookMarkControl.GetImagePath(),
                        submenuTitle = BookMarkControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.BookMarkMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.InsertImage:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = InsertImageControl.GetImagePath(),
                        submenuTitle = InsertImageControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.Image
                    };
                    break;
                case Squaremenu.SubSquareMenu.Background:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = SheetPropertySubmenuControl.GetImagePath(),
                        submenuTitle = SheetPropertySubmenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.Bgimage
                    };
                    break;
                case Squaremenu.SubSquareMenu.WebSearch:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = WebSearchControl.GetImagePath(),
                        submenuTitle = WebSearchControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.WebSearch
                    };
                    break;
                // ExternalApplicationLaunch and ExternalApplication draw their icon and title from
                // different controls, but both report the ExternalApplicationLaunch mode.
                case Squaremenu.SubSquareMenu.ExternalApplicationLaunch:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = ExtAppLaunchControl.GetImagePath(),
                        submenuTitle = ExtAppLaunchControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ExternalApplicationLaunch
                    };
                    break;
                // Because this shares the launch mode, code that branches on the mode treats both
                // kinds the same way.
                case Squaremenu.SubSquareMenu.ExternalApplication:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = ExternalApplicationControl.GetImagePath(),
                        submenuTitle = ExternalApplicationControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ExternalApplicationLaunch
                    };
                    break;
                case Squaremenu.SubSquareMenu.ScreenShade:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = ScreenShadeControl.GetImagePath(),
                        submenuTitle = ScreenShadeControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ScreenShadeMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Magnifier:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = MagnifierControl.GetImagePath(),
                        submenuTitle = MagnifierControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.Magnifier
                    };
                    break;
                case Squaremenu.SubSquareMenu.SendEmail:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = SendemailControl.GetImagePath(),
                        submenuTitle = SendemailControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.SendEmailMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.SpotLight:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = SpotlightControl.GetImagePath(),
                        submenuTitle = SpotlightControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.SpotLightMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.AreaZoom:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = AreazoomControl.GetImagePath(),
                        submenuTitle = AreazoomControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.AreaZoomMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.ImportImages:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = ImportImages.GetImagePath(),
                        submenuTitle = ImportImages.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ImportImages
                    };
                    break;
                // SwitchButton is the only case that also sets textOpacity. It uses GetImage
                // rather than GetImagePath. Every other record leaves textOpacity at its default.
                case Squaremenu.SubSquareMenu.SwitchButton:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo
                    {
                        submenuIcon = SwitchButton.GetImage(),
                        submenuTitle = SwitchButton.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.SwitchButton,
                        textOpacity = SwitchButton.GetOpacity()
                    };
                    break;
                // Group00 and Group01 share one branch. The enum name, for example "Group01", is
                // passed as the key that selects the image and title.
                case Squaremenu.SubSquareMenu.Group00:
                case Squaremenu.SubSquareMenu.Group01:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo()
                    {
                        submenuIcon = GroupSubmenuControl.GetImage(submenuType.ToString()),
                        submenuTitle = GroupSubmenuControl.GetTitle(submenuType.ToString()),
                        squareMenuMode = SquareMenu.SquareMenuMode.GroupMode
                    };
                    break;
                // The five custom slots share one branch. The enum name, such as "Custom03", tells
                // CustomExtAppControl which slot's icon and title to return, while all five report
                // the Custom mode.
                case Squaremenu.SubSquareMenu.Custom00:
                case Squaremenu.SubSquareMenu.Custom01:
                case Squaremenu.SubSquareMenu.Custom02:
                case Squaremenu.SubSquareMenu.Custom03:
                case Squaremenu.SubSquareMenu.Custom04:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo()
                    {
                        submenuIcon = CustomExtAppControl.GetImagePath(submenuType.ToString()),
                        submenuTitle = CustomExtAppControl.GetTitle(submenuType.ToString()),
                        squareMenuMode = SquareMenu.SquareMenuMode.Custom
                    };
                    break;
                // Delete uses the recycle control's icon but reports EraseMode, the same mode as
                // Eraser.
                case Squaremenu.SubSquareMenu.Delete:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo()
                    {
                        submenuIcon = RecyclemenuControl.GetImagePath(),
                        submenuTitle = RecyclemenuControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.EraseMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Capture:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo()
                    {
                        submenuIcon = SreenCaptureControl.GetImagePath(),
                        submenuTitle = SreenCaptureControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.CaptureMode
                    };
                    break;
                case Squaremenu.SubSquareMenu.Exit:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo()
                    {
                        submenuIcon = ExitControl.GetImagePath(),
                        submenuTitle = ExitControl.GetTitle(),
                        squareMenuMode = SquareMenu.SquareMenuMode.ExitMode
                    };
                    break;
                // Any kind without a case gets a Pen1 entry built from the shared Pen1 setting.
                // Individual per-device settings and deviceId are ignored here.
                default:
                    squaremenuSubmenuInfo = new SquaremenuSubmenuInfo()
                        {
                            submenuIcon = PenSubmenuControl.GetImagePath(applicationSettings.Pen1),
                            submenuTitle = PenSubmenuControl.GetTitle(Squaremenu.SubSquareMenu.Pen1.ToString()),
                            squareMenuMode = SquareMenu.SquareMenuMode.PenMode
                        };
                    break;
            }

            // Non-null for every kind except DynamicSettings.
            return squaremenuSubmenuInfo;
        }

        /// <summary>
        /// Maps the stored selection kind to its menu mode. Values other than the three listed keep
        /// the PointSelect default.
        /// </summary>
        private SquareMenu.SquareMenuMode GetSelectMode(SelectMode selectMode)
        {
            // Preset so that an unlisted SelectMode still returns a usable mode instead of needing
            // a default branch.
            SquareMenu.SquareMenuMode squareMenuMode = SquareMenu.SquareMenuMode.PointSelect;
            // Each listed SelectMode has a SquareMenuMode of the same name.
            switch (selectMode)
            {
                case SelectMode.PointSelect:
                    squareMenuMode = SquareMenu.SquareMenuMode.PointSelect;
                    break;
                case SelectMode.RectSelect:
                    squareMenuMode = SquareMenu.SquareMenuMode.RectSelect;
                    break;
                case SelectMode.LassoSelect:
                    squareMenuMode = SquareMenu.SquareMenuMode.LassoSelect;
                    break;
            }
            return squareMenuMode;
        }

        /// <summary>
        /// Copies pen settings into a fresh attributes object for a pen submenu. If penSettings is
        /// null or the title is null or empty, the object is returned with its default values and
        /// no settings are copied.
        /// </summary>
        private PenSubmenuControlAttributes GetPenAttribute(PenSettings penSettings, string penTitle)
        {
            // A new object is created on every call, so changes to the result do not reach
            // penSettings.
            PenSubmenuControlAttributes penSubmenuControlAttributes = new PenSubmenuControlAttributes();
            // Both are required: without a title or settings nothing is filled in. This covers an
            // unknown submenu kind and a missing resource string in
            // GetPenSubmenuControlAttributes.
            if (penSettings != null && !string.IsNullOrEmpty(penTitle))
            {
                // Color is a value type, so the alpha changes below act on this local copy and
                // leave penSettings.PenColor as stored.
                Color color = penSettings.PenColor;

                // The alpha is derived from the translucency flag, not from the stored color's
                // alpha.
                if (penSettings.IsPenTranslucent)
                {
                    // Translucent pens use the shared alpha value from Globals, whatever alpha the
                    // saved color carries.
                    color.A = Globals.GetAlphaValue();
                }
                else
                {
                    // 255 is fully opaque, so a non-translucent pen always displays solid even if
                    // its saved color had a lower alpha.
                    color.A = 255;
                }

                // The remaining fields are copied unchanged. Only PenColor differs from the
                // source, through its alpha.
                penSubmenuControlAttributes.PenType = penSettings.PenType;
                penSubmenuControlAttributes.PenColor = color;
                penSubmenuControlAttributes.PenThickness = penSettings.PenThickness;
                penSubmenuControlAttributes.IsPenTranslucent = penSettings.IsPenTranslucent;
                penSubmenuControlAttributes.IsPenSmoothing = penSettings.IsPenSmoothing;
                penSubmenuControlAttributes.PenTitle = penTitle;
                // The color-picker transform and the brightness slider value are passed through so
                // the pen submenu can restore its picker state.
                penSubmenuControlAttributes.ColorPickerTransform = penSettings.ColorPickerTransform;
                penSubmenuControlAttributes.BrightnessSliderValue = penSettings.BrightnessSliderValue;

                // Only pressure-sensitive and brush pens use pen pressure. Every other pen type
                // gets IgnorePressure set to true.
                if (penSettings.PenType == PenPropertyEventArgs.PenType.PressureSensitive || penSettings.PenType == PenPropertyEventArgs.PenType.Brush)
                {
                    penSubmenuControlAttributes.IgnorePressure = false;
                }
                else
                {
                    penSubmenuControlAttributes.IgnorePressure = true;
                }
            }
            return penSubmenuControlAttributes;
        }

        /// <summary>
        /// Resolves the settings of one of the three pens for a device and converts them through
        /// GetPenAttribute. Any other submenu kind yields a default attributes object.
        /// </summary>
        private PenSubmenuControlAttributes GetPenSubmenuControlAttributes(int deviceId, Squaremenu.SubSquareMenu subSquareMenu)
        {
            // modify the devices ID-no.  
            if (deviceId < 0 || 10 < deviceId)
                deviceId = 0;

            // Stays null for kinds other than Pen1–Pen3, which makes GetPenAttribute return
            // defaults.
            PenSettings penSettings = null;
            // Null for kinds other than Pen1–Pen3. A null or empty resource string here also leads
            // GetPenAttribute to return defaults.
            string penTitle = null;

            // Reads from settingsForCurrentWindow rather than from a parameter, so the result
            // reflects this window's current application settings.
            switch (subSquareMenu)
            {
                case Squaremenu.SubSquareMenu.Pen1:
                    // After the range clamp, a deviceId of 0 means shared settings and 1–10 read
                    // Setting[deviceId - 1]. For example, 11 is clamped to 0 and uses the shared
                    // Pen1, while 3 reads Setting[2]. Unlike CreateMenuIconList, a negative id is
                    // never converted to positive; it is replaced by 0.
                    if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        penSettings = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[deviceId - 1].Pen1;
                    else
                        penSettings = settingsForCurrentWindow.PensoftAppSettings.Pen1;
                    // The title is a localized resource string ("Firstpen", "Secondpen",
                    // "Thirdpen"), not the enum name used for the menu title in
                    // CreateMenuIconList.
                    penTitle = Properties.Resources.ResourceManager.GetString("Firstpen");
                    break;
                case Squaremenu.SubSquareMenu.Pen2:
                    if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        penSettings = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[deviceId - 1].Pen2;
                    else
                        penSettings = settingsForCurrentWindow.PensoftAppSettings.Pen2;
                    penTitle = Properties.Resources.ResourceManager.GetString("Secondpen");
                    break;
                case Squaremenu.SubSquareMenu.Pen3:
                    if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings && deviceId - 1 >= 0)
                        penSettings = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[deviceId - 1].Pen3;
                    else
                        penSettings = settingsForCurrentWindow.PensoftAppSettings.Pen3;
                    penTitle = Properties.Resources.ResourceManager.GetString("Thirdpen");
                    break;
            }
            // All three pen cases end up here, and so does any other kind with null settings and
            // title.
            return GetPenAttribute(penSettings, penTitle);
        }
    }
}
