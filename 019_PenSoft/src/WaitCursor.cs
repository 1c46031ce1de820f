using System;
using System.Windows.Input;

namespace PenSoft
{
    /// <summary>
    /// Shows the wait cursor over the program for as long as it lives (a using block); the cursor
    /// shown before comes back on Dispose.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
