/*
 * Draws a rectangular eraser preview on the stylus rendering thread while a stroke moves. Each
 * OnDraw first repaints the area under the previous eraser position with a crop of the bitmap
 * supplied by callBack. It then draws a white outlined box at the new point, sized from the
 * canvas's area eraser width and height. PreviousPoint carries the last position between calls.
 * The Call methods reset it to a far-off value on stylus down, up and confirmed leave, so the
 * first draw of a stroke skips the repaint.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo.Note;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    public class EraserDRend : DynamicRenderer
    {
        // 주석: 델리게이트 직접 선언 (GetEraseBitmapCallBack)
        public delegate BitmapSource GetEraseBitmapCallBack();

        /// <summary>
        /// Supplies the bitmap used to repaint old positions; if it is null or returns null, OnDraw
        /// draws nothing.
        /// </summary>
        public GetEraseBitmapCallBack callBack;

        /// <summary>
        /// Reset value for PreviousPoint. It lies below ERASERLEFTMOST, which marks that there is
        /// no previous position.
        /// </summary>
        private const double SMALLNUMBER = -10000;
        private const int ERASERLEFTMOST = -4000;

        private SHDrawingCanvas drawingCanvas;
        private Point PreviousPoint;

        public void SetEraseBitmapCallBack(GetEraseBitmapCallBack cb)
        {
            callBack = cb;
        }

        private int EraserTimer = 20;
        private double EraserDistanceRatio = 1;
        private int penwidth = 1;

        public EraserDRend(SHDrawingCanvas canvas)
        {
            this.drawingCanvas = canvas;
            this.DrawingAttributes.StylusTip = System.Windows.Ink.StylusTip.Rectangle;
        }

        public void CallOnStylusDown(RawStylusInput rawStylusInput)
        {
            try
            {
                this.PreviousPoint = new Point(SMALLNUMBER, SMALLNUMBER);
                base.OnStylusDown(rawStylusInput);
            }
            catch
            {
            }
        }

        public void CallOnStylusMove(RawStylusInput rawStylusInput)
        {
            // Asks for a processed notification on the application thread, with the input itself
            // as the callback data.
            rawStylusInput.NotifyWhenProcessed(rawStylusInput);
            base.OnStylusMove(rawStylusInput);
        }

        public void CallOnStylusUp(RawStylusInput rawStylusInput)
        {
            base.OnStylusUp(rawStylusInput);
            this.PreviousPoint.X = SMALLNUMBER;
            this.PreviousPoint.Y = SMALLNUMBER;
        }

        public void CallOnStylusLeave(RawStylusInput rawStylusInput, bool confirmed)
        {
            if (confirmed)
            {
                base.OnStylusLeave(rawStylusInput, confirmed);
                this.PreviousPoint.X = SMALLNUMBER;
                this.PreviousPoint.Y = SMALLNUMBER;
            }
        }

        public double CalcDistance(Point prev, Point current)
        {
            return Math.Sqrt(Math.Pow(prev.X - current.X, 2) + Math.Pow(prev.Y - current.Y, 2));
        }

        protected override void OnDraw(DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
        {
            bool areaEraserFlag = this.drawingCanvas.AreaEraserFlag == 1;
            int width = this.drawingCanvas.AreaEraserWidth;
            int height = this.drawingCanvas.AreaEraserHeight;
            if (width == 0 || height == 0)
            {
                return;
            }
            // A move of under one pixel on both axes from the last drawn point draws nothing.
            if (Math.Abs(stylusPoints[0].X - PreviousPoint.X) < 1 && Math.Abs(stylusPoints[0].Y - PreviousPoint.Y) < 1)
            {
                return;
            }
            Pen pen = new Pen(new SolidColorBrush(Colors.Black), penwidth);
            BitmapSource bitmapSource = null;

            if (callBack != null)
            {
                bitmapSource = callBack();
            }                

            if (bitmapSource == null)
            {
                return;
            }
            // Repaints the previous box, clipped to the bitmap. With width 40, height 30, previous
            // point (10,100) and a 1920x1080 bitmap, X is -10 and Y is 85, so the crop is
            // (0,85,30,30).
            if ((int)PreviousPoint.X > ERASERLEFTMOST)
            {
                int X = (int)PreviousPoint.X - width / 2;
                int Y = (int)PreviousPoint.Y - height / 2;
                int newX = Math.Max(X, 0);
                int newY = Math.Max(Y, 0);
                int newWidth = 0;
                int newHeight = 0;
                if (X < 0)
                {
                    newWidth = Math.Min(width + X, (int)bitmapSource.Width);
                }
                else
                {
                    newWidth = Math.Min(width, (int)bitmapSource.Width - newX);
                }
                if (Y < 0)
                {
                    newHeight = Math.Min(height + Y, (int)bitmapSource.Height - newY);
                }
                else
                {
                    newHeight = Math.Min(height, (int)bitmapSource.Height - newY);
                }
                if (newWidth > 0 && newHeight > 0)
                {
                    CroppedBitmap eraseBoard = new CroppedBitmap(bitmapSource, new Int32Rect(newX, newY, newWidth, newHeight));
                    // Frozen so the image can be used from the renderer's separate rendering
                    // thread.
                    eraseBoard.Freeze();
                    drawingContext.DrawImage(eraseBoard, new Rect(newX, newY, newWidth, newHeight));
                }
            }
            // The box is inset 2 pixels on each side of the repaint area: width 40 at x 500 spans
            // 482 to 518, inside the repaint area of 480 to 520.
            int eraserX = (int)stylusPoints[0].X - (width / 2 - 2);
            int eraserY = (int)stylusPoints[0].Y - (height / 2 - 2);
            int eraserWidth = width - 4;
            int eraserHeight = height - 4;
            // Skips the box only when it lies wholly outside the bitmap.
            if (!(eraserX >= (int)bitmapSource.Width || eraserX + eraserWidth <= 0 || eraserY + eraserHeight <= 0 || eraserY >= (int)bitmapSource.Height))
            {
                drawingContext.DrawRectangle(new SolidColorBrush(Colors.White), pen, new Rect((int)stylusPoints[0].X - (width / 2 - 2), (int)stylusPoints[0].Y - (height / 2 - 2), width - 4, height - 4));
            }
            // Stored truncated, to match the integer maths of the next repaint.
            PreviousPoint.X = (int)stylusPoints[0].X;
            PreviousPoint.Y = (int)stylusPoints[0].Y;
        }
    }
}
