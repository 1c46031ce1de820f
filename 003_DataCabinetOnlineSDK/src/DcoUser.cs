/*
 * Holds the login credentials and client settings for one user, with defaults for the update
 * interval, queue count, log flags, device ID and vendor key. The constructors chain from five
 * arguments to three to none, so the parameterless one always applies every default first and the
 * others then overwrite only what they take. For example, a user built with three arguments keeps
 * the default device ID "1234", the default vendor key, interval 2000 and queue count 1.
 */
using System;

namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// 使用しているユーザ情報
    /// </summary>
    public class DcoUser
    {
        // デフォルトの更新間隔
        private const ulong DefInterval = 2000;

        // デフォルトのキュー数
        private const ulong DefQueueCount = 1;

        // デフォルトの印刷ログ出力モード
        private const bool DefPntInfo = true;

        // デフォルトのネットプリント印刷ログ出力モード
        private const bool DefNetPrint = true;

        // デフォルトのデバイスＩＤ
        private const string DefDeviceID = "1234";

        // デフォルトのベンダーキー
        private const string DefVendorKey = "YOUR_VENDOR_KEY";

        /// <summary>
        /// テナントIDを取得または設定します
        /// </summary>
        public string TenantID { get; set; }

        /// <summary>
        /// ユーザIDを取得または設定します
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// パスワードを取得または設定します
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// No constructor sets this or UserName, so they stay false and null until assigned.
        /// </summary>
        public bool IsAdministrator { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 更新間隔
        /// </summary>
        public ulong interval { get; set; }

        /// <summary>
        /// キュー数
        /// </summary>
        public ulong queueCount { get; set; }

        /// <summary>
        /// 印刷ログ有り・無し
        /// </summary>
        public bool bPrintInfo { get; set; }

        /// <summary>
        /// ネットプリントの印刷ログ有り・無し
        /// </summary>
        public bool bNetPrint { get; set; }

        /// <summary>
        /// デバイスID
        /// </summary>
        public string sDeviceID { get; set; }

        /// <summary>
        /// ベンダーキー
        /// </summary>
        public string sVendorKey { get; set; }

        public DcoUser(string tenantID, string userID, string password, string aDeviceID, string sVendorKey)
            : this(tenantID, userID, password)
        {
            // Runs after the chained constructor, so a null device ID is rejected only once
            // tenant, user and password have passed their own null check.
            if (aDeviceID == null)
            {
                throw new ArgumentNullException();
            }

            this.sDeviceID = aDeviceID;

            // Like the other checks, this throws ArgumentNullException without a parameter name.
            if (sVendorKey == null)
            {
                throw new ArgumentNullException();
            }

            this.sVendorKey = sVendorKey;
        }

        public DcoUser(string tenantID, string userID, string password)
            : this()
        {
            // Empty strings pass this check; only null is rejected.
            if (tenantID == null || userID == null || password == null)
            {
                throw new ArgumentNullException();
            }

            this.TenantID = tenantID;
            this.UserID = userID;
            this.Password = password;
        }

        public DcoUser()
        {
            this.setDefInterval();
            this.setDefQueueCount();
            this.setDefNetPrint();
            this.setDefPrintInfo();
            this.setDefDeviceID();
            this.setDefVendorKey();
        }

        /// <summary>
        /// Each setDef method restores one property to its constant, so a caller can reset a single
        /// field without rebuilding the user.
        /// </summary>
        public void setDefDeviceID()
        {
            this.sDeviceID = DefDeviceID;
        }

        public void setDefVendorKey()
        {
            this.sVendorKey = DefVendorKey;
        }

        public void setDefPrintInfo()
        {
            this.bPrintInfo = DefPntInfo;
        }

        public void setDefNetPrint()
        {
            this.bNetPrint = DefNetPrint;
        }

        public void setDefInterval()
        {
            this.interval = DefInterval;
        }

        public void setDefQueueCount()
        {
            this.queueCount = DefQueueCount;
        }
    }
}
