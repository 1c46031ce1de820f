using System;
using System.Windows.Media;
using System.Xml.Serialization;
using Sharp.RenbeTix.SHPenData.Types;

namespace PenSoft
{
    /// <summary>
    /// The new-sheet, background, import and magnifier settings.
    /// </summary>
    [Serializable]
    public class SheetSettings
    {
        /// <summary>
        /// Background colour of a new sheet (off-white; pure white with CUD).
        /// </summary>
        public Color DefaultBackground { get; set; }

        /// <summary>
        /// Image file used as the background of new sheets; empty for none.
        /// </summary>
        public string DefaultBackgroundImage { get; set; }

        /// <summary>
        /// How the background image is fitted; NONE means no preference.
        /// </summary>
        public FitTypes FileFitType { get; set; }

        /// <summary>
        /// Where imported images go: "Background" or "Object".
        /// </summary>
        public string ImportImages { get; set; }

        /// <summary>
        /// The format "save" writes by default.
        /// </summary>
        public FileTypes FileType { get; set; }

        /// <summary>
        /// The overlay board takes a picture of the desktop as its background.
        /// </summary>
        public bool CaptureDesktopScreen { get; set; }

        /// <summary>
        /// Size of a new sheet: "FitDisplay" or a named size.
        /// </summary>
        public string SheetDimension { get; set; }

        /// <summary>
        /// Magnifier window: "Small", "Medium" or "Large".
        /// </summary>
        public string MagnifierSize { get; set; }

        /// <summary>
        /// Magnification in percent: 200, 300 or 400.
        /// </summary>
        public int MagnifierRatio { get; set; }

        public SheetSettings()
        {
            DefaultBackground = Color.FromRgb(0xFE, 0xFE, 0xFE);
            DefaultBackgroundImage = string.Empty;
            FileFitType = FitTypes.NONE;
            ImportImages = "Object";
            FileType = FileTypes.Swsx;
            CaptureDesktopScreen = true;
            SheetDimension = "FitDisplay";
            MagnifierSize = "Medium";
            MagnifierRatio = 200;
        }

        public SheetSettings(SheetSettings settings)
        {
            DefaultBackground = settings.DefaultBackground;
            DefaultBackgroundImage = settings.DefaultBackgroundImage;
            FileFitType = settings.FileFitType;
            ImportImages = settings.ImportImages;
            FileType = settings.FileType;
            CaptureDesktopScreen = settings.CaptureDesktopScreen;
            SheetDimension = settings.SheetDimension;
            MagnifierSize = settings.MagnifierSize;
            MagnifierRatio = settings.MagnifierRatio;
        }
    }
}
