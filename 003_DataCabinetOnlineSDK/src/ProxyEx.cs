using System;
using System.Net;

namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// プロキシ拡張クラス
    /// </summary>
    public class ProxyEx : WebProxy
    {
        /// <summary>
        /// システムプロキシかの設定
        /// </summary>
        public bool UseSystemProxy { get; set; }
        /// <summary>
        /// プロキシのユーザーID
        /// </summary>
        public string ProxyUser { get; set; }
        /// <summary>
        /// プロキシのパスワード
        /// </summary>
        public string ProxyPassword { get; set; }
        /// <summary>
        /// プロキシのサーバ
        /// </summary>
        public string ProxyServer { get; set; }
        
        /// <summary>
        /// システムプロキシかの設定
        /// </summary>
        /// <param name="useSystemProxy">true : システムプロキシを使用する</param>
        public ProxyEx(bool useSystemProxy)
            : base()
        {
            // Only the flag is stored here. The WebProxy base has no address, so callers have to
            // act on UseSystemProxy themselves.
            UseSystemProxy = useSystemProxy;
        }
        /// <summary>
        /// システムプロキシかの設定
        /// </summary>
        public ProxyEx()
            : this(true)
        {
        }

        /// <summary>
        /// プロキシの設定 (プロキシのURI, IPアドレス)
        /// </summary>
        /// <param name="address">第１引数</param>
        public ProxyEx(string address)
            : base(address)
        {
            // The base constructor runs before this check, so a null address reaches
            // WebProxy(string) first. ProxyServer keeps the raw string exactly as given.
            if (address == null)
            {
                throw new ArgumentNullException();
            }

            ProxyServer = address;
        }

    }
}
