/*
 * Converts numeric response codes from the DCO server into ResCode values, and ResCode values into
 * display messages from the Resources table. getResCode turns a raw server number into a ResCode,
 * and ToMessage then turns that ResCode into text. The maintenance window is kept in process-wide
 * static state. Callers must assign MainteInfo before calling ToMessage with E_SEVER_MAINTENANCE,
 * or the message shows two unset DateTime values.
 */
using DataCabinetOnlineSDK.Properties;
using System;

namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// DCOレスポンスクラス
    /// レスポンスコード、レスポンスメッセージの変換を行う。
    /// </summary>
    public static class DcoResponse
    {
        #region 列挙型
        /// <summary>
        /// データキャビネットオンラインレスポンスコード
        /// </summary>
        public enum ResCode
        {
            /// <summary>
            /// Zero and the negative members are client-side results; getResCode has no case for
            /// any negative number, so these values can only be assigned directly by callers.
            /// </summary>
            SUCCESS = 0,                     // 正常終了
            E_SYSTEM = -1,                   // システムエラー
            E_CONNECTION = -2,               // サーバー通信障害
            /// <summary>
            /// E_CANCELLDED and E_PROGRESS have no case in ToMessage, so their message falls
            /// through to the generic system-error text.
            /// </summary>
            E_CANCELLDED = -3,               // 操作の中止
            E_PROGRESS = -4,                 // 処理中を発生させた
            E_SEVER_MAINTENANCE = -5,        // サーバーメンテナンス中
            /// <summary>
            /// The server codes are listed out of numeric order (40001 comes after 40003), so you
            /// cannot rely on their position; each one must also have a matching case in getResCode
            /// and in ToMessage.
            /// </summary>
            RE_ETC = 40000,                  // ハンドリングできない理由
            RE_HTTPMETHOD = 40002,           // HTTPメソッドが不正
            RE_OBJECT = 40003,               // アイテムまたはフォルダが存在しない
            RE_PARAM = 40001,                // パラメータが不正
            RE_OBJECTLOCK = 40004,           // オブジェクトがロックされている
            RE_OBJECT_OVERLAP = 40005,       // オブジェクトの重複が発生した
            RE_OBJECT_ADMIN = 40006,         // 権限の不足により処理が行えない
            RE_DB_ACCESS = 40007,            // DBアクセスエラーが発生した
            RE_OBJECT_MAX = 40008,           // オブジェクト数が上限を超える
            RE_CAPACITY_MAX = 40009,         // 保存可能容量が上限を超える
            RE_OPTION_PARAM = 40010,         // オプションパラメータが不正
            RE_LICENSE = 40011,              // ライセンスが不正
            RE_LOGINAUTH = 40012,            // ログイン認証中に例外が発生
            RE_PATHLEN_MAX = 40013,          // パスの長さが上限を超える
            RE_OBJNAMELEN_MAX = 40014,       // オブジェクト名の長さが上限を超える
            RE_AUTH_PARAM = 40015,           // 認証用パラメータが不正
            RE_TENANT_OBJMAX = 40016,        // テナント内総オブジェクト数が上限を超える

            /// <summary>
            /// This 4999x block and the codes after it are server values with their own cases; enum
            /// order has no effect on the switch statements.
            /// </summary>
            RE_SESSION = 49996,              // セッションがない
            RE_SESSION_TIMEOUT = 49997,      // セッションタイムアウト
            RE_INSIDE_EXCEPTION = 49998,     // 想定外のエラー
            RE_PUBLIC_EXCEPTION = 49999,     // 予期せぬ例外が発生した
            RE_USER_LOCK = 40101,            // 利用者がロックされている
            RE_VERSION_OLD = 40102,          // 利用者のバージョンが古い
            RE_ITEMNAME_SUPPRESSION = 42001, // 制限されている文字が検出された
            RE_FILESIZE = 42002,             // サイズ制限を超えるファイルが含まれる
            RE_VIRUS = 42003,                // アップロードファイルにウィルスを検出
            RE_SIZE = 42201,                 // 取得サイズが上限を超えた
            RE_THUMBNAIL_CREATE = 42202,     // サムネイルの作成に失敗した
            RE_FID_NOTFOUND = 43201,         // 指定されたfidが見つからない
            RE_MODE_NOTFOUND = 47001,        // テナント情報が見つからない
            RE_GROUP_NOTFOUND = 47002,       // 総務管理者IDかグループ管理者ID

            // 呼び出し側(DcoStorage)が使う名前
            Success = SUCCESS,                           // 正常終了
            FailureDCLoginError = RE_SESSION,            // セッションがない(再ログインが必要)
            FailureAuthenticationError = RE_LOGINAUTH    // 認証に失敗した
        }
        #endregion 列挙型

        #region クラス変数

        /// <summary>
        /// メンテナンスオブジェクト
        /// </summary>
        public struct MaintenanceInfo
        {
            /// <summary>
            /// メンテナンス開始時刻
            /// </summary>
            public DateTime maintenanceTimeFrom;

            /// <summary>
            /// メンテナンス終了時刻
            /// </summary>
            public DateTime maintenanceTimeTo;
        }

        /// <summary>
        /// メンテナンスオブジェクト
        /// </summary>
        private static MaintenanceInfo mainteInfo;

        /// <summary>
        /// メンテナンスオブジェクト
        /// </summary>
        public static MaintenanceInfo MainteInfo
        {
            // MaintenanceInfo is a struct, so this getter returns a copy; writing
            // MainteInfo.maintenanceTimeFrom = x does not compile. Build a whole MaintenanceInfo
            // and assign it through the setter.
            get { return mainteInfo; }
            // Overwrites the single shared value read by ToMessage; the last assignment made
            // anywhere in the process wins.
            set { mainteInfo = value; }
        }

        #endregion クラス変数

        /// <summary>
        /// DCOサーバーレスポンスからレスポンスコードに変換する
        /// </summary>
        /// <param name="code">引数</param>
        public static ResCode getResCode(int code)
        {
            // RE_ETC is the fallback for any number without a case below, for example 404 or -1,
            // so unknown server codes never cause an exception.
            ResCode e = ResCode.RE_ETC;

            // Case order does not matter because each case matches one exact integer; a new server
            // code needs its own case here, or it is reported as RE_ETC.
            switch (code)
            {
                #region レスポンスコード

                // 40000 maps explicitly to the same value as the default, so the result for 40000
                // matches that of an unknown code.
                case 40000:
                    e = ResCode.RE_ETC;
                    break;
                case 40002:
                    e = ResCode.RE_HTTPMETHOD;
                    break;
                case 40003:
                    e = ResCode.RE_OBJECT;
                    break;
                case 40001:
                    e = ResCode.RE_PARAM;
                    break;
                case 40004:
                    e = ResCode.RE_OBJECTLOCK;
                    break;
                case 40005:
                    e = ResCode.RE_OBJECT_OVERLAP;
                    break;
                case 40006:
                    e = ResCode.RE_OBJECT_ADMIN;
                    break;
                case 40007:
                    e = ResCode.RE_DB_ACCESS;
                    break;
                case 40008:
                    e = ResCode.RE_OBJECT_MAX;
                    break;
                case 40009:
                    e = ResCode.RE_CAPACITY_MAX;
                    break;
                case 40010:
                    e = ResCode.RE_OPTION_PARAM;
                    break;
                case 40011:
                    e = ResCode.RE_LICENSE;
                    break;
                case 40012:
                    e = ResCode.RE_LOGINAUTH;
                    break;
                case 40013:
                    e = ResCode.RE_PATHLEN_MAX;
                    break;
                case 40014:
                    e = ResCode.RE_OBJNAMELEN_MAX;
                    break;
                case 40015:
                    e = ResCode.RE_AUTH_PARAM;
                    break;
                case 49996:
                    e = ResCode.RE_SESSION;
                    break;
                case 49997:
                    e = ResCode.RE_SESSION_TIMEOUT;
                    break;
                case 49998:
                    e = ResCode.RE_INSIDE_EXCEPTION;
                    break;
                case 49999:
                    e = ResCode.RE_PUBLIC_EXCEPTION;
                    break;
                case 40101:
                    e = ResCode.RE_USER_LOCK;
                    break;
                case 40102:
                    e = ResCode.RE_VERSION_OLD;
                    break;
                case 42001:
                    e = ResCode.RE_ITEMNAME_SUPPRESSION;
                    break;
                case 42002:
                    e = ResCode.RE_FILESIZE;
                    break;
                case 42003:
                    e = ResCode.RE_VIRUS;
                    break;
                case 42201:
                    e = ResCode.RE_SIZE;
                    break;
                case 42202:
                    e = ResCode.RE_THUMBNAIL_CREATE;
                    break;
                case 43201:
                    e = ResCode.RE_FID_NOTFOUND;
                    break;
                case 47001:
                    e = ResCode.RE_MODE_NOTFOUND;
                    break;
                case 47002:
                    e = ResCode.RE_GROUP_NOTFOUND;
                    break;
                // A server value of 0 is the only input that yields SUCCESS; no other number maps
                // to a client-side member.
                case 0:
                    e = ResCode.SUCCESS;
                    break;
                // 40016 sits at the end but works like the other cases, for example
                // getResCode(40016) returns RE_TENANT_OBJMAX.
                case 40016:
                    e = ResCode.RE_TENANT_OBJMAX;
                    break;

                    #endregion レスポンスコード
            }

            // Exactly one case or the RE_ETC default decides the result; there is no fall-through
            // between cases.
            return e;
        }
        /// <summary>
        /// 変数から文字列に変換する
        /// </summary>
        /// <param name="e">引数</param>
        public static string ToMessage(ResCode e)
        {
            // Each matched case returns at once; any ResCode without a case, including values cast
            // from integers outside the enum, reaches the final system-error return.
            switch (e)
            {
                #region クライアントエラー

                // SUCCESS also gets a message string, so callers can show text for every code
                // without special-casing success.
                case ResCode.SUCCESS:
                    return Resources.ST_E_SUCCESS;
                case ResCode.E_CONNECTION:
                    return Resources.ST_E_CONNECTION;
                case ResCode.E_SYSTEM:
                    return Resources.ST_E_SYSTEM;
                case ResCode.E_SEVER_MAINTENANCE:
                    // The start and end times from mainteInfo are passed as format arguments 0 and
                    // 1 and formatted under the current culture. If MainteInfo was never assigned,
                    // both are DateTime.MinValue.
                    return string.Format(Resources.ST_E_SEVER_MAINTENANCE, mainteInfo.maintenanceTimeFrom, mainteInfo.maintenanceTimeTo);

                #endregion クライアントエラー

                #region サーバーエラー

                // Each server-side ResCode maps to a resource string named ST_ plus the member
                // name; a new enum member needs a case here, or it shows the system-error text.
                case ResCode.RE_ETC:
                    return Resources.ST_RE_ETC;
                case ResCode.RE_HTTPMETHOD:
                    return Resources.ST_RE_HTTPMETHOD;
                case ResCode.RE_OBJECT:
                    return Resources.ST_RE_OBJECT;
                case ResCode.RE_PARAM:
                    return Resources.ST_RE_PARAM;
                case ResCode.RE_OBJECTLOCK:
                    return Resources.ST_RE_OBJECTLOCK;
                case ResCode.RE_OBJECT_OVERLAP:
                    return Resources.ST_RE_OBJECT_OVERLAP;
                case ResCode.RE_OBJECT_ADMIN:
                    return Resources.ST_RE_OBJECT_ADMIN;
                case ResCode.RE_DB_ACCESS:
                    return Resources.ST_RE_DB_ACCESS;
                case ResCode.RE_OBJECT_MAX:
                    return Resources.ST_RE_OBJECT_MAX;
                case ResCode.RE_CAPACITY_MAX:
                    return Resources.ST_RE_CAPACITY_MAX;
                case ResCode.RE_OPTION_PARAM:
                    return Resources.ST_RE_OPTION_PARAM;
                case ResCode.RE_LICENSE:
                    return Resources.ST_RE_LICENSE;
                case ResCode.RE_LOGINAUTH:
                    return Resources.ST_RE_LOGINAUTH;
                case ResCode.RE_PATHLEN_MAX:
                    return Resources.ST_RE_PATHLEN_MAX;
                case ResCode.RE_OBJNAMELEN_MAX:
                    return Resources.ST_RE_OBJNAMELEN_MAX;
                case ResCode.RE_AUTH_PARAM:
                    return Resources.ST_RE_AUTH_PARAM;
                case ResCode.RE_TENANT_OBJMAX:
                    return Resources.ST_RE_TENANT_OBJMAX;

                // Both RE_SESSION and its alias FailureDCLoginError reach this case, since they
                // are the same value, 49996.
                case ResCode.RE_SESSION:
                    return Resources.ST_RE_SESSION;
                case ResCode.RE_SESSION_TIMEOUT:
                    return Resources.ST_RE_SESSION_TIMEOUT;
                case ResCode.RE_INSIDE_EXCEPTION:
                    return Resources.ST_RE_INSIDE_EXCEPTION;
                case ResCode.RE_PUBLIC_EXCEPTION:
                    return Resources.ST_RE_PUBLIC_EXCEPTION;
                case ResCode.RE_USER_LOCK:
                    return Resources.ST_RE_USER_LOCK;
                case ResCode.RE_VERSION_OLD:
                    return Resources.ST_RE_VERSION_OLD;
                case ResCode.RE_ITEMNAME_SUPPRESSION:
                    return Resources.ST_RE_ITEMNAME_SUPPRESSION;
                case ResCode.RE_FILESIZE:
                    return Resources.ST_RE_FILESIZE;
                case ResCode.RE_VIRUS:
                    return Resources.ST_RE_VIRUS;
                case ResCode.RE_SIZE:
                    return Resources.ST_RE_SIZE;
                case ResCode.RE_THUMBNAIL_CREATE:
                    return Resources.ST_RE_THUMBNAIL_CREATE;
                case ResCode.RE_FID_NOTFOUND:
                    return Resources.ST_RE_FID_NOTFOUND;
                case ResCode.RE_MODE_NOTFOUND:
                    return Resources.ST_RE_MODE_NOTFOUND;
                case ResCode.RE_GROUP_NOTFOUND:
                    // RE_GROUP_NOTFOUND is the last case with a message of its own; any value
                    // after it goes to the system-error fallback.
                    return Resources.ST_RE_GROUP_NOTFOUND;

                    #endregion サーバーエラー
            }

            //上記以外はシステムエラー扱いにしておく
            return Resources.ST_E_SYSTEM;
        }
    }
}
