/*
 * Chooses a pen id for a stylus event and records it on the drawing canvas through AddNewPenID
 * before returning it. The base class returns its stored id unchanged, while the device-specific
 * subclasses first set the id from pen state or from a constant.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using Sharp.RenbeTix.ElnoVo.MisaZo;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    public class GeneratePenID
    {
        protected int penID;

        protected SHDrawingCanvas shdrawingCanvas;

        public GeneratePenID(SHDrawingCanvas drawCanvas)
        {
            this.shdrawingCanvas = drawCanvas;
        }

        /// <summary>
        /// The base never assigns penID, so it returns 0 unless a subclass has set it earlier.
        /// </summary>
        public virtual int GetPenID(StylusEventArgs stylusEvntArgs)
        {
            this.shdrawingCanvas.AddNewPenID(this.penID);
            return (penID);
        }
    }

    public class GeneratePenIDForBigpad2 : GeneratePenID
    {
        public GeneratePenIDForBigpad2(SHDrawingCanvas drawingCnvs)
            : base(drawingCnvs)
        {
        }

        public override int GetPenID(StylusEventArgs e)
        {
            // Later checks override earlier ones: in pen digitizer mode the pressure-derived or
            // BigPad1 id is replaced by 11, and finger or other input sets 0, which wins over
            // both.
            if (this.shdrawingCanvas.inputdynamicRenderer.IsBigPad2PenOn == true)
                this.penID = Globals.GetPenIdinPressureFactor(e.GetStylusPoints(this.shdrawingCanvas)[0].PressureFactor);
            else
                this.penID = MisaZo.InputRenderer.IsBigPad1PenDrawing;

            if (this.shdrawingCanvas.inputdynamicRenderer.IsBigPad2PenOn == true && MisaZo.InputRenderer.IsPenDigitizerMode == true && this.shdrawingCanvas.inputdynamicRenderer.IsPenDigitizer == true)
                this.penID = 11;

            if (this.shdrawingCanvas.GetIsFingerOrOther() == true)
                this.penID = 0;

            this.shdrawingCanvas.AddNewPenID(this.penID);

            return penID;
        }
    }

    public class GeneratePenIDForBigPad1 : GeneratePenID
    {
        /// <summary>
        /// Fixed id returned for every event, whatever the stylus arguments.
        /// </summary>
        const int BIGPAD1_PENID = 1;
        public GeneratePenIDForBigPad1(SHDrawingCanvas drawingCnvs)
            : base(drawingCnvs)
        {
        }

        public override int GetPenID(StylusEventArgs stylusEvntArgs)
        {
            this.penID = BIGPAD1_PENID;
            this.shdrawingCanvas.AddNewPenID(this.penID);
            return this.penID;
        }
    }
}
