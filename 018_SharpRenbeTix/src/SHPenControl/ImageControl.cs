/*
 * Shows an image object as a WPF Image inside its own Canvas, keeps that view in step with the
 * stored ImageObject, and reports its memory estimate. The bitmap comes from the trimmed image
 * when one exists, and otherwise is clipped from the full image by TrimedRect. Size on screen
 * comes from one shared MatrixTransform. It holds the bitmap's DPI relative to DotsPerInch, and
 * RescaleControl multiplies the magnification into it. That transform must exist before
 * RescaleControl runs. setPropertyData compares incoming ImageData with the stored object, writes
 * only the parts that differ (trim image, trim rect, magnification, object rect), and returns true
 * if anything was written.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenObject;
using SHPenDataAccess = Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenControl {
    /// <summary>
    /// 画像オブジェクトのコントロールクラス
    /// </summary>
    internal class ImageControl : BaseControl {
        private Canvas image {
            get { return (Canvas)this.control; }
        }
        private ImageObject imageObject {
            get { return (ImageObject)this.data; }
        }

        /// <summary>
        /// The Image element that holds the bitmap; it is the only child of the canvas returned by
        /// image.
        /// </summary>
        private Image imageControl;
        /// <summary>
        /// Transform shared by CreateUIElement, setPropertyData and RescaleControl; each of them
        /// multiplies the magnification into it.
        /// </summary>
        private MatrixTransform matrixTransform;

        /// <summary>
        /// If building the control fails, a DeleteData revert is queued for this object's id before
        /// the wrapped exception is rethrown.
        /// </summary>
        public ImageControl(DataConnection connection, PageId parent, ImageData imageData, ObjectId id = null, bool isAttached = true) : base(imageData) {
            this.data = new ImageObject(connection, parent, imageData, id);
            if (isAttached == true) {
                try {
                    this.createControl(imageData);
                } catch (Exception ex) {
                    SHPenException.PushRevert(this.GetObjectId(), SHPenException.RevertType.DeleteData, ex);
                    throw SHPenException.Get(ex);
                }
            }
        }
        /// <summary>
        /// Rebuilds the control from a stored object detail; the control is created from the
        /// object's own data, not from a caller-supplied ImageData.
        /// </summary>
        public ImageControl(DataConnection connection, ObjectId id, SHPenDataAccess.ObjectDetail item, bool isAttached = true) : base(null) {
            this.data = new ImageObject(connection, id, item);
            if (isAttached == true) {
                this.createControl((ImageData)this.data.GetData(true));
            }
            this.SetAbsolutes();
        }
 
        public override void CreateUIElement(BaseData baseData = null) {
            ImageData imageData = baseData as ImageData;
            if (imageData == null) {
                imageData = this.GetObjectData(true) as ImageData;
            }

	        this.imageControl = new Image();
            this.imageControl.SetBinding(FrameworkElement.WidthProperty, new Binding("Width") { Source = this.image });
            this.imageControl.SetBinding(FrameworkElement.HeightProperty, new Binding("Height") { Source = this.image });
            // With no stretching, the bitmap is drawn at its own size; all scaling comes from the
            // render transform.
            this.imageControl.Stretch = System.Windows.Media.Stretch.None;
            this.imageControl.HorizontalAlignment = HorizontalAlignment.Left;
            this.imageControl.VerticalAlignment = VerticalAlignment.Top;

            BitmapSource bitmapSource = null;
            // A saved trimmed bitmap is used as it is; otherwise the visible part is cut from the
            // full image using TrimedRect.
            if (imageData.TrimedImage != null) {
                bitmapSource = imageData.TrimedImage.Bitmap;
            } else {
                bitmapSource = imageData.Image.Clip(imageData.TrimedRect);
            }
            this.imageControl.Source = bitmapSource;
            Matrix matrix = new Matrix();
            // Converts bitmap DPI to the display's DPI; for example, 144 DPI against 96 gives a
            // scale of 1.5. A zero DPI divides DotsPerInch by itself, giving a scale of 1.
            if (bitmapSource.DpiX == 0 || bitmapSource.DpiY == 0) {
                matrix.Scale(SHPenUtility.DotsPerInch.X / SHPenUtility.DotsPerInch.X, SHPenUtility.DotsPerInch.Y / SHPenUtility.DotsPerInch.Y);
            } else {
                matrix.Scale(bitmapSource.DpiX / SHPenUtility.DotsPerInch.X, bitmapSource.DpiY / SHPenUtility.DotsPerInch.Y);
            }
            this.matrixTransform = new MatrixTransform(matrix);

            // Multiplies the magnification onto the DPI scale; for example, 1.5 × 2 gives 3.
            this.RescaleControl(imageData.Magnification);

            RenderOptions.SetBitmapScalingMode(this.imageControl, BitmapScalingMode.HighQuality);

            // The canvas is sized and placed from ObjectRect, and its z-order is taken from Order.
            this.control = new Canvas();
            this.image.Children.Add(this.imageControl);
            this.image.Width = imageData.ObjectRect.Width;
            this.image.Height = imageData.ObjectRect.Height;
            Canvas.SetLeft(this.image, imageData.ObjectRect.Left);
            Canvas.SetTop(this.image, imageData.ObjectRect.Top);
            Panel.SetZIndex(this.image, imageData.Order);
        }

        public override void ReleaseUIElement() {
            // Bindings and Source are cleared before the reference is dropped, so the Image no
            // longer holds the bitmap or the canvas.
            if (this.imageControl != null) {
                BindingOperations.ClearAllBindings(this.imageControl);
                this.imageControl.Source = null;
                this.imageControl = null;
            }
            if (this.image != null) {
                this.image.Children.Clear();
            }
            base.ReleaseUIElement();
        }

        /// <summary>
        /// Replaces the bitmap and the canvas size only; the render transform is left as it is, so
        /// DPI and magnification changes go through setPropertyData.
        /// </summary>
        public override void UpdateControl(BaseData baseData) {
            ImageData imageData = baseData as ImageData;
            if (imageData != null) {
                try {
                    if (imageData.TrimedImage != null) {
                        this.imageControl.Source = imageData.TrimedImage.Bitmap;
                    } else {
                        this.imageControl.Source = imageData.Image.Clip(imageData.TrimedRect);
                    }
                    this.image.Width = imageData.ObjectRect.Width;
                    this.image.Height = imageData.ObjectRect.Height;
                    this.image.UpdateLayout();
                } catch (Exception ex) {
                    throw SHPenException.Get(ex);
                }
            }
        }

        protected override bool setPropertyData(BaseData baseData, bool force = false) {
            bool result = false;

            if (baseData is ImageData) {
                ImageData imageData = baseData as ImageData;

                //１）トリミング画像の設定
                BitmapData imageForMatrix = null;
                // A trimmed image is saved under a file name built from this object's id; without
                // one, the trim file is deleted. The DPI matrix is rebuilt only when that deletion
                // reports true.
                if (imageData.TrimedImage != null) {
                    imageForMatrix = imageData.TrimedImage;
                    this.imageObject.SaveTrimImage(imageForMatrix, imageData.GetTrimedFileName(this.GetObjectId().Value.ToString()));
                    result = true;
                } else {
                    if (imageObject.DeleteTrimImage() == true) {
                        imageForMatrix = imageData.Image;
                        result = true;
                    }
                }

                //２）表示倍率の設定
                if (imageForMatrix != null) {
                    // Uses the magnification currently stored on the object, because step 4 below
                    // has not yet applied the new one.
                    Matrix matrix = new Matrix();
                    if (imageForMatrix.DpiX == 0 || imageForMatrix.DpiY == 0) {
                        matrix.Scale(SHPenUtility.DotsPerInch.X / SHPenUtility.DotsPerInch.X, SHPenUtility.DotsPerInch.Y / SHPenUtility.DotsPerInch.Y);
                    } else {
                        matrix.Scale(imageForMatrix.DpiX / SHPenUtility.DotsPerInch.X, imageForMatrix.DpiY / SHPenUtility.DotsPerInch.Y);
                    }
                    this.matrixTransform = new MatrixTransform(matrix);
                    this.RescaleControl(this.imageObject.Magnification);
                }

                //３）クリップ領域の設定
                if (this.imageObject.GetTrimedRect() != imageData.TrimedRect) {
                    Rect rect = new Rect();
                    Rect area = imageData.TrimedRect;
                    rect.X = area.X;
                    rect.Y = area.Y;
                    rect.Width = area.Width;
                    rect.Height = area.Height;
                    this.imageObject.SetTrimedRect(rect);
                    result = true;
                }

                //４）倍率設定
                if (this.imageObject.Magnification != imageData.Magnification) {
                    Dimension dimension = new Dimension(imageData.Magnification.X, imageData.Magnification.Y);
                    this.Rescale(dimension, false);
                    result = true;
                }

                //５）オブジェクト領域の設定
                if (this.imageObject.GetObjectRect() != imageData.ObjectRect) {
                    Rect rect = this.imageObject.GetObjectRect();
                    Rect area = imageData.ObjectRect;
                    rect.X = area.X;
                    rect.Y = area.Y;
                    rect.Width = area.Width;
                    rect.Height = area.Height;
                    this.Move(rect);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Moves the control through the base class, then makes the canvas match the new size.
        /// </summary>
        public override void MoveControl(Rect rect) {
            base.MoveControl(rect);
            this.image.Width = rect.Width;
            this.image.Height = rect.Height;
        }

        public override void RescaleControl(Dimension mag) {
            // Matrix is a value type, so the scaled copy has to be assigned back. Repeated calls
            // compound: scaling by 2 twice gives 4.
            Matrix matrix = this.matrixTransform.Matrix;
            matrix.Scale(mag.X, mag.Y);
            this.matrixTransform.Matrix = matrix;
            this.imageControl.RenderTransform = this.matrixTransform;
        }

        /// <summary>
        /// オブジェクトデータのプロパティを反映させた際の容量をバイト数で返す.
        /// </summary>
        /// <returns>プロパティ設定した結果のバイト数</returns>
        public override int GetObjectByte() {
            // Adds four bytes for each unit of the source's Width × Height to the data estimate; a
            // 100 × 50 source adds 20,000.
            return MonitorManager.GetObjectByte(this.GetObjectData(true)) + (int)(this.imageControl.Source.Width * this.imageControl.Source.Height * 4);
        }

        /// <summary>
        /// 原寸置きにおけるイメージを取得します。
        /// </summary>
        public BitmapImage GetOriginalImage() {
            BitmapImage result = null;

            // Returns null when the data is not an ImageObject; otherwise it returns the full,
            // untrimmed bitmap.
            ImageObject imageObject = this.data as ImageObject;
            if (imageObject != null) {
                result = imageObject.Image.Bitmap;
            }
            return result;
        }

        /// <summary>
        /// オブジェクトの描画に必要な情報を取得する（印刷用などの白黒キャプチャ）
        /// </summary>
        public override BitmapSource GetMonochromeDrawBitmap(double dpiX, double dpiY, double scale = 1.0d, bool captureFillImage = false) {
            // Images are captured exactly as drawn; captureFillImage has no effect here.
            return GetDrawBitmap(dpiX, dpiY, scale);
        }

    }
}
