/*
 * Encryption contract in which callers hold the CryptoStream from Init and pass it back to
 * EncryptString and Close.
 */
using System.IO;
using System.Security.Cryptography;

namespace Libraries.ModelServices.Interfaces
{
    public interface IEncriptionService
    {
        string EncryptString(CryptoStream cs, string msg);

        CryptoStream Init(FileStream fs);

        void Close(CryptoStream cs, ICryptoTransform encryptor, StreamWriter write);
    }
}
