/*
 * Builds an AES encrypting stream for writing a file. Init fetches a 16-byte key from the native
 * UiUtilLib export, generates a random IV and returns a CBC CryptoStream with PKCS7 padding that
 * has already been given the IV. Callers write Unicode lines through it with their own
 * StreamWriter or with EncryptString, and closing that writer flushes the final padded block.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    public class EncryptionService : IEncriptionService
    {
        [DllImport("UiUtilLib.dll", EntryPoint = "GetKeyByte", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int GetKeyByte(int nID, byte* outBuf);

        private StreamReader oRead = null;
        private StreamWriter write = null;
        private ICryptoTransform encryptor = null;
        private CryptoStream cs = null;
        /// <summary>
        /// To get the Encrypted line from a string.
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public string EncryptString(CryptoStream cs, string msg)
        {
            using (write = new StreamWriter(cs, Encoding.Unicode))
            {
                write.WriteLine(msg);
                return (write.ToString());
            }
        }

        /// <summary>
        /// Set key and initialize CryptoStream
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        public unsafe CryptoStream Init(FileStream fs)
        {
            // Key bytes come from GetKeyByte with id 1; the fixed block pins the array while
            // native code writes into it.
            byte[] bkey = new byte[16];
            fixed (byte* aKey = bkey)
            {
                GetKeyByte(1, aKey);
            }

            RijndaelManaged myRijndael = new RijndaelManaged();
            // A 128-bit block with a 16-byte key makes this Rijndael instance AES-128.
            myRijndael.BlockSize = 128;
            myRijndael.Mode = CipherMode.CBC;
            myRijndael.Padding = PaddingMode.PKCS7;
            myRijndael.Key = bkey;
            // A fresh IV on each Init, so the same lines encrypt differently each time.
            myRijndael.GenerateIV();
            ICryptoTransform encryptor = myRijndael.CreateEncryptor();

            //encryption
            CryptoStream cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write);
            // The 16 IV bytes are written through the crypto stream ahead of any caller data.
            cs.Write(myRijndael.IV, 0, 16);

            return cs;
        }

        /// <summary>
        /// Close the cryptostream,writer and encryptor
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="encryptor"></param>
        /// <param name="write"></param>
        public void Close(CryptoStream cs, ICryptoTransform encryptor, StreamWriter write)
        {
            cs.Close();
            encryptor.Dispose();
            write.Close();
        }
    }
}
