using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using ObjectSelectionControl;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.ElnoVo;
using System.Windows.Controls;
using Sharp.RenbeTix.SHPenUtility;
using PenSoft.UtilityWindows;
using System.Windows.Shapes;
using PenSoft;
using System.Windows.Input;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        #region CreateText
        /// <summary>
        /// Update selection control on text resize 
        /// </summary>
        /// <param name="objInfo"></param>
        /// <param name="textPropInfoData"></param>
        private void UpdateCalculatedSizeForTextObjectResize(ObjectInfoData objInfo, TextInfoData textPropInfoData)
        {
            // The text rectangle is pulled back only when it lies entirely outside the canvas; a
            // partly visible rectangle is left where it is.
            Rect canvasArea = new Rect(0, 0, objectCanvas.ActualWidth, objectCanvas.ActualHeight);
            if (!canvasArea.IntersectsWith(textPropInfoData.Rectangle))
            {
                bool isLocationValid = false;
                // Each edge is tested separately, so an object off both the left and the top edge
                // gets both X and Y reset to zero.
                if ((objInfo.Rectangle.Width + objInfo.Rectangle.X) < 0)
                {
                    textPropInfoData.Rectangle.X = 0;
                    isLocationValid = true;
                }
                if ((objInfo.Rectangle.Height + objInfo.Rectangle.Y) < 0)
                {
                    textPropInfoData.Rectangle.Y = 0;
                    isLocationValid = true;
                }
                // Right and bottom overflow place the object flush against that edge, for example
                // a canvas 800 wide and an object 120 wide gives X = 680.
                if (objInfo.Rectangle.X > canvasArea.Width)
                {
                    textPropInfoData.Rectangle.X = canvasArea.Width - objInfo.Rectangle.Width;
                    isLocationValid = true;
                }
                if (objInfo.Rectangle.Y > canvasArea.Height)
                {
                    textPropInfoData.Rectangle.Y = canvasArea.Height - objInfo.Rectangle.Height;
                    isLocationValid = true;
                }
                // The text property is written back only if one of the four tests moved the
                // rectangle.
                if (isLocationValid)
                {
                    //Reset text property.
                    objectCanvas.SetObjectTextProperty(objInfo.Id, textPropInfoData);
                }
            }

            Collection<ObjectId> selectedTextObjectId = new Collection<ObjectId>();
            selectedTextObjectId.Add(objInfo.Id);
            // The object is read back from the canvas so the selection control is sized from the
            // stored rectangle and image, not from the values passed in.
            Sharp.RenbeTix.ElnoVo.Note.OperationObjects textObject = objectCanvas.GetOperationObject(selectedTextObjectId);

            if (textObject != null && textObject.Count > 0)
            {
                // locate the control based on the id
                objInfo = textObject[0];
                var selectedobj = (from p in drawingCanvas.selectedObjectList
                                   where p.Key.Id == objInfo.Id
                                   select p);

                if (selectedobj.Count() > 0)
                {
                    //Get the corresponding selection control
                    KeyValuePair<ObjectInfoData, SelectionControl> KVPindexofselectedObjeInfo = selectedobj.First();

                    KVPindexofselectedObjeInfo.Value.UpdateSelectionControl(textObject[0].OriginalImage,
                   objInfo.Rectangle.Height,
                   objInfo.Rectangle.Width,
                   textObject[0].Rectangle.Location);

                    // The key is removed and added again because it holds the old object data; a
                    // changed key cannot be swapped in place.
                    drawingCanvas.selectedObjectList.Remove(KVPindexofselectedObjeInfo.Key);
                    //Update Canvas objInfo to selected object canvas objInfo.
                    drawingCanvas.selectedObjectList.Add(textObject[0], KVPindexofselectedObjeInfo.Value);

                    SelectionControl selectionControl = KVPindexofselectedObjeInfo.Value as SelectionControl;
                    // Removing the handler before adding it keeps one subscription however often
                    // this runs.
                    selectionControl.SizeChanged -= new SizeChangedEventHandler(selectionControl_SizeChanged);
                    selectionControl.SizeChanged += new SizeChangedEventHandler(selectionControl_SizeChanged);
                }
            }
        }
        #endregion

        /// <summary>
        /// set context menu Items
        /// </summary>
        private void SetContextMenuItems()
        {
            // Ordering needs at least two objects on the canvas, so the order button, its border
            // and its separator are hidden otherwise.
            if (objectCanvas.GetObjectCount() > 1)
            {
                contextMenu.BtnOrder.Visibility = Visibility.Visible;
                contextMenu.btnOrderBorder.Visibility = Visibility.Visible;
                contextMenu.OrderBorderFrontSeparator.Visibility = Visibility.Visible;
            }
            else
            {
                contextMenu.BtnOrder.Visibility = Visibility.Collapsed;
                contextMenu.btnOrderBorder.Visibility = Visibility.Collapsed;
                contextMenu.OrderBorderFrontSeparator.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Initializes the Context menu if object in view port exceeds viewport when the
        /// selection is made
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Events</param>
        private void selectionControl_Loaded(object sender, RoutedEventArgs e)
        {
            SelectionControl ctrl = (SelectionControl)sender;
            if (ctrl != null && ctrl.IsLoaded)
            {
                //Unload event handler to avoid loading contextmenu repeatedly
                ctrl.Loaded -= new RoutedEventHandler(selectionControl_Loaded);

                // Bounds are taken relative to UICanvas because the context menu is placed on that
                // canvas at the selection's bottom right corner.
                Rect selectionCoOrdinates = ctrl.GetEnclosedBounds(UICanvas);

                contextMenu.LoadSubmenu(selectionCoOrdinates.BottomRight, selectionCoOrdinates.Width, selectionCoOrdinates.Height);
            }
        }


        /// <summary>
        /// Removes hit test objects to avoid loading context menu for any of
        /// the context menu change events
        /// </summary>
        internal void RemovedObjectsFromCanvas(bool isFromContextMenu = false)
        {
            // Selection controls are removed from the drawing canvas before the selection list is
            // cleared, since the list holds the only references to them here.
            foreach (KeyValuePair<ObjectInfoData, SelectionControl> objInfo in drawingCanvas.selectedObjectList)
            {
                SelectionControl onShapeSelection = (SelectionControl)objInfo.Value;
                drawingCanvas.Children.Remove(onShapeSelection);
            }
            if (contextMenu != null)
            {
                contextMenu.UnloadPropertySubmenu();
                contextMenu_UnloadWebSearch(contextMenu.DeviceId);
                // The main submenu is unloaded only while it is on UICanvas.
                if (UICanvas.Children.Contains(contextMenu))
                {
                    contextMenu.UnloadSubmenu();
                }
            }

            // Clearing this flag makes a later web search unload a no-op until a menu sets it
            // again.
            isContextMenuSelected = false;
            if (hitObjects != null)
            {
                hitObjects.Clear();
            }

            drawingCanvas.selectedObjectList.Clear();
        }


        /// <summary>
        /// Calculates scale factor for rotate transformation. Since the Rotatation class is taking the last rotate angle
        /// and taking a new rotation angle to rotate the selection control, on rotating the selection control we are
        /// multiplying it by the with previous height or width resulting in wrong scaling factor. scaling factor would be its actual 
        /// height or width divided by the Selection Control's height or width. thsi value is given in Rotate Tranform to restore the 
        /// selection control to its original state
        /// </summary>
        /// <param name="objectInfoData"></param>
        /// <param name="selectionControl"></param>
        /// <returns>Scale Factor in the form of Point</returns>
        internal Point CalculateSacleFactor(ObjectInfoData objectInfoData, SelectionControl selectionControl)
        {
            // The ratio is the control's actual size over the object's size, for example a control
            // 150 high over an object 100 high gives Y = 1.5; a zero object width or height gives
            // infinity.
            Point scaleTransform = new Point() { Y = Math.Abs(selectionControl.ActualHeight / objectInfoData.Rectangle.Height), X = Math.Abs(selectionControl.ActualWidth / objectInfoData.Rectangle.Width) };
            return scaleTransform;
        }

    }
}
