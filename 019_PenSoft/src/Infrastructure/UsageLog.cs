using System;
using System.ComponentModel;
using System.Reflection;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Functions whose use the usage log counts by name.
    /// </summary>
    public enum PensoftFeature
    {
        Pin,
        SheetList,
    }

    /// <summary>
    /// The usage log: which functions are used, written as lines of the trace log when the
    /// LogSaveMode setting is on. Also turns settings values into the words the log uses.
    /// </summary>
    public class UsageLog
    {
        private bool enabled;

        /// <summary>
        /// The square menu the following usage lines are about (the last one to open a function).
        /// </summary>
        public Squaremenu VoidFunc { get; set; }

        public void Initialize()
        {
            enabled = App.DefaultSettings != null && App.DefaultSettings.PensoftAppSettings.LogSaveMode;
        }

        private void Write(string message)
        {
            if (enabled && App.TraceLog != null)
                App.TraceLog.Trace("[Usage] " + message);
        }

        public void TrackGeneric(string message)
        {
            Write(message);
        }

        public void TrackFeature(PensoftFeature feature, string value)
        {
            Write(feature + ": " + value);
        }

        /// <summary>
        /// A function chosen on a square menu (device id tells which pen or menu).
        /// </summary>
        public void TrackSquareMenuUsage(string function, SquareMenuMode mode, Squaremenu squareMenu)
        {
            VoidFunc = squareMenu;
            string device = squareMenu != null && squareMenu.squareMenuControl != null ? squareMenu.squareMenuControl.DeviceId.ToString() : "-";
            Write(string.Format("\"{0}\" is executed ({1}, menu {2})", function, mode, device));
        }

        /// <summary>
        /// The pen a pen menu was closed with.
        /// </summary>
        public void TrackPenSettings(PenSubmenuControlAttributes penAttributes, Squaremenu squareMenu)
        {
            if (penAttributes == null)
                return;
            string device = squareMenu != null && squareMenu.squareMenuControl != null ? squareMenu.squareMenuControl.DeviceId.ToString() : "-";
            Write(string.Format("Pen settings (menu {0}): {1} {2} {3}{4}", device, penAttributes.PenType, penAttributes.PenColor,
                penAttributes.PenThickness, penAttributes.IsPenTranslucent ? " translucent" : string.Empty));
        }

        /// <summary>
        /// The settings as they are after the settings panel was closed.
        /// </summary>
        public void TrackSettings()
        {
            ApplicationSettings settings = App.DefaultSettings.PensoftAppSettings;
            Write("Settings: menu style " + GetDescription(settings.MenuStyle)
                + ", touch pen " + GetDescription(settings.ActivePenMode)
                + ", two-finger " + ConvertBoolToEnableDisable(settings.DualTouch)
                + ", multi-touch " + ConvertBoolToEnableDisable(settings.MultiTouch)
                + ", whiteboard " + ConvertWhiteboardMode(settings.WhiteBoardSize)
                + ", new sheet " + ConvertScreenSize(settings.SheetSettings.SheetDimension)
                + ", import images " + ConvertImportImageStatus(settings.SheetSettings.ImportImages));
        }

        /// <summary>
        /// The Description attribute of an enum value, else its name.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null)
                    return attribute.Description;
            }
            return value.ToString();
        }

        public static string ConvertBoolToEnableDisable(bool value)
        {
            return value ? "Enable" : "Disable";
        }

        public static string ConvertBoolToOnOff(bool value)
        {
            return value ? "ON" : "OFF";
        }

        public static string ConvertBoolToShowHide(bool value)
        {
            return value ? "Show" : "Hide";
        }

        /// <summary>
        /// WhiteBoardSize: "FullScreen", else the window keeps the size it last had.
        /// </summary>
        public static string ConvertWhiteboardMode(string whiteBoardSize)
        {
            return string.Equals(whiteBoardSize, "FullScreen", StringComparison.OrdinalIgnoreCase) ? "Full screen" : "Last state";
        }

        /// <summary>
        /// SheetDimension: "FitDisplay" fits the display, other values name the size.
        /// </summary>
        public static string ConvertScreenSize(string sheetDimension)
        {
            if (string.IsNullOrEmpty(sheetDimension) || string.Equals(sheetDimension, "FitDisplay", StringComparison.OrdinalIgnoreCase))
                return "Fit to display";
            return sheetDimension;
        }

        /// <summary>
        /// ImportImages: "Background" puts images behind the sheet, anything else makes them objects.
        /// </summary>
        public static string ConvertImportImageStatus(string importImages)
        {
            return string.Equals(importImages, "Background", StringComparison.OrdinalIgnoreCase) ? "Background" : "Object";
        }
    }
}
