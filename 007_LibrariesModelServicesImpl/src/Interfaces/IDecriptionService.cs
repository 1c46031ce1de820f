/*
 * Crypto service contract over a file: Init turns a FileStream into a CryptoStream.
 */
using System.IO;
using System.Security.Cryptography;

namespace Libraries.ModelServices.Interfaces
{
    public interface IDecriptionService
    {
        string EncryptString(string msg);

        string DecryptString();

        CryptoStream Init(FileStream fs);

        void Close();
    }
}
