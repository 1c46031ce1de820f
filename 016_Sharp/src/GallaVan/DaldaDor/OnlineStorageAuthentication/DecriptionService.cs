using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    /// <summary>
    /// AES-128 in CBC with PKCS7 padding. The 16-byte key comes from native GetKeyByte(1, ...), and
    /// the IV is the first 16 bytes of the file.
    /// </summary>
    public class DecriptionService : IDecriptionService
    {
        [DllImport("UiUtilLib.dll", EntryPoint = "GetKeyByte", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int GetKeyByte(int nID, byte* outBuf);

        private StreamReader oRead = null;
        private StreamWriter write = null;
        private ICryptoTransform decryptor = null;
        private CryptoStream cs = null;

        /// <summary>
        /// Not used for decryption; always returns null.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public string EncryptString(string msg)
        {
            return null;
        }

        /// <summary>
        /// This method will return the next line read from the file, or null at the end.
        /// </summary>
        /// <returns></returns>
        public string DecryptString()
        {
            if (oRead != null)
            {
                if (!oRead.EndOfStream)
                {
                    return (oRead.ReadLine());
                }
            }
            return null;
        }

        /// <summary>
        /// To set the Key and initialize the CryptoStream
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        public unsafe CryptoStream Init(FileStream fs)
        {
            // 16 bytes = 128-bit key.
            byte[] bkey = new byte[16];
            fixed (byte* aKey = bkey)
            {
                GetKeyByte(1, aKey);
            }

            byte[] iv = new byte[16];
            // Reading the IV moves fs past it, so the CryptoStream created below starts at the
            // ciphertext. This read must happen first.
            fs.Read(iv, 0, 16);

            RijndaelManaged myRijndael = new RijndaelManaged();
            myRijndael.BlockSize = 128;
            myRijndael.Mode = CipherMode.CBC;
            myRijndael.Padding = PaddingMode.PKCS7;
            myRijndael.Key = bkey;
            myRijndael.IV = iv;
            decryptor = myRijndael.CreateDecryptor();

            //decryption
            cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read);

            oRead = new StreamReader(cs, Encoding.Unicode);
            return cs;
        }

        /// <summary>
        /// To Close the Stream
        /// </summary>
        public void Close()
        {
            cs.Close();
            decryptor.Dispose();
            oRead.Close();
        }
    }
}
