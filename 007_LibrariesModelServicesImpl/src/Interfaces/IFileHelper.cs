/*
 * File contract for mail member lists: Open reports its outcome as a RETURN_VALUE, member lists
 * are written or edited by file name, and line-level reads and writes sit alongside.
 */
using System.Collections.Generic;
using System.IO;
using Libraries.Models;
using Libraries.UI.Framework;

namespace Libraries.ModelServices.Interfaces
{
    public interface IFileHelper
    {
        RETURN_VALUE Open(string fName);

        List<string> GetMemberList(FileStream fStream);

        void Write(string fName, IEnumerable<MailMember> mailMemberList);

        void Edit(string fName, IEnumerable<MailMember> mailMemberList);

        void DeleteFile(string fileName);

        void Close();

        string ReadLine();

        void WriteLine(string msg);
    }
}
