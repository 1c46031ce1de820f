/*
 * Decorator that, once loaded, sets a layout transform on its parent based on the static MenuSize,
 * cancelling the system DPI scaling and applying a fixed factor instead.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace LicenseRegistration.Views {
    /// <summary>
    /// Provide control that changes the size of other views
    /// </summary>
    class DpiChangeProtector : Decorator {
        public const double SMALL_SCALE_SIZE = 1;
        public const double MEDIUM_SCALE_SIZE = 1.5;
        public const double LARGE_SCALE_SIZE = 2.0;
        public static double MenuSize = 1;

        public DpiChangeProtector() {
            this.Loaded += new RoutedEventHandler( (s, e) => {
                // Matched exactly: 1, 2 and 3 select factors 1, 1.5 and 2; any other value, such
                // as the controller's default of 0, leaves the parent untransformed.
                switch (MenuSize) {
                    case 1d:
                        // Icon menu size
                        Scale(SMALL_SCALE_SIZE);
                        break;

                    case 2d:
                        // Icon & text menu size
                        Scale(MEDIUM_SCALE_SIZE);
                        break;

                    case 3d:
                        //index menu size
                        Scale(LARGE_SCALE_SIZE);
                        break;

                    default:
                        break;
                }
            }
            );
        }

        private void Scale(double scaleFactor) {
            // Without a presentation source the element is not yet in a shown window, and nothing
            // changes.
            PresentationSource presentationSource = PresentationSource.FromVisual( this );
            if( presentationSource != null && presentationSource.CompositionTarget != null ) {
                Matrix toDevice = presentationSource.CompositionTarget.TransformFromDevice;
                Matrix toVector = presentationSource.CompositionTarget.TransformToDevice;

                // M11 and M22 give device pixels per unit; at 144 DPI M11 is 1.5, so width becomes
                // about 0.667, and with factor 1.5 the final scale is 1.0, the same pixel size as
                // at 96 DPI.
                double width = 1 / toVector.M11;
                double height = 1 / toVector.M22;

                width *= scaleFactor;
                height *= scaleFactor;

                ScaleTransform flipTransform = new ScaleTransform( width, height );
                if (flipTransform.CanFreeze) {
                    // Frozen so the transform is immutable and needs no change tracking.
                    flipTransform.Freeze();
                }

                // Applied to the parent, so the whole surrounding view is scaled, not only this
                // decorator's child.
                if (this.Parent != null) {
                    ( (FrameworkElement)this.Parent ).LayoutTransform = flipTransform;
                }
            }
        }
    }
}
