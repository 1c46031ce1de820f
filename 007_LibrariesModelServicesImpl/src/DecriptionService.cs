/*
 * Reads back an encrypted text file line by line. Init takes a 16-byte key from the native
 * library, uses the file's first 16 bytes as the CBC initialization vector, and wraps the rest of
 * the file in a decrypting stream and a UTF-16 reader. DecryptString then returns one line per
 * call, and Close releases the stream, the transform and the reader.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using Libraries.ModelServices.Interfaces;

namespace Libraries.ModelServices.Impl
{
    public class DecriptionService : IDecriptionService
    {
        [DllImport("UiUtilLib.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int GetKeyByte(
            int nID, // key number ( 1 or 2 or 3...)
            byte* outBuf    // buffer for 16 bytes
            );

        StreamReader oRead = null;
        StreamWriter write = null;
        ICryptoTransform decryptor;
        private CryptoStream cs;
        #region IAESService Members

        public string EncryptString(string msg)
        {
            return null;
        }

        #endregion

        #region IDecriptionService Members

        /// <summary>
        /// Returns null when Init has not run yet or the last line has already been read.
        /// </summary>
        public string DecryptString()
        {
            if (null != oRead)
            {
                if (!oRead.EndOfStream)
                {
                    return oRead.ReadLine();
                }
            }
            return null;
        }

        public unsafe CryptoStream Init(System.IO.FileStream fs)
        {            
            byte[] cipherKey = new byte[16];
            fixed (byte* p = cipherKey)
            {
                GetKeyByte(1, p);
            }
            byte[] iv = new byte[16];            
            // EncryptionService writes its IV through the encrypting stream, so these raw bytes
            // are the first cipher block; used as the IV, they make CBC decrypt the following
            // blocks to the text written after it.
            fs.Read(iv, 0, 16); // Read the initialisation vector....
            RijndaelManaged myRijndael = new RijndaelManaged();
            myRijndael.BlockSize = 128;
            myRijndael.Mode = CipherMode.CBC;
            myRijndael.Padding = PaddingMode.PKCS7;            
            myRijndael.Key = cipherKey;
            myRijndael.IV = iv; // ...and pass it to the rijndael object  
            decryptor = myRijndael.CreateDecryptor();
            cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read);                      
            // UTF-16, the same encoding the writer uses.
            oRead = new StreamReader(cs, Encoding.Unicode);
            return cs;
        }

        /// <summary>
        /// Needs a prior Init, since all three fields are set only there.
        /// </summary>
        public void Close()
        {
            cs.Close();
            decryptor.Dispose();
            oRead.Close();
        }

        #endregion
    }
}
