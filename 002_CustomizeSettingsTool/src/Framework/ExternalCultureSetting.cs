using CustomizeSettingsTool.ViewModelService;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace CustomizeSettingsTool.Framework
{
    /// <summary>
    /// The class used to read the lang.ini file and set the cultureinfo based on the content in the files
    /// </summary>
    public static class ExternalCultureSetting
    {
        #region Public Methods

        /// <summary>
        /// Read the lang.ini file and set the cultureinfo based on the content.
        /// </summary>
        /// <param name="selectedLanguage">selected language to be updated</param>
        /// <returns>culture info.</returns>
        public static string SetCultureInfo(string selectedLanguage = null)
        {
            string appName = string.Empty;

            try
            {
                // With no language given, lang.ini is read; with one given, it is written to the
                // file and culture is left as is.
                if (string.IsNullOrEmpty(selectedLanguage))
                {
                    string result = GetLanguageFilePath();
                    string language = string.Empty;

                    using (StreamReader streamInstance = new StreamReader(result))
                    {
                        var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);

                        // Every line naming a known specific or installed culture replaces the one
                        // before, so the last valid line is used.
                        while ((language = streamInstance.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(language.Trim()))
                            {
                                var cult = cultures.FirstOrDefault(c => c.Name.Equals(language.Trim(), StringComparison.OrdinalIgnoreCase));
                                if (cult != null)
                                {
                                    appName = language.Trim();
                                }
                            }
                        }

                        // With no valid line, appName stays empty and the invariant culture is
                        // used.
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(appName);
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(appName);
                    }
                }
                else
                {
                    appName = selectedLanguage;

                    string languageFilePath = GetLanguageFilePath();
                    if (File.Exists(languageFilePath))
                    {
                        // The language is only written when lang.ini already exists; it is never
                        // created here.
                        File.WriteAllText(languageFilePath, appName);
                    }
                }
            }
            catch (Exception)
            {
            }

            return appName;
        }
        #endregion

        /// <summary>
        /// Gets a language file path
        /// </summary>
        /// <returns>the language file path</returns>
        public static string GetLanguageFilePath()
        {
            string appdataFolder = SettingsUtilities.GetAppDataFolder();
            string languageFilePath = string.Empty;

            if (!string.IsNullOrEmpty(appdataFolder))
            {
                languageFilePath = Path.Combine(appdataFolder, "lang.ini");

                //If the file is not present, get the file from install folder and paste to the appdata folder.
                if (!File.Exists(languageFilePath))
                {
                    // This path is read without Wow6432Node, unlike GetAppDataFolder; an empty
                    // value makes the install-folder path relative.
                    string installFolderPath = SettingsUtilities.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "InstallFolder");
                    string installFolderFile = Path.Combine(installFolderPath, "lang.ini");

                    string appdataFolderFile = Path.Combine(appdataFolder, "lang.ini");
                    if (!File.Exists(appdataFolderFile) && File.Exists(installFolderFile))
                    {
                        File.Copy(installFolderFile, appdataFolderFile);
                        languageFilePath = appdataFolderFile;
                    }
                }
            }

            // The appdata path is returned even when no file exists there, and callers check for
            // that.
            return languageFilePath;
        }
    }
}
