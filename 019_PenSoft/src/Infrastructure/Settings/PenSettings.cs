/*
 * Holds the pen settings as XML-serializable objects on three levels. PenSettings is one pen's
 * type, colour, thickness, translucency, smoothing, pressure and colour-picker state.
 * IndividualPenSetting groups three pens with an eraser size, and IndividualPenSettings keeps a
 * list of those. Each level's copy constructor builds new objects for the level below, so a copy
 * can be edited without touching its source. GetDefault fills a list with DeviceCount default
 * entries, while the parameterless constructor of IndividualPenSettings leaves its list empty.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace PenSoft
{
    /// <summary>
    /// The saved attributes of one pen (Pen1 to Pen3, and the pens of each individual setting).
    /// </summary>
    [Serializable]
    public class PenSettings
    {
        [XmlElement("PenType")]
        public PenPropertyEventArgs.PenType PenType { get; set; }

        [XmlElement("PenColor")]
        public Color PenColor { get; set; }

        [XmlElement("PenThickness")]
        public double PenThickness { get; set; }

        [XmlElement("IsPenTranslucent")]
        public bool IsPenTranslucent { get; set; }

        [XmlElement("IsPenSmoothing")]
        public bool IsPenSmoothing { get; set; }

        /// <summary>
        /// Pressure is ignored except for the pressure-sensitive pen and the brush.
        /// </summary>
        [XmlElement("IgnorePressure")]
        public bool IgnorePressure { get; set; }

        /// <summary>
        /// Neither default constructor sets ColorPickerTransform or BrightnessSliderValue, so a
        /// default pen has the point (0,0) and a brightness of 0 until they are assigned.
        /// </summary>
        [XmlElement("ColorPickerTransform")]
        public Point ColorPickerTransform { get; set; }

        [XmlElement("BrightnessSliderValue")]
        public double BrightnessSliderValue { get; set; }

        /// <summary>
        /// For the serializer.
        /// </summary>
        public PenSettings() : this(1, false)
        {
        }

        /// <summary>
        /// The default of pen 1, 2 or 3: black, red and blue normal pens 4 thick (colour-universal-design
        /// tones when cud).
        /// </summary>
        public PenSettings(int penNumber, bool cud)
        {
            // Only the colour depends on penNumber; type, thickness, pressure, translucency and
            // smoothing are the same for every pen number.
            PenType = PenPropertyEventArgs.PenType.Normal;
            PenThickness = 4;
            IgnorePressure = true;
            IsPenTranslucent = false;
            IsPenSmoothing = true;
            // Any number other than 2 or 3 gives black, and cud has no effect on black. For
            // example, (2, true) gives FF4B00, (2, false) gives plain red, and the serializer's
            // (1, false) gives black.
            switch (penNumber)
            {
                case 2:
                    PenColor = cud ? Color.FromRgb(0xFF, 0x4B, 0x00) : Colors.Red;
                    break;
                case 3:
                    PenColor = cud ? Color.FromRgb(0x00, 0x5A, 0xFF) : Colors.Blue;
                    break;
                default:
                    PenColor = Colors.Black;
                    break;
            }
        }

        /// <summary>
        /// Copies all eight properties, which are value types, so the copy shares nothing with its
        /// source; a null argument throws a NullReferenceException.
        /// </summary>
        public PenSettings(PenSettings penSettings)
        {
            PenType = penSettings.PenType;
            PenColor = penSettings.PenColor;
            PenThickness = penSettings.PenThickness;
            IsPenTranslucent = penSettings.IsPenTranslucent;
            IsPenSmoothing = penSettings.IsPenSmoothing;
            IgnorePressure = penSettings.IgnorePressure;
            ColorPickerTransform = penSettings.ColorPickerTransform;
            BrightnessSliderValue = penSettings.BrightnessSliderValue;
        }
    }

    /// <summary>
    /// The pens and eraser of one device (square menu id) when each device has its own.
    /// </summary>
    [Serializable]
    public class IndividualPenSetting
    {
        public PenSettings Pen1 { get; set; }
        public PenSettings Pen2 { get; set; }
        public PenSettings Pen3 { get; set; }
        public double EraserSize { get; set; }

        public IndividualPenSetting()
        {
            // Default pens here always take the non-CUD colours black, red and blue.
            Pen1 = new PenSettings(1, false);
            Pen2 = new PenSettings(2, false);
            Pen3 = new PenSettings(3, false);
            EraserSize = 60;
        }

        public IndividualPenSetting(IndividualPenSetting setting)
        {
            // Each pen goes through the PenSettings copy constructor instead of being copied by
            // reference, so editing the copy's pens leaves the source's pens unchanged.
            Pen1 = new PenSettings(setting.Pen1);
            Pen2 = new PenSettings(setting.Pen2);
            Pen3 = new PenSettings(setting.Pen3);
            EraserSize = setting.EraserSize;
        }
    }

    /// <summary>
    /// One IndividualPenSetting per device id (1 to DeviceCount).
    /// </summary>
    [Serializable]
    public class IndividualPenSettings
    {
        /// <summary>
        /// GetDefault sizes its list with this count; nothing here holds the Setting list to that
        /// length.
        /// </summary>
        public const int DeviceCount = 10;

        [XmlArray("Setting")]
        public System.Collections.Generic.List<IndividualPenSetting> Setting { get; set; }

        public IndividualPenSettings()
        {
            Setting = new System.Collections.Generic.List<IndividualPenSetting>();
        }

        public IndividualPenSettings(IndividualPenSettings settings)
        {
            Setting = new System.Collections.Generic.List<IndividualPenSetting>();
            // A null source or a null list yields an empty list instead of an exception, and each
            // entry is deep-copied.
            if (settings != null && settings.Setting != null)
            {
                foreach (IndividualPenSetting setting in settings.Setting)
                    Setting.Add(new IndividualPenSetting(setting));
            }
        }

        public static System.Collections.Generic.List<IndividualPenSetting> GetDefault()
        {
            var list = new System.Collections.Generic.List<IndividualPenSetting>();
            // With DeviceCount at 10, this returns ten separate default entries, none shared with
            // another.
            for (int i = 0; i < DeviceCount; i++)
                list.Add(new IndividualPenSetting());
            return list;
        }
    }
}
