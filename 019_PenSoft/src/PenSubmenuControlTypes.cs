using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Sent by the pen submenu when the user changes the pen type, colour, thickness,
    /// translucency or smoothing, and when the submenu closes.
    /// </summary>
    public class PenPropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        public enum PenType
        {
            Normal,
            PressureSensitive,
            Brush,
            Marker,
            Figure,
            StickyNote,
        }

        public PenSubmenuControlAttributes PenAttributes = new PenSubmenuControlAttributes();

        public PenPropertyEventArgs() : base(SMSubmenuEventArgsType.PropertyChange)
        {
        }
    }

    /// <summary>
    /// The attributes of one pen as the pen submenu shows and changes them.
    /// </summary>
    public class PenSubmenuControlAttributes : ICloneable
    {
        public PenPropertyEventArgs.PenType PenType { get; set; }
        public Color PenColor { get; set; } = Colors.Black;
        public double PenThickness { get; set; } = 2;
        public bool IsPenTranslucent { get; set; }
        public bool IsPenSmoothing { get; set; }
        public bool IgnorePressure { get; set; } = true;
        public string PenTitle { get; set; }
        public string PenImage { get; set; }
        public Point ColorPickerTransform { get; set; }
        public double BrightnessSliderValue { get; set; }

        public PenSubmenuControlAttributes()
        {
        }

        /// <summary>
        /// Takes the stored settings of one pen; pressure counts only for the pressure-sensitive
        /// pen and the brush.
        /// </summary>
        public PenSubmenuControlAttributes(PenSettings penSettings)
        {
            PenType = penSettings.PenType;
            PenColor = penSettings.PenColor;
            PenThickness = penSettings.PenThickness;
            IsPenTranslucent = penSettings.IsPenTranslucent;
            IsPenSmoothing = penSettings.IsPenSmoothing;
            ColorPickerTransform = penSettings.ColorPickerTransform;
            BrightnessSliderValue = penSettings.BrightnessSliderValue;
            IgnorePressure = !(PenType == PenPropertyEventArgs.PenType.PressureSensitive || PenType == PenPropertyEventArgs.PenType.Brush);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Base of the items listed by the pen submenus: a caption and two images.
    /// </summary>
    public class PenMenuItemBase : INotifyPropertyChanged
    {
        private string text;

        public string Text
        {
            get { return text; }
            set
            {
                if (value != text)
                {
                    text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        public string ImagePath { get; set; }

        public string SelectedImagePath { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One pen type in the pen submenu; it carries the translucency and smoothing the type uses.
    /// </summary>
    public class PenTypeButton : PenMenuItemBase
    {
        public PenPropertyEventArgs.PenType SelectedPen { get; set; }
        public BitmapImage DefaultBackgroundImage { get; set; }
        public bool IsTranslucent { get; set; }
        public bool IsSmoothing { get; set; }
    }

    /// <summary>
    /// One colour in the pen submenu; the custom colour item changes its value in place.
    /// </summary>
    public class PenColorButton : PenMenuItemBase
    {
        private Color colorValue;

        public Color ColorValue
        {
            get { return colorValue; }
            set
            {
                if (value != colorValue)
                {
                    colorValue = value;
                    OnPropertyChanged("ColorValue");
                }
            }
        }
    }

    /// <summary>
    /// One preset thickness in the pen submenu.
    /// </summary>
    public class PenThicknessButton : PenMenuItemBase
    {
        public double PenThickness { get; set; }
    }
}
