using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// バーチャルファイルWeb通信拡張クラス
    /// </summary>
    class WebClientEx : WebClient
    {
        /// <summary>
        /// クッキーコンテナ
        /// </summary>
        private CookieContainer cookieContainer;
        /// <summary>
        /// 自動リダイレクト 
        /// </summary>
        private bool autoRedirect;
        /// <summary>
        /// サーバーレスポンス
        /// </summary>
        public WebResponse Response;
        /// <summary>
        /// クッキーコンテナ
        /// </summary>
        public CookieContainer CookieContainer { get { return cookieContainer; } set { cookieContainer = value; } }

        /// <summary>
        /// リクエストを取得する
        /// </summary>
        /// <param name="uri">URI</param>
        /// <returns>リクエスト</returns>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest req = base.GetWebRequest(uri);
            HttpWebRequest httpReq = req as HttpWebRequest;

            //SSLの検証コールバックを設定
            SSLInvalid();

            // Non-HTTP requests, such as file URIs, get no cookies or redirect setting.
            if (httpReq != null)
            {
                // A shared container keeps the session cookie across calls. If it is null, cookies
                // are neither sent nor stored.
                httpReq.CookieContainer = cookieContainer;
                // autoRedirect is never assigned, so it stays false and redirects come back as
                // responses instead of being followed.
                httpReq.AllowAutoRedirect = autoRedirect;
            }

            return req;
        }

        /// <summary>
        /// 応答を取得する。
        /// HTTPステータスコードのハンドリングのため、上書き処理
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <returns>サーバーの応答</returns>
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            var httpReq = (HttpWebRequest)request;
            try
            {
                // Keeps the last response on the instance so callers can read the status and
                // headers after the call. Because it is an instance field, one WebClientEx must
                // not run concurrent requests.
                Response = base.GetWebResponse(httpReq);
            }
            catch (Exception ex)
            {
                // Clears Response so it does not hold an older request's result. Note that "throw
                // ex" resets the exception's stack trace.
                Response = null;
                throw ex;
            }

            return Response;
        }

        /// <summary>
        /// 応答を取得する。
        /// HTTPステータスコードのハンドリングのため、上書き処理 
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="result">result</param>
        /// <returns>サーバーの応答</returns>
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            var httpReq = (HttpWebRequest)request;
            try
            {
                // Captures the response of the asynchronous call as Response.
                Response = base.GetWebResponse(httpReq, result);
            }
            catch (Exception)
            {
                Response = null;
                throw;
            }

            // The returned response is the same one kept in Response.
            return Response;
        }


        /// <summary>
        /// SSLの検証コールバックを設定する
        /// </summary>
        public static void SSLInvalid()
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
        }


        /// <summary>
        /// SSLの検証RemoteCertificateValidationCallback
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="certificate">X509Certificate certificate</param>
        /// <param name="chain">X509Chain chain</param>
        /// <param name="sslPolicyErrors">SslPolicyError sslPolicyErrors</param>
        /// <returns>証明書にエラーがなければtrue</returns>
        private static bool RemoteCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when there are no chain, name or availability errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
