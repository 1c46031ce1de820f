/*
 * Holds the tenant, user and password used to log in, plus a flag for asking for the password each
 * time, and defines the possible login outcomes.
 */
using System;

namespace Sharp.DaldaDor
{
    public class DcoLoginInfo
    {
        public string tenantID { get; set; }            // テナントID

        public string userID { get; set; }              // ユーザーID

        public string passwd { get; set; }              // パスワード

        public bool confirmPasswordEachTime { get; set; }   // 毎回パスワードを取得するかを表すフラグ(取得する場合：true)

        public DcoLoginInfo(string tenantID, string userID, string passwd, bool confirmPassword = false)
        {
            // Only an exact empty string is rejected with ArgumentException. A null value passes
            // this test and is stored.
            if (tenantID == string.Empty || userID == string.Empty || passwd == string.Empty)
            {
                throw new ArgumentException();
            }

            this.tenantID = tenantID;
            this.userID = userID;
            this.passwd = passwd;
            this.confirmPasswordEachTime = confirmPassword;
        }

        /// <summary>
        /// ログイン結果
        /// </summary>
        public enum LoginResult
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success,

            /// <summary>
            /// 失敗
            /// </summary>
            Failure,

            /// <summary>
            /// ユーザによるキャンセル
            /// </summary>
            Cancel
        }
    }
}
