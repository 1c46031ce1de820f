/*
 * Holds bindable settings for the buttons of a shape property submenu (shape choice, color,
 * thickness, border line style, line end style) and an event-args type that carries a full set of
 * shape settings. The color, thickness and style holders raise change notifications through the
 * inherited OnPropertyChanged, and only when a new value differs from the stored one, so bound
 * views do not refresh on repeated identical assignments. PropShapePropertyEventArgs starts from
 * fixed defaults, and its copy constructor lets a handler take an independent snapshot of another
 * instance's settings.
 */
using SquareMenu;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PenSoft
{
    /// <summary>
    /// Class representing details of button shown in EditEventButton
    /// </summary>
    public class ShapeMenuButtonProp : ShapesClassProp
    {
        /// <summary>
        /// Shape mode this button stands for; left at the enum's default value when the
        /// parameterless constructor is used.
        /// </summary>
        public ShapePropertySubmenuControl.ShapeModeProp SelShape { get; set; }
        public string SelectedImagePath { get; set; }
        public ShapeMenuButtonProp()
        {

        }
        /// <summary>
        /// Lets a button be created already tied to one shape mode, with no notification since
        /// SelShape is a plain auto-property.
        /// </summary>
        public ShapeMenuButtonProp(ShapePropertySubmenuControl.ShapeModeProp _selectedShape)
        {
            SelShape = _selectedShape;
        }
    }

    /// <summary>
    /// Class representing details about the color change buttons in the ShapePropertySubmenu
    /// </summary>
    public class ShapeColorButtonProp : ShapesClassProp
    {
        public int ShapePropertyType { get; set; }
        private Color colorValue;
        public Color ColorValue
        {
            get
            {
                return colorValue;
            }

            set
            {
                // The equality guard means assigning the same color twice notifies only once.
                if (value != colorValue)
                {
                    colorValue = value;
                    OnPropertyChanged("ColorValue");
                }
            }
        }
        public ShapeColorButtonProp(Color colorValue)
        {
            // Goes through the property setter, so construction raises a "ColorValue" notification
            // unless the given color equals the field's initial default.
            this.ColorValue = colorValue;
        }
        public ShapeColorButtonProp()
        {
        }
    }


    /// <summary>
    /// Class representing details about the thickness change buttons in the ShapePropertySubmenu
    /// </summary>
    public class ShapeThicknessButtonProp : ShapesClassProp
    {
        private double thicknessValue;
        public double ThicknessValue
        {
            get
            {
                return thicknessValue;
            }

            set
            {
                // Comparison is exact on doubles: setting 2 then 2 again notifies once, while 2
                // then 2.0000001 notifies twice.
                if (value != thicknessValue)
                {
                    thicknessValue = value;
                    OnPropertyChanged("ThicknessValue");
                }
            }
        }
        public ShapeThicknessButtonProp(double thicknessValue)
        {
            // Uses the setter, so a notification fires unless the value equals the field's initial
            // 0.
            ThicknessValue = thicknessValue;
        }
        public ShapeThicknessButtonProp()
        {
        }
    }


    /// <summary>
    /// Class representing details about the border line style buttons in the ShapePropertySubmenu
    /// </summary>
    public class BorderLineStyleButtonProp : ShapesClassProp
    {
        private ShapePropertySubmenuControl.ShapeBorderLineStyleProp borderLineStyleValue;
        public ShapePropertySubmenuControl.ShapeBorderLineStyleProp BorderLineStyleValue
        {
            get
            {
                return borderLineStyleValue;
            }

            set
            {
                if (value != borderLineStyleValue)
                {
                    borderLineStyleValue = value;
                    // Raises the notification under the name "BorderLineStyle", which is the
                    // string listeners see.
                    OnPropertyChanged("BorderLineStyle");
                }
            }
        }
        public BorderLineStyleButtonProp(ShapePropertySubmenuControl.ShapeBorderLineStyleProp borderLineStyleValue)
        {
            // Writes the backing field directly, so constructing with a style raises no change
            // notification.
            this.borderLineStyleValue = borderLineStyleValue;
        }
        public BorderLineStyleButtonProp()
        {
        }
    }


    /// <summary>
    /// Class representing details about the line point style buttons in the ShapePropertySubmenu
    /// </summary>
    public class LinePointStyleButtonProp : ShapesClassProp
    {
        public int LinePointPosition { get; set; }
        private ShapePropertySubmenuControl.LinePointStyleProp linePointStyleValue;
        public ShapePropertySubmenuControl.LinePointStyleProp LinePointStyleValue
        {
            get
            {
                return linePointStyleValue;
            }

            set
            {
                if (value != linePointStyleValue)
                {
                    linePointStyleValue = value;
                    OnPropertyChanged("LinePointStyle");
                }
            }
        }
        public LinePointStyleButtonProp(ShapePropertySubmenuControl.LinePointStyleProp linePointStyleValue)
        {
            // Like the border style holder, sets the field directly and skips the change
            // notification during construction.
            this.linePointStyleValue = linePointStyleValue;
        }
        public LinePointStyleButtonProp()
        {
        }
    }

    /// <summary>
    /// Class containing the details of a shape property change to be shared between custom events
    /// </summary>
    public class PropShapePropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public ShapePropertySubmenuControl.ShapeModeProp SelectedShape;
        /// <summary>
        /// Default border thickness used until a thickness button changes it.
        /// </summary>
        public double SelectedThickness = 2;
        public ShapePropertySubmenuControl.ShapeBorderLineStyleProp SelectedBorderLineStyle = ShapePropertySubmenuControl.ShapeBorderLineStyleProp.Solid;
        public ShapePropertySubmenuControl.LinePointStyleProp SelectedLinePointStartStyle = ShapePropertySubmenuControl.LinePointStyleProp.Flat;
        public ShapePropertySubmenuControl.LinePointStyleProp SelectedLinePointEndStyle = ShapePropertySubmenuControl.LinePointStyleProp.Flat;
        /// <summary>
        /// Opaque black border by default; the fill below starts fully transparent, so a new shape
        /// shows only its outline.
        /// </summary>
        public Color SelectedBorderLineColor = Color.FromRgb(0, 0, 0);
        public Color SelectedBackgroundColor = Colors.Transparent;
        public bool ShapeTranslucent;
        public bool isContextMenu;
        public bool visibilityChange;
        public bool isPropertyChange;

        /// <summary>
        /// Every instance reports itself to the base class as a shapes-property event, whichever
        /// constructor is used.
        /// </summary>
        public PropShapePropertyEventArgs() : base(SMSubmenuEventArgsType.ShapesProperty) { }

        /// <summary>
        /// Copies the shape, both colors, thickness, translucency, border and line-end styles and
        /// the visibilityChange and isPropertyChange flags; all are value types, so later edits to
        /// either object do not affect the other.
        /// </summary>
        public PropShapePropertyEventArgs(PropShapePropertyEventArgs shapeEventArgs) : base(SMSubmenuEventArgsType.ShapesProperty)
        {
            this.SelectedShape = shapeEventArgs.SelectedShape;
            this.SelectedBorderLineColor = shapeEventArgs.SelectedBorderLineColor;
            this.SelectedBackgroundColor = shapeEventArgs.SelectedBackgroundColor;
            this.SelectedThickness = shapeEventArgs.SelectedThickness;
            this.ShapeTranslucent = shapeEventArgs.ShapeTranslucent;
            this.SelectedBorderLineStyle = shapeEventArgs.SelectedBorderLineStyle;
            this.SelectedLinePointStartStyle = shapeEventArgs.SelectedLinePointStartStyle;
            this.SelectedLinePointEndStyle = shapeEventArgs.SelectedLinePointEndStyle;
            this.visibilityChange = shapeEventArgs.visibilityChange;
            this.isPropertyChange = shapeEventArgs.isPropertyChange;

        }
    }








}
