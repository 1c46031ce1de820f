using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// This class holds the Pen attributes
    /// </summary>
    public class SHPenAttributes
    {
        /// <summary>
        /// gets the PenColor object 
        /// </summary>
        public System.Windows.Media.Color PenColor { get; set; }

        /// <summary>
        /// Gets the Pen thickness
        /// </summary>
        public double PenThickness { get; set; }

        /// <summary>
        /// gets whether the pen is translucent
        /// </summary>
        public bool IsPenTranslucent { get; set; }

        /// <summary>
        /// Gets if the pen is smoothing.
        /// </summary>
        public bool IsPenSmoothing { get; set; }

        /// <summary>
        /// Gets if the pen type has ignore pressure set.
        /// </summary>
        public bool IgnorePressure { get; set; }

        /// <summary>
        /// Gets the pen title
        /// </summary>
        public String PenTitle { get; set; }

        /// <summary>
        /// This variable represents the x and y values of the 
        /// color selected by user from the color picker.
        /// </summary>
        public Point ColorPickerTransform { get; set; }

        /// <summary>
        /// This variable represents the value of the 
        /// "brightness" slider available in the 
        /// color picker UI.
        /// </summary>
        public Double BrightnessSliderValue { get; set; }

        /// <summary>
        /// Gets the pen Alpha value.
        /// </summary>
        public Byte AlphaValue { get; set; }

        /// <summary>
        /// Gets the pen type
        /// </summary>
        public PenType Pentype { get; set; }

        /// <summary>
        /// Defaults match a new pen's drawing attributes: black, 4 units, pressure ignored; alpha
        /// stays 0 until a colour is set through the pen.
        /// </summary>
        public SHPenAttributes()
        {
            this.PenColor = System.Windows.Media.Colors.Black;
            this.PenThickness = 4;
            this.IgnorePressure = true;
        }

    }
}
