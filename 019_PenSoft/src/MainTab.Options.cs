using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sharp.RenbeTix.SHPenData.Types;

namespace PenSoft
{
    /// <summary>
    /// The option buttons of the tabs. Each is hooked on the Preview press of mouse, stylus and
    /// touch, so each handler checks its sender itself and writes the sender's Tag, the value the
    /// button stands for, into currentSettings; pen mode, menu style and menu size go through the
    /// post-apply settings and the restart, as LanguageChanged does.
    /// </summary>
    public partial class MainTab : UserControl
    {
        private static string ChosenTag(object sender)
        {
            (sender as RadioButton).IsChecked = true;
            return ((FrameworkElement)sender).Tag.ToString();
        }

        private static bool ChosenOn(object sender)
        {
            string tag = ChosenTag(sender);
            return tag == "On" || tag == "Enable";
        }

        /// <summary>
        /// The menu style is applied when the settings are saved (SaveAndExitSettings copies it from
        /// the post-apply settings), without a restart.
        /// </summary>
        private void MenuTypeChanged(object sender, InputEventArgs e)
        {
            ((App)Application.Current).postApplySettings.MenuStyle = (MenuStyle)Enum.Parse(typeof(MenuStyle), ChosenTag(sender));
        }

        /// <summary>
        /// The menu size of a 4K display takes effect after a restart; the post-apply settings keep
        /// the size in use, which RestoreSettingsToDefault compares with too.
        /// </summary>
        private void MenuSizeChanged(object sender, InputEventArgs e)
        {
            MenuSize4K menuSize = (MenuSize4K)Enum.Parse(typeof(MenuSize4K), ChosenTag(sender));
            currentSettings.PensoftAppSettings.MenuSize4K = menuSize;
            if (menuSize != ((App)Application.Current).postApplySettings.Menusize4K)
            {
                IsActiveModeChanged = true;
            }
        }

        private void IconSizeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.IconSize = ChosenTag(sender);
        }

        /// <summary>
        /// The pen mode takes effect after a restart: it waits in the post-apply settings, and
        /// SaveTouchPenModeSettingsBeforeRestart writes it into the settings.
        /// </summary>
        private void TouchPenTypeChanged(object sender, InputEventArgs e)
        {
            (sender as RadioButton).IsChecked = true;
            UseActivePen touchPenMode = (UseActivePen)((FrameworkElement)sender).Tag;
            ((App)Application.Current).postApplySettings.TouchPenMode = touchPenMode;
            ((App)Application.Current).postApplySettings.IsNeededSaveTouchPenMode = true;
            if (touchPenMode != App.DefaultSettings.PensoftAppSettings.ActivePenMode)
            {
                IsActiveModeChanged = true;
            }
        }

        private void DualTouchEnabledChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.DualTouch = ChosenOn(sender);
        }

        private void MultiTouchEnableChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.MultiTouch = ChosenOn(sender);
        }

        /// <summary>
        /// AutoPenEraserMode is not written to the file; OriginalAutoPenEraser carries it there.
        /// </summary>
        private void AutoPenEraserModeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.AutoPenEraserMode = currentSettings.PensoftAppSettings.OriginalAutoPenEraser = ChosenOn(sender);
        }

        /// <summary>
        /// As InitialPenSetting's tool buttons: the press is marked handled so the button does not
        /// take it; the release handlers open the submenu.
        /// </summary>
        private void Common_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void Common_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The pen submenus open at the button's X and a fixed Y of 15, as the text and shape
        /// submenus do. A mouse event promoted from a pen tap is left to the stylus handler.
        /// </summary>
        private void OpenPenSubmenu(object sender, InputEventArgs e, Action<Point> loadPen)
        {
            if (e is MouseEventArgs mouse && mouse.StylusDevice != null)
            {
                return;
            }
            loadPen(new Point(GetLocationToDispalySubmenu(sender).X, 15d));
            e.Handled = true;
        }

        private void Pen1Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenPenSubmenu(sender, e, LoadPen1);
        }

        private void Pen1Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            OpenPenSubmenu(sender, e, LoadPen1);
        }

        /// <summary>
        /// A touch is also raised as stylus input, which opens the submenu; as in InitialPenSetting
        /// nothing more is done for the touch itself.
        /// </summary>
        private void Pen1Btn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        private void Pen2Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenPenSubmenu(sender, e, LoadPen2);
        }

        private void Pen2Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            OpenPenSubmenu(sender, e, LoadPen2);
        }

        private void Pen2Btn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        private void Pen3Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenPenSubmenu(sender, e, LoadPen3);
        }

        private void Pen3Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            OpenPenSubmenu(sender, e, LoadPen3);
        }

        private void Pen3Btn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        private void DefaultDisplayStyleChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.WhiteBoardSize = ChosenTag(sender);
        }

        private void MaxBaordsChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.MaxWhiteBoards = Convert.ToInt32(ChosenTag(sender));
        }

        private void DisplayBoardTypeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.DisplayBoardType = (EnumDisplayBoardType)Enum.Parse(typeof(EnumDisplayBoardType), ChosenTag(sender));
        }

        private void OnOverlayModeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.MoveOverlayBoardToFront = ChosenOn(sender);
        }

        private void OnWhiteboardChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.AlwaysBackground = ChosenOn(sender);
        }

        private void MinimizedWindowOnDesktopChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.ShowMinimizedWindowOnDesktop = ChosenOn(sender);
        }

        private void ShowOnScreenKeyboardChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.ShowOnScreenKeyboard = ChosenOn(sender);
        }

        private void ShowMouseCursorChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.MouseCursor = ChosenOn(sender);
        }

        private void ShowGridLinesChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.ShowGridLines = ChosenOn(sender);
        }

        /// <summary>
        /// "FitDisplay", "OneHPDisplay" or "PreviousDisplayState", the names SheetExpensionPercentage
        /// reads.
        /// </summary>
        private void SheetExpansionChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetExpansionPercentage = ChosenTag(sender);
        }

        private void MagnifierSizeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetSettings.MagnifierSize = ChosenTag(sender);
        }

        private void MagniferRatioChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetSettings.MagnifierRatio = Convert.ToInt32(ChosenTag(sender));
        }

        /// <summary>
        /// "ScreenSize", "HD" or "FullHD", the names the board reads when it sizes a new sheet.
        /// </summary>
        private void DefaultScreenSizeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetSettings.SheetDimension = ChosenTag(sender);
        }

        private void CapturedDesktopScreenToNextPageChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetSettings.CaptureDesktopScreen = ChosenOn(sender);
        }

        private void FileTypeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetSettings.FileType = (FileTypes)Enum.Parse(typeof(FileTypes), ChosenTag(sender));
        }

        /// <summary>
        /// "Background", "WithNoMargin" or "WithMargin", the names the image import reads.
        /// </summary>
        private void ImportImageTypeChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.SheetSettings.ImportImages = ChosenTag(sender);
        }

        /// <summary>
        /// The Data Cabinet Online sign-in button is usable only while the service is in use.
        /// </summary>
        private void UseDataCabinetOnlineChanged(object sender, InputEventArgs e)
        {
            currentSettings.PensoftAppSettings.UseDataCabinetOnline = ChosenOn(sender);
            btnDCOSettings.IsEnabled = currentSettings.PensoftAppSettings.UseDataCabinetOnline;
        }
    }
}
