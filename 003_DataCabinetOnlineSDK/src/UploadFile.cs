/*
 * Carries one file for upload: a name, a file name, a content type and the stream supplying its
 * bytes; only ContentType gets a default.
 */
using System.IO;

namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// ファイルアップロードクラスのデータクラスです。<br/>
    /// ファイルのアップロードで使用します。
    /// </summary>
    public class UploadFile
    {
        static string CONTENTTYPE = "application/octet-stream";

        public UploadFile()
        {
            ContentType = CONTENTTYPE;
        }

        /// <summary>
        /// Nothing in this class opens or disposes Stream; closing it is left to the code that sets
        /// it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ファイル名。
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// ファイルタイプ。既定値は"application/octet-stream"です。
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// ファイルストリーム。ファイルのストリームデータをここに設定してください。
        /// </summary>
        public Stream Stream { get; set; }
    }

}
