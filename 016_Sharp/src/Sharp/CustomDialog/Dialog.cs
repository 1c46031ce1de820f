/*
 * Holds what the custom file dialog returns and scales dialog content for screen DPI and a
 * menu-size setting. DialogResult carries the chosen files, storage kind, folder text and file
 * name. When a DpiChangeProtector is loaded, it reads the static Globals.MenuSizeFor4K and sets a
 * LayoutTransform on its parent. That transform cancels the device DPI scaling and then applies
 * the menu factor of 1.0, 1.5 or 2.0. Globals keeps shared static settings. It also computes the
 * same combined factor from the GDI desktop DPI, which it uses to size dialogs from a 450×250
 * base.
 */
using Sharp.DaldaDor.Data;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen;

namespace Sharp.CustomDialog
{
    /// <summary>
    /// 画面から設定された内容を保持するクラス
    /// </summary>
    public class DialogResult
    {
        /// <summary>
        /// 選択されたファイルのリストを取得する
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> FileList { get; private set; }

        /// <summary>
        /// 選択されたストレージの種類を取得する
        /// </summary>
        public StorageType Storage { get; private set; }

        /// <summary>
        /// エディットボックスに表示されているフォルダパス情報を取得する
        /// </summary>
        public string LastFolder { get; private set; }

        /// <summary>
        /// エディットボックスに表示されているファイル名情報を取得する
        /// </summary>
        public string FileName { get; private set; }
        
        /// <summary>
        /// ストレージを表す値
        /// </summary>
        public enum StorageType
        {
            ///<summary>
            /// ローカルストレージ
            ///</summary>
            LocalStorage,
            ///<summary>
            /// オンラインストレージ
            ///</summary>
            OnlineStorage,

            ///<summary>
            /// USBストレージ
            ///</summary>
            USBStorage,

            ///<summary>
            /// Googleストレージ
            ///</summary>
            GoogleStorage,

            ///<summary>
            /// OneDriveストレージ
            ///</summary>
            OneDriveStorage,

            ///<summary>
            /// SharePointストレージ
            ///</summary>
            SharePointStorage,
        }

        /// <summary>
        /// 設定された値を格納するコンストラクタ
        /// </summary>
        /// <param name="fileList">ファイルリスト</param>
        /// <param name="type">ストレージタイプ</param>
        /// <param name="lastFolder">パス情報</param>
        /// <param name="fileName">ファイル名</param>
        public DialogResult(System.Collections.ObjectModel.Collection<string> fileList, StorageType type, string lastFolder = "", string fileName = "")
        {
            // 設定された値を格納
            FileList = fileList;
            // Values are stored as passed, with no checks; fileList keeps the caller's reference,
            // so a null list or later edits by the caller show through FileList.
            Storage = type;
            LastFolder = lastFolder;
            FileName = fileName;
        }
    }
    /// <summary>
    /// 表示拡大率に合わせて親要素をリスケールするデコレータ
    /// </summary>
    public class DpiChangeProtector : System.Windows.Controls.Decorator
    {
        /// <summary>S</summary>
        public const double SMALL_SCALE_SIZE = 1.0;
        /// <summary>M</summary>
        public const double MEDIUM_SCALE_SIZE = 1.5;
        /// <summary>L</summary>
        public const double LARGE_SCALE_SIZE = 2.0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DpiChangeProtector()
            :base()
        {
            // The scale is worked out on each Loaded event, so a change to Globals.MenuSizeFor4K
            // takes effect only when the element is next loaded.
            Loaded += (s, e) =>
            {
                // None (0) and any value outside the enum reach the default branch and use factor
                // 1.0, the same as Small.
                switch (Globals.MenuSizeFor4K)
                {
                    case Globals.MenuSize4K.Medium:
                        Scale(MEDIUM_SCALE_SIZE);
                        break;
                    case Globals.MenuSize4K.Large:
                        Scale(LARGE_SCALE_SIZE);
                        break;
                    case Globals.MenuSize4K.Small:
                        Scale(SMALL_SCALE_SIZE);
                        break;
                    default:
                        Scale(SMALL_SCALE_SIZE);
                        break;
                }
            };
        }

        /// <summary>
        /// 拡張係数によるリスケール
        /// </summary>
        /// <param name="scaleFactor"></param>
        private void Scale(double scaleFactor)
        {
            // FromVisual gives null while the element is not attached to a presentation source; in
            // that case no transform is set.
            PresentationSource source = PresentationSource.FromVisual(this);

            if (source != null && source.CompositionTarget != null)
            {
                //倍率に関する指定を取得
                Matrix m = source.CompositionTarget.TransformToDevice;

                //値を算出
                double dpiScaleX = 1 / m.M11;
                // M11 and M22 are device pixels per unit, so at 144 DPI M11 is 1.5 and dpiScaleX
                // becomes about 0.667, which undoes the system scaling.
                double dpiScaleY = 1 / m.M22;

                // Applying the menu factor after the cancel makes the result absolute: at 144 DPI
                // with Medium, 0.667 × 1.5 gives 1.0, which the 1.5 device transform renders at
                // 1.5× physical pixels.
                dpiScaleX = dpiScaleX * scaleFactor;
                dpiScaleY = dpiScaleY * scaleFactor;

                //倍率情報をセットする
                var aScaleTransform = new ScaleTransform(dpiScaleX, dpiScaleY);
                // Freezing makes the transform read-only, so WPF can share it without tracking
                // changes.
                if (aScaleTransform.CanFreeze) aScaleTransform.Freeze();
                // The transform is set on the parent, not on this decorator, and the cast throws
                // InvalidCastException if the parent is not a FrameworkElement.
                if (this.Parent != null)
                {
                    ((FrameworkElement)this.Parent).LayoutTransform = aScaleTransform;
                }
            }
        }
    }

