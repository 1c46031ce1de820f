/*
 * Keeps the local address book and works with an LDAP directory and a mail server for the
 * mail-member views. Address book entries are comma-separated lines in an encrypted .bin file. A
 * plain-text .dat file is merged into it and deleted when GetMailMembers runs, after which
 * addressBookFileName points at the .bin path for later saves. Authenticate binds to the directory
 * and records the outcome in isAuthenticated, which GetOrgnaizationUnitInfo and FindAll check
 * before they query. LDAP login data is kept encrypted in ldap.bin, and SendMail reads settings
 * from settingsFileName and sends through MailKitService. Most failures are swallowed and become
 * null, false or an empty list.
 */
namespace Libraries.ModelServices.Impl
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Security.Principal;
    using System.Text;
    using Libraries.ModelServices.Interfaces;
    using Libraries.UI.Framework;
    using Models;

    using static Libraries.UI.Framework.Utilities;

    public class MailMemberService : IMailMemberService, IService
    {
        [DllImport("UiUtilLib.dll", EntryPoint = "GetKeyByte", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int GetKeyByte(

             int nID,
            byte* outBuf);

        private static ResourceManager resourceMgr = new ResourceManager("Libraries.ViewComponents.Properties.Resources", Assembly.Load("Libraries.ViewComponents"));

        /// <summary>
        /// Holds the list last loaded by GetMailMembers; AddMailMember appends to it without
        /// reloading.
        /// </summary>
        private List<MailMember> mailMembers = new List<MailMember>();

        /// <summary>
        /// Raw lines of the file most recently read by GetMailMembers.
        /// </summary>
        private List<string> addressList = new List<string>();

        private List<string> authenticationDataList = new List<string>();

        private string addressBookFileName;

        /// <summary>
        /// Path of the .dat address book, remembered so it can be merged and deleted after
        /// addressBookFileName has been switched to .bin.
        /// </summary>
        private string addresBookDatFile;

        private string settingsFileName;

        private string attachmentFileName;

        private bool IsBinFile;

        private bool IsDatFile;

        private bool isDatPresent;

        private string ldapAuthenticationFileName;

        private string secretFolder;

        private const string ldapsecretFileName = "ldap.bin";

        private DecriptionService decriptionService;

        /// <summary>
        /// Last LDAP login data read from ldap.bin; it is returned unchanged when reading fails.
        /// </summary>
        public AuthenticationModel authenticationinfo = new AuthenticationModel();

        /// <summary>
        /// ldap.bin sits directly in the local application data folder.
        /// </summary>
        private string credPath = Path.Combine(Utilities.LocalApplicationDataFolderPath, ldapsecretFileName);

        /// <summary>
        /// In this class only Authenticate sets this flag, and its last result gates both
        /// GetOrgnaizationUnitInfo and FindAll.
        /// </summary>
        public bool isAuthenticated;

        DirectorySearcher deSearch;
        DirectoryEntry entry;

        MailKitService mailKitService = new MailKitService();

        public MailMemberService(string addressBookPath, string settingsPath, string attatchmentPath)
        {
            addressBookFileName = addressBookPath;
            settingsFileName = settingsPath;
            attachmentFileName = attatchmentPath;

        }

        /// <summary>
        /// Address-book-only form; settingsFileName and attachmentFileName stay null.
        /// </summary>
        public MailMemberService(string addressBookPath)
        {
            addressBookFileName = addressBookPath;
            settingsFileName = null;
            attachmentFileName = null;
        }
        public IEnumerable<MailMember> GetMailMembers(string mailMemberName = null)
        {
            try
            {
                // For example, "book.dat" gives path "book.bin". With a null addressBookFileName,
                // ChangeExtension returns null and the check below returns null.
                var path = Path.ChangeExtension(addressBookFileName, ".bin");

                var utility = new Utility();

                var fileHelper = new FileHelper();

                if (string.IsNullOrEmpty(addressBookFileName))
                {
                    return null;
                }

                // After this call addressBookFileName points at the .bin file, so later saves
                // write there and a second call keeps the original legacy path.
                if (!string.Equals(addressBookFileName, path, StringComparison.OrdinalIgnoreCase))
                {
                    addresBookDatFile = addressBookFileName;
                }
                addressBookFileName = path;
                IsBinFile = File.Exists(path);

                // The .dat file counts only when it exists and is not the .bin path itself, so a
                // book already named .bin is never merged into itself.
                IsDatFile = File.Exists(addresBookDatFile) && !string.Equals(addresBookDatFile, path, StringComparison.OrdinalIgnoreCase);

                mailMembers = new List<MailMember>();
                if (IsBinFile)
                {
                    addressList = ConvertBinData(path);
                    foreach (var item in addressList)
                    {
                        // A line needs at least four comma-separated fields, such as "a,b,c,d", to
                        // become a member; shorter lines are skipped silently.
                        if (item.Split(',').Count() >= 4)
                        {
                            var member = utility.GetMailMember(item);

                            mailMembers.Add(member);
                        }
                    }
                }

                if (IsDatFile)
                {
                    addressList = ConvertDatFileData(addresBookDatFile);
                    foreach (var item in addressList)
                    {
                        if (item.Split(',').Count() >= 4)
                        {
                            mailMembers.Add(utility.GetMailMember(item));
                        }
                    }

                    // The merged list replaces the .bin file, and the legacy file is deleted only
                    // after that save succeeded.
                    fileHelper.Edit(addressBookFileName, mailMembers);
                    File.Delete(addresBookDatFile);
                }

                return mailMembers;
            }
            catch (Exception)
            {
                // Any exception, including a failed merge save, makes the whole call return null
                // rather than a partial list.
                return null;
            }
        }

        public bool IsDatPresent()
        {
            // Reports whether the .dat file recorded by GetMailMembers still exists. Before
            // GetMailMembers has run the path is null, and File.Exists gives false.
            if (File.Exists(addresBookDatFile))
            {
                return isDatPresent = true;
            }
            else
            {
                return isDatPresent = false;
            }
        }

        private List<string> ConvertDatFileData(string addressBookDatFile)
        {
            var data = new List<string>();
            // A missing file yields an empty list; otherwise each plain-text line becomes one
            // entry.
            if (File.Exists(addressBookDatFile))
            {
                using (StreamReader streamReader = File.OpenText(addressBookDatFile))
                {
                    while (!streamReader.EndOfStream)
                    {
                        data.Add(streamReader.ReadLine());
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Returns the decrypted lines of an encrypted file. A CryptographicException deletes the
        /// file, and an empty list is returned instead.
        /// </summary>
        private List<string> ConvertBinData(string addressBookFileName)
        {
            var fileHelper = new FileHelper();
            var data = new List<string>();

            fileHelper.Open(addressBookFileName);

            try
            {
                // Lines are read only when FileHelper.Open reports SUCCESS; any other result gives
                // an empty list. Exceptions other than CryptographicException reach the caller.
                if (fileHelper.Open(addressBookFileName) == RETURN_VALUE.SUCCESS)
                {
                    using (var fs = new FileStream(addressBookFileName, FileMode.Open, FileAccess.Read))
                    {
                        data = fileHelper.GetMemberList(fs);
                    }
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                File.Delete(addressBookFileName);
                return new List<string>();
            }

            return data;
        }

        public void SetMailMembers(IEnumerable<MailMember> mailMembers, bool isEdited)
        {
            string addressBookDatFile = string.Empty;
            try
            {
                var fileHelper = new FileHelper();

                // A .dat name is redirected to the sibling .bin, and addressBookFileName keeps the
                // new name for later calls. The .dat file is deleted only after the write has
                // succeeded.
                if (Path.GetExtension(addressBookFileName).ToLower().Equals(".dat"))
                {
                    addressBookDatFile = addressBookFileName;
                    addressBookFileName = Path.ChangeExtension(addressBookFileName, ".bin");
                }

                // isEdited true hands the members to FileHelper.Edit and false to
                // FileHelper.Write; AddMailMember uses false with a single member.
                if (isEdited)
                {
                    fileHelper.Edit(addressBookFileName, mailMembers);
                }
                else
                {
                    fileHelper.Write(addressBookFileName, mailMembers);
                }

                if (File.Exists(addressBookDatFile))
                {
                    fileHelper.DeleteFile(addressBookDatFile);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void AddMailMember(string firstName, string lastName, string email, string comment)
        {
            // The new member is added to the current list and appended to the stored file.
            var editKeys = new MailMember(firstName, lastName, email, comment, false, false);
            mailMembers.Add(editKeys);
            SetMailMembers(new[] { editKeys }, false);
        }

        public bool Authenticate(string domainName, string UserName, String portNumber, String Password)
        {
            // Missing values default from the current Windows identity. For "DOMAIN\name", the
            // domain is "DOMAIN" and the user name is the whole "DOMAIN\name".
            if (domainName == null)
            {
                domainName = WindowsIdentity.GetCurrent().Name.Split('\\')[0].ToString();
            }

            if (portNumber == null)
            {
                // 389 is the standard LDAP port.
                portNumber = "389";
            }

            if (UserName == null)
            {
                UserName = WindowsIdentity.GetCurrent().Name;
            }

            string domainAndUsername = "LDAP://" + domainName + ":" + portNumber ?? "";
            try
            {
                using (DirectoryEntry searchEntry = new DirectoryEntry(domainAndUsername, UserName, Password, AuthenticationTypes.Secure))
                {
                    // DirectoryEntry binds lazily. Reading Guid forces the bind, so wrong
                    // credentials or an unreachable server throw and end in the catch as false.
                    if (searchEntry.Guid != default(Guid))
                        isAuthenticated = true;
                    else
                        isAuthenticated = false;
                }
            }
            catch (Exception)
            {
                isAuthenticated = false;
            }

            return isAuthenticated;
        }

        public List<OrganizationUnitData> GetOrgnaizationUnitInfo(string domainName, string UserName, String portNumber, String Password)
        {
            // Returns null unless the last Authenticate succeeded; the credentials are passed on
            // again for a fresh bind.
            if (isAuthenticated == true)
            {
                return GetDefaultOranizationUnitInfo(domainName, UserName, portNumber, Password);
            }

            return null;
        }

        private List<OrganizationUnitData> GetDefaultOranizationUnitInfo(String domain, String userName, String port, String password)
        {
            List<OrganizationUnitData> ouList = new List<OrganizationUnitData>();

            string domainAndUsername = "LDAP://" + domain + ":" + port ?? "";
            // The first entry is the "All" choice with an empty path. FindAllUsers treats an empty
            // path as the domain root, so choosing it searches the whole domain.
            ouList.Add(new OrganizationUnitData(resourceMgr.GetString("All"), ""));

            try
            {
                using (DirectoryEntry searchEntry = new DirectoryEntry(domainAndUsername, userName, password, AuthenticationTypes.Secure))
                {
                    if (searchEntry.Guid != default(Guid))
                    {
                        DirectorySearcher ouSearch = new DirectorySearcher(searchEntry);

                        ouSearch.Filter = "(objectCategory=organizationalUnit)";
                        // Each organizational unit adds a label "<Organization> : <ou>" with its
                        // ADsPath, which can come back to FindAll as ouPath.
                        foreach (SearchResult res in ouSearch.FindAll())
                        {
                            ouList.Add(new OrganizationUnitData(resourceMgr.GetString("Organization") + " : " + res.Properties["ou"][0].ToString(), res.Path));
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // On failure the list built so far is returned, which always includes the All entry.
            return ouList;
        }

        public SearchResultCollection FindAll(AuthenticationModel authenticationData, String ouPath = "", string searchType = "", string serachNameval = "")
        {
            // A null model gives null, as does an unauthenticated service below.
            if (authenticationData == null)
                return null;

            if (isAuthenticated == true)
                return FindAllUsers(ouPath, authenticationData.Port, authenticationData.UserName, authenticationData.Password, authenticationData.Domain, searchType, serachNameval);

            return null;
        }

        private SearchResultCollection FindAllUsers(String strPath, String portName, String userName, String password, String domain, string searchType, string searchName)
        {
            SearchResultCollection result = null;
            if (string.IsNullOrEmpty(strPath))
            {
                // An empty path means the domain root built from domain and port, as chosen by the
                // "All" entry.
                strPath = "LDAP://" + domain + ":" + portName ?? "";
            }

            try
            {
                using (DirectoryEntry searchEntry = new DirectoryEntry(strPath, userName, password, AuthenticationTypes.Secure))
                {
                    if (searchEntry.Guid != default(Guid))
                    {
                        DirectorySearcher dirsearch = null;
                        // searchType is used as the attribute name and searchName as an escaped
                        // substring. For example, "sn" and "a*b" give (sn=*a\2ab*), so the
                        // asterisk is matched literally. The filter is only used when searchName
                        // is non-empty.
                        string filter = $"(&(ObjectCategory=person)(ObjectClass=user)({searchType}=*{EscapeLdapFilterValue(searchName)}*))";
                        if (!string.IsNullOrEmpty(searchName))
                        {
                            dirsearch = new DirectorySearcher(searchEntry, filter);
                            // A name search uses a page size of 1, while listing all users uses
                            // pages of 100.
                            dirsearch.PageSize = 1;
                        }
                        else
                        {
                            dirsearch = new DirectorySearcher(searchEntry, $"(&(ObjectCategory=person)(ObjectClass=user))");
                            dirsearch.PageSize = 100;
                        }

                        result = dirsearch.FindAll();
                    }
                }
            }
            catch (Exception)
            {

            }

            // Any failure, including the bind, leaves the result null.
            return result;
        }

        private static string EscapeLdapFilterValue(string value)
        {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            // Backslash, asterisk, both parentheses and NUL each become a backslash plus their
            // two-digit hex code, so user text cannot alter the filter's structure. For example,
            // "(x)" becomes "\28x\29".
            foreach (var character in value)
            {
                switch (character)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(character);
                        break;
                }
            }

            return builder.ToString();
        }

        public object SendMail(IEnumerable<MailMember> selectedMembers)
        {
            // The result is an object: true after a send, false when settings are missing or
            // anything throws, the RETURN_VALUE from a failed Google client setup, or null for any
            // other protocol.
            object returnStatus = null;
            MailSettings mailSettingsdetails = null;
            try
            {
                mailSettingsdetails = new MailSettingsService(settingsFileName).GetMailSettings();
                if (mailSettingsdetails != null)
                {
                    // For SMTP, the result of the client setup is not checked before
                    // sending.
                    if (mailSettingsdetails.MailProtocol == eMAILSERVER.SMTP)
                    {
                        mailKitService.SetupSMTPClient(mailSettingsdetails);

                        var fromMember = new MailMember("Mail", "Sender", mailSettingsdetails.EmailAddress, "Attachment");

                        mailKitService.SendMessage(fromMember, selectedMembers.ToList(), resourceMgr.GetString("Subject"), resourceMgr.GetString("Body"), attachmentFileName);

                        returnStatus = true;
                    }
                    else if (eMAILSERVER.GOOGLE == mailSettingsdetails.MailProtocol)
                    {
                        RETURN_VALUE result = mailKitService.SetupSMTPClient(mailSettingsdetails);
                        if (result == RETURN_VALUE.SUCCESS)
                        {
                            var fromMember = new MailMember("Mail", "Sender", mailSettingsdetails.EmailAddress, "Attachment");

                            mailKitService.SendMessage(fromMember, selectedMembers.ToList(), resourceMgr.GetString("Subject"), resourceMgr.GetString("Body"), attachmentFileName);

                            returnStatus = true;

                            // When the user did not choose to stay signed in, the stored
                            // mail-server credential is removed after sending; the catch does the
                            // same on failure.
                            if (!mailSettingsdetails.SigninStatus)
                            {
                                mailKitService.DeleteCredentialMailServer();
                            }
                        }
                        else
                        {
                            returnStatus = result;
                        }
                    }
                }
                else
                {
                    returnStatus = false;
                }
            }
            catch (Exception)
            {
                if (mailSettingsdetails != null && !mailSettingsdetails.SigninStatus)
                {
                    mailKitService.DeleteCredentialMailServer();
                }

                returnStatus = false;
            }
            return returnStatus;
        }

        [EnvironmentPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
        public string GetProperty(SearchResult searchResult, string propertyName)
        {
            // Only the first value is used, cast as string, so a non-string value gives null just
            // as a missing property does.
            if (searchResult.Properties.Contains(propertyName))
            {
                return searchResult.Properties[propertyName][0] as string;
            }
            else
            {
                return null;
            }
        }

        public void Dispose()
        {
        }

        public AuthenticationModel GetLdapAuthenticationData()
        {
            try
            {
                if (string.IsNullOrEmpty(credPath))
                {
                    return this.authenticationinfo;
                }

                // ConvertBinData decrypts the lines of ldap.bin. Each line with at least five
                // fields replaces authenticationinfo, so the last valid line wins. The fifth field
                // goes through Convert.ToBoolean, which accepts "True" or "False"; other text
                // throws, and the catch returns the value set so far.
                ConvertBinData(credPath).ToList().ForEach(authenticationdata =>
                {
                    var item = authenticationdata.Split(',').ToArray();
                    if (item.Count() >= 5)
                    {
                        authenticationinfo = new AuthenticationModel(item[0].Trim(), item[1].Trim(), item[2].Trim(), item[3].Trim(), Convert.ToBoolean(item[4]));
                    }
                });
                return this.authenticationinfo;
            }
            catch (Exception)
            {
                return this.authenticationinfo;
            }
        }

        public void SetLdapAuthenticationData(IEnumerable<AuthenticationModel> authenticationModel)
        {
            try
            {
                // The old file is removed first, so Append then writes a fresh file holding only
                // the given models; any failure is swallowed.
                if (File.Exists(credPath))
                {
                    File.Delete(credPath);
                }

                using (var fs = new FileStream(credPath, FileMode.Append, FileAccess.Write))
                {
                    var encryptionService = new EncryptionService();
                    // Each model's ToString becomes one UTF-16 line written through the encrypting
                    // stream, and disposing the writer flushes it. GetLdapAuthenticationData reads
                    // these lines back and needs five comma-separated fields per line.
                    using (var streamWriter = new StreamWriter(encryptionService.Init(fs), Encoding.Unicode))
                    {
                        foreach (var item in authenticationModel)
                        {
                            streamWriter.WriteLine(item.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
