using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// this class maintains the UI element's size between  1024x768 and higher resolution.
    /// </summary>
    public class DpiChangeProtector : Decorator
    {
        //Scaling factor 1
        public const double SMALL_SCALE_SIZE = 1.0;
        //Scaling factor 1.5
        public const double MEDIUM_SCALE_SIZE = 1.5;
        //Scaling factor 2
        public const double LARGE_SCALE_SIZE = 2.0;

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiChangeProtector()
        {
            // Scaling waits for Loaded because PresentationSource.FromVisual returns null until
            // the element is in a presentation source, so the DPI cannot be read in the
            // constructor.
            this.Loaded += (s, e) =>
            {
                //Reset the size of the element depending on  the size of theSquare menu used
                switch (((App)Application.Current).ActualMenuSize4k)
                {
                    case MenuSize4K.Medium:
                        Scale(MEDIUM_SCALE_SIZE);
                        break;
                    case MenuSize4K.Large:
                        Scale(LARGE_SCALE_SIZE);
                        break;
                    // None, Small and any unlisted value all fall back to a factor of 1.
                    case MenuSize4K.None:
                    case MenuSize4K.Small:
                    default:
                        Scale(SMALL_SCALE_SIZE);
                        break;
                }
            };
        }

        /// <summary>
        /// sets the resolution for the 4k resolution display
        /// </summary>
        /// <param name="scaleFactor">SCaling factor either 1 or 1.5 or 2</param>
        private void Scale(double scaleFactor)
        {
            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                if (source.CompositionTarget != null)
                {
                    //Get the composition factor
                    var m = source.CompositionTarget.TransformToDevice;

                    // Dividing by the device transform cancels the system DPI. At 144 DPI, M11 is
                    // 1.5, so the factor is about 0.667, and with Large (2.0) the final scale is
                    // about 1.333.
                    double dpiFactorX = 1 / m.M11;
                    double dpiFactorY = 1 / m.M22;

                    var newDpiFactordWidth = dpiFactorX * scaleFactor;
                    var newDpiFactordHeight = dpiFactorY * scaleFactor;

                    var scaleTransform = new ScaleTransform(newDpiFactordWidth, newDpiFactordHeight);
                    //Resets the scale based on the above scaling factor.
                    if (scaleTransform.CanFreeze)
                    {
                        // Freezing makes the transform read-only and lets it be shared across
                        // threads.
                        scaleTransform.Freeze();
                    }
                    // The transform goes on the parent, not on this decorator, and the cast throws
                    // if the parent is not a FrameworkElement.
                    if (Parent != null)
                    {
                        ((FrameworkElement)Parent).LayoutTransform = scaleTransform;
                    }
                    
                }
            }
        }

        /// <summary>
        /// based on the menu size loads the resultion value of the menu
        /// </summary>
        /// <param name="element">Represwents the element</param>
        /// <returns>Scale tranform for the change in resolution</returns>
        public static ScaleTransform GetScale(UIElement element)
        {
            //Resets the dpi size based on the size of the square menu that is being used.
            switch (((App)Application.Current).ActualMenuSize4k)
            {
                case MenuSize4K.Medium:
                    return GetScale(MEDIUM_SCALE_SIZE, element);
                case MenuSize4K.Large:
                    return GetScale(LARGE_SCALE_SIZE, element);
                case MenuSize4K.None:
                case MenuSize4K.Small:
                default:
                    return GetScale(SMALL_SCALE_SIZE, element);
            }
        }

        /// <summary>
        /// get the resolution value of the UIElement
        /// </summary>
        /// <param name="scaleFactor">Represents the resoluton of the element</param>
        /// <param name="element">Represents the element for which the change is to be maintained</param>
        /// <returns>Scale transform for the change in resolution</returns>
        private static ScaleTransform GetScale(double scaleFactor, UIElement element)
        {
            // This returns the same scale as the instance Scale method but leaves applying it to
            // the caller.
            var source = PresentationSource.FromVisual(element);
            if ((source != null) && (source.CompositionTarget != null))
            {
                //Get the composition factor
                var m = source.CompositionTarget.TransformToDevice;

                double dpiFactorX = 1 / m.M11;
                double dpiFactorY = 1 / m.M22;

                var newDpiFactordWidth = dpiFactorX * scaleFactor;
                var newDpiFactordHeight = dpiFactorY * scaleFactor;

                var scaleTransform = new ScaleTransform(newDpiFactordWidth, newDpiFactordHeight);
                //Resets the scale based on the above scaling factor.
                if (scaleTransform.CanFreeze)
                {
                    scaleTransform.Freeze();
                }
                return scaleTransform;
            }

            // When the element has no presentation source yet, an identity scale is returned, so
            // neither DPI nor menu size is applied.
            return new ScaleTransform(1.0, 1.0);
        }
    }
}
