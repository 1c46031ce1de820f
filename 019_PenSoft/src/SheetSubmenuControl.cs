/*
 * Defines the data items behind the sheet property buttons: one for a background color, one for an
 * image fit type, and one for a grid dash pattern with its interval. Each records in SheetProperty
 * which SheetPropertyType it stands for, and all three derive from SheetPropertyClassBase.
 */
using Sharp.RenbeTix.SHPenData.Types;
using System.Collections.Generic;
using System.Windows.Media;
namespace PenSoft
{
    public class SheetBgColorButton : SheetPropertyClassBase
    {
        private System.Windows.Media.Color colorValue;
        public SheetPropertyEventArgs.SheetPropertyType SheetProperty { get; set; }
        public Color ColorValue
        {
            get
            {
                return colorValue;
            }
            set
            {
                // Notifies only on a real change, so setting the same color again raises no
                // PropertyChanged.
                if (value != colorValue)
                {
                    colorValue = value;
                    OnPropertyChanged("ColorValue");
                }
            }
        }
        public SheetBgColorButton(Color colorValue)
        {
            // Goes through the property setter, so the change check and notification apply here as
            // well.
            ColorValue = colorValue;
        }
        public SheetBgColorButton()
        { }
    }
    public class SheetBgImageButton : SheetPropertyClassBase
    {
        public FitTypes selecedFitType;
        public SheetPropertyEventArgs.SheetPropertyType SheetProperty { get; set; }
        public SheetBgImageButton()
        {
        }

        public SheetBgImageButton(FitTypes _selectedFitType)
        {
            selecedFitType = _selectedFitType;
        }
	}
    public class SheetBgGridButton : SheetPropertyClassBase
    {
        /// <summary>
        /// Starts empty, never null, so dash lengths can be added without creating a list first.
        /// </summary>
        public List<double> BgGridDash = new List<double>();
        public int BgGridInterval;
        public SheetPropertyEventArgs.SheetPropertyType SheetProperty { get; set; }
        public SheetBgGridButton()
        {
        }
	}
}
