namespace TeldeNor.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して ResGen
    // を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TeldeNor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべてのリソース検索に対する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   TeldeNor に類似した文字列を検索します。
        /// </summary>
        public static string strApplicationName {
            get {
                return ResourceManager.GetString("strApplicationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似した文字列を検索します。
        /// </summary>
        public static string strCancel {
            get {
                return ResourceManager.GetString("strCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存 に類似した文字列を検索します。
        /// </summary>
        public static string strCaptureDialogFileSave {
            get {
                return ResourceManager.GetString("strCaptureDialogFileSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャプチャ画像のサイズ に類似した文字列を検索します。
        /// </summary>
        public static string strCaptureDialogLabel {
            get {
                return ResourceManager.GetString("strCaptureDialogLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選択 に類似した文字列を検索します。
        /// </summary>
        public static string strCaptureDialogName {
            get {
                return ResourceManager.GetString("strCaptureDialogName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リセット に類似した文字列を検索します。
        /// </summary>
        public static string strCaptureDialogReset {
            get {
                return ResourceManager.GetString("strCaptureDialogReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   モバイルに送る に類似した文字列を検索します。
        /// </summary>
        public static string strCaptureDialogSendToPenMobile {
            get {
                return ResourceManager.GetString("strCaptureDialogSendToPenMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ペンソフトに送る に類似した文字列を検索します。
        /// </summary>
        public static string strCaptureDialogSendToPenSoft {
            get {
                return ResourceManager.GetString("strCaptureDialogSendToPenSoft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   閉じる に類似した文字列を検索します。
        /// </summary>
        public static string strClose {
            get {
                return ResourceManager.GetString("strClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ペンソフトが実行していません。ペンソフトを実行してください。 に類似した文字列を検索します。
        /// </summary>
        public static string strErrRunningPensoft {
            get {
                return ResourceManager.GetString("strErrRunningPensoft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TeldeNor.exe に類似した文字列を検索します。
        /// </summary>
        public static string strExtension {
            get {
                return ResourceManager.GetString("strExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   切欠き部を含む に類似した文字列を検索します。
        /// </summary>
        public static string strNavigateDialogFullScreen {
            get {
                return ResourceManager.GetString("strNavigateDialogFullScreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NavigateDialog に類似した文字列を検索します。
        /// </summary>
        public static string strNavigateDialogName {
            get {
                return ResourceManager.GetString("strNavigateDialogName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャプチャ に類似した文字列を検索します。
        /// </summary>
        public static string strNavigateDialogText {
            get {
                return ResourceManager.GetString("strNavigateDialogText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   クリップボードに画像が見つかりませんでした に類似した文字列を検索します。
        /// </summary>
        public static string strNoImageClipborard {
            get {
                return ResourceManager.GetString("strNoImageClipborard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TeldeNorが既に実行されていました。 に類似した文字列を検索します。
        /// </summary>
        public static string strRunningApplication {
            get {
                return ResourceManager.GetString("strRunningApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TeldeNorを表示する に類似した文字列を検索します。
        /// </summary>
        public static string strShowApplication {
            get {
                return ResourceManager.GetString("strShowApplication", resourceCulture);
            }
        }
    }
}
