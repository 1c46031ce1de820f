/*
 * Holds the text tool's font choices and its input limit. The parameterless constructor supplies
 * the defaults, and the copy constructor copies every property, so a new property must be added to
 * both.
 */
using System;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// The text tool's font.
    /// </summary>
    [Serializable]
    public class FontSettings
    {
        public string FontName { get; set; }

        /// <summary>
        /// In WPF pixels (the font menu shows points).
        /// </summary>
        public double FontSize { get; set; }

        public Color FontColor { get; set; }
        public Color FontBackgroundColor { get; set; }
        public bool FontBlock { get; set; }
        public bool FontItalic { get; set; }
        public bool FontUnderline { get; set; }
        public bool FontTransparent { get; set; }
        public double FontOpacity { get; set; }
        public double FontBrightnessSliderValue { get; set; }
        public double BackgroundBrightnessSliderValue { get; set; }

        /// <summary>
        /// Most characters one text box takes.
        /// </summary>
        public int MaximumInputLength { get; set; }

        public FontSettings()
        {
            FontName = "Meiryo UI";
            // The default size is given as 24 points and converted, so the stored value is in
            // pixels.
            FontSize = Globals.PointsToPixels(24);
            FontColor = Colors.Black;
            // FontBlock, FontItalic, FontUnderline and FontTransparent stay false, and both
            // brightness slider values stay 0.
            FontBackgroundColor = Colors.Transparent;
            FontOpacity = 1.0;
            MaximumInputLength = 1000;
        }

        public FontSettings(FontSettings settings)
        {
            FontName = settings.FontName;
            FontSize = settings.FontSize;
            // Color is a value type, so the copy shares no colour object with the source.
            FontColor = settings.FontColor;
            FontBackgroundColor = settings.FontBackgroundColor;
            FontBlock = settings.FontBlock;
            FontItalic = settings.FontItalic;
            FontUnderline = settings.FontUnderline;
            FontTransparent = settings.FontTransparent;
            FontOpacity = settings.FontOpacity;
            FontBrightnessSliderValue = settings.FontBrightnessSliderValue;
            BackgroundBrightnessSliderValue = settings.BackgroundBrightnessSliderValue;
            MaximumInputLength = settings.MaximumInputLength;
        }
    }
}
