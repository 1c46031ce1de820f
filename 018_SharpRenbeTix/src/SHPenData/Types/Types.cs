/*
 * Defines shared enums for image import settings and editing operations, plus static converters
 * that turn workspace drawing enums and file paths into data-layer type values. The converters are
 * stateless mappings: each matches the input case by case and falls back to an Unknown, NONE or
 * default member when nothing matches. ToFileTypes gets a file type from the extension of a path.
 * The other converters turn DrawItem and BackGroundImage enum values into the PointStyleTypes,
 * AlignTypes, FigureTypes and FitTypes counterparts used by the data layer.
 */
using System;	
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace;
using DrawItem = Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;
using Sharp.RenbeTix.SHPenUtility;
using System.Windows.Ink;

namespace Sharp.RenbeTix.SHPenData.Types
{
    /// <summary>
    /// Groups two enums for importing images: how an image is laid out, and whether it is pasted as
    /// a background or as an image object.
    /// </summary>
    public class ImportImageXMLTypes
    {
        public enum Align : int
        {
            Full = 0,
            Image = 1,
            Center = 2,
            Tiled = 3,
            Vertical = 4,
            Horizontal = 5,            
        }

        public enum Paste : int
        {
            BackGround = 0,
            ImageObject = 1,
        }
    }

    internal class OperationTypes
    {
        /// <summary>
        /// Each member has an explicit int value, so reordering or inserting members does not
        /// change the number of an existing member.
        /// </summary>
        public enum Operation : int
        {
            None = 0,
            Create = 1,
            Delete = 2,
            Move = 3,
            Rotate = 4,
            Resize = 5,
            Reordering = 6,
            Property = 7,
            Paste = 8,
            Undo = 9,
            Redo = 10,
            CancelGroup = 11,
            Rescale = 12,
            MoveToGroup = 13,
            DeleteFromGroup = 14,
            CreateGroup = 15

        }
    }

    internal class EnumTypes
    {
        /// <summary>
        /// Takes the text after the last backslash as the file name, then the text after its last
        /// dot, and matches it upper-cased; for example "C:\\notes\\a.b.swsx" gives "a.b.swsx",
        /// then "SWSX", then Swsx. With no dot, LastIndexOf returns -1, so the whole file name is
        /// matched, and a bare name "pdf" gives Pdf.
        /// </summary>
        public static FileTypes ToFileTypes(string strFilePath)
        {
            string strFileName = strFilePath.Substring(strFilePath.LastIndexOf('\\') + 1);
            int iPoint = strFileName.LastIndexOf('.');

            switch(strFileName.Substring(iPoint+1).ToUpper())
            {
                case "SWS":
                    return FileTypes.Sws;
                case "PDF":
                    return FileTypes.Pdf;
                case "BMP":
                    return FileTypes.Bmp;
                case "JPEG":
                // Both spellings of the JPEG extension map to the same type, and so do TIF and
                // TIFF below.
                case "JPG":
                    return FileTypes.Jpeg;
                case "PNG":
                    return FileTypes.Png;
                case "TIF":
                case "TIFF":
                    return FileTypes.Tiff;
                case "SWSX":
                    return FileTypes.Swsx;
                default:
                    return FileTypes.Unknown;
            }
        }

        /// <summary>
        /// Maps each point style by name, one to one; any value without a case returns
        /// PointStyleTypes.Unknown.
        /// </summary>
        public static PointStyleTypes ConvertPointStyle(DrawItem.DrawingPointStyle style)
        {
            switch(style)
            {
                case DrawItem.DrawingPointStyle.Arrow1:
                    return PointStyleTypes.Arrow1;
                case DrawItem.DrawingPointStyle.Arrow2:
                    return PointStyleTypes.Arrow2;
                case DrawItem.DrawingPointStyle.Circle:
                    return PointStyleTypes.Circle;
                case DrawItem.DrawingPointStyle.Flat:
                    return PointStyleTypes.Flat;
                case DrawItem.DrawingPointStyle.Rhombus:
                    return PointStyleTypes.Rhombus;
                case DrawItem.DrawingPointStyle.Square:
                    return PointStyleTypes.Square;
            }
            return PointStyleTypes.Unknown;
        }

        public static AlignTypes ConvertAlignType(DrawItem.DrawTextAlign swsType)
        {
            // Horizontal is the fallback, so any value other than Horizontal or Vertical comes
            // back as Horizontal and not as an unknown marker.
            AlignTypes type = AlignTypes.Horizontal;

            switch (swsType)
            {
                case DrawItem.DrawTextAlign.Horizontal:
                    return AlignTypes.Horizontal;
                case DrawItem.DrawTextAlign.Vertical:
                    return AlignTypes.Vertical;
            }

            return type;
        }

        /// <summary>
        /// The names differ in two places: Triangle maps to Triangle1 and RoundSquare to
        /// RoundedRectangle; any unmatched subtype gives FigureTypes.Unknown.
        /// </summary>
        public static FigureTypes ConvertFigureType(DrawItem.DrawingSubType type)
        {
            switch (type)
            {
                case DrawItem.DrawingSubType.Circle:
                    return FigureTypes.Circle;
                case DrawItem.DrawingSubType.Square:
                    return FigureTypes.Square;
                case DrawItem.DrawingSubType.Triangle:
                    return FigureTypes.Triangle1;
                case DrawItem.DrawingSubType.Triangle2:
                    return FigureTypes.Triangle2;
                case DrawItem.DrawingSubType.Rhombus:
                    return FigureTypes.Rhombus;
                case DrawItem.DrawingSubType.Trapezoid:
                    return FigureTypes.Trapezoid;
                case DrawItem.DrawingSubType.Parallelogram:
                    return FigureTypes.Parallelogram;
                case DrawItem.DrawingSubType.RoundSquare:
                    return FigureTypes.RoundedRectangle;
            }
            return FigureTypes.Unknown;
        }

        /// <summary>
        /// Any fit type other than Arrange, Center or FitSheet gives FitTypes.NONE.
        /// </summary>
        public static FitTypes ConvertFitType(BackGroundImage.FitType type)
        {
            switch (type)
            {
                case BackGroundImage.FitType.Arrange:
                    return FitTypes.Arrange;
                case BackGroundImage.FitType.Center:
                    return FitTypes.Center;
                case BackGroundImage.FitType.FitSheet:
                    return FitTypes.FitSheet;
            }
            return FitTypes.NONE;
        }
    }

}
