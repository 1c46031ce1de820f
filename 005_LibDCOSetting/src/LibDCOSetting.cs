using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace LibDCOSetting
{
    /// <summary>
    /// Data Cabinet Online accounts: three slots, one of them selected. They are kept in
    /// DCOAccount.xml in the Sharp\Pensoftware local app data folder, beside the other settings.
    /// </summary>
    public static class LibDCOSetting
    {
        private const int AccountCount = 3;

        /// <summary>
        /// One account: company (tenant) ID, login name and password.
        /// </summary>
        public class DCOAccount
        {
            private readonly string m_companyID;
            private readonly string m_userName;
            private readonly string m_password;

            public DCOAccount(string companyID, string userName, string password)
            {
                m_companyID = companyID;
                m_userName = userName;
                m_password = password;
            }

            public string GetCompanyID()
            {
                return m_companyID;
            }

            public string GetUserName()
            {
                return m_userName;
            }

            public string GetPassword()
            {
                return m_password;
            }
        }

        /// <summary>
        /// The three account slots and the index of the selected one.
        /// </summary>
        public class DCOAccountS
        {
            private readonly DCOAccount[] m_accounts = Enumerable.Range(0, AccountCount).Select(i => new DCOAccount("", "", "")).ToArray();
            private int m_selectedIndex;

            public int GetSelectedIndex()
            {
                return m_selectedIndex;
            }

            public DCOAccount GetSelectedAccount()
            {
                return m_accounts[m_selectedIndex];
            }

            public DCOAccount GetAccount(int index)
            {
                return m_accounts[index];
            }

            /// <summary>
            /// Selects the slot.
            /// </summary>
            public void UpdateDCOAccount(int index)
            {
                m_selectedIndex = index;
            }

            /// <summary>
            /// Stores the account in the slot; bSelect also makes it the selected slot.
            /// </summary>
            public void UpdateDCOAccount(int index, DCOAccount account, bool bSelect)
            {
                m_accounts[index] = account;
                if (bSelect)
                {
                    m_selectedIndex = index;
                }
            }
        }

        private static string AccountFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware", "DCOAccount.xml");
        }

        /// <summary>
        /// Reads the stored accounts; empty slots when nothing has been stored yet.
        /// </summary>
        public static DCOAccountS LoadDCOAccount()
        {
            DCOAccountS accounts = new DCOAccountS();
            string path = AccountFilePath();
            if (!File.Exists(path))
            {
                return accounts;
            }

            XElement root = XDocument.Load(path).Root;
            int index = 0;
            foreach (XElement element in root.Elements("Account").Take(AccountCount))
            {
                accounts.UpdateDCOAccount(index++, new DCOAccount((string)element.Attribute("CompanyID"),
                    (string)element.Attribute("UserName"), (string)element.Attribute("Password")), false);
            }
            accounts.UpdateDCOAccount((int?)root.Attribute("Selected") ?? 0);
            return accounts;
        }

        /// <summary>
        /// Stores the accounts and the selected slot.
        /// </summary>
        public static void SaveDCOAccount(DCOAccountS accounts)
        {
            string path = AccountFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(new XElement("DCOAccounts", new XAttribute("Selected", accounts.GetSelectedIndex()),
                Enumerable.Range(0, AccountCount).Select(i => new XElement("Account",
                    new XAttribute("CompanyID", accounts.GetAccount(i).GetCompanyID()),
                    new XAttribute("UserName", accounts.GetAccount(i).GetUserName()),
                    new XAttribute("Password", accounts.GetAccount(i).GetPassword()))))).Save(path);
        }

        /// <summary>
        /// Shows FormDCOSetting over the owner window with the stored accounts. True when the user
        /// pressed OK; accounts then holds what was typed and bSaveIt the state of the save box.
        /// </summary>
        public static bool ShowDCOSettingDialog(IntPtr owner, out DCOAccountS accounts, bool bTopMost, bool bRequiredForSaveShows,
            bool bRequiredForSaveValue, out bool bSaveIt, int nXPosOnWide, bool useSoftwareKeyboard)
        {
            accounts = null;
            bSaveIt = false;
            DCOAccountS loaded = LoadDCOAccount();
            using (FormDCOSetting form = new FormDCOSetting(loaded, bRequiredForSaveShows, bRequiredForSaveValue, nXPosOnWide, useSoftwareKeyboard))
            {
                form.TopMost = bTopMost;
                DialogResult result = owner == IntPtr.Zero ? form.ShowDialog() : form.ShowDialog(new OwnerWindow(owner));
                if (result != DialogResult.OK)
                {
                    return false;
                }
                accounts = form.GetDCOAccountS();
                bSaveIt = form.GetCheckBoxSaveIt();
                return true;
            }
        }

        /// <summary>
        /// A window handle (e.g. of a WPF window) as the owner of the dialog.
        /// </summary>
        private class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
