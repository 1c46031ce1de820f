using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Applications.MailMemberUI
{
    /// <summary>
    /// This class handles Language settings from external
    /// </summary>
    public static class ExternalCultureSetting
    {
        /// <summary>
        /// This method sets the culture from .ini file or externally.
        /// </summary>
        /// <param name="selectedLanguage">culture value</param>
        /// <returns> returns the culture </returns>
        public static string SetCultureInfo(string selectedLanguage = null)
        {
            // default culture
            string cultureInfo = string.Empty;
            
            // Any failure, such as a missing lang.ini, is swallowed and the thread culture is left
            // unchanged.
            try
            {
                // get culture from .ini file
                if (string.IsNullOrEmpty(selectedLanguage))
                {
                    // language for Application
                    string language = string.Empty;

                    // Get the path for lang.ini file
                    string LanguageFilePath = ExternalCultureSetting.GetLanguageFilePath();
                    
                    // Get installed OS cultures
                    CultureInfo[] allInstalledCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);

                    // Open the lang.ini file
                    using (StreamReader strightReader = new StreamReader(LanguageFilePath))
                    {
                        // Read the culture present in the lang.ini file
                        while ((language = strightReader.ReadLine()) != null)
                        {
                            // Every line that names an installed culture overwrites the previous
                            // match, so the last valid line wins.
                            if (!string.IsNullOrEmpty(language.Trim()))
                            {
                                // check if culture values read from lang.ini and matches with any of the installed cultures
                                if (allInstalledCultures.FirstOrDefault(c => c.Name.Equals(language.Trim(), StringComparison.OrdinalIgnoreCase)) != null)
                                {
                                    // Set the cultureInfo
                                    cultureInfo = language.Trim();
                                }
                            }
                        }

                        // set the thread culture information 
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureInfo);

                        // set the ui thread culture information
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureInfo);
                    }
                }
                else
                {
                    // set culture from external language
                    cultureInfo = selectedLanguage;

                    // Get the path for lang.ini file
                    string LanguageFilePath = ExternalCultureSetting.GetLanguageFilePath();

                    // Write the cultureInfo to the Language file
                    if (File.Exists(LanguageFilePath))
                    {
                        // The language is saved only to a file that already exists; a missing
                        // lang.ini is not created.
                        File.WriteAllText(LanguageFilePath, cultureInfo);
                    }
                }
            }
            catch (Exception)
            {
                // Exception
            }
            
            return cultureInfo;
        }

        /// <summary>
        /// Gets the language file.
        /// </summary>
        /// <returns></returns>
        public static string GetLanguageFilePath()
        {
            // Default language file in LocalAppData
            string LanguageFilePath = string.Empty;
            // Each call reads the registry again; no path is cached.
            string appDataFolderPath = SettingsUtilities.GetAppDataFolder();
            if (!string.IsNullOrEmpty(appDataFolderPath))
            {
                // Data file path in LocalAppData
                LanguageFilePath = Path.Combine(appDataFolderPath, "lang.ini");
                // If the XML file is not in backup local appdata path, copy it from Install dir.
                if (!File.Exists(LanguageFilePath))
                {
                    // default XML file in Install dir
                    string XMLFilePathInDefaultAppdata = Path.Combine(SettingsUtilities.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "InstallFolder"), "lang.ini");
                    // Data file path in new appdata
                    string XMLFilePath_dataFolder = Path.Combine(appDataFolderPath, "lang.ini");
                    
                    // copy only when only Default one exists
                    if (!File.Exists(XMLFilePath_dataFolder) && File.Exists(XMLFilePathInDefaultAppdata))
                    {
                        // Copies the installed default lang.ini into the data folder on first use.
                        // If the copy fails, the exception reaches the caller.
                        File.Copy(XMLFilePathInDefaultAppdata, XMLFilePath_dataFolder);
                        LanguageFilePath = XMLFilePath_dataFolder;
                    }
                   
                }
            }
            // May return a path that does not exist. Readers open it inside try/catch and fall
            // back when it is missing.
            return LanguageFilePath;
        }

        /// <summary>
        /// Gets the culture infromation.
        /// </summary>
        /// <returns>culture info.</returns>
        public static string GetCultureInfo()
        {
            // default culture
            string cultureInfo = string.Empty;

            try
            {
                // language for Application
                string language = string.Empty;
                
                // Get the path for lang.ini file
                string LanguageFilePath = ExternalCultureSetting.GetLanguageFilePath();

                // Get installed OS cultures
                CultureInfo[] allInstalledCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);

                // Open the lang.ini file
                using (StreamReader strightReader = new StreamReader(LanguageFilePath))
                {
                    // Read the culture present in the lang.ini file
                    while ((language = strightReader.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(language.Trim()))
                        {
                            // check if culture values read from lang.ini and matches with any of the installed cultures
                            if (allInstalledCultures.FirstOrDefault(c => c.Name.Equals(language.Trim(), StringComparison.OrdinalIgnoreCase)) != null)
                            {
                                // Set the cultureInfo
                                cultureInfo = language.Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Falls back to en-US only when reading fails. A readable file with no valid
                // culture returns an empty string.
                return "en-US";
            }

            return cultureInfo;
        }
    }
}
