namespace DataCabinetOnlineSDK.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataCabinetOnlineSDK.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします
        ///   現在のスレッドの CurrentUICulture プロパティをすべてのリソース参照に対して
        ///   オーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   1.1.0.0 のように型指定された文字列に似ている文字列を検索します。
        /// </summary>
        internal static string SDKVersion {
            get {
                return ResourceManager.GetString("SDKVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定したホストの名前が解決されませんでした。
        /// </summary>
        internal static string ST_E_CONNECTION {
            get {
                return ResourceManager.GetString("ST_E_CONNECTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証に失敗しました。
        /// </summary>
        internal static string ST_E_LOGINAUTH {
            get {
                return ResourceManager.GetString("ST_E_LOGINAUTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   システムメンテナンス中です。しばらくしてから、再度お試しください。
        /// </summary>
        internal static string ST_E_SEVER_MAINTENANCE {
            get {
                return ResourceManager.GetString("ST_E_SEVER_MAINTENANCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   正常終了しました
        /// </summary>
        internal static string ST_E_SUCCESS {
            get {
                return ResourceManager.GetString("ST_E_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー内部でエラーが発生しました。
        /// </summary>
        internal static string ST_E_SYSTEM {
            get {
                return ResourceManager.GetString("ST_E_SYSTEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   :
        /// </summary>
        internal static string ST_RE_0_Separater {
            get {
                return ResourceManager.GetString("ST_RE_0_Separater", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証パラメータが正しくありません。
        /// </summary>
        internal static string ST_RE_AUTH_PARAM {
            get {
                return ResourceManager.GetString("ST_RE_AUTH_PARAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   契約容量がいっぱいのため、これ以上保存できません。
        /// </summary>
        internal static string ST_RE_CAPACITY_MAX {
            get {
                return ResourceManager.GetString("ST_RE_CAPACITY_MAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データアクセスに失敗しました。
        /// </summary>
        internal static string ST_RE_DB_ACCESS {
            get {
                return ResourceManager.GetString("ST_RE_DB_ACCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   システムエラーでリクエストを処理できませんでした。
        /// </summary>
        internal static string ST_RE_ETC {
            get {
                return ResourceManager.GetString("ST_RE_ETC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定したファイルが装置上に存在しません（中止・削除済み）。もう一度実行してください。
        /// </summary>
        internal static string ST_RE_FID_NOTFOUND {
            get {
                return ResourceManager.GetString("ST_RE_FID_NOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルサイズが間違っています。
        /// </summary>
        internal static string ST_RE_FILESIZE {
            get {
                return ResourceManager.GetString("ST_RE_FILESIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除済みまたはグループが見つからないため、更新できませんでした。
        /// </summary>
        internal static string ST_RE_GROUP_NOTFOUND {
            get {
                return ResourceManager.GetString("ST_RE_GROUP_NOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定したHTTPメソッドに対応していません。
        /// </summary>
        internal static string ST_RE_HTTPMETHOD {
            get {
                return ResourceManager.GetString("ST_RE_HTTPMETHOD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー内部でエラーが発生しました。
        /// </summary>
        internal static string ST_RE_INSIDE_EXCEPTION {
            get {
                return ResourceManager.GetString("ST_RE_INSIDE_EXCEPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイル名に（￥/：＊＜＞｜”?）のいずれかの文字が含まれています。
        /// </summary>
        internal static string ST_RE_ITEMNAME_SUPPRESSION {
            get {
                return ResourceManager.GetString("ST_RE_ITEMNAME_SUPPRESSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ライセンスにより、操作が許可されていません。
        /// </summary>
        internal static string ST_RE_LICENSE {
            get {
                return ResourceManager.GetString("ST_RE_LICENSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証に失敗しました。
        /// </summary>
        internal static string ST_RE_LOGINAUTH {
            get {
                return ResourceManager.GetString("ST_RE_LOGINAUTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定したモードは存在しません。
        /// </summary>
        internal static string ST_RE_MODE_NOTFOUND {
            get {
                return ResourceManager.GetString("ST_RE_MODE_NOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定したオブジェクトが装置上に存在しません。
        /// </summary>
        internal static string ST_RE_OBJECT {
            get {
                return ResourceManager.GetString("ST_RE_OBJECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲストのコンテンツはすべて、ルートに保存してください。
        /// </summary>
        internal static string ST_RE_OBJECT_ADMIN {
            get {
                return ResourceManager.GetString("ST_RE_OBJECT_ADMIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダの保存可能件数がいっぱいのため、これ以上登録できません。
        /// </summary>
        internal static string ST_RE_OBJECT_MAX {
            get {
                return ResourceManager.GetString("ST_RE_OBJECT_MAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同名の登録番号違いのオブジェクトが存在していました。
        /// </summary>
        internal static string ST_RE_OBJECT_OVERLAP {
            get {
                return ResourceManager.GetString("ST_RE_OBJECT_OVERLAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集のロック中のため、一時ペーストできません。
        /// </summary>
        internal static string ST_RE_OBJECTLOCK {
            get {
                return ResourceManager.GetString("ST_RE_OBJECTLOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイル名の文字数が長すぎるため、登録できません。
        /// </summary>
        internal static string ST_RE_OBJNAMELEN_MAX {
            get {
                return ResourceManager.GetString("ST_RE_OBJNAMELEN_MAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オプションパラメータが正しくありません。
        /// </summary>
        internal static string ST_RE_OPTION_PARAM {
            get {
                return ResourceManager.GetString("ST_RE_OPTION_PARAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パラメータが正しくありません。
        /// </summary>
        internal static string ST_RE_PARAM {
            get {
                return ResourceManager.GetString("ST_RE_PARAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダの階層が間違っているため、登録できません。
        /// </summary>
        internal static string ST_RE_PATHLEN_MAX {
            get {
                return ResourceManager.GetString("ST_RE_PATHLEN_MAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー内部でエラーが発生しました。
        /// </summary>
        internal static string ST_RE_PUBLIC_EXCEPTION {
            get {
                return ResourceManager.GetString("ST_RE_PUBLIC_EXCEPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   権限が変更されているため、編集のロックがかかっており、操作できません。
        /// </summary>
        internal static string ST_RE_SECURITY_LOCK {
            get {
                return ResourceManager.GetString("ST_RE_SECURITY_LOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   セッション情報が見つからないため、操作できません。
        /// </summary>
        internal static string ST_RE_SESSION {
            get {
                return ResourceManager.GetString("ST_RE_SESSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一定時間操作がなかったため、セッションが終了しました。
        /// </summary>
        internal static string ST_RE_SESSION_TIMEOUT {
            get {
                return ResourceManager.GetString("ST_RE_SESSION_TIMEOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   単一ファイルのサイズが大きすぎるため、処理できません。
        /// </summary>
        internal static string ST_RE_SIZE {
            get {
                return ResourceManager.GetString("ST_RE_SIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   同時出力可能件数に達したテナント数が多すぎるため、これ以上ネットプリントを処理できません。しばらくたってから、もう一度実行してください。
        /// </summary>
        internal static string ST_RE_TENANT_OBJMAX {
            get {
                return ResourceManager.GetString("ST_RE_TENANT_OBJMAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サムネイル画像の作成に失敗しました。
        /// </summary>
        internal static string ST_RE_THUMBNAIL_CREATE {
            get {
                return ResourceManager.GetString("ST_RE_THUMBNAIL_CREATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   利用者数制限により、装置のロック中のため、操作できません。
        /// </summary>
        internal static string ST_RE_USER_LOCK {
            get {
                return ResourceManager.GetString("ST_RE_USER_LOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定したバージョンが装置上に存在しません（削除済み）。
        /// </summary>
        internal static string ST_RE_VERSION_OLD {
            get {
                return ResourceManager.GetString("ST_RE_VERSION_OLD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ウイルスチェックを行った結果、該当ファイルに不正なソフトウェアが混入していました。
        /// </summary>
        internal static string ST_RE_VIRUS {
            get {
                return ResourceManager.GetString("ST_RE_VIRUS", resourceCulture);
            }
        }
    }
}
