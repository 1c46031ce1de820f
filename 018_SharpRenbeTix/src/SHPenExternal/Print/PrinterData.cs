/*
 * Carries print settings as public fields, filled in one go by the constructor, which rejects a
 * copy count that is not positive.
 */
using System;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenExternal.Print
{
    public class PrinterData
    {

        #region  Field
        public String PrinterName;
        public Boolean BackgroundColor;
        public PositionTypes PageNumber;
        public PositionTypes Date;
        public int Copies;
        public DuplexTypes Duplex;
        public ColorTypes Color;
        public NUpTypes NUp;
        public Boolean Landscape;
        #endregion


        /// <summary>
        /// A Copies value of 0 or less throws SHPenException with the Parameter error before any
        /// field is assigned. The fields stay public and writable, so later assignments skip this
        /// check.
        /// </summary>
        public PrinterData(String name, Boolean bgColor, PositionTypes pageNum, PositionTypes date, int copies, DuplexTypes duplex, ColorTypes color, NUpTypes nUp, Boolean landscape)
        {
            if (copies <= 0)
                throw new SHPenException(SHPenException.Errors.Parameter);
            PrinterName = name;
            BackgroundColor = bgColor;
            PageNumber = pageNum;
            Date = date;
            Copies = copies;
            Duplex = duplex;
            Color = color;
            NUp = nUp;
            Landscape = landscape;
        }


    }
}
