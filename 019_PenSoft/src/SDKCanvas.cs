using ObjectSelectionControl;
using Sharp.RenbeTix.ElnoVo.Note;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// SDK Canvas
    /// </summary>
    public class SDKCanvas : SHCanvas, IDisposable
    {
        /// <summary>
        /// Both dictionaries map object info to the selection control shown for it; they are public
        /// and shared with callers.
        /// </summary>
        public System.Collections.Generic.Dictionary<ObjectInfoData, SelectionControl> selectedObjectList = new System.Collections.Generic.Dictionary<ObjectInfoData, SelectionControl>();
        public System.Collections.Generic.Dictionary<ObjectInfoData, SelectionControl> selectedTextObjectList = new System.Collections.Generic.Dictionary<ObjectInfoData, SelectionControl>();

        public void ResetMultiTouchCounterVars()
        {
            drawingCanvas.ResetMultiTouchCounterVars();
        }

        /// <summary>
        /// Cursor and IsEnabled forward to the inner drawing canvas, so setting them here affects
        /// that canvas and not this wrapper.
        /// </summary>
        public System.Windows.Input.Cursor Cursor
        {
            get
            {
                return drawingCanvas.Cursor;
            }
            set
            {
                drawingCanvas.Cursor = value;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return drawingCanvas.IsEnabled;
            }
            set
            {
                drawingCanvas.IsEnabled = value;
            }
        }

        /// <summary>
        /// Reports disposed whenever the inner object canvas reference is null.
        /// </summary>
        public bool IsObjectCanvasDisposed()
        {
            if (null != drawingCanvas.objectCanvas)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Colors and long-press state are kept per pen ID inside the drawing canvas.
        /// </summary>
        public void SetDefaultLEDColor(int penID, Color colorValue)
        {
            this.drawingCanvas.SetLEDPenColor(penID, colorValue);
        }
        public void SetIsLongPressStatus(int penID, bool isLongPressStatus)
        {
            drawingCanvas.SetIsLongPressStatus(penID, isLongPressStatus);
        }

        /// <summary>
        /// Fixed device ids of the canvas: in digitizer mode with one touch pen every input is
        /// taken as this pen (the pen id 11 the window uses for the digitizer pen).
        /// </summary>
        public enum CursorType
        {
            SQM_DEVICEID_PEN = 11,
        }

        /// <summary>
        /// The LED pens are addressed by their device id, so the index of a device's LED pen is
        /// its id.
        /// </summary>
        public int GetLedPenIndex(int deviceId)
        {
            return deviceId;
        }
    }
}
