/*
 * Reads an Sws file into a Cabinet and turns the cabinet's Workspace into a NoteDataObject with
 * one page per sheet. Import has SwsLoader expand and load the file into a working directory, and
 * the static ImportConvert then converts the loaded cabinet. Clear deletes that directory through
 * the same loader, so it does something only after Import on the same instance. The conversion
 * builds a background setting and page data for each sheet and turns each pen, line, text, image
 * and drawing element into an ObjectValue keyed by element id. When the sheet has groups, it hands
 * that dictionary to the two setGroup overloads, which nest elements into group nodes whose child
 * rectangles are relative to the group.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Windows.Ink;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace;
using Sharp.RenbeTix.ElnoVo;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using Sharp.RenbeTix.SHPenUtility;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;

namespace Sharp.RenbeTix.SHPenControl
{
    internal class SwsFileAccess
    {
        #region メンバ属性
        /// <summary>バージョン</summary>
        private const string SwsFormatVersion = "1";

        /// <summary>日付</summary>
        public const string DateFormat = @"yyyy/MM/dd HH:mm:ss";

        /// <summary>Sws解凍/格納クラス</summary>
        private SwsLoader swsLoader;
        #endregion

        #region メンバメソッド(publicメソッド)

        /// <summary>ファイルタイプ</summary>
        public FileTypes FileType { get { return FileTypes.Sws; } }

        /// <summary>
        /// 変換
        /// </summary>
        /// <param name="filePath">ファイルフルパス</param>
        /// <returns>Sws</returns>
        public Cabinet Import(string filePath)
        {
            // Each call creates a new loader in swsLoader, so a later Clear acts through the
            // loader of the most recent import.
            return ImportSwsFile(filePath);
        }

        /// <summary>
        /// 変換
        /// </summary>
        /// <param name="input">Sws</param>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>Swsx</returns>
        public static NoteDataObject ImportConvert(Cabinet input, string filePath)
        {
            return ConvertSwsToSwsx(input, filePath);
        }

        /// <summary>
        /// Swsファイルをロードする
        /// </summary>
        /// <param name="filePath">ファイルフルパス</param>        
        /// <returns>cabinet情報</returns>
        private Cabinet ImportSwsFile(string filePath)
        {
            //解凍/格納用のクラスを生成する
            this.swsLoader = new SwsLoader();

            //Swsファイルを読み込む
            return swsLoader.LoadSwsFile(filePath);
        }

        /// <summary>
        /// SwsファイルをロードしたデータをSwsx形式に変換する
        /// </summary>
        /// <param name="cabinet">キャビネット定義から取得されたSwsファイルのインスタンス</param>
        /// <param name="filePath">ファイルフルパス</param>       
        /// <returns>変換したSwsx情報</returns>
        private static NoteDataObject ConvertSwsToSwsx(Cabinet cabinet, string filePath)
        {
            try
            {
                // A null cabinet, or one whose topLevel is null, yields null rather than an
                // exception.
                if (cabinet == null)
                {
                    return null;
                }

                // A topLevel of another type makes this cast throw, and the catch below rethrows
                // it through SHPenException.Get.
                Workspace workspace = (Workspace)cabinet.topLevel;

                if (workspace == null)
                {
                    return null;
                }

                Collection<PageDataObject> pages = new Collection<PageDataObject>();

                //背景
                int pageCounter = 0;

                foreach (Sheet sheet in workspace.sheets)
                {
                    PageDataObject pageDataObject = new PageDataObject();
                    Collection<ObjectValue> objectTable = new Collection<ObjectValue>();
                    // Every sheet starts with the white setting. Only a transparent background
                    // replaces it, so a sheet with no background keeps plain white.
                    BackgroundSetting backgroundSetting = new BackgroundSettingWhite();
                    // objectCounter counts every element of the sheet, including ones that match
                    // none of the branches below, and its value becomes the element's Order.
                    // Orders therefore start at 1 on each sheet and can skip numbers.
                    int objectCounter = 0;
                    pageCounter++;

                    //background
                    if (sheet.backGround != null)
                    {
                        if (sheet.backGround is BackGroundImage)
                        {
                            BackGroundImage image = (BackGroundImage)sheet.backGround;
                            // The image background reuses the white setting, keeps white as its
                            // colour, maps the image fit type, and attaches a bitmap only when a
                            // file name is given.
                            var background = backgroundSetting as BackgroundSettingWhite;

                            if (background != null)
                            {
                                background.SetColor(new ColorData(Colors.White));
                                background.BgFitType = EnumTypes.ConvertFitType(image.Fit);

                                if (string.IsNullOrEmpty(image.FileName) == false)
                                {
                                    background.BgImage = new BitmapReference(image.FileName);
                                }
                            }
                        }
                        else if (sheet.backGround is BackGroundColor)
                        {
                            BackGroundColor color = (BackGroundColor)sheet.backGround;
                            var background = backgroundSetting as BackgroundSettingWhite;

                            if (background != null)
                            {
                                background.SetColor(new ColorData(Colors.White));
                                background.BgFitType = FitTypes.NONE;
                            }
                        }
                        else if (sheet.backGround is BackGroundTransparent)
                        {
                            // A transparent background swaps in its own setting type, with no
                            // colour or fit applied.
                            backgroundSetting = new BackgroundSettingTransparent();
                        }
                    }

                    //ページデータ作成
                    PageData pageData = new PageData(pageCounter, new Size(sheet.sizeX, sheet.sizeY), backgroundSetting, DateTime.UtcNow.Ticks);
                    // Maps each Sws element Id to its converted node. Add throws on a repeated Id,
                    // which ends the whole import through the outer catch.
                    Dictionary<int, ObjectValue> convertValues = new Dictionary<int, ObjectValue>();

                    //Objects
                    foreach (SheetElement sheetElement in sheet.Objects.Values)
                    {
                        // A node is created for every element, but only the five recognised
                        // element types put it into convertValues; any other element is dropped.
                        ObjectValue objectValue = new ObjectValue();
                        objectCounter++;

                        // カスタムペン
                        if (sheetElement is PenItem)
                        {
                            PenItem retSketch = sheetElement as PenItem;

                            //color
                            if (retSketch.LineColor == null)
                            {
                                // A missing line colour defaults to black, and this writes back
                                // into the loaded element as well as the converted data.
                                retSketch.LineColor = Colors.Black;
                            }

                            //Strokes作成
                            Collection<Stroke> strokes = new Collection<Stroke>();

                            //DrawingAttributes
                            DrawingAttributes attributes = new DrawingAttributes();
                            Color lineColor = retSketch.LineColor.Value;
                            // The pen's Transparency is scaled to a 0–255 alpha: 0.5 gives 127.5,
                            // which the byte cast truncates to 127.
                            byte alpha = (byte)(retSketch.Transparency * 255);
                            attributes.Color = Color.FromArgb(alpha, lineColor.R, lineColor.G, lineColor.B);
                            attributes.Width = retSketch.Thickness;
                            attributes.Height = retSketch.Thickness;
                            attributes.FitToCurve = true;
                            attributes.IgnorePressure = true;

                            // フリーハンドペン
                            foreach (VectorsElement vectors in retSketch.Vectors)
                            {
                                StylusPointCollection pointCollection = new StylusPointCollection();

                                // Stretch values are percentages. With StretchX 150, a point at X
                                // 40 becomes 60, so the stored strokes already include the
                                // element's stretch.
                                foreach (StylusPoint sp in vectors.StrokeElement)
                                {
                                    // scale factor is 1/100.
                                    // 伸縮、描画位置対応のため点も変換する
                                    StylusPoint point = new StylusPoint(
                                            sp.X * sheetElement.StretchX / 100,
                                            sp.Y * sheetElement.StretchY / 100 );
                                    pointCollection.Add(point);
                                }

                                Stroke stroke = new Stroke(pointCollection, attributes);
                                strokes.Add(stroke);
                            }

                            // The element's size is scaled by its stretch, and its position is its
                            // centre. Width 200, StretchX 150 and PosX 500 give width 300 and left
                            // edge 500 - 150 = 350. The same centre-to-corner rule is used for
                            // every element type below.
                            double width = sheetElement.Width * sheetElement.StretchX / 100;
                            double height = sheetElement.Height * sheetElement.StretchY / 100;
                            // PenData gets Dimension(1, 1), while the stretch has already been
                            // applied to both the points and the rectangle above.
                            PenData penData = new PenData(new Rect(sheetElement.PosX - width / 2, sheetElement.PosY - height / 2, width, height), new Dimension(1, 1)
                                , sheetElement.Rotation, retSketch.Transparency, objectCounter, DateTime.UtcNow.Ticks, PenTypes.Normal, new ColorData((Color)retSketch.LineColor)
                                , retSketch.Thickness, string.Empty, new StrokeData(strokes), attributes.FitToCurve);

                            objectValue.Data = penData;
                            convertValues.Add(sheetElement.Id, objectValue);
                        }

                        // Line
                        else if (sheetElement is LineItem)
                        {
                            LineItem retSketch = sheetElement as LineItem;

                            //color
                            if (retSketch.LineColor == null)
                            {
                                retSketch.LineColor = Colors.Black;
                            }

                            double width = sheetElement.Width * sheetElement.StretchX / 100;
                            double height = sheetElement.Height * sheetElement.StretchY / 100;
                            // Line, text and drawing elements carry a boolean Transparency. It
                            // maps to opacity 0.5 when set and 1 otherwise, unlike the pen's
                            // numeric value.
                            LineData lineData = new LineData(new Rect(sheetElement.PosX - width / 2, sheetElement.PosY - height / 2, width, height),new Dimension(1, 1)
                                , sheetElement.Rotation, retSketch.Transparency ? 0.5 : 1, objectCounter, DateTime.UtcNow.Ticks, new ColorData((Color)retSketch.LineColor)
                                , retSketch.Thickness, EnumTypes.ConvertPointStyle(retSketch.Start), retSketch.Middle, EnumTypes.ConvertPointStyle(retSketch.End));

                            objectValue.Data = lineData;
                            convertValues.Add(sheetElement.Id, objectValue);
                        }

                        // 文字
                        else if (sheetElement is TextItem)
                        {
                            TextItem retSketch = sheetElement as TextItem;

                            //color
                            if (retSketch.FontColor == null)
                            {
                                // A missing font colour defaults to black and is written back into
                                // the loaded text element.
                                retSketch.FontColor = Colors.Black;
                            }

                            double width = sheetElement.Width * sheetElement.StretchX / 100;
                            double height = sheetElement.Height * sheetElement.StretchY / 100;

                            //Text Object作成
                            TextData text = new TextData(new Rect(sheetElement.PosX - width / 2, sheetElement.PosY - height / 2, width, height),new Dimension(1, 1)
                                , sheetElement.Rotation, retSketch.Transparency ? 0.5 : 1, objectCounter, DateTime.UtcNow.Ticks, retSketch.FontName, retSketch.FontSize
                                , new ColorData((Color)retSketch.FontColor), retSketch.Bold, retSketch.Italic, retSketch.UnderLined, new ColorData(Colors.Transparent)
                                , EnumTypes.ConvertAlignType(retSketch.Align), retSketch.Text);

                            objectValue.Data = text;
                            convertValues.Add(sheetElement.Id, objectValue);
                        }

                        // 画像
                        else if (sheetElement is ImageItem)
                        {
                            ImageItem retSketch = sheetElement as ImageItem;

                            double width = sheetElement.Width * sheetElement.StretchX / 100;
                            double height = sheetElement.Height * sheetElement.StretchY / 100;

                            // The bitmap is referenced by file name, and its PixelSize gives the
                            // source rectangle, so the whole image is used.
                            BitmapData bitmapData = new BitmapReference(retSketch.FileName);
                            Size pixelSize = bitmapData.PixelSize;

                            // Unlike the other types, ImageData also receives the stretch as its
                            // Dimension (150 becomes 1.5) on top of the stretched rectangle, and
                            // its opacity is fixed at 1.
                            ImageData image = new ImageData(new Rect(sheetElement.PosX - width / 2, sheetElement.PosY - height / 2, width, height),new Dimension(sheetElement.StretchX / 100, sheetElement.StretchY / 100)
                                , sheetElement.Rotation, 1, objectCounter, DateTime.UtcNow.Ticks, new Rect(0, 0, pixelSize.Width, pixelSize.Height), bitmapData, null);

                            objectValue.Data = image;
                            convertValues.Add(sheetElement.Id, objectValue);
                        }

                        // 図形
                        else if (sheetElement is DrawingItem)
                        {
                            DrawingItem retSketch = sheetElement as DrawingItem;

                            //color
                            if (retSketch.LineColor == null)
                            {
                                retSketch.LineColor = Colors.Black;
                            }

                            // A drawing needs two colours: a missing line colour becomes black and
                            // a missing fill becomes transparent, both written back into the
                            // element.
                            if (retSketch.BackColor == null)
                            {
                                retSketch.BackColor = Colors.Transparent;
                            }

                            double width = sheetElement.Width * sheetElement.StretchX / 100;
                            double height = sheetElement.Height * sheetElement.StretchY / 100;

                            FigureData figure = new FigureData(new Rect(sheetElement.PosX - width / 2, sheetElement.PosY - height / 2, width, height),new Dimension(1, 1)
                                , sheetElement.Rotation, retSketch.Transparency ? 0.5 : 1, objectCounter, DateTime.UtcNow.Ticks, EnumTypes.ConvertFigureType(retSketch.SubType)
                                , new ColorData((Color)retSketch.LineColor), new ColorData((Color)retSketch.BackColor), retSketch.Thickness, retSketch.Middle, null);

                            objectValue.Data = figure;
                            convertValues.Add(sheetElement.Id, objectValue);
                        }
                    }

                    // Groups
                    if (sheet.Groups.Count > 0)
                    {
                        // setGroup returns ungrouped nodes first and group nodes after them.
                        // Sorting by GetMinOrder puts everything back in drawing order, with each
                        // group placed at its lowest child's order.
                        foreach (ObjectValue value in setGroup(sheet.Groups, convertValues).OrderBy(x => x.GetMinOrder()))
                        {
                            objectTable.Add(value);
                        }
                    }
                    else
                    {
                        // Without groups, every converted node is a top-level object, in the
                        // dictionary's enumeration order.
                        foreach (ObjectValue value in convertValues.Values)
                        {
                            objectTable.Add(value);
                        }
                    }

                    // PageData.
                    pageDataObject.PageData = pageData;

                    // Objects.
                    pageDataObject.Objects = objectTable;

                    pages.Add(pageDataObject);
                }

                // The note is named after the file name without extension and also gets the full
                // file name; its three timestamps take the current UTC ticks, and the constructor
                // sorts the pages.
                return new NoteDataObject(new NoteData(Path.GetFileNameWithoutExtension(filePath), 1, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, FileTypes.Sws, Path.GetFileName(filePath)), pages);
            }
            catch (Exception e)
            {
                // Any failure in the conversion, including casts and dictionary lookups, is passed
                // to SHPenException.Get, and what it returns is thrown.
                throw SHPenException.Get(e);
            }
        }

        /// <summary>グループ化</summary>
        private static Collection<ObjectValue> setGroup(Groups groups, Dictionary<int, ObjectValue> convertValues)
        {
            // First grouping pass. It builds the groups whose children are all plain elements,
            // then returns the ungrouped elements, followed by either these groups or the result
            // of resolving nested groups. convertValues is changed in place: each element put into
            // a group is removed from it, and retSketchobjects below is the same dictionary.
            try
            {
                Collection<ObjectValue> tableObjects = new Collection<ObjectValue>();
                Dictionary<int, ObjectValue> rootGroups = new Dictionary<int, ObjectValue>();
                Dictionary<int, ObjectValue> retSketchobjects = convertValues;
                Groups childrenGroups = new Groups();

                //グループ化の対象外
                foreach (int id in convertValues.Keys)
                {
                    // An element is ungrouped when no group lists its id among its children. For
                    // each id this scans every child of every group.
                    if (groups.Values.Where(x => x.Children.Where(y => y.ObjectId == id).Count() > 0).Count() == 0) //not contain.
                    {
                        tableObjects.Add(retSketchobjects[id]);
                    }
                }

                foreach (Group group in groups.Values)
                {
                    // A group qualifies when none of its children is a group. A group with no
                    // children at all also qualifies and keeps minOrder at int.MaxValue.
                    if (group.Children.Where(x => x.GroupId != 0).Count() == 0)
                    {
                        ObjectValue groupValue = new ObjectValue();

                        int minOrder = int.MaxValue;

                        foreach (ElementKey element in group.Children)
                        {
                            // The indexer throws if a child id has no converted node, for example
                            // an element of an unrecognised type or one already taken by another
                            // group; the catch rethrows it.
                            ObjectValue value = convertValues[element.ObjectId];

                            if (minOrder > value.Data.Order)
                            {
                                minOrder = value.Data.Order;
                            }

                            // The child rectangle is measured from the group's left and top edges
                            // and scaled by the group's stretch. With group PosX 400, ActualWidth
                            // 200 and StretchX 50, a child at X 350 with width 40 gets X (350 -
                            // 300) * 50 / 100 = 25 and width 20.
                            Rect rect = new Rect(((value.Data.ObjectRect.X - (group.PosX - group.ActualWidth / 2)) * group.StretchX / 100),
                                ((value.Data.ObjectRect.Y - (group.PosY - group.ActualHeight / 2)) * group.StretchY / 100),
                                (value.Data.ObjectRect.Width * group.StretchX / 100), (value.Data.ObjectRect.Height * group.StretchY / 100));

                            PenData pen = value.Data as PenData;
                            if (pen != null)
                            {
                                // Pen strokes are scaled by the same stretch factors as the
                                // rectangle, so the points follow the resized bounds.
                                Matrix scale = new Matrix();
                                scale.Scale(group.StretchX / 100, group.StretchY / 100);

                                foreach (Stroke retSketch in pen.Strokes)
                                {
                                    retSketch.Transform(scale, false);
                                }
                            }
                            value.Data.ObjectRect = rect;
                            groupValue.Group.Add(value);
                            // Removing the child from convertValues marks it as taken, so the
                            // nested pass cannot use it again.
                            convertValues.Remove(element.ObjectId);
                        }

                        // The group's own rectangle stays in sheet coordinates, centred on PosX
                        // and PosY with half of Width scaled by the stretch. PosX 400, Width 200
                        // and StretchX 50 give X 350 and width 100. Its order is the smallest
                        // child order.
                        GroupData groupData = new GroupData(new Rect(group.PosX - group.Width / 2 * group.StretchX / 100, group.PosY - group.Height / 2 * group.StretchY / 100, group.Width * group.StretchX / 100, group.Height * group.StretchY / 100),new Dimension(1, 1), group.Rotation, 1, minOrder, DateTime.UtcNow.Ticks, null);
                        groupValue.Data = groupData;
                        rootGroups.Add(group.GroupId, groupValue);
                    }
                    else
                    {
                        // Groups that contain other groups wait for the second overload, which
                        // needs their finished child groups in rootGroups.
                        childrenGroups.Add(group.GroupId, group);
                    }
                }

                if (childrenGroups.Count > 0)
                {
                    // The nested pass receives rootGroups and the reduced convertValues and
                    // returns every group left at the top, so rootGroups is not added again here.
                    foreach (ObjectValue value in setGroup(childrenGroups, rootGroups, convertValues))
                    {
                        tableObjects.Add(value);
                    }
                }
                else
                {
                    foreach (ObjectValue value in rootGroups.Values)
                    {
                        tableObjects.Add(value);
                    }
                }

                return tableObjects;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        /// <summary>グループ化</summary>
        private static Collection<ObjectValue> setGroup(Groups groups, Dictionary<int, ObjectValue> rootGroups, Dictionary<int, ObjectValue> convertValues)
        {
            // Repeated pass for nested groups. A group is built only when each child group already
            // exists in groupRoot and each child element is still untaken in retSketchobjects; the
            // rest is retried in a further pass. groupRoot and retSketchobjects are the caller's
            // dictionaries, so additions and removals are seen at every level.
            try
            {
                Collection<ObjectValue> tableObjects = new Collection<ObjectValue>();
                Dictionary<int, ObjectValue> groupRoot = rootGroups;
                Dictionary<int, ObjectValue> retSketchobjects = convertValues;
                Groups childrenGroups = new Groups();

                foreach (Group group in groups.Values)
                {
                    bool isAllRoot = true;
                    foreach (ElementKey element in group.Children)
                    {
                        if (element.GroupId != 0)
                        {
                            if (groupRoot.ContainsKey(element.GroupId) == false)
                            {
                                isAllRoot = false;
                                break;
                            }
                        }
                        else
                        {
                            if (retSketchobjects.ContainsKey(element.ObjectId) == false)
                            {
                                isAllRoot = false;
                                break;
                            }
                        }
                    }

                    if (isAllRoot)
                    {
                        ObjectValue groupValue = new ObjectValue();
                        int minOrder = int.MaxValue;

                        ObjectValue value;
                        foreach (ElementKey element in group.Children)
                        {
                            // Taking a child removes it from its dictionary, so a group nested
                            // inside another is reachable only through its parent and is not
                            // returned at the top level.
                            if (element.GroupId != 0)
                            {
                                value = groupRoot[element.GroupId];
                                groupValue.Group.Add(value);
                                groupRoot.Remove(element.GroupId);
                            }
                            else
                            {
                                value = retSketchobjects[element.ObjectId];
                                groupValue.Group.Add(value);
                                retSketchobjects.Remove(element.ObjectId);
                            }

                            // For a child group, value.Data is the GroupData it was built with, so
                            // minOrder uses the order given to that group.
                            if (minOrder > value.Data.Order)
                            {
                                minOrder = value.Data.Order;
                            }

                            // This uses the same relative placement as the first pass; here a
                            // child group's sheet-coordinate rectangle becomes relative to its
                            // parent.
                            Rect rect = new Rect(((value.Data.ObjectRect.X - (group.PosX - group.ActualWidth / 2)) * group.StretchX / 100),
                                ((value.Data.ObjectRect.Y - (group.PosY - group.ActualHeight / 2)) * group.StretchY / 100),
                                (value.Data.ObjectRect.Width * group.StretchX / 100), (value.Data.ObjectRect.Height * group.StretchY / 100));

                            // Only direct pen children are rescaled here; pens inside a child
                            // group were scaled when that group was built.
                            PenData pen = value.Data as PenData;
                            if (pen != null)
                            {
                                Matrix scale = new Matrix();
                                scale.Scale(group.StretchX / 100, group.StretchY / 100);

                                foreach (Stroke retSketch in pen.Strokes)
                                {
                                    retSketch.Transform(scale, false);
                                }
                            }

                            value.Data.ObjectRect = rect;
                        }

                        GroupData groupData = new GroupData(new Rect(group.PosX - group.Width / 2 * group.StretchX / 100, group.PosY - group.Height / 2 * group.StretchY / 100, group.Width * group.StretchX / 100, group.Height * group.StretchY / 100),new Dimension(1, 1), group.Rotation, 1, minOrder, DateTime.UtcNow.Ticks, null);
                        groupValue.Data = groupData;
                        // Adding the finished group to groupRoot lets a later pass use it as a
                        // child.
                        groupRoot.Add(group.GroupId, groupValue);
                    }
                    else
                    {
                        childrenGroups.Add(group.GroupId, group);
                    }
                }

                // If no group in a pass can be completed, the recursion stops and the remaining
                // groups are left out, for example when a group refers to an unknown group
                // id.
                if (childrenGroups.Count > 0 && childrenGroups.Count < groups.Count)
                {
                    foreach (ObjectValue value in setGroup(childrenGroups, groupRoot, convertValues))
                    {
                        tableObjects.Add(value);
                    }
                }
                else
                {
                    // groupRoot now holds every group still at the top level, including finished
                    // groups from earlier passes. The ungrouped elements were already collected by
                    // the first pass.
                    foreach (ObjectValue value in groupRoot.Values)
                    {
                        tableObjects.Add(value);
                    }
                }

                return tableObjects;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }
        #endregion

        #region メンバメソッド(publicメソッド)

        /// <summary>
        /// 画像、Swsをクリアする
        /// </summary>      
        public void Clear()
        {
            // This does nothing before Import, since swsLoader is set only there.
            if (this.swsLoader != null)
            {
                this.swsLoader.Clear();
            }
        }
        #endregion
    }
}