    /// <summary>
    /// Static, process-wide settings and helpers; every field here is shared by all dialogs and can
    /// be changed by any caller.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// 4K対応（メニューを拡大する）:メニュー拡大率
        /// </summary>
        public enum MenuSize4K : int
        {
            /// <summary>
            /// The numeric values run from None (0) to Large (3), and each Description text repeats
            /// its member name.
            /// </summary>
            [Description("Large")]
            Large = 3,

            [Description("Medium")]
            Medium = 2,

            [Description("Small")]
            Small = 1,

            [Description("None")]
            None = 0,
        }

        /// <summary>
        /// 4K対応（メニューを拡大する）における拡大倍率
        /// </summary>
        public static MenuSize4K MenuSizeFor4K = MenuSize4K.Small;


        /// <summary>
        /// 上段画面サイズ
        /// </summary>
        private static Rect TOP_WINDOW_SIZE = new Rect(new Size(450, 250));


        /// <summary>
        /// WideBoard画面左端ポジション
        /// </summary>
        public static double WideboardLeftPoistion = 0;

        /// <summary>
        /// 元の左端ポジション
        /// </summary>
        public static double originalLeftPoistion = 0;

        /// <summary>
        /// WideBoard幅
        /// </summary>
        public static double WIDEBOARDWIDTH = 0;

        /// <summary>
        /// Wideboard高さ
        /// </summary>
        public static double WIDEBOARDHEIGHT = 0;

        /// <summary>
        /// LeftMargin
        /// </summary>
        public static double LeftMargin = 0;

        /// <summary>
        /// サイトURL
        /// </summary>
        public static string SiteUrl = null;

        /// <summary>
        /// ドメイン名
        /// </summary>
        public static string DomainName = null;

        /// <summary>
        /// Googleタイムアウト値
        /// </summary>
        public static double GoogleTimeOutValue = 0;
        
        /// <summary>
        /// WidemodeのフラグをBool型で変数に持つ
        /// </summary>
        public static bool IsWideBoard = false;


        /// <summary>現在のDPI対応の表示拡大率を取得する</summary>
        /// <returns></returns>
        public static Point GetCurrentScalingFactorForDPI()
        {
            // Starts at 1 so that the result is 100% if nothing overwrites it.
            Point factor = new Point(1, 1);

            // Graphics.FromHwnd(IntPtr.Zero) gives a desktop graphics context, so the DPI read
            // here is the screen's, not a particular window's.
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
#pragma warning disable
                // 96 DPI is the 100% baseline, so 144 DPI gives 96 / 144 ≈ 0.667 and 96 DPI gives
                // 1.0.
                factor.X = 96 / g.DpiX;
                factor.Y = 96 / g.DpiY;
#pragma warning restore
            }
            return factor;
        }

        /// <summary>
        /// 4K対応（メニューを拡大する）を含む現在デバイスの拡大/表示倍率を返す
        /// </summary>
        /// <returns></returns>
        public static Point GetCurrentScalingFactor()
        {
            //まずはDPI対応の拡大率を取得する(Default: 100%)
            Point dpi = GetCurrentScalingFactorForDPI();

            //4K対応（メニューを拡大する）を加味した表示拡大率の算出
            switch (MenuSizeFor4K)
            {
                // These factors are the same constants DpiChangeProtector uses, so sizes computed
                // here match the transform applied to dialog content.
                case MenuSize4K.Large:
                    dpi.X *= DpiChangeProtector.LARGE_SCALE_SIZE;
                    dpi.Y *= DpiChangeProtector.LARGE_SCALE_SIZE;
                    break;

                case MenuSize4K.Medium:
                    dpi.X *= DpiChangeProtector.MEDIUM_SCALE_SIZE;
                    dpi.Y *= DpiChangeProtector.MEDIUM_SCALE_SIZE;
                    break;

                // None also falls through to default here and keeps the pure DPI factor.
                case MenuSize4K.Small:
                default:
                    dpi.X *= DpiChangeProtector.SMALL_SCALE_SIZE;
                    dpi.Y *= DpiChangeProtector.SMALL_SCALE_SIZE;
                    break;
            }

            // Example: at 96 DPI with Large, both axes are 1.0 × 2.0 = 2.0.
            return dpi;
        }

        /// <summary>
        /// 現在デバイスにおける
        /// FileDialog、HistoryやらAddDiretoryの再ロードサイズ
        /// </summary>
        /// <returns></returns>
        public static Point GetFileDialogSize()
        {
            // GetCurrentScalingFactor is called once for each axis, so the DPI is read twice. At
            // 96 DPI with Large, the result is 450 × 2 = 900 by 250 × 2 = 500.
            return new Point(TOP_WINDOW_SIZE.Width * GetCurrentScalingFactor().X,
                             TOP_WINDOW_SIZE.Height * GetCurrentScalingFactor().Y);
        }

        /// <summary>参照リンク：その他</summary>
        public const int REF_LINK_NOTHING = 0;
        /// <summary>参照リンク：有効期限、DL回数制限あり</summary>
        public const int REF_LINK_LIMIT = 1;
        /// <summary>参照リンク：無期限</summary>
        public const int REF_LINK_NOLIMIT = 2;
    }
}
