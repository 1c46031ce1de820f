/*
 * Hosts an EraserDRend as a stylus plug-in and shows its live drawing through an InkPresenter that
 * ignores hit tests, so the preview never blocks input. ReCreate swaps in a fresh presenter and
 * renderer, and Dispose detaches them.
 */
using System;
using System.Windows.Controls;
using Sharp.RenbeTix.ElnoVo.Note;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    public class EraserCanvas : UserControl, IDisposable
    {
        public InkPresenter ip;
        public MisaZo.EraserDRend edr;
        private SHDrawingCanvas drawingcanvas;

        // 생성자
        public EraserCanvas(SHDrawingCanvas drawingCanvas)
        {
            this.ip = new InkPresenter();
            this.ip.IsHitTestVisible = false;
            this.Content = ip;

            drawingcanvas = drawingCanvas;

            this.edr = new EraserDRend(drawingcanvas);
            this.ip.AttachVisuals(edr.RootVisual, edr.DrawingAttributes);
            this.StylusPlugIns.Add(edr);

            this.Width = 0;
            this.Height = 0;
        }

        /// <summary>
        /// The old presenter is only hidden, not detached. Unless removeAllStylusPlugIn is set, the
        /// previous renderer stays registered as a plug-in beside the new one.
        /// </summary>
        public void ReCreate(bool removeAllStylusPlugIn = false)
        {
            if (removeAllStylusPlugIn)
            {
                this.StylusPlugIns.Clear();
            }
            this.ip.Opacity = 0;
            this.ip = new InkPresenter();
            this.ip.IsHitTestVisible = false;
            this.Content = ip;
            var newEdr = new EraserDRend(drawingcanvas);
            // Attributes and callback are read from the old renderer before edr is reassigned
            // below.
            newEdr.DrawingAttributes = edr.DrawingAttributes.Clone();
            newEdr.callBack = edr.callBack;
            this.edr = newEdr;
            this.ip.AttachVisuals(edr.RootVisual, edr.DrawingAttributes);
            this.StylusPlugIns.Add(edr);
        }

        public void Dispose()
        {
            // The check on edr makes a second Dispose call do nothing.
            if (edr != null)
            {
                edr.SetEraseBitmapCallBack(null);
                this.StylusPlugIns.Clear();
                ip.DetachVisuals(edr.RootVisual);
                ip = null;
                edr = null;
            }
        }
    }
}
