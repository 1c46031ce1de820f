/*
 * Handles property-change events from the square-menu submenus, and inserts images and starts
 * screen capture on the drawing canvas. Each event handler finds the Squaremenu whose ID matches
 * the sending control, ignores the event when none is found, and then updates that menu's mode,
 * font or shape state or calls a feature routine. Font settings are stored on the Squaremenu by
 * the font handler and read back later by CreateTextBox, so the font event has to come first.
 * Image insertion runs from InsertImageControl_OnInsertImageChanged into InsertImageFile.
 * InsertImageFile sizes each picture with GetVisibleSheetSizeArea, GetBitmapScaleForInsertImage
 * and getmaxVisibleSize, cascades the pictures using the shared insertImglocX/insertImglocY and
 * insertImgInfodata fields, creates them in one batch and selects the last one.
 */
using Sharp.RenbeTix.PenPressureLib;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Security;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Copies the current page's background image into the app-data folder and records its path
        /// and fit type in lstOfTempFiles, keyed by the page ID as a string. Nothing happens when
        /// the page has no background image.
        /// </summary>
        private void RetainBackgroundImage()
        {
            PageData pageData = noteController.GetPageData(currentPageId);

            if (pageData.Background.BgImage != null)
            {
                BitmapReference img = pageData.Background.BgImage as BitmapReference;
                bgFitType = pageData.Background.BgFitType;
                // The app-data folder string is joined to the file name by plain concatenation, so
                // only the file name of the original path is kept. Two backgrounds with the same
                // name from different folders map to one target file.
                string newImagesFilePath = Globals.GetAppDataFolder() + Path.GetFileName(img.FilePath);
                // A file already at the target is kept as it is and is not overwritten. A failed
                // copy is swallowed, and the entry below is still written with the target path.
                if (!File.Exists(newImagesFilePath))
                {
                    try
                    {
                        File.Copy(img.FilePath, newImagesFilePath);
                    }
                    catch
                    {
                    }
                }
                // Dictionary.Add throws when the page already has an entry, and the catch then
                // overwrites it through the indexer. The latest settings for a page therefore
                // replace the earlier ones.
                try { lstOfTempFiles.Add(currentPageId.Value.ToString(), new BackgroundImageSettings(newImagesFilePath, bgFitType));     }
                catch { lstOfTempFiles[currentPageId.Value.ToString()] = new BackgroundImageSettings(newImagesFilePath, bgFitType); }
            }
        }

        /// <summary>
        /// Finds the Squaremenu owning the import-image control and reruns the import. A control ID
        /// with no matching menu is ignored.
        /// </summary>
        private void importimageControl_OnImagepropertyChanged(object sender, ImportImageEventArgs e)
        {
            ImportImages m_ImportImageControl = sender as ImportImages;
            Squaremenu squareMenu = RetrieveSquareMenu(m_ImportImageControl.GetID());
            if (squareMenu != null)
            {
                PerformImportImages(squareMenu);
            }

        }

        /// <summary>
        /// Reapplies area zoom for the menu that owns the changed control, passing that menu's own
        /// submenu list.
        /// </summary>
        private void areazoomControl_OnAreazoomPropertyChanged(object sender, AreazoomControlEventArgs e)
        {
            AreazoomControl m_AreazoomControl = sender as AreazoomControl;
            Squaremenu squareMenu = RetrieveSquareMenu(m_AreazoomControl.GetID());
            if (squareMenu != null)
            {
                PerformAreaZoom(squareMenu, squareMenu.subMenuControlList);
            }
        }

        /// <summary>
        /// Spotlight changes are applied only when a square menu with the control's ID exists.
        /// </summary>
        private void spotlightControl_OnSpotlightPropertyChanged(object sender, SpotlightControlEventArgs e)
        {
            SpotlightControl m_SpotLightControl = sender as SpotlightControl;
            Squaremenu squareMenu = RetrieveSquareMenu(m_SpotLightControl.Id);
            if (squareMenu == null)
                return;
            ShowSpotLight(squareMenu);
        }

        /// <summary>
        /// Screen-shade changes follow the same lookup pattern: an unknown ID returns without
        /// effect.
        /// </summary>
        private void screenShadeControl_OnScreenShadePropertyChanged(object sender, ScreenShadeControlEventArgs e)
        {
            ScreenShadeControl m_ScreenShadeControl = sender as ScreenShadeControl;
            Squaremenu squareMenu = RetrieveSquareMenu(m_ScreenShadeControl.Id);
            if (squareMenu == null)
                return;
            ShowScreenShade(squareMenu);
        }

        /// <summary>
        /// Starts the send-email routine for the owning menu. An unknown ID returns without effect.
        /// </summary>
        private void sendemailControl_OnSendemailPropertyChanged(object sender, SendemailControlEventArgs e)
        {
            SendemailControl sendEmailSubmenuControl = sender as SendemailControl;
            Squaremenu squareMenu = RetrieveSquareMenu(sendEmailSubmenuControl.Id);           
            if (squareMenu != null)
            {
                PerformSendEmailWthProgress(squareMenu);
            }
        }

        /// <summary>
        /// Asks the note controller for a thumbnail of the page currently shown, identified by
        /// currentPageId, passing an empty Size.
        /// </summary>
        public BitmapSource GetThumbnail()
        {
            return noteController.GetPageThumbnail(currentPageId, new Size());
        }

        /// <summary>
        /// Applies a selection-mode choice (point, rectangle or lasso) to the owning square menu
        /// and refreshes its icons. A closing event only zooms the menu out.
        /// </summary>
        private void SelectPropertySubMenu_SelectPropertyChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            SelectionPropertyEventArgs selectPropertyEventArgs = e as SelectionPropertyEventArgs;
            SelectionSubmenuControl selectionSubmenuControl = sender as SelectionSubmenuControl;

            Squaremenu squareMenu = RetrieveSquareMenu(selectionSubmenuControl.Id);

            if (squareMenu == null || squareMenu.squareMenuControl == null)
                return;

            // On closing, the menu zooms out and the IsClosing flag is cleared on the args object
            // itself before returning.
            if (selectPropertyEventArgs.IsClosing)
            {
                squareMenu.squareMenuControl.ZoomOut();
                selectPropertyEventArgs.IsClosing = false;
                return;
            }

            SquareMenuMainControl m_squareMenuMainControl = squareMenu.squareMenuControl;

            // Each case sets the same SquareMenuMode on both the submenu and the main control in
            // one chained assignment, then logs usage under a readable name. A value outside these
            // three cases leaves the mode unchanged but still runs the icon refresh below.
            switch (selectPropertyEventArgs.selectEventMode)
            {
                case SelectMode.PointSelect:
                    selectionSubmenuControl.SubmenuSquareMenuMode = m_squareMenuMainControl.Mode = SquareMenuMode.PointSelect;
                    App.UsageLog.TrackSquareMenuUsage("Touch Selection", SquareMenuMode.PointSelect, squareMenu);
                    break;
                case SelectMode.RectSelect:
                    selectionSubmenuControl.SubmenuSquareMenuMode = m_squareMenuMainControl.Mode = SquareMenuMode.RectSelect;
                    App.UsageLog.TrackSquareMenuUsage("Rectangle Selection", SquareMenuMode.RectSelect, squareMenu);
                    break;
                case SelectMode.LassoSelect:
                    selectionSubmenuControl.SubmenuSquareMenuMode = m_squareMenuMainControl.Mode = SquareMenuMode.LassoSelect;
                    App.UsageLog.TrackSquareMenuUsage("Lasso Selection", SquareMenuMode.LassoSelect, squareMenu);
                    break;
            }

            // The submenu icon is redrawn first, so that the center icon set below uses the
            // updated IconImage.
            selectionSubmenuControl.SetSquaremenuIcon(Brushes.Black, true);
            squareMenu.squareMenuControl.UpdateSelectionIcon(selectionSubmenuControl.IconImage);
            m_squareMenuMainControl.InitButtonUserControls(false);
            m_squareMenuMainControl.SetSelectedCenterIcon(selectionSubmenuControl.IconImage);
            SetSquareMenuIndicatorSettings(squareMenu);
            // With the classic menu style, the classic menu's button, its selected list item and
            // its current mode are synced to the new selection mode.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
            {
                PSClassicMenuControl.UpdateClassicMenuButtonProperties(selectionSubmenuControl);
                PSClassicMenuControl.selectedListView.SelectedItem = PSClassicMenuControl.GetSelectMenuObject(Squaremenu.SubSquareMenu.Select);
                PSClassicMenuControl.currentSelected.classicmenuMode = m_squareMenuMainControl.Mode;
            }
            // In two-pen mode with the classic menu, the new mode is pushed to every square menu
            // and not only to the sender's.
            if (IsBigPad2PenOn && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
            {
                SetAllSquaremenuMode(m_squareMenuMainControl.Mode, null, true);
            }
        }

        //Shape Settings
        public void ShapePropertySubMenu_OnShapeSelection(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            // Applies a shape choice to one or more square menus. A closing event only zooms the
            // sender's menu out.
            ShapePropertyEventArgs shapePropertyEventArgs = e as ShapePropertyEventArgs;
            ShapeSubmenuControl shapeSubmenuControl = sender as ShapeSubmenuControl;
            Squaremenu squareMenu = RetrieveSquareMenu(shapeSubmenuControl.GetID());

            if (squareMenu != null && squareMenu.squareMenuControl != null)
            {
                if (shapePropertyEventArgs.IsClosing)
                {
                    squareMenu.squareMenuControl.ZoomOut();
                    return;
                }

                // In two-pen classic mode, the shape settings go to localSquareMenu and, unless
                // the app is in digitizer mode, to every menu in the app's list except the one
                // keyed by the pen device ID. In this branch the sender's menu is updated only if
                // it is one of those menus.
                if (IsBigPad2PenOn && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.ClassicMenu)
                {
                    if (localSquareMenu != null && localSquareMenu.squareMenuControl != null)
                    {
                        UpdateFigureInfoData(shapePropertyEventArgs, localSquareMenu);
                    }
                    if (!((App)Application.Current).isDigitizerMode)
                    {
                        foreach (KeyValuePair<int, Squaremenu> controls in ((App)Application.Current).squareMenuList)
                        {
                            if (controls.Key != (int)SDKCanvas.CursorType.SQM_DEVICEID_PEN)
                            {
                                UpdateFigureInfoData(shapePropertyEventArgs, controls.Value);
                            }
                        }
                    }
                }
                else
                {
                    // In every other case only the menu that raised the event is updated.
                    UpdateFigureInfoData(shapePropertyEventArgs, squareMenu);
                }
            }
        }

        /// <summary>
        /// Copies the shape event's choices into the menu's Selected* fields and then into
        /// figureData. Translucent maps to opacity 0.5 and opaque to 1.0. The Selected* assignments
        /// must come before the figureData lines that read them, or figureData would get the
        /// previous values.
        /// </summary>
        private static void UpdateFigureInfoData(ShapePropertyEventArgs shapePropertyEventArgs, Squaremenu squareMenu)
        {
            squareMenu.SelectedShape = shapePropertyEventArgs.SelectedShape;
            squareMenu.SelectedColor = shapePropertyEventArgs.SelectedBorderLineColor;
            squareMenu.SelectedBackgroundColor = shapePropertyEventArgs.SelectedBackgroundColor;
            squareMenu.figureData.Opacity = shapePropertyEventArgs.ShapeTranslucent ? 0.5 : 1.0;
            squareMenu.SelectedThickness = shapePropertyEventArgs.SelectedThickness;
            squareMenu.ShapeBorderLineStyle = shapePropertyEventArgs.SelectedBorderLineStyle;
            squareMenu.LinePointStartStyle = shapePropertyEventArgs.SelectedLinePointStartStyle;
            squareMenu.LinePointEndStyle = shapePropertyEventArgs.SelectedLinePointEndStyle;

            squareMenu.figureType = squareMenu.GetSelectedShape(squareMenu.SelectedShape);
            squareMenu.figureData.StyleMiddle = squareMenu.GetShapeBorderLineStyle(shapePropertyEventArgs.SelectedBorderLineStyle);
            squareMenu.figureData.LineColor = squareMenu.SelectedColor;
            squareMenu.figureData.Thickness = squareMenu.SelectedThickness;
            squareMenu.figureData.BackColor = squareMenu.SelectedBackgroundColor;
        }

        #region Font Settings
        /// <summary>
        /// Stores the font event args on the menu before anything else, because CreateTextBox later
        /// reads them from squareMenu.fontPropertyEventArgs. A closing event keeps the stored args
        /// and only zooms out. Otherwise the settings are applied, and isObjectTextBoxCreated is
        /// reset so that a new text box will be created.
        /// </summary>
        private void FontPropertySubMenu_FontPropertyAttributesChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            FontSubmenuControl fontSubmenuControl = sender as FontSubmenuControl;
            Squaremenu squareMenu = RetrieveSquareMenu(fontSubmenuControl.GetID());
            if (squareMenu != null && squareMenu.squareMenuControl != null)
            {
                squareMenu.fontPropertyEventArgs = e as FontPropertyEventArgs;
                if (squareMenu.fontPropertyEventArgs.IsClosing)
                {
                    squareMenu.squareMenuControl.ZoomOut();
                    return;
                }
                UpdateSquareMenuFontSettings(squareMenu);
                isObjectTextBoxCreated = false;
                setDefaultSqareMenuSettings();
            }
        }

        /// <summary>
        /// Puts the menu into font-settings mode and copies the font args into the menu's text
        /// colors and FontType properties.
        /// </summary>
        private void UpdateSquareMenuFontSettings(Squaremenu squareMenu)
        {
            squareMenu.squareMenuControl.Mode = SquareMenuMode.FontSettingsMode;
            squareMenu.SelectedTextColor = squareMenu.fontPropertyEventArgs.fontColor;
            // A translucent font uses the alpha from Globals.GetAlphaValue; otherwise alpha is 255
            // (opaque).
            squareMenu.SelectedTextColor.A = squareMenu.fontPropertyEventArgs.fontTransparent ? Globals.GetAlphaValue() : (byte)255;
            squareMenu.SelectedTextBackgroundColor = squareMenu.fontPropertyEventArgs.fontBackgroundColor;
            // A fully transparent background is left as it is, so turning on translucency never
            // makes an invisible background visible.
            if (squareMenu.SelectedTextBackgroundColor != Colors.Transparent)
                squareMenu.SelectedTextBackgroundColor.A = squareMenu.fontPropertyEventArgs.fontTransparent ? Globals.GetAlphaValue() : (byte)255;

            squareMenu.squaremenuProperties.FontType.FontName = squareMenu.fontPropertyEventArgs.fontName;
            // The stored font size is converted from points to pixels with Globals.PointsToPixels.
            squareMenu.squaremenuProperties.FontType.FontSize = Globals.PointsToPixels(squareMenu.fontPropertyEventArgs.fontSize);

            squareMenu.squaremenuProperties.FontType.Opacity = squareMenu.fontPropertyEventArgs.fontOpacity;
            squareMenu.squaremenuProperties.FontType.FontBold = squareMenu.fontPropertyEventArgs.fontBlock;
            squareMenu.squaremenuProperties.FontType.FontUnderline = squareMenu.fontPropertyEventArgs.fontUnderline;
            squareMenu.squaremenuProperties.FontType.FontItalic = squareMenu.fontPropertyEventArgs.fontItalic;
            // Clears isTextUpdate after the new font settings are stored.
            squareMenu.isTextUpdate = false;
        }

        /// <summary>
        /// Builds a new editing text box at the given point from the menu's stored font args, after
        /// removing that menu's previous box from UICanvas. The box is returned without being added
        /// to any canvas. fontPropertyEventArgs must already be set by the font handler, since its
        /// fields are read directly.
        /// </summary>
        private EditTextBoxForText CreateTextBox(System.Windows.Point point, Squaremenu squareMenu)
        {
            FontPropertyEventArgs fontPropertyArgs = squareMenu.fontPropertyEventArgs;

            if (UICanvas.Children.Contains(squareMenu.textBox))
                UICanvas.Children.Remove(squareMenu.textBox);

            EditTextBoxForText textBox = new EditTextBoxForText(drawingCanvas,
                this, squareMenu, point, 0);

            // Scaling the box by currentSclaefactor makes it match the canvas zoom. Its maximum
            // size is capped at the drawing canvas's actual size.
            textBox.LayoutTransform = new System.Windows.Media.ScaleTransform(currentSclaefactor, currentSclaefactor);
            objIds.Clear();
            textBox.MaxHeight = drawingCanvas.ActualHeight;
            textBox.MaxWidth = drawingCanvas.ActualWidth;
            textBox.SizeChanged += new SizeChangedEventHandler(textBox_SizeChanged);
            textBox.OnEditingCompleted += new EditTextBoxForText.EditingCompletedHandler(editText_OnEditingCompleted);
            textBox.Focusable = true;
            textBox.AcceptsReturn = true;
            textBox.MaxLength = App.DefaultSettings.PensoftAppSettings.FontSettings.MaximumInputLength;
            textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            textBox.VerticalAlignment = VerticalAlignment.Stretch;
            textBox.Text = string.Empty;
            textBox.Background = new SolidColorBrush(fontPropertyArgs.fontBackgroundColor);
            textBox.Foreground = new SolidColorBrush(fontPropertyArgs.fontColor);
            textBox.FontFamily = new FontFamily(fontPropertyArgs.fontName);
            textBox.FontSize = fontPropertyArgs.fontSize;

            var fontColor = fontPropertyArgs.fontColor;
            var fontBackground = fontPropertyArgs.fontBackgroundColor;
            textBox.Foreground = new SolidColorBrush(fontColor);
            textBox.Background = new SolidColorBrush(fontBackground);

            // Translucency is shown through the box's Opacity: 0.6 when Globals.IsCUD() is true,
            // otherwise 0.5. Non-translucent text gets full opacity.
            if (fontPropertyArgs.fontTransparent)
            {
                if (Globals.IsCUD())
                {
                    textBox.Opacity = 0.6;
                }
                else
                {
                    textBox.Opacity = 0.5;
                }

                fontColor.A = Globals.GetAlphaValue();
                if (fontBackground != Colors.Transparent)
                    fontBackground.A = Globals.GetAlphaValue();
            }
            else
                textBox.Opacity = 1.0;

            if (fontPropertyArgs.fontBlock)
                textBox.FontWeight = FontWeights.Bold;
            else
                textBox.FontWeight = FontWeights.Regular;

            // Italic is drawn with the Oblique font style.
            if (fontPropertyArgs.fontItalic)
                textBox.FontStyle = FontStyles.Oblique;
            else
                textBox.FontStyle = FontStyles.Normal;

            // The underline choice is also stored on squareMenu.isFontUnderline, alongside the
            // text decoration.
            if (fontPropertyArgs.fontUnderline)
            {
                textBox.TextDecorations.Add(TextDecorations.Underline);
                squareMenu.isFontUnderline = true;
            }
            else
            {
                textBox.TextDecorations.Clear();
                squareMenu.isFontUnderline = false;
            }
            // The box is at least one font size tall and 150 units wide, so an empty box still has
            // a visible area before any text is typed.
            textBox.MinHeight = fontPropertyArgs.fontSize;
            textBox.MinWidth = 150;
            return textBox;
        }

        /// <summary>
        /// Grows the box's minimum size to fit its text. MinWidth is the measured text width plus
        /// 0.7 of the width of a "0" glyph as slack, and MinHeight is the measured text height. For
        /// example, text 120 wide with a "0" 10 wide gives a MinWidth of 127. Empty text is
        /// skipped, so the 150 minimum set in CreateTextBox stays.
        /// </summary>
        void textBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TextBox oTextBoColor = sender as TextBox;
            if (oTextBoColor.Text == null || oTextBoColor.Text == "")
                return;
            Size mysize = Globals.MeasureString("0", oTextBoColor.FontFamily, oTextBoColor.FontStyle, oTextBoColor.FontWeight, oTextBoColor.FontStretch, oTextBoColor.FontSize);
            Size m_textWidth = Globals.MeasureString(oTextBoColor.Text, oTextBoColor.FontFamily, oTextBoColor.FontStyle, oTextBoColor.FontWeight, oTextBoColor.FontStretch, oTextBoColor.FontSize);
            (sender as TextBox).MinWidth = m_textWidth.Width + (mysize.Width * 0.7);
            (sender as TextBox).MinHeight = m_textWidth.Height;
        }
        #endregion
        #region
        /// <summary>
        /// Dispatches an insert-image event by its menu type. A closing event restores the previous
        /// mode, resets the cursor, zooms out and unloads the all-function submenu. Every path that
        /// does not return early ends by applying the menu's current mode to all square menus.
        /// </summary>
        public void InsertImageControl_OnInsertImageChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            InsertImageControlEventArgs insertImageArgs = e as InsertImageControlEventArgs;
            Squaremenu squareMenu = RetrieveSquareMenu((sender as SubMenuBase).Id);
            if (squareMenu == null || squareMenu.squareMenuControl == null)
                return;
            if (insertImageArgs.IsClosing)
            {
                squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode, -1);
                SetCursor(null, squareMenu);
                squareMenu.squareMenuControl.ZoomOut();
                if (squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction] != null)
                    squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                return;
            }
            switch (insertImageArgs.insertImageMenuType)
            {
                // A null path list returns before the mode is applied to the other menus.
                case InsertImageControlEventArgs.InsertImageMenuType.GraphicsFileInsertion:
                    if (insertImageArgs.ImageFilePaths == null)
                        return;
                    string[] fileList = insertImageArgs.ImageFilePaths.ToArray();
                    if (fileList == null)
                        return;
                    InsertImageFile(squareMenu, fileList);
                    break;
                case InsertImageControlEventArgs.InsertImageMenuType.ScreenCapture:
                    ScreenCapture(squareMenu);
                    break;
                case InsertImageControlEventArgs.InsertImageMenuType.InsertCustomImageFiles:
                    if (insertImageArgs.ImageFilePaths == null)
                        return;
                    string[] customFilePath = insertImageArgs.ImageFilePaths.ToArray();
                    if (customFilePath == null)
                        return;
                    InsertImageFile(squareMenu, customFilePath);
                    // For custom image files, the source files are deleted after insertion only
                    // when the registry value DeleteFile under the path given in the args is
                    // exactly "1".
                    if (Globals.GetHKLMRegistryValue(insertImageArgs.CustomInsertImageRegPath, "DeleteFile") == "1")
                    {
                        foreach (string filePath in customFilePath)
                        {
                            Globals.DeleteFile(filePath);
                        }
                    }
                    break;
            }
            SetAllSquaremenuMode(squareMenu.squareMenuControl.Mode, null, false);
        }
        /// <summary>
        /// Inserts each existing file as an image object, cascading their positions, and creates
        /// them all in one CreateImageObjects call. It then selects the last inserted image. A
        /// progress window is shown only when more than one file is given.
        /// </summary>
        private void InsertImageFile(Squaremenu squareMenu, string[] imageFilePath)
        {
            int recordCount = 0;
            ProgressBarHandler progressWindow = null;
            //To display progress bar only when more than one image is inserted
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode || App.AppMode.Normal == ((App)Application.Current).ApplicationMode)
            {
                if (imageFilePath.Length > 1)
                {
                    progressWindow = new ProgressBarHandler(imageFilePath.Length, Left * Globals.GetCurrentScalingFactorForDPI().X,
                        new Size(ActualWidth, ActualHeight));
                }
            }
            else
            {
                if (imageFilePath.Length > 1)
                {
                    progressWindow = new ProgressBarHandler(imageFilePath.Length, PSNoteManager.Margin.Left, new Point(App.WIDEBOARDWIDTH, App.WIDEBOARDHEIGHT));
                }
            }
            try
            {
                double bitmapWidth = 0;
                double bitmapHeight = 0;
                double xPos = 0, yPos = 0;
                bool hasValidImageObject = false;

                BitmapImage image;
                double currentScale = objectCanvas.GetScale();
                double minScaleFactor = Math.Min(multitouchCanvas.GetCurrentScaleFactorX(), multitouchCanvas.GetCurrentScaleFactorY());
                // offset is 32 times the canvas scale at entry. It is fixed here before the loop
                // reuses currentScale for another ratio, and it is used only for the final hit
                // point.
                double offset = currentScale * 32;
                // The first image starts at GetImagePosition(). insertImglocX and insertImglocY
                // are window fields that then move by 32 per image.
                var position = GetImagePosition();
                insertImglocX = position.X + xPos;
                insertImglocY = position.Y + yPos;

                // Images are collected by file path and created together after the loop.
                // Dictionary.Add throws on a repeated path, which the inner catch reports as an
                // invalid file format and then stops the loop.
                var posns = new Dictionary<string, ImageInfoData>();
                // count is passed to CanCreateImageObject and goes up only for files that exist,
                // so missing files do not count toward the image limit.
                int count = 1;
                double bitmapScale = 0;
                foreach (string file in imageFilePath)
                {
                    recordCount++;
                    if (File.Exists(file))
                    {
                        // When the object limit is reached, the images gathered so far are
                        // created, the progress window is closed, the limit message is shown and
                        // the loop stops.
                        if (!drawingCanvas.CanCreateImageObject(count++))
                        {
                            if (posns != null || posns.Count > 0)
                            {
                                objectCanvas.CreateImageObjects(posns, true, true);
                                posns.Clear();
                            }
                            if (progressWindow != null)
                                progressWindow.Close();
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.MaxImageLimitReached, MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)Application.Current).ActiveWindow, -1);
                            break;
                        }
                        if (progressWindow != null)
                            progressWindow.UpdateProgressBarStatus(PenSoft.Properties.Resources.ResourceManager.GetString("IsLoading") + Path.GetFileName(file), recordCount);

                        // The image is first decoded against the visible sheet area, and its scale
                        // is worked out from that decoded size.
                        var visibleSheetSize = GetVisibleSheetSizeArea();
                        image = Globals.GetBitmapImageForFile(file, visibleSheetSize, false);
                        bitmapScale = GetBitmapScaleForInsertImage(image, visibleSheetSize, currentScale);
                        Rect multitouchCanvasSize = multitouchCanvas.GetDraiwngcanvasPosition();
                        if (image != null)
                        {
                            var rect = new Rect(new Point(insertImglocX, insertImglocY), new Size(image.PixelWidth * bitmapScale, image.PixelHeight * bitmapScale));
                            // When the current X plus the image height goes past the drawing
                            // canvas height and earlier placements exist, the image moves to the Y
                            // of the first recorded placement, 32 units right of the last recorded
                            // point on that Y.
                            if (insertImglocX + rect.Height > multitouchCanvasSize.Height && insertImgInfodata.Count != 0)
                            {
                                var imginfo = insertImgInfodata[0];
                                var yValue = insertImgInfodata[0].Y;
                                var predicate = new Predicate<Point>(itm => itm.Y == yValue);
                                var temp = insertImgInfodata.FindLast(predicate);
                                insertImglocX = temp.X + 32;
                                insertImglocY = yValue;
                                rect = new Rect(new Point(insertImglocX, insertImglocY), new Size(image.PixelWidth * bitmapScale, image.PixelHeight * bitmapScale));
                                position = new System.Windows.Point(insertImglocX, insertImglocY);
                            }
                            // Records the placement in insertImgInfodata, which the check above
                            // reads and which is cleared after the loop.
                            insertImgInfodata.Add(position);
                            // The file is decoded again at full size, and pos2 holds its full
                            // pixel size.
                            BitmapImage image1 = Globals.GetBitmapImageForFile(file);
                            var pos2 = new Rect(new Point(), new Size(image1.PixelWidth, image1.PixelHeight));
                            try
                            {
                                // The ratio of decoded width to full width rescales bitmapScale so
                                // that it applies to full-size pixels. For example, an original
                                // 4000 px wide decoded to 1000 px gives 0.25, and a bitmapScale of
                                // 0.5 becomes 0.125. Then 4000 × 0.125 = 500 = 1000 × 0.5, so the
                                // on-canvas width matches rect.
                                currentScale = (double)image.PixelWidth / image1.PixelWidth;
                                bitmapScale = bitmapScale * currentScale;

                                using (new WaitCursor())
                                {
                                    var pos = new ImageInfoData(rect, bitmapScale, bitmapScale, pos2);
                                    if (file != null || pos != null)
                                    {
                                        posns.Add(file, pos);
                                    }
                                    hasValidImageObject = true;
                                }
                                // Each following image is placed 32 units right and 32 units down
                                // from the previous one.
                                insertImglocX += 32;
                                insertImglocY += 32;
                                bitmapWidth = image.PixelWidth;
                                bitmapHeight = image.PixelHeight;
                            }
                            catch (Exception exception)
                            {
                                if (progressWindow != null)
                                    progressWindow.Close();
                                Logger.Exception(exception);
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat + "\r\n",
                                    MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow, -1);
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (progressWindow != null)
                            progressWindow.Close();
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.FileNotExist, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow, -1);
                    }
                }
                // Cleared so the next insertion starts with no recorded positions.
                insertImgInfodata.Clear();


                // The final batch is passed with the limit flag set to the inverse of
                // UnlimitImageSize, while the limit-reached path above always passes true.
                if (posns != null || posns.Count > 0)
                    objectCanvas.CreateImageObjects(posns, true, !App.DefaultSettings.PensoftAppSettings.UnlimitImageSize);
                //for touch selection mode
                if (hasValidImageObject)
                {
                    if (!IsSelectWithFinger())
                    {
                        squareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect, -1);
                        SetCursor(null, squareMenu);
                    }
                    // The hit point backs out of the final 32-unit step and adds half of the last
                    // image's scaled size. At canvas scale 1, with a last image at (100,100),
                    // 200×100 px and scale 1, the fields end at (132,132), giving (132−32+100,
                    // 132−32+50) = (200,150), the image's center.
                    var hitPos = new Point(insertImglocX - offset + bitmapWidth * bitmapScale / 2.0, insertImglocY - offset + bitmapHeight * bitmapScale / 2.0);
                    OperationObjects objects = objectCanvas.GetHitObject(hitPos, hitObjectDiameter);
                    if (objects != null && objects.Count > 0)
                    {
                        OperationObjects operationObjects = new OperationObjects();
                        // Only the last object in the hit list is selected, assigned to hitObjects
                        // before the transform call reads them.
                        operationObjects.Add(objects.Last<ObjectInfoData>());
                        hitObjects = operationObjects;
                        TransformSelectedObject(null, squareMenu.squareMenuControl.DeviceId);
                    }
                    if (squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction] != null)
                        squareMenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                    App.UsageLog.TrackGeneric("\"Insert an image file\" is executed");

                }

            }
            catch (Exception exception)
            {
                if (progressWindow != null)
                    progressWindow.Close();
                Logger.Exception(exception);
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat + "\r\n", MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow, -1);
            }
            finally
            {
                if (progressWindow != null)
                    progressWindow.Close();
            }
        }

        /// <summary>
        /// Starts the external capture tool, then minimizes the whiteboards and, in transparent
        /// mode, this window. generatedCapture is set before launching, even when no tool is found.
        /// </summary>
        private void ScreenCapture(Squaremenu squareMenu)
        {
            string scrcaptoolpath = string.Empty;
            generatedCapture = true;
            scrcaptoolpath = AppDomain.CurrentDomain.BaseDirectory;
            string capLoc = string.Empty;
            // The install folder from the registry is used first. When it is empty, the
            // application directory is used instead.
            capLoc = Globals.GetHKLMRegistryValue(@"Software\SHARP\CaptureTool", "InstallFolder");
            if (string.IsNullOrEmpty(capLoc))
            {
                capLoc = scrcaptoolpath;
            }
            if (!string.IsNullOrEmpty(capLoc))
            {
                capLoc = Path.Combine(capLoc, "TeldeNor.exe");
            }

            try
            {
                // If the executable does not exist, nothing is started and no message is shown.
                if (File.Exists(capLoc))
                {
                    String argumentsToPass = GetScreenCaptureArguments();
                    Process.Start(@capLoc, argumentsToPass);
                    App.UsageLog.TrackGeneric("\"Screen Capture\" is executed");
                    MinimizeWhiteBoards();
                    if (IsTransparent)
                    {
                        this.WindowState = WindowState.Minimized;
                    }
                    // Unless finger selection is active, the menu returns to the mode it had
                    // before capture.
                    if (!IsSelectWithFinger())
                    {
                        squareMenu.squareMenuControl.SetSquareMenuCurrentMode(squareMenu.squareMenuControl.previousMode, -1);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.DefaultErrorMessage + "\r\n", MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow, -1);

            }
        }

        /// <summary>
        /// Builds the capture tool's command line: the screen coordinates of this window's center,
        /// rounded with "F0", and the handle returned by Globals.GetWindowHandle. For example, Left
        /// 100 and Width 800 give a displayX of "500". The method is virtual, so derived windows
        /// can change the arguments.
        /// </summary>
        public virtual string GetScreenCaptureArguments()
        {
            int handle = Globals.GetWindowHandle("SHPenSoftware", "SHWndMessageReceiver");
            String argumentsToPass = String.Format("-D -displayX {0} -displayY {1}  -windowId {2} ", (System.Windows.Window.GetWindow(this).Left + GetWindow(this).Width / 2).ToString("F0"), (System.Windows.Window.GetWindow(this).Top + GetWindow(this).Height / 2).ToString("F0"), handle);
            return argumentsToPass;
        }

        /// <summary>
        /// Works out how much of the scaled drawing canvas lies inside this window by comparing the
        /// multitouch canvas rectangle with the window's actual size. The X scale factor is used
        /// for both dimensions. Later checks overwrite earlier ones, so the last matching condition
        /// wins.
        /// </summary>
        private System.Windows.Size GetVisibleSheetSizeArea()
        {
            var minScaleFactor = multitouchCanvas.GetCurrentScaleFactorX();
            var multiTouchCanvas = multitouchCanvas.GetDraiwngcanvasPosition();
            System.Windows.Size noVisibleSheetSize = new System.Windows.Size(drawingCanvas.ActualWidth * minScaleFactor, drawingCanvas.ActualHeight * minScaleFactor);
            System.Windows.Size noScaleSheetSize = new System.Windows.Size(drawingCanvas.ActualWidth * minScaleFactor, drawingCanvas.ActualHeight * minScaleFactor);
            // A canvas shifted right loses its left offset from the visible width, unless that
            // would go below zero.
            if (multiTouchCanvas.Left > 0)
                noVisibleSheetSize.Width = noScaleSheetSize.Width - multiTouchCanvas.Left < 0 ? noVisibleSheetSize.Width : noScaleSheetSize.Width - multiTouchCanvas.Left;
            // A canvas pushed off the left edge loses the overhanging part.
            if (multiTouchCanvas.Left < 0)
                noVisibleSheetSize.Width = noScaleSheetSize.Width + multiTouchCanvas.Left;
            // Only the right edge is past the window, so its overhang is removed.
            if (multiTouchCanvas.Right > this.ActualWidth && multiTouchCanvas.Left >= 0)
                noVisibleSheetSize.Width = noScaleSheetSize.Width - (Math.Abs(multiTouchCanvas.Right) - this.ActualWidth);

            // Both edges overhang. For a scaled width of 2000, Left −300, Right 1700 and a window
            // 1200 wide, this gives 2000 − (300 + 500) = 1200, the window width.
            if (multiTouchCanvas.Left < 0 && multiTouchCanvas.Right > this.ActualWidth)
                noVisibleSheetSize.Width = noScaleSheetSize.Width - ((Math.Abs(multiTouchCanvas.Left) + (Math.Abs(multiTouchCanvas.Right) - this.ActualWidth)));

            // For a rectangle, Right minus Width equals Left. This adds back the left offset
            // removed above, so a zoomed-out sheet that sits fully inside the window counts its
            // full scaled width.
            if (multiTouchCanvas.Right != multiTouchCanvas.Width && minScaleFactor < 1.0 && multiTouchCanvas.Left >= 0 && multiTouchCanvas.Right <= this.ActualWidth)
                noVisibleSheetSize.Width += Math.Abs(multiTouchCanvas.Right) - Math.Abs(multiTouchCanvas.Width);


            // The height checks repeat the width logic using Top, Bottom and the window's actual
            // height.
            if (multiTouchCanvas.Top > 0)
                noVisibleSheetSize.Height = noScaleSheetSize.Height - multiTouchCanvas.Top < 0 ? noVisibleSheetSize.Height : noScaleSheetSize.Height - multiTouchCanvas.Top;
            if (multiTouchCanvas.Top < 0)
                noVisibleSheetSize.Height = noScaleSheetSize.Height + multiTouchCanvas.Top;
            if (multiTouchCanvas.Bottom > this.ActualHeight && multiTouchCanvas.Top >= 0)
                noVisibleSheetSize.Height = noScaleSheetSize.Height - (Math.Abs(multiTouchCanvas.Bottom) - this.ActualHeight);
            if (multiTouchCanvas.Top < 0 && multiTouchCanvas.Bottom > this.ActualHeight)
                noVisibleSheetSize.Height = noScaleSheetSize.Height - (Math.Abs(multiTouchCanvas.Top) + (Math.Abs(multiTouchCanvas.Bottom) - this.ActualHeight));

            if (multiTouchCanvas.Bottom != multiTouchCanvas.Height && minScaleFactor < 1.0 && multiTouchCanvas.Top >= 0 && multiTouchCanvas.Bottom <= this.ActualHeight)
                noVisibleSheetSize.Height += Math.Abs(multiTouchCanvas.Bottom) - Math.Abs(multiTouchCanvas.Height);

            return noVisibleSheetSize;

        }

        /// <summary>
        /// Returns canvasScale unchanged unless the image is larger than the maximum visible size
        /// in either dimension, or isImageWithNoMargin is set. In that case it returns the fit
        /// scale min(maxWidth/width, maxHeight/height), which does not include canvasScale. For a
        /// 3000×1200 image and a maximum of 1500×900, this is min(0.5, 0.75) = 0.5. A null bitmap
        /// returns canvasScale.
        /// </summary>
        public double GetBitmapScaleForInsertImage(BitmapImage bmp, System.Windows.Size canvasSize, double canvasScale, bool isImageWithNoMargin = false)
        {
            double min = canvasScale;
            if (bmp != null)
            {
                double width = bmp.PixelWidth;
                double height = bmp.PixelHeight;
                System.Windows.Size maxsize = getmaxVisibleSize(canvasSize);
                if ((bmp.PixelWidth > maxsize.Width || bmp.PixelHeight > maxsize.Height) | isImageWithNoMargin)
                {
                    double widthScale = maxsize.Width / bmp.PixelWidth;
                    double heightScale = maxsize.Height / bmp.PixelHeight;
                    min = Math.Min(widthScale, heightScale);
                }
            }

            return min;
        }

        /// <summary>
        /// Converts the visible screen area into unscaled sheet units. It removes a 64-unit margin,
        /// plus the classic menu's width when that style is active, and divides by the X scale
        /// factor. For example, a width of 1600 at scale 0.5 without the classic menu gives (1600 −
        /// 64) × 2 = 3072.
        /// </summary>
        private System.Windows.Size getmaxVisibleSize(System.Windows.Size canvasSize)
        {
            var minScaleFactor = multitouchCanvas.GetCurrentScaleFactorX();
            double Topmargin = 64;
            var maximumSize = new Size(0, 0);
            if (App.DefaultSettings.PensoftAppSettings.MenuStyle == MenuStyle.ClassicMenu)
            {
                maximumSize.Width = (canvasSize.Width - (PSClassicMenuControl.ActualWidth + Topmargin)) * (1 / minScaleFactor);
            }
            else
            {
                maximumSize.Width = (canvasSize.Width - Topmargin) * (1 / minScaleFactor);
            }

            maximumSize.Height = (canvasSize.Height - Topmargin) * (1 / minScaleFactor);
            return maximumSize;
        }

        #endregion
    }
}
