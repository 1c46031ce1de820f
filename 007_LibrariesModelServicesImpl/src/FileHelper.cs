/*
 * Reads and writes the address book as an encrypted file of UTF-16 text lines, one member's
 * ToString per entry. Reading goes through DecriptionService and writing through
 * EncryptionService. Each write opens the file with FileMode.Create and re-encrypts the whole
 * content under one new IV. Write appends by decrypting the existing lines first and writing them
 * back ahead of the new members, while Edit replaces the content with the given list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Libraries.Models;
using Libraries.ModelServices.Interfaces;
using Libraries.UI.Framework;
using System.Linq;

namespace Libraries.ModelServices.Impl
{
    /// <summary>
    /// This class manages the operations done on the files
    /// </summary>
    public class FileHelper : IFileHelper
    {
        #region Properties

        /// <summary>
        /// This list includes all the members in the address book file
        /// </summary>
        private List<MailMember> mailMembers = new List<MailMember>();
        #endregion

        #region Fields

        private string fileName;
        EncryptionService encriptionService;
        DecriptionService decriptionService;
        #endregion        

        #region IFileHelper Members

        public RETURN_VALUE Open(string fName)
        {
            try
            {
                fileName = fName;
                if (!File.Exists(fileName))
                {
                    return RETURN_VALUE.FILE_NOT_FOUND;
                }

                // Opening and at once closing the file proves it can be read; a locked or
                // access-denied file ends in the catch as FAIL.
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                }                 

                return RETURN_VALUE.SUCCESS;
            }
            catch (Exception)
            {
                return RETURN_VALUE.FAIL;
            }
           
        }

        public List<string> GetMemberList(FileStream fStream)
        {
            decriptionService = new DecriptionService();
            var cs = decriptionService.Init(fStream);
            List<string> membeList = new List<string>();
            // Reads the decrypted lines to the end; disposing the reader also closes the crypto
            // stream and the file stream passed in.
            using (StreamReader oRead = new StreamReader(cs, Encoding.Unicode))
            {
                while (!oRead.EndOfStream)
                {
                    membeList.Add(oRead.ReadLine());
                }
            }
            return membeList;
        }

        public void Write(string fName, IEnumerable<MailMember> mailMemberList)
        {
            // Append mode: any content already in the file is read back and written again together
            // with the new members as one encrypted section, with a single IV.
            var savedDecriptionService = decriptionService;
            // A missing or empty file has nothing to decrypt and yields no lines; otherwise
            // GetMemberList reads them and closes the file before it is recreated below.
            List<string> existingLines = File.Exists(fName) && new FileInfo(fName).Length > 0
                ? GetMemberList(new FileStream(fName, FileMode.Open, FileAccess.Read))
                : new List<string>();
            // GetMemberList replaces decriptionService, so the earlier one is put back for
            // ReadLine.
            decriptionService = savedDecriptionService;
            using (FileStream fs = new FileStream(fName, FileMode.Create, FileAccess.Write))
            {
                encriptionService = new EncryptionService();
                using (StreamWriter write = new StreamWriter(encriptionService.Init(fs), Encoding.Unicode))
                {
                    foreach (var line in existingLines)
                    {
                        write.WriteLine(line);
                    }
                    foreach (var item in mailMemberList)
                    {
                        // Each member is preceded by an empty line: writing X to an empty file
                        // gives the lines "", X, and then adding Y gives "", X, "", Y.
                        write.WriteLine();
                        write.WriteLine(item.ToString());
                    }
                }
            }         
        }       
        
        public void Edit(string fName, IEnumerable<MailMember> mailMemberList)
        {
            // Truncates the file; it is closed when the writer below is disposed, which closes the
            // crypto stream over it.
            FileStream fs = new FileStream(fName, FileMode.Create, FileAccess.Write);            
            encriptionService = new EncryptionService();
            using (StreamWriter write = new StreamWriter(encriptionService.Init(fs), Encoding.Unicode))
            {
                foreach (var item in mailMemberList)
                {
                    // Unlike Write, members follow one another with no empty lines, and none of
                    // the old content is kept.
                    write.WriteLine(item.ToString());
                }
            }
        }
       
        public void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                // Failures to delete, such as a file still in use, are ignored.
                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch
                {
                    //Could not delete the file
                }
            }
        }
        #endregion        

        #region IFileHelper Members


        public void Close()
        {
        }

        public string ReadLine()
        {
            // Uses the service set by the last GetMemberList call, so that call must come first.
            return decriptionService.DecryptString();
        }

        public void WriteLine(string msg)
        {

        }
        #endregion
    }
}
