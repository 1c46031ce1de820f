/*
 * Loads and saves mail server settings held as key=value lines, either in a .dat file decoded by a
 * native routine or in a .bin file that wraps the native encoding in AES-CBC under a 16-byte key
 * fetched natively in the constructor. GetMailSettings picks the file and decodes it through
 * ConvertDat or ConvertBin, and both feed UpdateSettings, which fills the cached MailSettings
 * instance. SetMailSettings merges the caller's values into that same instance and writes it in
 * encrypted form, switching a .dat path to .bin and deleting the .dat file. The cached instance
 * and settingsPath are shared state, so a get before a set keeps fields the set does not copy.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Libraries.Models;
using Libraries.ModelServices.Interfaces;
using Libraries.ModelServices.Impl;
using Libraries.UI.Framework;
using System.Threading;
using System.Text;
namespace Libraries.ModelServices.Impl
{
    public class MailSettingsService : IMailSettingsService, IService
    {
        #region Members
        [DllImport("UiUtilLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int GetKeyByte(int nID, byte* outBuf);
        [DllImport(@"SPSMailValidator.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe void ServerSettingsEncode([MarshalAs(UnmanagedType.LPTStr)]string input, byte* output, uint size);
        [DllImport(@"SPSMailValidator.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe void ServerSettingsDecode(byte* input, [MarshalAs(UnmanagedType.LPTStr)]StringBuilder output, uint size);

        /// <summary>
        /// Filled once by the constructor and used as the 128-bit key both for encrypting in
        /// ConvertToBin and for decrypting in ConvertBin.
        /// </summary>
        byte[] ServerSettingsKey = new byte[16];
        /// <summary>
        /// Cached settings shared by every method: UpdateSettings writes parsed values into it,
        /// InitializeMailSettingData merges caller values into it and ConvertToBin serializes it.
        /// </summary>
        private MailSettings mailSettings = new MailSettings();
        /// <summary>
        /// Can change from the .dat path to the .bin path in GetMailSettings or ConvertToBin, so
        /// later calls use the new file.
        /// </summary>
        private string settingsPath;
        /// <summary>
        /// Set in GetMailSettings to choose between ConvertDat and ConvertBin.
        /// </summary>
        private bool IsDatFile = false;
        System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Libraries.ViewComponents.Properties.Resources", System.Reflection.Assembly.Load("Libraries.ViewComponents"));
        #endregion

        #region Methods
        unsafe public MailSettingsService(string settingsPath)
        {
            this.settingsPath = settingsPath;
            // Pins the array so the native call can write the key bytes straight into it.
            fixed (byte* ServerSettingsKeyPtr = ServerSettingsKey)
            {
                GetKeyByte(2, ServerSettingsKeyPtr);
            }
        }
        /// <summary>
        /// Returns null when no path is set or neither file exists. A decryption failure also gives
        /// null and resets the cached settings to the defaults, so a later save still works.
        /// </summary>
        public MailSettings GetMailSettings()
        {
            try
            {
                string path = settingsPath;
                // Sibling .bin path; for "mail.dat" this is "mail.bin".
                string fullPath = Path.ChangeExtension(path, ".bin");
                if (string.IsNullOrEmpty(settingsPath))
                    return null;
                // When both files exist, the .dat copy is dropped so the .bin file is the one
                // read.
                if (File.Exists(path) && File.Exists(fullPath))
                    File.Delete(path);
                if (!File.Exists(path) && !File.Exists(fullPath))
                    return null;
                else
                {
                    // A .dat file left after the check above is read as .dat; otherwise
                    // settingsPath switches to the .bin file, so ConvertBin and a later
                    // ConvertToBin both use it.
                    if (File.Exists(path))
                        IsDatFile = true;
                    else
                    {
                        IsDatFile = false;
                        settingsPath = fullPath;
                    }
                }
                if (IsDatFile)
                    ConvertDat();
                else
                    ConvertBin();
            }
            catch (FileNotFoundException)
            {
                // ConvertBin opens its FileStream without catching errors, so a file that is gone
                // by then lands here.
                mailSettings = new MailSettings();
                return null;
            }
            catch (CryptographicException)
            {
                mailSettings = new MailSettings();
                return null;
            }
            // After a read this is the cached instance itself, which SetMailSettings later
            // updates, not a copy.
            return mailSettings;
        }
        unsafe private void ConvertDat()
        {
            string settingsText = null;
            try
            {
                // Any failure in reading, decoding or parsing is swallowed by the catch below, so
                // the cached settings stay as they were and GetMailSettings returns them.
                using (FileStream fileStream = new FileStream(settingsPath, FileMode.Open, FileAccess.Read))
                {
                    int fileSize = (int)fileStream.Length;
                    byte[] readBuffer = new byte[fileSize];
                    using (BinaryReader binaryReader = new BinaryReader(fileStream))
                    {
                        // One Read call fills the buffer from the start; the BinaryReader is never
                        // used to read, but disposing it closes fileStream.
                        fileStream.Read(readBuffer, 0, fileSize);
                    }
                    fixed (byte* readBufferptr = readBuffer)
                    {
                        // The output capacity equals the input byte count, and the same count is
                        // passed to the decoder as the size.
                        StringBuilder outBuff = new StringBuilder(fileSize);
                        ServerSettingsDecode(readBufferptr, outBuff, (uint)fileSize);
                        settingsText = outBuff.ToString();
                    }
                    UpdateSettings(settingsText);
                }
            }
            catch
            { }
        }
        unsafe private void ConvertToBin()
        {
            string path = string.Empty;
            // Only a .dat path is renamed; otherwise path stays empty, so the delete at the end
            // finds no file.
            if (Path.GetExtension(settingsPath).ToLower().Equals(".dat"))
            {
                path = settingsPath;
                settingsPath = Path.ChangeExtension(settingsPath, ".bin");
            }
            #region Compute output data.
            string outData = null;
            // Starting from null works because string concatenation treats null as empty.
            // UpdateSettings matches keys case-insensitively, so spellings such as GMAIlPort still
            // read back.
            outData += "Host=" + mailSettings.SmtpServerName + "\n";
            outData += "Port=" + mailSettings.SmtpPortNumber + "\n";
            outData += "GMAILHost=" + mailSettings.GmailServerName + "\n";
            outData += "GMAIlPort=" + mailSettings.GmailPortNumber + "\n";
            string security = null;
            if (mailSettings.SecureConnection == true)
                security = "1";
            else
                security = "0";
            outData += "Security=" + security + "\n";
            string gmailsecurity = null;
            if (mailSettings.GmailsecureConnection == true)
                gmailsecurity = "1";
            else
                gmailsecurity = "0";
            outData += "GMAILSecurity=" + gmailsecurity + "\n";
            outData += "MailAddress=" + mailSettings.EmailAddress + "\n";
            outData += "Account=" + mailSettings.UserID + "\n";
            outData += "Password=" + mailSettings.Password + "\n";
            outData += "Timeout=" + mailSettings.TimeOut + "\n";
            outData += "GMAILTimeout=" + mailSettings.GmailTimeOut + "\n";
            // The enum is written as its name, which UpdateSettings turns back with Enum.TryParse.
            outData += "MailProtocol=" + mailSettings.MailProtocol + "\n";
            var SigninStatus = mailSettings.SigninStatus ? "1" : "0";
            outData += "SigninStatus=" + SigninStatus + "\n";
            #endregion

            #region Encode output data.
            byte[] outByte;
            // Two bytes per character plus one more character: 100 characters give (100 + 1) * 2 =
            // 202 bytes. The whole buffer is encrypted below, not only the part the encoder fills.
            int size = (outData.Length + 1) * 2;
            outByte = new byte[size];
            fixed (byte* outBufferptr = outByte)
            {
                ServerSettingsEncode(outData, outBufferptr, (uint)size);
            }
            #endregion

            #region Write to file.
            // FileMode.Create replaces any existing file at the path, which may have just been
            // renamed to .bin.
            using (FileStream fileStream = new FileStream(settingsPath, FileMode.Create, FileAccess.Write))
            {
                RijndaelManaged cryptoServiceProvider = new RijndaelManaged();
                cryptoServiceProvider.BlockSize = 128;
                cryptoServiceProvider.Mode = System.Security.Cryptography.CipherMode.CBC;
                cryptoServiceProvider.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                cryptoServiceProvider.Key = ServerSettingsKey;
                // A fresh random IV on each save, so the same settings encrypt differently each
                // time.
                cryptoServiceProvider.GenerateIV();

                System.Security.Cryptography.ICryptoTransform cryptoTransform = cryptoServiceProvider.CreateEncryptor();
                System.Security.Cryptography.CryptoStream cryptoStream = new CryptoStream(fileStream, cryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write);
                // The IV goes through the encryptor, so it becomes the first ciphertext block
                // rather than plain bytes. ConvertBin reads that block raw and uses it as the IV,
                // which under CBC still decrypts the following blocks to outByte.
                cryptoStream.Write(cryptoServiceProvider.IV, 0, 16);
                // Disposing the writer closes cryptoStream, which writes the final PKCS7-padded
                // block before the file stream closes.
                using (BinaryWriter binaryWriter = new BinaryWriter(cryptoStream))
                {
                    binaryWriter.Write(outByte, 0, size);
                }
                cryptoStream.Close();
                cryptoTransform.Dispose();
            }
            #endregion

            // The .dat file is removed only after the .bin file has been written.
            if (File.Exists(path))
                File.Delete(path);
        }
        unsafe private void ConvertBin()
        {
            string settingsText = null;
            // Opened outside the try, so a missing file sends FileNotFoundException straight to
            // GetMailSettings; once the stream is open, the finally disposes it on every path.
            FileStream fileStream = new FileStream(settingsPath, FileMode.Open, FileAccess.Read);
            try
            {
                int bytesRead = 0;
                byte[] ivBytes = new byte[16];
                // The first 16 bytes, the first ciphertext block ConvertToBin wrote, serve as the
                // IV, and decryption starts at byte 16.
                fileStream.Read(ivBytes, 0, 16);

                RijndaelManaged cryptoServiceProvider = new RijndaelManaged();
                cryptoServiceProvider.BlockSize = 128;
                cryptoServiceProvider.Mode = System.Security.Cryptography.CipherMode.CBC;
                cryptoServiceProvider.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                cryptoServiceProvider.Key = ServerSettingsKey;
                cryptoServiceProvider.IV = ivBytes;

                System.Security.Cryptography.ICryptoTransform cryptoTransform = cryptoServiceProvider.CreateDecryptor();
                System.Security.Cryptography.CryptoStream cryptoStream = new CryptoStream(fileStream, cryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read);

                byte[] writetofile;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryReader binaryReader = new BinaryReader(cryptoStream))
                    {
                        try
                        {
                            // Reads one byte at a time until the stream ends. A
                            // CryptographicException, such as bad padding under a different key,
                            // also ends the loop and keeps the bytes read so far, so the decoder
                            // gets whatever bytes came out.
                            while (true)
                            {
                                memoryStream.WriteByte(binaryReader.ReadByte());
                                bytesRead += 1;
                            }
                        }
                        catch (EndOfStreamException)
                        {
                        }
                        catch (CryptographicException)
                        {
                        }
                    }
                    // Copies exactly bytesRead bytes out of the memory stream; for a 202-byte
                    // encoded buffer that decrypts fully, this is 202.
                    writetofile = new byte[bytesRead];
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.Read(writetofile, 0, bytesRead);
                    cryptoStream.Close();
                    cryptoTransform.Dispose();
                }
                fixed (byte* readBufferptr = writetofile)
                {
                    StringBuilder outBuff = new StringBuilder(bytesRead);
                    ServerSettingsDecode(readBufferptr, outBuff, (uint)bytesRead);
                    settingsText = outBuff.ToString();
                }
                UpdateSettings(settingsText);
            }
            finally
            {
                if (fileStream != null) ((IDisposable)fileStream).Dispose();
            }
        }
        public void SetMailSettings(MailSettings mailSettings)
        {
            // The merge comes first: only the fields for the chosen protocol are replaced, and the
            // rest of the cached instance, possibly loaded by GetMailSettings, is written back
            // unchanged.
            InitializeMailSettingData(mailSettings);
            //store in bin file
            ConvertToBin();
        }
        /// <summary>
        /// Each line is split at its first '=' only, so a value that contains '=' is kept whole.
        /// A line with no '=' throws IndexOutOfRangeException, and a
        /// non-numeric security or sign-in flag throws FormatException. Unknown keys are ignored.
        /// </summary>
        public void UpdateSettings(string text)
        {

            // Both line-ending styles are accepted and blank lines are dropped, so empty text
            // changes nothing.
            string[] messageList = text.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var message in messageList)
            {
                // Each key is checked against every name with separate ifs, and when a key
                // repeats, the last line for it wins.
                var list = message.Split(new[] { '=' }, 2);
                if (list[0].ToLower().Equals("host"))
                {
                    mailSettings.SmtpServerName = list[1];
                }
                if (list[0].ToLower().Equals("port"))
                {
                    mailSettings.SmtpPortNumber = list[1];
                }               
                if (list[0].ToLower().Equals("gmailhost"))
                {
                    mailSettings.GmailServerName = list[1];
                }
                if (list[0].ToLower().Equals("gmailport"))
                {
                    mailSettings.GmailPortNumber = list[1];
                }
                if (list[0].ToLower().Equals("security"))
                {
                    // Any nonzero number counts as true.
                    if (Convert.ToInt32(list[1]) == 0)
                        mailSettings.SecureConnection = false;
                    else
                        mailSettings.SecureConnection = true;
                }
                if (list[0].ToLower().Equals("gmailsecurity"))
                {
                    if (Convert.ToInt32(list[1]) == 0)
                        mailSettings.GmailsecureConnection = false;
                    else
                        mailSettings.GmailsecureConnection = true;
                }
                if (list[0].ToLower().Equals("mailaddress"))
                {
                    mailSettings.EmailAddress = list[1];
                }
                if (list[0].ToLower().Equals("account"))
                {
                    mailSettings.UserID = list[1];
                }
                if (list[0].ToLower().Equals("password"))
                {
                    mailSettings.Password = list[1];
                }
                if (list[0].ToLower().Equals("timeout"))
                {
                    mailSettings.TimeOut = list[1];
                }
                if (list[0].ToLower().Equals("gmailtimeout"))
                {
                    mailSettings.GmailTimeOut = list[1];
                }
                if (list[0].ToLower().Equals("mailprotocol"))
                {
                    Utilities.eMAILSERVER protocol;
                    // If the name does not parse, protocol keeps the enum's default value, and
                    // that value is stored.
                    Enum.TryParse(list[1], out protocol);
                    mailSettings.MailProtocol = protocol;
                }
                if (list[0].ToLower().Equals("signinstatus"))
                {
                    mailSettings.SigninStatus = Convert.ToInt32(list[1]) != 0 ? true : false;
                }
            }
        }
        /// <summary>
        /// No resources are held between calls.
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// SMTP copies the address, account and password fields. Any other protocol copies the
        /// address (the sender of the Gmail message) and the Gmail server, port, security, timeout
        /// and sign-in fields.
        /// </summary>
        private void InitializeMailSettingData(MailSettings mailSettingsData)
        {
            mailSettings.MailProtocol = mailSettingsData.MailProtocol;
            // Fields for the other protocol keep their cached values, so ConvertToBin writes both
            // sets.
            if (mailSettings.MailProtocol == Utilities.eMAILSERVER.SMTP)
            {
                mailSettings.EmailAddress = mailSettingsData.EmailAddress;
                mailSettings.SmtpServerName = mailSettingsData.SmtpServerName;
                mailSettings.SmtpPortNumber = mailSettingsData.SmtpPortNumber;
                mailSettings.UserID = mailSettingsData.UserID;
                mailSettings.Password = mailSettingsData.Password;
                mailSettings.SecureConnection = mailSettingsData.SecureConnection;
                mailSettings.TimeOut = mailSettingsData.TimeOut;
            }
            else
            {
                mailSettings.EmailAddress = mailSettingsData.EmailAddress;
                mailSettings.GmailServerName = mailSettingsData.GmailServerName;
                mailSettings.GmailPortNumber = mailSettingsData.GmailPortNumber;
                mailSettings.GmailsecureConnection = mailSettingsData.GmailsecureConnection;
                mailSettings.GmailTimeOut = mailSettingsData.GmailTimeOut;
                mailSettings.SigninStatus = mailSettingsData.SigninStatus;
            }
        }
        #endregion
    }
}
