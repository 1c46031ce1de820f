/*
 * Opens an encrypting stream over a file for the text that the address book writer stores. Init
 * gets a 16-byte key from the native library, builds an AES CBC encryptor with PKCS7 padding and a
 * freshly generated IV, writes that IV through the stream and returns it. Callers then write
 * UTF-16 text to it, as EncryptString does, and closing the stream flushes the final padded block.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Controls;
using System.Windows;

using Libraries.ModelServices.Interfaces;

namespace Libraries.ModelServices.Impl
{
    public class EncryptionService : IEncriptionService
    {
        [DllImport("UiUtilLib.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int GetKeyByte (
            int nID, // key number ( 1 or 2 or 3...)
            byte* outBuf    // buffer for 16 bytes
            );

        StreamReader oRead = null;
        StreamWriter write = null;
        ICryptoTransform encryptor;
        private CryptoStream cs;
        #region IAESService Members


        public string EncryptString(CryptoStream cs, string msg)
        {
            // Disposing the writer also closes cs and the file beneath it, so one stream serves
            // only one call.
            using (write = new StreamWriter(cs, Encoding.Unicode))
            {
                write.WriteLine(msg);
                return write.ToString();
            }            
        }        
        
        #endregion
     
        #region IEncriptionService Members

        public unsafe CryptoStream Init(System.IO.FileStream fs)
        {
            byte[] cipherKey = new byte[16];
            fixed (byte* p = cipherKey)
            {
                int Success = GetKeyByte(1, p);
            }
            RijndaelManaged myRijndael = new RijndaelManaged();
            myRijndael.BlockSize = 128;
            myRijndael.Mode = CipherMode.CBC;
            myRijndael.Padding = PaddingMode.PKCS7;
            myRijndael.Key = cipherKey;
            // A new random IV on each Init, so writing the same text twice gives different file
            // contents.
            myRijndael.GenerateIV(); 
            ICryptoTransform encryptor = myRijndael.CreateEncryptor();
            CryptoStream cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write);
            // The IV passes through the encryptor and becomes the first cipher block, which the
            // reading side takes as its IV.
            cs.Write(myRijndael.IV, 0, 16);           
            return cs;
        }     

        public void Close(CryptoStream cs, ICryptoTransform encryptor, StreamWriter write)
        {
            cs.Close();
            encryptor.Dispose();
            write.Close();
        }
        #endregion
    }
}
