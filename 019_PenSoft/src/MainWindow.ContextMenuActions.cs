/*
 * Handles the choices made on the context menu of the selected canvas objects.
 * contextMenu_OnMenuItemSelection switches on the chosen ContextMenuMode and hands each choice to
 * a helper. For grouping, rotation and trimming it then calls TransformSelectedObject for the
 * device that raised the menu. The helpers share drawingCanvas.selectedObjectList (selected
 * objects paired with their selection controls), hitObjects, the isContextMenuSelected flag and a
 * per-device Squaremenu that holds the web-search submenu. Property submenus for pen, shape, line
 * and text are created once, reused while they remain children of UICanvas, and registered in
 * contextMenu.PropertySubmenuList so they can be unloaded together.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PenSoft.UtilityWindows;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Sharp.RenbeTix.ElnoVo;
using Microsoft.Win32;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Ink;
using System.Windows.Shapes;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {

        /// <summary>
        /// handles the event when menu items are selected on the context menu
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Context Menu Event args</param>
        protected void contextMenu_OnMenuItemSelection(Object sender, ContextMenuEventArgs e)
        {
            // The mode comes from the event args; each case below sets it again to the value it
            // matched, and the default case sets it to None.
            ContextMenuMode selectedtaskMode = ContextMenuMode.None;
            ContextMenuEventArgs tmpEventArgs = e;
            selectedtaskMode = tmpEventArgs.SelectedContextMenuItem;

            // Most cases call contextMenu.UnloadPropertySubmenu before acting so that an open
            // property panel does not stay on screen. Paste, the four rotate cases, Properties,
            // UnloadProperty, Trimming, WebSearch and the default case do not call it here.
            switch (selectedtaskMode)
            {
                case ContextMenuMode.CutMode:
                    selectedtaskMode = ContextMenuMode.CutMode;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_CutUpdate();
                    break;
                case ContextMenuMode.CopyMode:
                    selectedtaskMode = ContextMenuMode.CopyMode;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_CopyUpdate();
                    break;
                case ContextMenuMode.Duplicate:
                    selectedtaskMode = ContextMenuMode.Duplicate;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_DuplicateUpdate();
                    break;
                case ContextMenuMode.CreateText:
                    selectedtaskMode = ContextMenuMode.CreateText;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_CreateText();
                    break;
                case ContextMenuMode.DeleteMode:
                    selectedtaskMode = ContextMenuMode.DeleteMode;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_DeleteUpdate();
                    break;
                case ContextMenuMode.PasteMode:
                    selectedtaskMode = ContextMenuMode.PasteMode;
                    contextMenu_PasteUpdate();
                    break;
                case ContextMenuMode.GroupMode:
                    selectedtaskMode = ContextMenuMode.GroupMode;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_GroupUpdate();
                    // The group change is applied before TransformSelectedObject runs for the
                    // device that opened the menu. Here the sender is passed as null, while the
                    // rotate cases pass the menu's sender.
                    TransformSelectedObject(null, e.DeviceId);
                    break;

                case ContextMenuMode.UnGroupMode:
                    selectedtaskMode = ContextMenuMode.UnGroupMode;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_UnGroupUpdate();
                    TransformSelectedObject(null, e.DeviceId);
                    break;
                case ContextMenuMode.BringForward:
                    selectedtaskMode = ContextMenuMode.BringForward;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_BringForwardUpdate();
                    break;
                case ContextMenuMode.BringtoFront:
                    selectedtaskMode = ContextMenuMode.BringtoFront;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_BringtoFrontUpdate();
                    break;
                case ContextMenuMode.SendtoBack:
                    selectedtaskMode = ContextMenuMode.SendtoBack;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_SendToBackUpdate();
                    break;
                case ContextMenuMode.SendBackward:
                    selectedtaskMode = ContextMenuMode.SendBackward;
                    contextMenu.UnloadPropertySubmenu();
                    contextMenu_SendBackwardUpdate();
                    break;
                case ContextMenuMode.RotateLeft:

                    selectedtaskMode = ContextMenuMode.RotateLeft;
                    contextMenu_RotateLeftUpdate();
                    // Each rotate case first updates the rotation through its helper and only then
                    // calls TransformSelectedObject, so the transform step works on the rotated
                    // state.
                    TransformSelectedObject(sender, e.DeviceId);
                    break;
                case ContextMenuMode.RotateRight:
                    selectedtaskMode = ContextMenuMode.RotateRight;
                    contextMenu_RotateRightUpdate();
                    TransformSelectedObject(sender, e.DeviceId);
                    break;
                case ContextMenuMode.Rotate180Degrees:
                    selectedtaskMode = ContextMenuMode.Rotate180Degrees;
                    // The 180-degree helper is the only rotate helper that is given the device id.
                    contextMenu_Rotate180degreesUpdate(e.DeviceId);
                    TransformSelectedObject(sender, e.DeviceId);
                    break;
                case ContextMenuMode.RotateInsertDegrees:
                    selectedtaskMode = ContextMenuMode.RotateInsertDegrees;
                    // The angle is read only in this case; the other modes ignore
                    // InputRotateDegrees.
                    double inputdegrees = tmpEventArgs.InputRotateDegrees;
                    contextMenu_RotateInputdegreesUpdate(inputdegrees);
                    TransformSelectedObject(sender, e.DeviceId);
                    break;
                case ContextMenuMode.Properties:
                    // The order matters here: contextMenu_UnloadWebSearch does nothing once
                    // isContextMenuSelected is false, so the web-search panel must be closed
                    // before the flag is cleared on the next line.
                    contextMenu_UnloadWebSearch(e.DeviceId);
                    isContextMenuSelected = false;
                    selectedtaskMode = ContextMenuMode.Properties;
                    // For shape, text and line properties contextMenu_PropertyUpdate sets the flag
                    // to true again, so a later unload can close the web-search panel.
                    contextMenu_PropertyUpdate(e.DeviceId);
                    break;
                case ContextMenuMode.UnloadProperty:
                    selectedtaskMode = ContextMenuMode.UnloadProperty;
                    contextMenu_Unload();
                    // The web-search panel is closed while isContextMenuSelected is still true,
                    // for the same reason as in the Properties case.
                    contextMenu_UnloadWebSearch(e.DeviceId);
                    isContextMenuSelected = false;
                    break;
                case ContextMenuMode.Trimming:
                    selectedtaskMode = ContextMenuMode.Trimming;
                    // Trimming acts only when hitObjects is non-null and exactly one object is
                    // selected. With no selection or several selected objects, nothing happens.
                    if (hitObjects != null && drawingCanvas.selectedObjectList.Count == 1)
                    {
                        KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selObject = drawingCanvas.selectedObjectList.ElementAt(0);
                        ObjectInfoData objInfoData = selObject.Key;
                        // Only image objects can be trimmed. For any other type the case ends
                        // without any effect.
                        if (objInfoData.Id.ObjectType == ObjectTypes.Image)
                        {
                            ImageInfoData originalImageProperty = objectCanvas.GetObjectImageProperty(objInfoData.Id);
                            ImageTrimWindow imgTrimWindow = new ImageTrimWindow(objectCanvas.GetImageObjectOriginalImage(objInfoData.Id), originalImageProperty);
                            imgTrimWindow.Owner = this;
                            // ShowDialog returns a nullable bool, so the image changes only when
                            // the dialog is accepted and also produced a trimmed image. Cancelling
                            // leaves the image as it was.
                            if (true == imgTrimWindow.ShowDialog() && imgTrimWindow.TrimmedImage != null)
                            {
                                // This clears the selection list and hitObjects. objInfoData was
                                // read before, so its Id and Rectangle stay usable below.
                                RemovedObjectsFromCanvas(false);
                                Rect imageRectangle = new Rect();
                                imageRectangle.X = objInfoData.Rectangle.X;
                                imageRectangle.Y = objInfoData.Rectangle.Y;
                                // The new display size keeps the old scale. For example, a 200 by
                                // 100 pixel trimmed image with ScaleX and ScaleY of 0.5 gives a
                                // 100 by 50 rectangle at the old X and Y.
                                imageRectangle.Width = imgTrimWindow.TrimmedImage.PixelWidth * originalImageProperty.ScaleX;
                                imageRectangle.Height = imgTrimWindow.TrimmedImage.PixelHeight * originalImageProperty.ScaleY;
                                // Each new scale is the display size divided by the trim region
                                // size. For example, a width of 100 over a TrimRegion width of 200
                                // gives 0.5.
                                ImageInfoData newImageInfo = new ImageInfoData(imageRectangle, imageRectangle.Width / imgTrimWindow.TrimRegion.Width, imageRectangle.Height / imgTrimWindow.TrimRegion.Height, imgTrimWindow.TrimRegion);
                                objectCanvas.SetObjectImageProperty(objInfoData.Id, newImageInfo);
                                //Hit test operation on the modified image
                                hitObjects = objectCanvas.GetOperationObject(new Collection<ObjectId> { objInfoData.Id });
                                // hitObjects was just rebuilt from the trimmed image's id, so
                                // TransformSelectedObject works on that image alone.
                                TransformSelectedObject(null, e.DeviceId);
                            }
                        }
                    }
                    break;
                case ContextMenuMode.WebSearch:
                    // The context menu is closed and the flag cleared, and contextMenu_WebSearch
                    // then sets the flag to true again.
                    contextMenu_Unload();
                    isContextMenuSelected = false;
                    selectedtaskMode = ContextMenuMode.WebSearch;
                    contextMenu_WebSearch(e.DeviceId);
                    break;
                default:
                    contextMenu_UnloadWebSearch(e.DeviceId);
                    selectedtaskMode = ContextMenuMode.None;

                    // For each selection, the menu is placed at the bottom-right corner of that
                    // selection's bounds, taken relative to UICanvas. With several selections each
                    // call places the same contextMenu again, so the last one decides the position
                    // before the menu is unloaded below.
                    foreach (KeyValuePair<ObjectInfoData, ObjectSelectionControl.SelectionControl> selectedObjectData in drawingCanvas.selectedObjectList)
                    {
                        Rect selectionCoOrdinates = selectedObjectData.Value.GetEnclosedBounds(UICanvas);
                        contextMenu.LoadSubmenu(selectionCoOrdinates.BottomRight, selectionCoOrdinates.Width, selectionCoOrdinates.Height);
                    }
                    contextMenu_Unload();
                    isContextMenuSelected = false;
                    break;
            }
        }

        /// <summary>
        /// Removes this device's web-search submenu from UICanvas, but only while
        /// isContextMenuSelected is true and only if the submenu is currently a child of UICanvas.
        /// Without a Squaremenu for the device it returns at once.
        /// </summary>
        private void contextMenu_UnloadWebSearch(int DeviceId)
        {
            if (isContextMenuSelected)
            {

                Squaremenu m_squaremenu = RetrieveSquareMenu(DeviceId);
                if (m_squaremenu == null)
                    return;
                if (UICanvas.Children.Contains(m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] as UserControl))
                {
                    m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch].UnloadSubmenu();
                    UICanvas.Children.Remove(m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] as UserControl);
                }
            }
        }


        /// <summary>
        /// Sets isContextMenuSelected before the Squaremenu lookup, so the flag stays true even
        /// when the device has no square menu and the method returns early.
        /// </summary>
        private void contextMenu_WebSearch(int DeviceId)
        {

            isContextMenuSelected = true;
            Squaremenu m_squaremenu = RetrieveSquareMenu(DeviceId);
            if (m_squaremenu == null)
                return;
            // The web-search submenu is created lazily, once for each Squaremenu, and reused on
            // later calls.
            if (m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] == null)
            {
                m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] = CreateSubmenuControl(m_squaremenu, Squaremenu.SubSquareMenu.WebSearch);
            }
            string SearchText = string.Empty;

            // The search text is built from the selection. The first text object reached replaces
            // whatever text was gathered so far and ends the loop. Pen objects add their
            // recognized text to the end.
            foreach (ObjectInfoData objInfo in drawingCanvas.selectedObjectList.Keys)
            {
                if (objInfo.Id.ObjectType == ObjectTypes.Text)
                {
                    TextInfoData textInfo = objectCanvas.GetObjectTextProperty(objInfo.Id);
                    if (textInfo != null)
                    {
                        SearchText = textInfo.Text;
                    }
                    // "\r\n" is replaced before "\n" so that a Windows line break becomes one
                    // space. In the other order "a\r\nb" would become "a\r b" instead of "a b".
                    SearchText = SearchText.Replace("\r\n", " ");
                    SearchText = SearchText.Replace("\n", " ");

                    break;
                }
                else if (objInfo.Id.ObjectType == ObjectTypes.Pen)
                {
                    // Every stroke entry of the pen object has its handwriting analysed and the
                    // recognized text appended.
                    Dictionary<ObjectId, PenInfoData> penInfo = new Dictionary<ObjectId, PenInfoData>();
                    penInfo = objectCanvas.GetObjectPenPropertys(objInfo.Id);

                    if (penInfo != null)
                    {
                        foreach (KeyValuePair<ObjectId, PenInfoData> tempData in penInfo)
                        {
                            // Filtering the dictionary by the current key yields just that one id.
                            // UpdateAnalyzedText is therefore called once for each stroke, before
                            // GetRecognizedText reads that stroke's result.
                            IEnumerable<ObjectId> tempList = penInfo.Where(penId => penId.Key == tempData.Key).Select(penId => penId.Key);
                            objectCanvas.UpdateAnalyzedText(tempList);
                            string tempText = objectCanvas.GetRecognizedText(tempData.Key);
                            if (!string.IsNullOrEmpty(tempText))
                            {
                                // Each recognized line is added with a space in front. For
                                // example, "ab\r\ncd" on an empty SearchText gives " ab cd",
                                // leading space included.
                                string[] textStrings = tempText.Replace("\r\n", "\n").Split('\n');
                                if (textStrings != null)
                                {
                                    foreach (var item in textStrings)
                                    {
                                        SearchText = SearchText + " " + item;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The submenu is added to UICanvas only when it is not already there. In WPF, adding
            // an element that already has a parent throws an exception.
            if (!UICanvas.Children.Contains(m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] as UserControl))
                UICanvas.Children.Add(m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] as UserControl);

            // The context menu's bottom-right corner is converted into window coordinates, and the
            // search dialog is opened there with the gathered text.
            Point contextMenuRect = contextMenu.TransformToAncestor(this).Transform(new Point(contextMenu.ActualWidth, contextMenu.ActualHeight));
            (m_squaremenu.subMenuControlList[Squaremenu.SubSquareMenu.WebSearch] as WebSearchControl).ShowWebSearchDialog(contextMenuRect, SearchText);

        }

        /// <summary>
        /// Does nothing when the selection is empty. Otherwise it shows the property panel for the
        /// first selected object only. The panel is chosen by the contextMenuMode field, not by the
        /// event's selected item.
        /// </summary>
        private void contextMenu_PropertyUpdate(int DeviceId)
        {
            if (drawingCanvas.selectedObjectList.Count() == 0)
                return;

            ObjectId objId = drawingCanvas.selectedObjectList.First().Key.Id;
            Squaremenu m_squaremenu = RetrieveSquareMenu(DeviceId);
            // This point is the context menu's bottom-right corner in window coordinates, and each
            // property submenu is loaded there.
            Point sourceSenderLocation = contextMenu.TransformToAncestor(this).Transform(new Point(contextMenu.ActualWidth,
                contextMenu.ActualHeight));

            switch (contextMenuMode)
            {
                case ContextMenuMode.PropertiesPen:


                    // Any exception thrown while setting up a submenu is caught and ignored, so
                    // the panel may simply not appear. Unlike the other property cases, this one
                    // does not set isContextMenuSelected.
                    try
                    {
                        SetPenProperties(objId, sourceSenderLocation);
                    }
                    catch (Exception)
                    {
                    }
                    break;

                case ContextMenuMode.PropertiesShape:

                    try
                    {
                        isContextMenuSelected = true;
                        FigureInfoData objInfo = objectCanvas.GetObjectFigureProperty(objId);

                        // The query is deferred and runs each time it is enumerated. It finds any
                        // shape property submenu already on UICanvas so that it can be reused
                        // rather than created again.
                        var tmpObject = (from p in UICanvas.Children.OfType<ShapePropertySubmenuControl>()
                                         select p);

                        // The shape-selection handler is attached only when the control is
                        // created, so reusing the control never adds the handler twice.
                        if (tmpObject.Count() == 0)
                        {
                            ShapePropertySubmenuControl ShapeProp = new ShapePropertySubmenuControl(objInfo);
                            ShapeProp.OnShapeSelection += new EventHandler<PropShapePropertyEventArgs>(shapeProp_OnShapeSelection);
                            UICanvas.Children.Add(ShapeProp);
                            ShapeProp.LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                            // Registering the control in PropertySubmenuList lets
                            // UnloadPropertySubmenu close it later. The Contains check keeps the
                            // list free of duplicates.
                            if (!contextMenu.PropertySubmenuList.Contains(ShapeProp))
                            {
                                contextMenu.PropertySubmenuList.Add(ShapeProp);
                            }
                        }
                        else
                        {
                            (tmpObject.First() as ShapePropertySubmenuControl).SetAttributes(objInfo);
                            (tmpObject.First() as ShapePropertySubmenuControl).LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                            if (!contextMenu.PropertySubmenuList.Contains(tmpObject.First()))
                            {
                                contextMenu.PropertySubmenuList.Add(tmpObject.First() as SubMenuBase);
                            }
                        }
                    }

                    catch (Exception)
                    {
                    }
                    break;

                case ContextMenuMode.PropertiesText:
                    try
                    {
                        isContextMenuSelected = true;
                        // Text properties use a FontPropertySubmenuControl, reused from UICanvas
                        // in the same way as the shape panel.
                        TextInfoData objInfo = objectCanvas.GetObjectTextProperty(objId);

                        var tmpObject = (from p in UICanvas.Children.OfType<FontPropertySubmenuControl>()
                                         select p);

                        if (tmpObject.Count() == 0)
                        {
                            FontPropertySubmenuControl FontProp = new FontPropertySubmenuControl(objInfo);
                            UICanvas.Children.Add(FontProp);
                            FontProp.LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                            // The font-change handler is attached only to a newly created control,
                            // so it is not subscribed more than once.
                            FontProp.FontPropertyAttributesChanged += new EventHandler<FontPropEventArgs>(textProp_FontPropertyAttributesChanged);
                            if (!contextMenu.PropertySubmenuList.Contains(FontProp))
                            {
                                contextMenu.PropertySubmenuList.Add(FontProp);
                            }
                        }
                        else
                        {
                            (tmpObject.First() as FontPropertySubmenuControl).SetAttributes(objInfo);
                            (tmpObject.First() as FontPropertySubmenuControl).LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                            if (!contextMenu.PropertySubmenuList.Contains(tmpObject.First()))
                            {
                                contextMenu.PropertySubmenuList.Add(tmpObject.First() as SubMenuBase);
                            }
                        }
                    }

                    catch (Exception)
                    {
                    }
                    break;

                case ContextMenuMode.PropertiesLine:
                    try
                    {
                        isContextMenuSelected = true;
                        // Lines share the ShapePropertySubmenuControl with shapes. A reused
                        // control is refreshed through SetLineAttributes, whereas the shape case
                        // uses SetAttributes.
                        LineInfoData objInfo = objectCanvas.GetObjectLineProperty(objId);
                        var tmpObject = (from p in UICanvas.Children.OfType<ShapePropertySubmenuControl>()
                                         select p);

                        if (tmpObject.Count() == 0)
                        {
                            ShapePropertySubmenuControl ShapeProp = new ShapePropertySubmenuControl(objInfo);
                            ShapeProp.OnShapeSelection += new EventHandler<PropShapePropertyEventArgs>(shapeProp_OnShapeSelection);
                            UICanvas.Children.Add(ShapeProp);
                            ShapeProp.LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                            if (!contextMenu.PropertySubmenuList.Contains(ShapeProp))
                            {
                                contextMenu.PropertySubmenuList.Add(ShapeProp);
                            }
                        }
                        else
                        {
                            (tmpObject.First() as ShapePropertySubmenuControl).SetLineAttributes(objInfo);
                            (tmpObject.First() as ShapePropertySubmenuControl).LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                            if (!contextMenu.PropertySubmenuList.Contains(tmpObject.First()))
                            {
                                contextMenu.PropertySubmenuList.Add(tmpObject.First() as SubMenuBase);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }
        }

        /// <summary>
        ///  Sets pen attributes..
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="sourceSenderLocation"></param>
        private void SetPenProperties(ObjectId objId, Point sourceSenderLocation)
        {
            // Only the Attribute of the first pen entry is shown. If the dictionary is null or
            // empty, the call to First throws, and the caller's catch block ignores the exception.
            Dictionary<ObjectId, PenInfoData> penObjInfoData = objectCanvas.GetObjectPenPropertys(objId);

            var uiCanvasChildren = UICanvas.Children.OfType<PenPropertySubmenuControl>();

            // A new pen panel is loaded using the context menu's actual size. A reused panel is
            // loaded with a fixed width and height of 85 instead.
            if (uiCanvasChildren.Count() == 0)
            {

                PenPropertySubmenuControl tmpObjRetVal = new PenPropertySubmenuControl(penObjInfoData.First().Value.Attribute);

                // The attribute-change handler is subscribed only when the control is created, so
                // a reused panel keeps exactly one subscription.
                tmpObjRetVal.OnPenPropertyAttributeChanged += new EventHandler<PenPropEventArgs>(penProp_OnPenPropertyAttributeChanged);

                UICanvas.Children.Add(tmpObjRetVal as UserControl);
                tmpObjRetVal.LoadSubmenu(sourceSenderLocation, contextMenu.ActualWidth, contextMenu.ActualHeight);
                if (!contextMenu.PropertySubmenuList.Contains(tmpObjRetVal))
                {
                    contextMenu.PropertySubmenuList.Add(tmpObjRetVal);
                }
            }
            else
            {
                (uiCanvasChildren.First() as PenPropertySubmenuControl).SetAttributes(penObjInfoData.First().Value.Attribute);
                (uiCanvasChildren.First() as PenPropertySubmenuControl).LoadSubmenu(sourceSenderLocation, 85, 85);
                // The Contains check keeps a reused panel from being added to PropertySubmenuList
                // twice.
                if (!contextMenu.PropertySubmenuList.Contains(uiCanvasChildren.First()))
                {
                    contextMenu.PropertySubmenuList.Add(uiCanvasChildren.First() as SubMenuBase);
                }
            }
        }
    }
}
