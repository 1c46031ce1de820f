/*
 * Carries every sheet layout change in one argument type. sheetpropertytype says which change
 * happened, and the matching fields hold its values: background color, fit type, image, sheet
 * size, grid interval and dash, page offset, and selection control size. Both constructors tag the
 * event as LAYOUTSIZE. The copy constructor lets a sender pass on a snapshot of an existing event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;
using Sharp.RenbeTix.SHPenData.Types;

namespace PenSoft
{
    #region SheetPropertyEventArgs
    public class SheetPropertyEventArgs:BaseSMSubmenuPropertyChangedEventArgs
    {
        public enum SheetPropertyType
        {
            SheetBgColor,
            SheetBgImage,
            SheetSize,
            SheetBgGrid,
            Close,
            SheetPropWinDragStarted,
            SheetPropWinDragCompleted,
            None
        }

        public BitmapImage SheetBgImage;
        public System.Windows.Size NewSheetSize;
        public int SelectedBgGridInterval;
        /// <summary>
        /// Starts as an empty list, never null, so readers can enumerate it even when no grid was
        /// chosen.
        /// </summary>
        public List<double> SelectedBgGridDash = new List<double>();
        public Point PageOffset ;

        public SheetPropertyType sheetpropertytype;
        public Color BackgroundSelectedColor;
        public FitTypes BackgroundSelectedImage;
        public double SelectionControlHeight { get; set; }
        public double SelectionControlWidth { get; set; }

        public SheetPropertyEventArgs():base(SMSubmenuEventArgsType.LAYOUTSIZE)
        {
            // Starts at the top-left origin; the other fields keep their type defaults.
            this.PageOffset = new Point(0, 0);
        }

        /// <summary>
        ///SheetPropertyEventArgs Get values from SheetPropertyEventArgs 
        /// </summary>
        public SheetPropertyEventArgs(SheetPropertyEventArgs sheetpropertyEventArgs):base(SMSubmenuEventArgsType.LAYOUTSIZE)
        {
            this.BackgroundSelectedColor = sheetpropertyEventArgs.BackgroundSelectedColor;
            this.BackgroundSelectedImage = sheetpropertyEventArgs.BackgroundSelectedImage;
            this.sheetpropertytype = sheetpropertyEventArgs.sheetpropertytype;
            this.SelectionControlHeight = sheetpropertyEventArgs.SelectionControlHeight;
            this.SelectionControlWidth = sheetpropertyEventArgs.SelectionControlWidth;
            this.SelectedBgGridInterval = sheetpropertyEventArgs.SelectedBgGridInterval;
            // The dash list is assigned, not copied, so the copy and the source share one list,
            // and a change to either shows in both.
            this.SelectedBgGridDash = sheetpropertyEventArgs.SelectedBgGridDash;
            this.SheetBgImage = sheetpropertyEventArgs.SheetBgImage;
            // IsClosing comes from the base type and is copied too, so a closing event is still a
            // closing event when passed on.
            this.IsClosing = sheetpropertyEventArgs.IsClosing;
            this.NewSheetSize = sheetpropertyEventArgs.NewSheetSize;
            this.PageOffset = sheetpropertyEventArgs.PageOffset;
        }
    }
    #endregion    
}
