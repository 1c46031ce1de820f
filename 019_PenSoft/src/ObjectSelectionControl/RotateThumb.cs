/*
 * Rotates every selected SelectionControl on the parent SDKCanvas while the thumb is dragged.
 * DragStarted fixes a centre point and the vector from it to the pointer, and it stores each
 * control's starting angle, adding a RotateTransform where none exists. DragDelta sets each
 * control's angle to its starting angle plus the angle the pointer has swept around that centre.
 * DragCompleted updates cursors and images, informs the MainWindow when IsBigPad2PenOn is set, and
 * drops the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Microsoft.Win32;
using System.Windows.Forms.Integration;
using PenSoft;
using System.Collections;
using System.Diagnostics.Contracts;
using System.Xml.Linq;

using ContentControl = System.Windows.Controls.ContentControl;
using Point = System.Windows.Point;

namespace ObjectSelectionControl
{
    /// <summary>
    /// A RotateThumb rotates all selected objects around their centre while it is dragged.
    /// </summary>
	public class RotateThumb : Thumb
	{
		/// <summary>
		/// Starting angle in degrees for each control, keyed by control; DragDelta only rotates
		/// controls found here.
		/// </summary>
		private Dictionary<SelectionControl, Double> selectionControlInitialRotations = new Dictionary<SelectionControl, Double>();
		private IEnumerable<SelectionControl> selectionList;

		/// <summary>
		/// Pointer position at drag start, relative to centerPoint, in canvas coordinates.
		/// </summary>
		private Vector startVector;
		private Point centerPoint;
		private ContentControl designerItem;
		private SDKCanvas canvas;

		public RotateThumb() 
		{
			DragDelta += new DragDeltaEventHandler(RotateThumb_DragDelta);
			DragStarted += new DragStartedEventHandler(RotateThumb_DragStarted);
			DragCompleted += new DragCompletedEventHandler(RotateThumb_DragCompleted);
		}

        protected override void OnPreviewStylusDown(System.Windows.Input.StylusDownEventArgs e)
        {
            this.designerItem = this.DataContext as ContentControl;

            if (designerItem != null && designerItem is SelectionControl)
            {
                ((SelectionControl)this.designerItem).IsStylusDraging = true;
            }

            base.OnPreviewStylusDown(e);
        }

        protected override void OnPreviewStylusUp(System.Windows.Input.StylusEventArgs e)
        {
            if (designerItem != null && designerItem is SelectionControl)
            {
                ((SelectionControl)this.designerItem).IsStylusDraging = false;
            }

            base.OnPreviewStylusUp(e);
        }
        
        private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.designerItem = this.DataContext as ContentControl;

			if (this.designerItem != null)
			{
				this.canvas = VisualTreeHelper.GetParent(this.designerItem) as SDKCanvas;

				if (this.canvas != null)
				{
					// The centre comes from Width/Height and the current origin before the origin
					// is reset. With Width 200, Height 100 and origin (0.5, 0.5), the point is
					// (100, 50) in the item, translated to the canvas.
					this.centerPoint = this.designerItem.TranslatePoint(new Point(this.designerItem.Width * this.designerItem.RenderTransformOrigin.X, this.designerItem.Height * this.designerItem.RenderTransformOrigin.Y), this.canvas);
					Point startPoint = Mouse.GetPosition(this.canvas);
					this.startVector = Point.Subtract(startPoint, this.centerPoint);
					 
					// Makes later rotations of the designer item turn about its middle.
					this.designerItem.RenderTransformOrigin = new Point(0.5, 0.5);

                    selectionList = canvas.selectedObjectList.Values.Concat(canvas.selectedTextObjectList.Values);

                    selectionControlInitialRotations.Clear();
                    if (selectionList != null)
                    {
                        foreach (SelectionControl selectedControl in selectionList)
                        {
                            RotateTransform rotateTransform = selectedControl.RenderTransform as RotateTransform;
                            double currentAngle = 0;

                            if (rotateTransform == null)
                            {
                                // A fresh zero-degree RotateTransform gives DragDelta a transform
                                // to update for controls that had none.
                                selectedControl.RenderTransform = new RotateTransform(0);
                            }
                            else
                            {
                                currentAngle = rotateTransform.Angle;
                            }

                            selectionControlInitialRotations.Add(selectedControl, currentAngle);
                        }
                    }
				}
			}
		}

		private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			if (this.designerItem != null && this.canvas != null && selectionList != null)
			{
				Point currentPoint = Mouse.GetPosition(this.canvas);
				Vector deltaVector = Point.Subtract(currentPoint, this.centerPoint);

				// AngleBetween returns signed degrees between -180 and 180, rounded here to whole
				// degrees; start (100, 0) and current (0, 100) give 90.
				double changingAngle = Math.Round(Vector.AngleBetween(this.startVector, deltaVector), 0);

                foreach (SelectionControl selectedControl in selectionList)
                {
                    RotateTransform rotation = selectedControl.RenderTransform as RotateTransform;

                    if (selectionControlInitialRotations.ContainsKey(selectedControl))
                    {
                        // Always measured from the angle stored at drag start, not added to the
                        // previous step, so rounding does not accumulate.
                        rotation.Angle = selectionControlInitialRotations[selectedControl] + changingAngle;
                    }

                    selectedControl.InvalidateMeasure();

					selectedControl.CallUpdateImage();
					
                    selectedControl.IsMoving = true;
                }
			}
		}        

        void RotateThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
			// Starting angles are cleared before anything else, whether or not the cleanup below
			// runs.
			selectionControlInitialRotations.Clear();
			
			// Cleanup runs only for a SelectionControl item with a live selection, i.e. after a
			// DragStarted that found the canvas.
			if (designerItem != null && designerItem is SelectionControl && selectionList != null)
            {
                ((SelectionControl)this.designerItem).IsStylusDraging = false;

                foreach (SelectionControl selectedControl in selectionList)
                {
                    // Passes each control's RotateAngle to RotateCursor, then refreshes its image
                    // and ends the moving state set during DragDelta.
                    selectedControl.RotateCursor(selectedControl.RotateAngle);
                    selectedControl.UpdateNullImage();
                    selectedControl.IsMoving = false;
                }

                MainWindow parentWindow = Window.GetWindow(this) as MainWindow;
                if (parentWindow != null && parentWindow.IsBigPad2PenOn)
                {
                    foreach (SelectionControl selectedControl in selectionList)
                    {
                        parentWindow.TransformSelectedObject(selectedControl, 0);
                    }
                }
            }

            // Setting this to null makes any further DragDelta do nothing until the next
            // DragStarted.
            selectionList = null;
        }          
    }
}
