using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using Libraries.ModelServices.Impl;
using Libraries.UI.Framework;



namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    /// <summary>
    /// Reads and writes the sign-in data file as encrypted UTF-16 lines, one entry per line.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        private string fileName = null;
        private EncryptionService encriptionService = null;
        private DecriptionService decriptionService = null;
        private List<string> readDataList = new List<string>();

        /// <summary>
        /// Open a file from the file name Path
        /// </summary>
        /// <param name="fName"></param>
        /// <returns></returns>
        public RETURN_VALUE Open(string fName)
        {
            try
            {
                // The name is kept even when the file does not exist.
                fileName = fName;
                if(!System.IO.File.Exists(fileName))
                {
                    return RETURN_VALUE.FILE_NOT_FOUND;
                }

                // Opening for read only proves the file is readable; the stream is closed straight
                // away.
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read))
                {
                    return RETURN_VALUE.SUCCESS;
                }
            }
            catch (Exception e)
            {
                return RETURN_VALUE.FAIL;
            }
        }

        /// <summary>
        /// Get LoginInfor from Filestream
        /// </summary>
        /// <param name="fStream"></param>
        /// <returns></returns>
        public List<string> GetloginInfoList(FileStream fStream)
        {
            // A new decryption service per call reads a fresh IV from the start of fStream.
            decriptionService = new DecriptionService();
            System.Security.Cryptography.CryptoStream cs = decriptionService.Init(fStream);
            readDataList = new List<string>();
            
            using (System.IO.StreamReader fileReader = new System.IO.StreamReader(cs, System.Text.Encoding.Unicode))
            {
                while (!fileReader.EndOfStream)
                {
                    readDataList.Add(fileReader.ReadLine());

                }
            }
            return (readDataList);
        }

        /// <summary>
        /// Write or overwrite the loginInfor List to file
        /// </summary>
        /// <param name="fName"></param>
        /// <param name="loginInfoList"></param>
        public void Write(string fName, IEnumerable<LoginInfo> loginInfoList)
        {
            // Create replaces any existing bytes, so the file holds a single encrypted block.
            FileStream fStream = new FileStream(fName, FileMode.Create, FileAccess.Write);
            encriptionService = new EncryptionService();
            System.Security.Cryptography.CryptoStream cs = encriptionService.Init(fStream);
            // Disposing the writer closes the CryptoStream, which writes the final padded block
            // and closes the file stream.
            using (System.IO.StreamWriter write = new System.IO.StreamWriter(cs, System.Text.Encoding.Unicode))
            {
                foreach (LoginInfo item in loginInfoList)
                {
                    write.WriteLine(item.ToString());
                }
            }
        }

        /// <summary>
        /// Deleting a file
        /// </summary>
        /// <param name="fileName"></param>
        public void DeleteFile(string fileName)
        {
            // Any deletion failure is ignored, so a file can remain after this call.
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        System.IO.File.Delete(fileName);
                    }
                }

                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Close the Opened Stream
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Reading a line
        /// </summary>
        /// <returns></returns>
        public string ReadLine()
        {
            return decriptionService.DecryptString();
        }

        /// <summary>
        /// Writing a line
        /// </summary>
        /// <param name="msg"></param>
        public void WriteLine(string msg)
        {
        }

        /// <summary>
        /// Returns the decrypted lines read from the given file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public List<string> ConvertBinData(string filename)
        {
            // Wrong-key or corrupt data raises CryptographicException, which is swallowed.
            // readDataList then holds whatever was read before the failure.
            FileHelper readFile = new FileHelper();
            readFile.Open(filename);

            try
            {
                if (readFile.Open(filename) == RETURN_VALUE.SUCCESS)
                {
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        readDataList = GetloginInfoList(fs);
                    }
                }
            }
            catch (CryptographicException)
            {
            }

            return readDataList;
        }

        /// <summary>
        /// Read the fileContents fron the file provided.
        /// </summary>
        /// <param name="filename"></param>
        public void read(string filename)
        {
            readDataList = ConvertBinData(filename);

            foreach (string item in readDataList)
            {
                string[] tempItem = item.Split(',');
                if (tempItem.Count() >= 4)
                {
                }
            }
        }
    }
}
