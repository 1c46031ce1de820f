/*
 * Sets the thread's culture and UI culture from lang.ini in the app data folder, copying that file
 * from the install folder when it is absent. The app calls this at startup. Every error is
 * swallowed, leaving the culture unchanged, and the method then returns an empty name.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace ConfigureTouchPanels
{
    public class ExternalCultureSetting
    {
        /// <summary>
        /// Sets the culture Informaion
        /// </summary>
        /// <returns></returns>
        public static string SetCultureInfo()
        {
            // If no line names a known culture, this stays empty, and new CultureInfo("") gives
            // the invariant culture.
            string selectedLang = string.Empty;
            try
            {
                // An empty path makes StreamReader throw, which ends up in the catch below.
                using (StreamReader languageSettingFile = new StreamReader(GetLanguageFilePath()))
                {
                    string language = string.Empty;
                    CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);
                    // Every line is checked and a later valid line overrides an earlier one. With
                    // "fr-FR", then "xx", then "de-DE", the result is de-DE.
                    while ((language = languageSettingFile.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(language.Trim()))
                        {
                            // The match ignores case, but the stored name keeps the casing used in
                            // the file.
                            var validLanguage = cultures.FirstOrDefault(c => c.Name.Equals(language.Trim(), System.StringComparison.OrdinalIgnoreCase));
                            if (validLanguage != null)
                            {
                                selectedLang = language.Trim();
                            }
                        }
                    }

                    Thread.CurrentThread.CurrentCulture = new CultureInfo(selectedLang);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(selectedLang);
                }
            }
            catch (System.Exception)
            {
            }

            return selectedLang;
        }

        /// <summary>
        /// Gets the file path where Pensoft language settings is stored
        /// </summary>
        /// <returns></returns>
        private static string GetLanguageFilePath()
        {
            string pensoftAppDataFolder = TouchPanelUtilityClass.GetAppDataFolder();
            string filePath = string.Empty;
            if (!string.IsNullOrEmpty(pensoftAppDataFolder))
            {
                filePath = System.IO.Path.Combine(pensoftAppDataFolder, "lang.ini");
                
                // If lang.ini does NOT exist, create the file in AppData folder by copying from Install folder.
                if (!File.Exists(filePath))
                {
                    // Install folder path
                    string installFolderLang = System.IO.Path.Combine(TouchPanelUtilityClass.GetHKLMRegistryValue(@"Software\SHARP\PenSoftware", "InstallFolder"), "lang.ini");
                    
                    // AppData folder path
                    string appDataFolderLang = System.IO.Path.Combine(pensoftAppDataFolder, "lang.ini");
                    
                    // The copy happens only when the install folder has the file. Otherwise the
                    // returned path points at a missing file, so the reader throws and the culture
                    // is left unchanged.
                    if (!File.Exists(appDataFolderLang) && File.Exists(installFolderLang))
                    {
                        File.Copy(installFolderLang, appDataFolderLang);
                        filePath = appDataFolderLang;
                    }
                }
            }
            return filePath;
        }
    }
}
