/*
 * Builds the submenu controls that a square menu shows, and handles the placeholder page canvas
 * and page adding used in multi-sheet Tokoroten mode. CreateSubmenuControl is the entry point: it
 * caches one control per submenu type in the square menu's subMenuControlList and hands creation
 * to a per-type factory that sets the control's Id and wires its events to MainWindow handlers.
 * The DummyPageCanvas handlers build a tiled background brush on load and release it on unload.
 * They also keep sheetNavigationControl and its page label in step with the canvas visibility.
 * AddSheetinDummyPage walks the open Tokoroten views and makes each selected view move to a new
 * page, while AddNewPageinDummyPage appends a page to noteController and opens it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using GallaVan;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using SquareMenu;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ElnoVo;
using ConfigureTouchPanels;
using LibDCOSetting;
using LibProgressWindow;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {

        public ISMSubmenuControl CreateWebSearchControl(int id)
        {
            // The Id is the square menu's device id, the same value CreateSubmenuControl passes to
            // every factory.
            var webSearch = new WebSearchControl { Id = id };
            webSearch.OnWebSearchPropertyChanged += websearchControl_OnWebSearchPropertyChanged;
            // Outside App.AppMode.Normal the control is still returned and wired, but its search
            // panel is hidden; it keeps its layout space because Hidden is used rather than
            // Collapsed.
            if (App.AppMode.Normal != ((App)App.Current).ApplicationMode)
            {
                webSearch.WebSearchPanel.Visibility = Visibility.Hidden;
            }
            return webSearch;
        }

        public ISMSubmenuControl CreateStickyNoteControl(int squareMenuid)
        {
            // In case of 4K panel having digitizer disabled and Big Pad to Pen & 4k settings enabled, squaremenu is behaving similar to multi-sheet open in tokoroten
            // and ids are displaying incorrectly. Hence added below workaround.
            int stickyNoteId = (App.Current as App).postApplySettings.TouchPenMode == UseActivePen.UseTouchPen &&
                (Application.Current as App).isDigitizerMode ? (int)Squaremenu.SubSquareMenu.StickyNote : squareMenuid;

            // Under touch-pen mode with digitizer mode on, the Id is the integer value of the
            // StickyNote enum member rather than the square menu's device id; otherwise
            // squareMenuid is used unchanged.
            StickyNoteSubMenuControl _subMenuControlSticky = new StickyNoteSubMenuControl();
            ((StickyNoteSubMenuControl)_subMenuControlSticky).OnColorChanged -= MainWindow_OnColorChanged;
            ((StickyNoteSubMenuControl)_subMenuControlSticky).OnColorChanged += MainWindow_OnColorChanged;
            ((StickyNoteSubMenuControl)_subMenuControlSticky).Id = stickyNoteId;


            return _subMenuControlSticky;
        }


        public event TokorotenEventHandler OnTokorotenEventsChanged;
        public ISMSubmenuControl CreateBookMarkSubmenuControl()
        {
            BookMarkControl _subMenuControlBookMark = new BookMarkControl();
            _subMenuControlBookMark.OnBookMarkPropertyChanged += this.MainWindow_OnBookMarkPropertyChanged;
            return _subMenuControlBookMark;
        }
        /// <summary>
        /// Maps penCount to the Pen1, Pen2 or Pen3 slot, loads that slot's stored attributes,
        /// adjusts pressure and alpha, and copies the result into the new control's
        /// CurrentPenAttributes. Property changes and close events are routed back to MainWindow.
        /// </summary>
        private ISMSubmenuControl CreatePenControl(int id, int penCount)
        {
            // Pen1 is the fallback. Any penCount other than 2 or 3, for example 0 or 4, leaves it
            // unchanged, so those calls get Pen1's attributes.
            Squaremenu.SubSquareMenu squareID = Squaremenu.SubSquareMenu.Pen1;

            switch (penCount)
            {
                case 1: squareID = Squaremenu.SubSquareMenu.Pen1;
                    break;
                case 2: squareID = Squaremenu.SubSquareMenu.Pen2;
                    break;
                case 3: squareID = Squaremenu.SubSquareMenu.Pen3;
                    break;
            }

            PenSubmenuControlAttributes penSubmenuControlAttributes = GetPenSubmenuControlAttributes(id, squareID);
            // Only the Brush pen type uses pressure; every other pen type gets IgnorePressure set
            // to true.
            penSubmenuControlAttributes.IgnorePressure = penSubmenuControlAttributes.PenType == PenPropertyEventArgs.PenType.Brush ? false : true;
            // System.Windows.Media.Color is a struct, so changing color.A only alters this local
            // copy. The copy has to be written back to PenColor for the new alpha to take effect.
            System.Windows.Media.Color color = penSubmenuControlAttributes.PenColor;
            if (penSubmenuControlAttributes.IsPenTranslucent)
            {
                // Only the alpha channel is replaced, with the value from Globals.GetAlphaValue();
                // the red, green and blue channels keep the stored pen color.
                color.A = Globals.GetAlphaValue();
                penSubmenuControlAttributes.PenColor = color;
            }

            PenSubmenuControl _subMenuControlPen = new PenSubmenuControl(penSubmenuControlAttributes);
            _subMenuControlPen.Id = id;

            // The adjusted values are copied into CurrentPenAttributes as well as passed to the
            // constructor. This puts the color with the translucent alpha and the computed
            // attributes on the control's current state.
            _subMenuControlPen.CurrentPenAttributes.PenColor = penSubmenuControlAttributes.PenColor;
            _subMenuControlPen.CurrentPenAttributes.PenThickness = penSubmenuControlAttributes.PenThickness;
            _subMenuControlPen.CurrentPenAttributes.PenType = penSubmenuControlAttributes.PenType;
            _subMenuControlPen.CurrentPenAttributes.IsPenTranslucent = penSubmenuControlAttributes.IsPenTranslucent;
            _subMenuControlPen.CurrentPenAttributes.IsPenSmoothing = penSubmenuControlAttributes.IsPenSmoothing;

            _subMenuControlPen.DisplayTitle = penSubmenuControlAttributes.PenTitle;
            _subMenuControlPen.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
            _subMenuControlPen.OnSubMenuClosed += PenSubmenuControl_OnSubMenuClosed;

            Squaremenu squaremenu = this.RetrieveSquareMenu(_subMenuControlPen.Id);
            if (squaremenu != null)
            {
                SquareMenuMainControl squareMenuControl = squaremenu.squareMenuControl;
            }
            return _subMenuControlPen;
        }

        private ISMSubmenuControl CreateSwitchButton(int id)
        {
            var switchButton = new SwitchButton { Id = id };
            switchButton.OnSwitching += switchButton_OnSwitching;
            return switchButton;
        }
        

        /// <summary>
        /// Copies the icon, square menu mode and title from squaremenuSubmenuInfo into a
        /// DummySubmenuControl. No Id is set and no event is wired.
        /// </summary>
        private ISMSubmenuControl CreateDummySubmenuControl(SquaremenuSubmenuInfo squaremenuSubmenuInfo)
        {
            DummySubmenuControl _subMenuControlDummy = new DummySubmenuControl();
            ((ISMSubmenuControl)_subMenuControlDummy).IconImage = squaremenuSubmenuInfo.submenuIcon;
            ((ISMSubmenuControl)_subMenuControlDummy).SubmenuSquareMenuMode = squaremenuSubmenuInfo.squareMenuMode;
            ((ISMSubmenuControl)_subMenuControlDummy).DisplayTitle = squaremenuSubmenuInfo.submenuTitle;

            return _subMenuControlDummy;
        }
        /// <summary>
        /// Returns the cached control for submenuType if one exists, and otherwise creates it,
        /// stores it in squareMenu.subMenuControlList and returns the stored entry. Each factory
        /// receives squareMenu.squareMenuControl.DeviceId as its id. The indexer is read before the
        /// null check, so submenuType must already be a key in the list.
        /// </summary>
        public ISMSubmenuControl CreateSubmenuControl(Squaremenu squareMenu, Squaremenu.SubSquareMenu submenuType)
        {
            // A null entry means "not created yet". A factory that returns null, such as the group
            // or custom factories when no CommandID is configured, leaves the entry null, so
            // creation is tried again on the next call.
            if (squareMenu.subMenuControlList[submenuType] == null)
            {
                switch (submenuType)
                {
                    case Squaremenu.SubSquareMenu.Pen1:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen1] = CreatePenControl(squareMenu.squareMenuControl.DeviceId, 1);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen1];
                    case Squaremenu.SubSquareMenu.Pen2:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen2] = CreatePenControl(squareMenu.squareMenuControl.DeviceId, 2);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen2];
                    case Squaremenu.SubSquareMenu.Pen3:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen3] = CreatePenControl(squareMenu.squareMenuControl.DeviceId, 3);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Pen3];
                    case Squaremenu.SubSquareMenu.Eraser:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Eraser] = CreateEraserControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Eraser];
                    case Squaremenu.SubSquareMenu.Select:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select] = CreateSelectionControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select];
                    case Squaremenu.SubSquareMenu.Undo:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Undo] = CreateUndoControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Undo];
                    case Squaremenu.SubSquareMenu.View:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.View] = CreateViewModeControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.View];
                    case Squaremenu.SubSquareMenu.Redo:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Redo] = CreateRedoControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Redo];
                    case Squaremenu.SubSquareMenu.Shape:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Shape] = CreateShapeControl(squareMenu.squareMenuControl.DeviceId);
                        // Right after the Shape control is created, its selected border line color
                        // is copied into squareMenu.figureData. New figures therefore start with
                        // the color the control shows; SelectedValue is cast to ShapeColorButton
                        // directly.
                        ShapeSubmenuControl control = (ShapeSubmenuControl)squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Shape];
                        squareMenu.figureData.LineColor = ((ShapeColorButton)(control.BorderLineColorView.SelectedValue)).ColorValue;
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Shape];
                    case Squaremenu.SubSquareMenu.Paste:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Paste] = CreatePasteControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Paste];
                    case Squaremenu.SubSquareMenu.Folder:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Folder] = CreateOpenControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Folder];
                    case Squaremenu.SubSquareMenu.Save:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Save] = CreateSaveControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Save];
                    case Squaremenu.SubSquareMenu.AllFunction:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction] = CreateAllFunctionControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction];
                    case Squaremenu.SubSquareMenu.Print:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Print] = CreatePrintControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Print];
                    case Squaremenu.SubSquareMenu.DynamicSettings:
                        // The dynamic settings factory is the only one here that also receives the
                        // square menu itself.
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings] = CreateDynamicControl(squareMenu, squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings];
                    case Squaremenu.SubSquareMenu.Text:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Text] = CreateTextControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Text];
                    case Squaremenu.SubSquareMenu.InsertImage:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] = CreateInsertImageControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.InsertImage];
                    case Squaremenu.SubSquareMenu.Background:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Background] = CreateSheetPropertyControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Background];
                    case Squaremenu.SubSquareMenu.WebSearch:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] = CreateWebSearchControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch];
                    case Squaremenu.SubSquareMenu.ExternalApplicationLaunch:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch] = CreateExternalApplicationLaunchControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch];
                    case Squaremenu.SubSquareMenu.ExternalApplication:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplication] = CreateExternalApplicationControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplication];
                    case Squaremenu.SubSquareMenu.ScreenShade:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ScreenShade] = CreateScreenShadeControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ScreenShade];
                    case Squaremenu.SubSquareMenu.Magnifier:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Magnifier] = CreateMagnifierControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Magnifier];
                    case Squaremenu.SubSquareMenu.SendEmail:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SendEmail] = CreateSendemailControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SendEmail];
                    case Squaremenu.SubSquareMenu.SpotLight:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SpotLight] = CreateSpotlightControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SpotLight];
                    case Squaremenu.SubSquareMenu.AreaZoom:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AreaZoom] = CreateAreazoomControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AreaZoom];
                    case Squaremenu.SubSquareMenu.ImportImages:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ImportImages] = CreateImportimageControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.ImportImages];
                    case Squaremenu.SubSquareMenu.SwitchButton:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] = CreateSwitchButton(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton];
                    case Squaremenu.SubSquareMenu.Group00:
                    case Squaremenu.SubSquareMenu.Group01:
                        // Both group entries share one factory. The enum member's name, for
                        // example "Group00", becomes the registry subkey that describes the group.
                        squareMenu.subMenuControlList[submenuType] = CreateGroupControl(squareMenu.squareMenuControl.DeviceId, submenuType.ToString());
                        return squareMenu.subMenuControlList[submenuType];
                    case Squaremenu.SubSquareMenu.Custom00:
                    case Squaremenu.SubSquareMenu.Custom01:
                    case Squaremenu.SubSquareMenu.Custom02:
                    case Squaremenu.SubSquareMenu.Custom03:
                    case Squaremenu.SubSquareMenu.Custom04:
                        // Each of the five custom slots uses its enum name, for example
                        // "Custom03", as the registry subkey for its external application entry.
                        squareMenu.subMenuControlList[submenuType] = CreateCustomExtappControl(squareMenu.squareMenuControl.DeviceId, submenuType.ToString());
                        return squareMenu.subMenuControlList[submenuType];
                    case Squaremenu.SubSquareMenu.Delete:
                        squareMenu.subMenuControlList[submenuType] = CreateRecycleControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[submenuType];
                    case Squaremenu.SubSquareMenu.Capture:
                        squareMenu.subMenuControlList[submenuType] = CreateCaptureControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[submenuType];
                    case Squaremenu.SubSquareMenu.Exit:
                        squareMenu.subMenuControlList[submenuType] = CreateExitControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[submenuType];
                    case Squaremenu.SubSquareMenu.StickyNote:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.StickyNote] = CreateStickyNoteControl(squareMenu.squareMenuControl.DeviceId);
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.StickyNote];
                    case Squaremenu.SubSquareMenu.BookMark:
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.BookMark] = this.CreateBookMarkSubmenuControl();
                        return squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.BookMark];
                    default:
                        // Types without a case get a Pen1-style control. It is returned without
                        // being stored in subMenuControlList, so each such call builds a new
                        // control.
                        return CreatePenControl(squareMenu.squareMenuControl.DeviceId, 1);
                }
            }
            // Reached only when a control was already cached for this type; nothing is rewired or
            // refreshed.
            return squareMenu.subMenuControlList[submenuType];
        }

        private ISMSubmenuControl CreateExitControl(int id)
        {
            var exit = new ExitControl { Id = id };
            exit.OnExitPropertyChanged += exitControl_OnExitPropertyChanged;
            return exit;
        }

        private ISMSubmenuControl CreateCaptureControl(int id)
        {
            // The type and event names are used as they are spelled on SreenCaptureControl.
            var capture = new SreenCaptureControl { Id = id };
            capture.OnSreenCaptureControlSelected += captureControl_OnSreenCaptureControlSelected;

            return capture;
        }
        private ISMSubmenuControl CreateRecycleControl(int id)
        {
            var recycle = new RecyclemenuControl { Id = id };
            // Selecting clear sheet in this control is routed to clearSheet_OnClearSheetSelected.
            recycle.OnClearSheetSelected += this.clearSheet_OnClearSheetSelected;

            return recycle;
        }

        private ISMSubmenuControl CreateGroupControl(int id, String groupId)
        {
            // The group's settings live in a subkey named after groupId under this base path. For
            // groupId "Group01" the value is read from the base path followed by "\Group01".
            string basePath = "Software\\SHARP\\PenSoftwareEx";
            string regPath = string.Format("{0}\\{1}", basePath, groupId);

            // A missing or empty CommandID means the group is not configured. In that case no
            // control is built and null is returned to CreateSubmenuControl.
            if (string.IsNullOrEmpty(Globals.GetHKLMRegistryValue(regPath, "CommandID")))
            {
                return null;
            }

            // A configured group forwards save, folder, group and insert-image changes to the same
            // MainWindow handlers that the standalone submenus use.
            GroupSubmenuControl group = new GroupSubmenuControl(groupId);
            group.SetID(id);
            group.OnGroupSavePropertyChanged += this.SavePropertySubMenu_SavePropertyChanged;
            group.OnGroupFolderPropertyChanged += this.FolderPropertySubMenu_FolderPropertyChanged;
            group.OnGroupPropertyChanged += this.GroupControl_OnGroupPropertyChanged;
            group.OnGroupInsertImageChanged += this.InsertImageControl_OnInsertImageChanged;

            return group;
        }

        private ISMSubmenuControl CreateCustomExtappControl(int id, String customId)
        {
            string basePath = "Software\\SHARP\\PenSoftwareEx";
            string regPath = string.Format("{0}\\{1}", basePath, customId);

            // As with groups, a custom slot without a CommandID value yields null instead of a
            // control.
            if (string.IsNullOrEmpty(Globals.GetHKLMRegistryValue(regPath, "CommandID")))
            {
                return null;
            }

            CustomExtAppControl custom = new CustomExtAppControl(customId);
            custom.SetID(id);
            custom.OnCustomPropertyChanged += this.CustomControl_OnCustomPropertyChanged;

            return custom;
        }

        // Thumbnail page issue - temporary fix to show the background image ,background brush is assigned to dummpypagecanvas
        private void DummyPageCanvas_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Any exception while building the brush or loading the image falls through to the
            // catch block, which paints the canvas plain gray.
            try
            {
                // The brush and image fields are created only when null. A second Loaded after an
                // Unloaded rebuilds them, because the Unloaded handler sets both fields back to
                // null.
                if (null == backgroundImageBursh)
                {
                    backgroundImageBursh = new ImageBrush();

                    backgroundImageBursh.TileMode = TileMode.Tile;
                    backgroundImageBursh.Stretch = Stretch.None;
                    // Absolute viewport units make each tile exactly the image's size in
                    // device-independent units instead of a fraction of the canvas, so the image
                    // repeats at its natural size.
                    backgroundImageBursh.ViewportUnits = BrushMappingMode.Absolute;

                    if (null == image)
                        image = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/multiback.png", UriKind.RelativeOrAbsolute));

                    // Freezing the bitmap makes it read-only and lets WPF share it across threads;
                    // CanFreeze is checked first because Freeze throws on objects that cannot be
                    // frozen.
                    if (image.CanFreeze && !image.IsFrozen)
                        image.Freeze();

                    backgroundImageBursh.Viewport = new Rect(0.0, 0.0, image.Width, image.Height);
                    // Scales the tile by the image's DPI relative to 96. A 144 DPI image gives a
                    // factor of 144 / 96 = 1.5 on each axis, and a 96 DPI image is left at 1.0.
                    backgroundImageBursh.RelativeTransform = new ScaleTransform(image.DpiX / 96.0, image.DpiY / 96.0, 0, 0);

                    if (null != image)
                    {
                        backgroundImageBursh.ImageSource = image;
                    }
                }

                // The image brush is used only when both fields are set; otherwise the canvas
                // falls back to a gray solid brush.
                if (null != image && null != backgroundImageBursh)
                    DummyPageCanvas.Background = backgroundImageBursh;
                else
                    DummyPageCanvas.Background = new SolidColorBrush(System.Windows.Media.Colors.Gray);

                // The visibility handler is attached on every Loaded, after the background is
                // assigned.
                DummyPageCanvas.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DummyPageCanvas_IsVisibleChanged);
            }
            catch (Exception)
            {
                DummyPageCanvas.Background = new SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }


        /// <summary>
        /// Releases the brush's image source and clears the brush, image and canvas background
        /// fields, so the next Loaded builds them again from scratch.
        /// </summary>
        private void DummyPageCanvas_Unloaded_1(object sender, RoutedEventArgs e)
        {
            if (null != backgroundImageBursh)
            {
                backgroundImageBursh.ImageSource = null;
                backgroundImageBursh = null;
            }

            if (null != image)
            {
                image = null;
            }

            if (null != DummyPageCanvas.Background)
            {
                DummyPageCanvas.Background = null;
            }
        }

        /// <summary>
        ///  This handler is called when Tokoroten is open and Besu dropdown is visible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DummyPageCanvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // sender is cast with as and dereferenced without a check, so this handler expects to
            // be attached only to a Canvas, as the Loaded handler does.
            Canvas cnv = sender as Canvas;
            // When the placeholder canvas shows, the sheet navigation control is shown with it.
            if (cnv.Visibility == System.Windows.Visibility.Visible)
            {
                sheetNavigationControl.Visibility = System.Windows.Visibility.Visible;

                // The page index label is hidden only when the canvas opacity is exactly 1.0; any
                // other opacity leaves the label as it was.
                if (1.0d == cnv.Opacity)
                {
                    sheetNavigationControl.LblPageIndex.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                // Page No update when Next/Previous is there after a page add/delete operation
                sheetNavigationControl.LblPageIndex.Visibility = System.Windows.Visibility.Visible;
            }

            // While working with Pinned window and Multi-sheet open. If user clicks on Next/Previous button 
            // openPageCanvas event will be triggerred. Hence this condition should be checked before openPageCanvas.
            if (IsActive && DummyPageCanvas.Visibility != Visibility.Visible && App.IsPinned)
            {
                //The NotemanagerControl has to be visible because it is not getting shown properly for the first time
                PSNoteManager.ShowNoteManager();
            }
            else if (!IsActive)
            {
                // Issue in inactive state page navigation control should not be visible when click and select the option Open MisaZo.
                sheetNavigationControl.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        #region Montoring the Multi Sheet Scenario

        /// <summary>
        /// Add Sheet from the sheet navigation control
        /// </summary>
        internal void AddSheetinDummyPage()
        {
            // Collects the views that should move to a new page: every view before this one in the
            // Values enumeration whose placeholder canvas is visible, followed by this window. The
            // loop stops at this window, so later views are never included.
            List<MainWindow> otherActiveDummyPages = new List<MainWindow>();
            foreach (MainWindow dummyWindow in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (this.Equals(dummyWindow))
                {
                    otherActiveDummyPages.Add(dummyWindow);
                    break;
                }

                if (Visibility.Visible == dummyWindow.DummyPageCanvas.Visibility)
                    otherActiveDummyPages.Add(dummyWindow);
            }
            // Each collected view moves to a new page, enters multi-sheet Tokoroten handling,
            // refreshes its navigation buttons and then hides its placeholder canvas. The steps
            // run in that order for each view.
            otherActiveDummyPages.ForEach(delegate(MainWindow dummyWindow)
            {
                    dummyWindow.HandleExternalAppCmdNavigateToNextPage(true);
                    dummyWindow.HandleMultiSheetOpenInTokorotenMode(true);
                    dummyWindow.SheetNavControlBtnState();

                    //btnMultiSheetOpen is hidden in tokoroten Mode and thumbnail is not sync with main canvas
                    dummyWindow.DummyPageCanvas.Visibility = Visibility.Hidden;
            });

            // To udate the List item in tokoroten mode open.
            UpdateSheetThumbnailCollection();
        }

        /// <summary>
        /// Ends any in-progress drawing, then appends a page with the default background at the end
        /// of the note and makes it the current page. After that it brings the note manager
        /// thumbnails, page index, canvas size and cache up to date.
        /// </summary>
        public void AddNewPageinDummyPage()
        {
            RemovedObjectsFromCanvas(false);
            CaptureBackgroundForTransparent();
            // Pen strokes are stopped when Big Pad to Pen is off; when it is on, the pen timers
            // are stopped instead.
            if (!IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }
            // The working area size is read before the try block and becomes the size of the new
            // page.
            Size size = GetWorkingArea();
            try
            {
                // Pages are added only while the count is below Constants.MaxNumberOfSheets. At
                // the limit, the max-sheets message is shown with no owner window.
                if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
                {
                    PageId pageId;
                    BackgroundSetting bgTemp = null;
                    bgTemp = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground);
                    // The page starts with a white background built from the default background
                    // setting. The timestamp is the current UTC time in ticks.
                    var pageData = new PageData(1, size, bgTemp, DateTime.UtcNow.Ticks);
                    // The default background image is used only if its path is set and the file
                    // exists; otherwise the plain white background is kept.
                    if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage) &&
                        File.Exists(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
                    {
                        var img = new BitmapImage();
                        using (var imageStream = System.IO.File.OpenRead(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
                        {
                            img.BeginInit();
                            // OnLoad makes EndInit read the whole stream into memory. The image
                            // therefore stays usable after the using block closes the file.
                            img.CacheOption = BitmapCacheOption.OnLoad;
                            img.StreamSource = imageStream;
                            img.EndInit();
                            img.Freeze();
                            imageStream.Close();
                            imageStream.Dispose();
                        }
                        pageData.Background = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground, App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType, img, Sharp.RenbeTix.SHPenData.Types.FileTypes.Jpeg);
                    }
                    // Inserting at position GetPageCount() + 1 puts the page after the last one.
                    // With three pages, the new page goes to position 4.
                    pageId = noteController.AddPage(pageData, noteController.GetPageCount() + 1);
                    Collection<PageId> sortedPages = noteController.GetSortedPages(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
                    if (null != sortedPages)
                    {
                        // Looks up the new page's position in the ascending sort and sends its
                        // thumbnail together with the new page count to the note manager.
                        PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(sortedPages[sortedPages.IndexOf(pageId)], pageThumbnailSize), noteController.GetPageCount());
                    }
                    // The current page is closed before currentPageId changes, so the object
                    // canvas switches cleanly to the new page.
                    objectCanvas.ClosePage(true);

                    this.currentPageId = pageId;
                    objectCanvas.OpenPage(this.currentPageId);
                    int pageIndex = objectCanvas.GetPageIndex();

                    // If the note manager has no thumbnails yet, the whole set is loaded.
                    // Otherwise only the new page's thumbnail is inserted.
                    if (PSNoteManager.NoteThumbnailList.Items.Count == 0)
                    {
                        PSNoteManager.SetThumbnails(noteController.GetPageThumbnails(pageThumbnailSize), isTransparent);
                    }
                    else
                    {
                        // The canvas page index is 1-based and the thumbnail list is 0-based. For
                        // page index 4, the thumbnail is inserted at slot 3 with the label "4".
                        PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(this.currentPageId, pageThumbnailSize), pageIndex - 1, pageIndex.ToString(), isTransparent);
                    }

                    UpdatePageIndexDetails();
                    ResetCanvasSize();
                    CreateCacheWithoutErasableImage();

                    // Refreshes the navigation button state across the multi-page views after the
                    // page count has changed.
                    TokorotenMultipageController.UpdateSheetNavControlState();
                }
                else
                {
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.MaxNumberOfSheets,
                                                MessageBoxButton.OK, MessageBoxImage.Hand,
                                                null, -1d);
                }
            }
            catch (Sharp.RenbeTix.ElnoVo.SHPenException)
            {
                // SHPenException from the note library is reported as the max-sheets message,
                // owned by this window.
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.MaxNumberOfSheets,
                                            MessageBoxButton.OK, MessageBoxImage.Hand,
                                            this, -1d);
            }
            catch (Exception ex)
            {
                // Of all other exceptions, only OutOfMemoryException shows a message; any other
                // exception ends the method without feedback.
                if (ex is System.OutOfMemoryException)
                {
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.OutOfMemoryException,
                        MessageBoxButton.OK, MessageBoxImage.Hand,
                        null, -1d);
                }
            }
        }

        #endregion

    }
}
