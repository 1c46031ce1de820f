/*
 * Canvas that fills its background with the default sheet background color once initialized;
 * rendering is otherwise left to Canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PenSoft.UtilityWindows
{
    public class ResizingCanvas : Canvas
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Read after base initialization from the application's default settings.
            System.Windows.Media.Color background = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
            this.Background = new SolidColorBrush(background);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
        }
    }
}
