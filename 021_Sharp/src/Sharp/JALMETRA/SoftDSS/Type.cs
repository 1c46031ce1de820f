/*
 * Defines byte-sized option codes for page processing: compression, rotation, marker colour, shape
 * and crop settings, OCR function combinations and SbC settings. Several enums have alias members
 * (Default, Enable, Rectangle, Disable) that share a value with another member, so turning such a
 * value back into a name may give either member.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sharp.JALMETRA.SoftDSS
{
    public enum CompressionMode : byte
    {
        HighCompression_OFF = 0,
        HighCompression = 1,
        HighCompression_HQ = 2,
        /// <summary>
        /// The values skip 3 and 4, so code must not assume the members form a contiguous range.
        /// </summary>
        HighCompression_Auto = 5,
        HighCompression_HQ_Auto = 6,
        /// <summary>
        /// Default equals HighCompression (1), not the OFF value.
        /// </summary>
        Default = HighCompression
    }

    public enum Rotation : byte
    {
        /// <summary>
        /// There is no zero member, so default(Rotation) is not a named value.
        /// </summary>
        Rotation_Up = 1,
        Rotation_Right = 2,
        Rotation_Down = 3,
        Rotation_Left = 4
    }

    public enum MarkerColor : byte
    {
        All = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Yellow = 4,
        Orange = 5,
        Pink = 6,
        Purple = 7,
        Cyan = 8
    }

    public enum BPSMode : byte
    {
        BPS_OFF = 0,
        BPS = 1,
        Default = BPS_OFF,
    }

    public enum ACSMode : byte
    {
        Auto = 0,
        Text = 1,
        Text_PrintedPhoto = 2,
        PrintedPhoto = 3,
        Text_Photo = 4,
        Photo = 5,
        Map = 6,
        Enable = Auto,
    }

    public enum TranslationMode : byte
    {
        Translation_OFF = 0,
        Translation = 1,
        Search = 2,
        Translation_Search = 3,
        Default = Translation_OFF,
    }

    public enum FunctionMode : byte
    {
        /// <summary>
        /// Read as bits, 8 drops OCR, 4 drops orientation, 2 drops skew and 1 drops crop; e.g. 9 =
        /// 8+1 is Orientation_Skew, and 15 drops everything. Value 16 falls outside this pattern.
        /// </summary>
        OCR_Orientation_Skew_Crop = 0,
        OCR_Orientation_Skew = 1,
        OCR_Orientation_Crop = 2,
        OCR_Orientation = 3,
        OCR_Skew_Crop = 4,
        OCR_Skew = 5,
        OCR_Crop = 6,
        OCR = 7,
        Orientation_Skew_Crop = 8,
        Orientation_Skew = 9,
        Orientation_Crop = 10,
        Orientation = 11,
        Skew_Crop = 12,
        Skew = 13,
        Crop = 14,
        All_Off = 15,
        /// <summary>
        /// Analyzes the page (orientation, skew, attribute) and returns the results without
        /// OCR, crop or other changes.
        /// </summary>
        ImageAnalyzeReturn = 16,
    };

    public enum MarkerShape : byte
    {
        Area = 1,
        Line = 2,
        Area_Line = 3,
        /// <summary>
        /// Rectangle aliases Area (1), and Area_Line (3) is Area | Line.
        /// </summary>
        Rectangle = Area
    };

    public enum MarkerFillColor : byte
    {
        White = 1,
        Black = 2
    };

    public enum MarkerCropMode : byte
    {
        Off = 0,
        Crop_Marker = 1,
        /// <summary>
        /// The values combine bits: 3 is 1|2 and 5 is 1|4. 7 is 1|2|4, so it carries both the multi
        /// and the _2 bits. Fill_OutsideMarker (24) is Fill_Marker (8) plus 16.
        /// </summary>
        MultiCrop_Marker = 3,
        Crop_Marker_2 = 5,
        MultiCrop_Marker_2 = 7,
        Fill_Marker = 8,
        Fill_OutsideMarker = 24,
        Default = Off
    };

    public enum MarkerRemoveTarget : byte
    {
        None = 0,
        Ocr = 1,
        Default = None,
    }

    public enum MarkerOutputMarkerLayer : byte
    {
        Off = 0,
        On = 1,
        Default = Off,
    }

    public enum SbCTarget : byte
    {
        Standard = 0,
        Photo = 1,
        Whiteboard = 2,
        Poster = 3,
        Card = 4,
        Display = 5,
        Projector = 6,
        Book = 7,
    }

    public enum SbCHQLevel : byte
    {
        Low = 0,
        Middle = 1,
        High = 2,
    }

    public enum SbCTextNoiseEnhancement : byte
    {
        Skip = 0,
        HighSpeed = 1,
        /// <summary>
        /// The values jump from 1 to 3, and 2 has no name.
        /// </summary>
        Standard = 3,
    }

    public enum SbCROIPosition : byte
    {
        Auto = 0,
        Manual = 1,
    }

    public enum SbCOutColor : byte
    {
        Auto = 0,
        Color = 1,
        Gray = 2,
        BW = 3,
    }

    public enum ModeMarkerFunc : byte
    {
        Off = 0,
        Crop = 1,
        Remove = 2,
        /// <summary>
        /// Crop_Remove (3) is Crop | Remove.
        /// </summary>
        Crop_Remove = 3,
        Disable = Off,
    }

    public enum ModeSbCFunc : byte
    {
        SbC_Off = 0,
        SbC_Auto = 1,
        SbC_Manual_HQ = 2,
        SbC_Manual_GEOM = 4,
        /// <summary>
        /// SbC_Manual_HQ_GEOM (6) is SbC_Manual_HQ (2) plus SbC_Manual_GEOM (4).
        /// </summary>
        SbC_Manual_HQ_GEOM = 6,
    }
}
