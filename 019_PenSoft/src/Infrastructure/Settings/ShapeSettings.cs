/*
 * Stores the shape tool's chosen shape, border and line-end styles, colours, thickness and
 * translucency as a serializable object with default and copy constructors.
 */
using System;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// The shape tool's shape, line and fill.
    /// </summary>
    [Serializable]
    public class ShapeSettings
    {
        public ShapeSubmenuControl.ShapeMode SelectedShape { get; set; }
        public ShapeSubmenuControl.ShapeBorderLineStyle SelectedBorderLineStyle { get; set; }
        public ShapeSubmenuControl.LinePointStyle SelectedLinePointStartStyle { get; set; }
        public ShapeSubmenuControl.LinePointStyle SelectedLinePointEndStyle { get; set; }
        public Color SelectedBorderLineColor { get; set; }
        public Color SelectedBackgroundColor { get; set; }
        public double SelectedThickness { get; set; }
        public bool ShapeTranslucent { get; set; }

        /// <summary>
        /// The shape, style and translucency properties stay at their enums' zero values and false.
        /// Only the colours and thickness get explicit defaults: a black border, a transparent
        /// fill, and thickness 4.
        /// </summary>
        public ShapeSettings()
        {
            SelectedBorderLineColor = Colors.Black;
            SelectedBackgroundColor = Colors.Transparent;
            SelectedThickness = 4;
        }

        /// <summary>
        /// Copies each property by value; all are value types, so the copy shares nothing with its
        /// source, and a null argument throws.
        /// </summary>
        public ShapeSettings(ShapeSettings settings)
        {
            SelectedShape = settings.SelectedShape;
            SelectedBorderLineStyle = settings.SelectedBorderLineStyle;
            SelectedLinePointStartStyle = settings.SelectedLinePointStartStyle;
            SelectedLinePointEndStyle = settings.SelectedLinePointEndStyle;
            SelectedBorderLineColor = settings.SelectedBorderLineColor;
            SelectedBackgroundColor = settings.SelectedBackgroundColor;
            SelectedThickness = settings.SelectedThickness;
            ShapeTranslucent = settings.ShapeTranslucent;
        }
    }
}
