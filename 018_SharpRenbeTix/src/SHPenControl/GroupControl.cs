/*
 * Represents a group of page objects as a Canvas that holds the UI elements of its child controls.
 * Children are kept in a dictionary keyed by object id and mirrored into the backing GroupObject;
 * the caller must add them through SetChild, because neither constructor creates them. Whenever
 * the group's absolute position, angle or magnification on the page is set, each child's absolute
 * values are recomputed from the group's and pushed down, which recurses through nested groups.
 * Rescale turns a new group magnification into a new rectangle and magnification for every child,
 * taking each child's rotation into account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System.Windows.Media;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// グループコントロールを提供します。
    /// </summary>
    internal class GroupControl : BaseControl
    {
        /// <summary>
        /// 子コントロールのリスト
        /// </summary>
        Dictionary<ObjectId, IObjectControl> children;

        /// <summary>
        /// キャンパスを取得します。
        /// </summary>
        Canvas canvas
        {
            // Valid only after CreateUIElement has assigned a Canvas to control; the second
            // constructor does not create one.
            get { return (Canvas)control; }
        }

        /// <summary>
        /// グループオブジェクトを取得します。
        /// </summary>
        Sharp.RenbeTix.SHPenObject.GroupObject grpObject
        {
            get { return (Sharp.RenbeTix.SHPenObject.GroupObject)data; }
        }

        /// <summary>
        /// GroupControl個体の生成です。
        /// 自身の子オブジェクトの生成は呼出し側で行ってください。
        /// </summary>
        /// <param name="connection">データ接続オブジェクト</param>
        /// <param name="parent">親の識別子</param>
        /// <param name="grpData">グループデータ</param>
        /// <param name="id">自分の識別子</param>
        /// <param name="isAttached">UIElement作成要求</param>
        public GroupControl(DataConnection connection, PageId parent, GroupData grpData, ObjectId id = null, bool isAttached = true)
            : base(grpData)
        {
            // Created first because the other members enumerate it and would fail on null.
            children = new Dictionary<ObjectId, IObjectControl>();
            //オブジェクト生成
            data = new SHPenObject.GroupObject(connection, parent, grpData, id);
            //UIElement作成
            if (isAttached)
            {
                createControl(grpData);
            }
        }

        /// <summary>
        /// データベースからコントロールを生成します。
        /// </summary>
        /// <param name="connection">データ接続クラス</param>
        /// <param name="id">オブジェクトの識別子</param>
        /// <param name="item">データベースのレコード</param>
        /// <param name="isAttached">UIElement作成要求</param>
        public GroupControl(DataConnection connection, ObjectId id, SHPenDataAccess.ObjectDetail item, bool isAttached = true)
            :base(null)
        {
            // This constructor builds no UI element, and SetAbsolutes runs before any child
            // exists, so children get their absolute values later through SetChild.
            children = new Dictionary<ObjectId, IObjectControl>();
            //オブジェクト生成
            data = new SHPenObject.GroupObject(connection, id, item);
            //絶対値設定
            SetAbsolutes();
        }

        /// <summary>
        /// 子オブジェクトのリストを返します。
        /// </summary>
        /// <returns></returns>
        public override Dictionary<ObjectId, IObjectControl> GetChildren()
        {
            // The live dictionary is returned, not a copy, so changes made through it bypass
            // GroupObject and the canvas.
            return children;
        }

        /// <summary>
        /// オブジェクトコントロールを返します。
        /// </summary>
        /// <param name="results">オブジェクトコントロールリスト</param>
        public override void GetAllObjects(ref System.Collections.ObjectModel.Collection<IObjectControl> results)
        {
            // Descendants are collected before the group itself, depth first: a group G holding
            // figures A and B yields A, B, G, and nested groups expand in place.
            foreach (var item in children.Values)
            {
                item.GetAllObjects(ref results);
            }
            results.Add(this);
        }

        /// <summary>
        /// ページでの絶対的なオブジェクト配置設定データを取得します。
        /// </summary>
        public override ObjectValue GetObjectValue(bool isReference = true)
        {
            // Each child's value, which for a nested group already holds its own children, is
            // appended to the Group list of this group's value.
            ObjectValue perse = base.GetObjectValue(isReference);
            foreach (var item in children.Values)
            {
                perse.Group.Add(item.GetObjectValue(isReference));
            }
            return perse;
        }

        /// <summary>
        /// UIElementを生成します。
        /// </summary>
        /// <param name="baseData">データ</param>
        public override void CreateUIElement(BaseData baseData = null)
        {
            //グループ
            var grpData = baseData as GroupData;
            if (grpData == null)
            {
                grpData = GetObjectData(true) as GroupData;
            }
            //子要素作成
            control = new Canvas();
            // A fresh Canvas replaces any earlier one, so each child's element is rebuilt and
            // attached to it instead of being moved over from the old canvas.
            foreach (var item in children.Values)
            {
                item.CreateUIElement();
                SetChildControl(item);
                var visual = item as BaseControl;
                if (visual != null)
                {
                    // Only children that derive from BaseControl get AdjustControl after being
                    // attached.
                    visual.AdjustControl();
                }
            }
            //自身
            canvas.Background = Brushes.Transparent;
            // The transparent background above makes the whole group area hit-testable in WPF, not
            // only where children draw; size, position and ZIndex come from the group's ObjectRect
            // and Order.
            canvas.Width = grpData.ObjectRect.Width;
            canvas.Height = grpData.ObjectRect.Height;
            Canvas.SetLeft(canvas, grpData.ObjectRect.Left);
            Canvas.SetTop(canvas, grpData.ObjectRect.Top);
            Panel.SetZIndex(canvas, grpData.Order);
        }

        /// <summary>
        /// UIElementを解放します。
        /// </summary>
        public override void ReleaseUIElement()
        {
            // Child elements are detached from this canvas before being released, because WPF will
            // not add an element that still has a parent to another panel; children without an
            // element are skipped.
            foreach (var item in children.Values)
            {
                var c = item.GetUIElement();
                if (c != null)
                {
                    canvas.Children.Remove(c);
                    item.ReleaseUIElement();
                }
            }
            base.ReleaseUIElement();
        }

        /// <summary>
        /// コントロールデータを反映します。
        /// </summary>
        /// <param name="baseData">コントロールデータ</param>
        public override void UpdateControl(BaseData baseData)
        {
            //何にもしない
        }

        /// <summary>
        /// 子コントロールを追加します。
        /// </summary>
        /// <param name="control">子コントロール</param>
        /// <param name="isAttached">自身へのアタッチの要否</param>
        public override void SetChild(IObjectControl control, bool isAttached = true)
        {
            //追加
            this.children.Add(control.GetObjectId(), control);
            // Dictionary.Add throws on a duplicate id before GroupObject is touched, so a repeated
            // child changes neither list.
            grpObject.Add(control.GetObjectId());
            //アタッチ
            if (isAttached)
            {
                var dispatcher = SHPenUtility.PageCanvasUtility.GetDispatcher();
                // Canvas changes must happen on the UI thread; Invoke is synchronous, so the child
                // is attached before its absolute values are set below.
                if (dispatcher.CheckAccess())
                {
                    SetChildControl(control);
                }
                else
                {
                    //Invokeで指定したActionが UIスレッドで実行（スレッドが Dispatcher を持っていないと 例外）
                    dispatcher.Invoke(new Action(()=>SetChildControl(control)));
                }
            }
            //絶対値設定
            SetChildAbsolutes(control);
        }
        /// <summary>
        /// 自身を含めた親から子に伝達するための子コントロールの描画要素を追加します。
        /// </summary>
        /// <param name="control"></param>
        private void SetChildControl(IObjectControl control)
        {
            var childct = control.GetUIElement();
            // The child is placed at the left and top of its ObjectRect, which are relative to the
            // group canvas, not to the page.
            Canvas.SetLeft(childct, control.GetObjectRect().Left);
            Canvas.SetTop(childct, control.GetObjectRect().Top);
            // WPF throws if the element already has a parent, which is why ReleaseUIElement
            // detaches children first.
            canvas.Children.Add(childct);
        }

        /// <summary>
        /// 子コントロールの絶対値を設定します。
        /// </summary>
        /// <param name="control">子コントロールの参照
        /// </param>
        public override void SetChildAbsolutes(IObjectControl control)
        {
            // All three values are derived from the group's current absolute values, so the
            // group's own absolutes must be current before a child is attached.
            control.SetAbsoluteRotate(CalcAbsoluteRotate(control));
            control.SetAbsoluteRescale(CalcAbsoluteRescale(control));
            control.SetAbsoluteMove(CalcAbsoluteMove(control));
        }

        /// <summary>
        /// 子コントロールを削除します。
        /// </summary>
        /// <param name="control">子コントロール</param>
        public override void RemoveChild(IObjectControl control)
        {
            //子リストから削除
            children.Remove(control.GetObjectId());
            // Removal from the dictionary and from GroupObject is keyed by id; Dictionary.Remove
            // ignores an id it does not hold.
            grpObject.Remove(control.GetObjectId());
            //描画リストから削除
            var childctl = control.GetUIElement();
            canvas.Children.Remove(childctl);
        }

        /// <summary>
        /// 保持しているオブジェクトの数を取得します。
        /// </summary>
        public override int GetObjectCount()
        {
            // The group adds only what its children report and does not count itself, so an empty
            // group returns 0.
            int count = 0;
            foreach (var item in children.Values)
            {
                count += item.GetObjectCount();
            }
            return count;
        }

        #region 追加定義

        /// <summary>
        /// コントロールのデータオブジェクトのデータを設定します。
        /// </summary>
        /// <param name="baseData">コントロール設定データ</param>
        /// <param name="force">強制実行</param> 
        protected override bool setPropertyData(BaseData baseData, bool force = false)
        {
            //グループの子オブジェクトは外から変更しない
            return false;
        }

        /// <summary>
        /// コントロールのデータオブジェクトのデータを設定します。
        /// </summary>
        /// <param name="setData">コントロールのデータオブジェクトのデータ</param>
        /// <param name="force">強制実行</param>
        public override void SetObjectData(BaseData setData, bool force = false)
        {
            //自身のデータ変更しません
        }

        /// <summary>
        /// 移動します。
        /// </summary>
        /// <param name="rect">移動先の矩形</param>
        public override void MoveControl(Rect rect)
        {
            base.MoveControl(rect);
            // Only the canvas size changes; children keep their positions relative to the canvas.
            canvas.Width = rect.Width;
            canvas.Height = rect.Height;
        }

        /// <summary>
        /// 拡大・縮小します。
        /// </summary>
        /// <param name="mag">拡大・縮小する積率</param>
        /// <param name="force">強制</param>
        /// <returns>実行可否</returns>
        public override bool Rescale(Dimension mag, bool force = false)
        {
            bool result = false;
            // Runs only when either axis of the magnification changes or force is set; childMag is
            // the ratio of new to old magnification, so going from (1, 1) to (2, 1) gives (2, 1).
            if ((data.Magnification.X != mag.X || data.Magnification.Y != mag.Y) | force)
            {
                //子絶対拡大率
                Dimension childMag = new Dimension(mag.X / data.Magnification.X, mag.Y / data.Magnification.Y);

                //Undo
                PushUndo(OperationTypes.Operation.Rescale, data.Magnification, mag, Sharp.RenbeTix.SHPenUtility.MonitorManager.GetObjectByte(mag));

                //倍率設定
                data.Magnification = mag;

                //Undo     ---　負荷軽減のためここで一時停止
                var Ispause = UndoManager.Page().IsDisabled;
                // Recording is paused during the child updates and resumed below only when it was
                // not already disabled, so an outer pause stays in effect.
                if (!Ispause)
                {
                    UndoManager.Page().PauseOperation();
                }
                //子要素の絶対倍率でリスケール 角度と倍率接地は独立している
                foreach (var key in children.Keys)
                {
                    //位置
                    Rect rout = children[key].GetObjectRect();
                    //角度
                    double rot = children[key].GetRotation();
                    //倍率
                    var rescale = children[key].GetMagnification();
                    var rx = rescale.X;
                    var ry = rescale.Y;
                    // The angle is folded into the range 0 to under 180 because a half turn does
                    // not change which local axis lines up with which group axis.
                    double absrot = Math.Abs(rot % 180);
                    //折り返し変形を考慮したリスケール値計算
                    Point[] bfp = new[] { new Point(1, 0), new Point(0, 1) };
                    Point[] afp = new[] { new Point(1, 0), new Point(0, 1) };
                    // bfp holds the unit axes rotated by absrot, and afp the same axes rotated and
                    // then scaled by childMag, since Scale is appended after Rotate; for angle a,
                    // bfp[0] is (cos a, sin a) and afp[0] is (cos a times sx, sin a times sy).
                    var bfm = new Matrix();
                    bfm.Rotate(absrot);
                    bfm.Transform(bfp);
                    bfm.Scale(childMag.X, childMag.Y);
                    bfm.Transform(afp);
                    // Each ratio uses the component that dominates at this angle, which keeps the
                    // divisor at least about 0.707. Near 0 or 180 degrees the child's x scales by
                    // childMag.X and its y by childMag.Y; near 90 degrees the axes swap, so a
                    // child at 90 degrees with magnification (1, 1) under childMag (2, 1) becomes
                    // (1, 2).
                    if (absrot <= 45 || 135 <= absrot)
                    {
                        rx *= afp[0].X / bfp[0].X;
                        ry *= afp[1].Y / bfp[1].Y;
                    }
                    else
                    {
                        rx *= afp[0].Y / bfp[0].Y;
                        ry *= afp[1].X / bfp[1].X;
                    }
                    // scalex and scaley are the factors by which the child's own size changes, new
                    // magnification over old.
                    double scalex = rx / rescale.X;
                    double scaley = ry / rescale.Y;
                    //折り返し変形を考慮したリスケール後の移動目標求める
                    Point center = new Point(rout.X+rout.Width/2, rout.Y+rout.Height/2);
                    // The child's rectangle is scaled about its own center, and that center is
                    // then moved to where the group scaling puts it: rect (10, 10, 20, 20) with
                    // childMag (2, 1) and factors (2, 1) gives (20, 10, 40, 20).
                    Point scalecenter = new Point(center.X*childMag.X, center.Y*childMag.Y);
                    Matrix m3 = new Matrix();
                    m3.Translate(-center.X, -center.Y);
                    m3.Scale(scalex, scaley);
                    m3.Translate(scalecenter.X, scalecenter.Y);
                    // Rect.Transform returns the axis-aligned bounding box of the transformed
                    // rectangle.
                    var bnd = Rect.Transform(rout, m3);
                    //絶対移動と絶対倍率の設定
                    children[key].Move(bnd, false);
                    // The child is moved first and then given its new magnification rx, ry, with
                    // force passed on.
                    var ms = new Dimension(rx, ry);
                    children[key].Rescale(ms, force);                    
                }

                //一時停止終了
                if (!Ispause)
                {
                    UndoManager.Page().ResumeOperation();
                }
                //Undoここまで

                //拡大・縮小後の描画要素
                RescaleControl(childMag);
                // After the group's own drawing is rescaled, SetAbsoluteRescale pushes the new
                // magnification down into every child's absolute values.
                result = true;
                SetAbsoluteRescale(mag);
            }
            return result;
        }

        /// <summary>
        /// 白黒で反転画像を取得します
        /// </summary>
        /// <param name="captureFillImage">塗りつぶし描画をして取得するならtrue</param>
        /// <returns>UIElement画像。</returns>
        public override System.Windows.Media.Imaging.BitmapSource GetMonochromeDrawBitmap(double dpiX, double dpiY, double scale = 1, bool captureFillImage=false)
        {
            // Groups ignore captureFillImage and return their normal drawing.
            return GetDrawBitmap(dpiX,dpiY,scale);
        }

        /// <summary>
        /// 絶対的なページに対しての位置を設定します。
        /// </summary>
        /// <param name="value">位置を表す矩形</param>
        public override void SetAbsoluteMove(Rect value)
        {
            //自身
            absoluteMove = value;
            //子
            foreach (var child in children.Values)
            {
                // Each child's absolute rectangle is recomputed from the new group rectangle; a
                // nested group's own override carries the change further down.
                child.SetAbsoluteMove(CalcAbsoluteMove(child));
            }
        }

        /// <summary>
        /// 絶対的なページに対しての回転角を設定します。
        /// </summary>
        /// <param name="value">回転角</param>
        public override void SetAbsoluteRotate(double value)
        {
            //自身
            absoluteAngle = value;
            //子
            foreach (var child in children.Values)
            {
                // Rotating the group turns each child about the group's center, so both the
                // child's angle and its position change.
                child.SetAbsoluteRotate(CalcAbsoluteRotate(child));
                child.SetAbsoluteMove(CalcAbsoluteMove(child));
            }
            
        }

        /// <summary>
        /// 絶対的なページに対しての倍率を設定します。
        /// </summary>
        /// <param name="value">倍率</param>
        public override void SetAbsoluteRescale(Dimension value)
        {
            //自身
            absoluteMag = value;
            //子
            foreach (var child in children.Values)
            {
                // Rescaling can shift child positions, so each child's absolute move is recomputed
                // along with its magnification.
                child.SetAbsoluteMove(CalcAbsoluteMove(child));
                child.SetAbsoluteRescale(CalcAbsoluteRescale(child));
            }
        }

        /// <summary>
        /// ページでの絶対的な移動を計算します。
        /// </summary>
        /// <param name="child">子コントロール</param>
        private Rect CalcAbsoluteMove(IObjectControl child)
        {
            // The child's rect is relative to the group: its center is shifted onto the page by
            // the group's absolute origin and rotated about the group's absolute center by the
            // group's absolute angle, and the child keeps its unrotated width and height. Example:
            // a group at (100, 100, 200, 100) turned 90 degrees with a child at (0, 0, 20, 20)
            // moves the child's center from (110, 110) about (200, 150) to (240, 60), giving (230,
            // 50, 20, 20).
            Rect outer = child.GetObjectRect();
            Point center = new Point(absoluteMove.X + absoluteMove.Width / 2, absoluteMove.Y + absoluteMove.Height / 2);
            var rotation = absoluteAngle;
            Point childcenter = new Point(outer.X + outer.Width / 2 + absoluteMove.X, outer.Y + outer.Height / 2 + absoluteMove.Y);
            Matrix m2 = new Matrix();
            m2.RotateAt(rotation, center.X, center.Y);
            Point newpoint = m2.Transform(childcenter);
            outer.Location = newpoint;
            outer.Offset(-outer.Width/2, -outer.Height/2);
            return outer;
        }

        /// <summary>
        /// ページでの絶対的な回転を計算します。
        /// </summary>
        /// <param name="child">子コントロール</param>
        private double CalcAbsoluteRotate(IObjectControl child)
        {
            // Angles add without normalising: a child at 30 degrees in a group at 45 gives 75, and
            // sums can exceed 360.
            var result = child.GetRotation() + absoluteAngle;
            return result;
        }

        /// <summary>
        /// ページでの絶対的な倍率を計算します。
        /// </summary>
        /// <param name="child">子コントロール</param>
        private Dimension CalcAbsoluteRescale(IObjectControl child)
        {
            // The group's magnification is not multiplied in here; Rescale writes the group's
            // scaling into each child's own magnification instead.
            return child.GetMagnification();
        }
        #endregion
    }
}
