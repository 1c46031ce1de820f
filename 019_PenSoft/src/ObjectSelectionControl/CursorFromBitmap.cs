using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PenSoft.UserControls.ObjectSelectionControl;

namespace ObjectSelectionControl
{
    /// <summary>
    /// A cursor drawn from an element as it is rendered (for example a rotated arrow image).
    /// </summary>
    public static class CursorFromBitmap
    {
        public static Cursor CreateCursorFromUIElement(UIElement element)
        {
            return RotatedBitmapCursor.CreateCursorFromUIElement(element, new Dictionary<int, Cursor>(), 0);
        }
    }
}
