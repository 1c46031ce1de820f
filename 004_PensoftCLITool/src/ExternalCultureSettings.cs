/*
 * Chooses the UI and formatting culture from a lang.ini file in the app data folder, or writes a
 * chosen language back to that file. SetCultureInfo either reads the file and applies the last
 * valid culture name to the calling thread, or stores the name it is given; both paths return the
 * name. GetLanguageFilePath supplies the file path and seeds the file from the install folder when
 * the user copy is missing.
 */
using Sharp.RenbeTix.ElnoVo;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace PensoftCLITool
{
    public static class ExternalCultureSettings
    {
        /// <summary>
        /// Method to Set CultureInfo to CLI Tool
        /// </summary>
        public static string SetCultureInfo(string selectedLanguage = null)
        {
            string currentLanguage = string.Empty;
            try
            {
                // With no language given, the file is read. With one given, the thread culture is
                // left unchanged and the name is only saved.
                if (string.IsNullOrEmpty(selectedLanguage))
                {
                    string languageFilePath = GetLanguageFilePath();
                    string language = string.Empty;
                    using (StreamReader sr = new StreamReader(languageFilePath))
                    {
                        while ((language = sr.ReadLine()) != null)
                        {
                            if (!string.IsNullOrEmpty(language.Trim()))
                            {
                                CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures | CultureTypes.SpecificCultures);
                                // Each non-blank line is compared case-insensitively against
                                // installed and specific cultures, and a later match replaces an
                                // earlier one. For lines ja-JP then fr-FR, the result is fr-FR,
                                // kept as written in the file.
                                if (cultures.FirstOrDefault(c => c.Name.Equals(language.Trim(), StringComparison.OrdinalIgnoreCase)) != null)
                                {
                                    currentLanguage = language.Trim();
                                }
                            }
                        }
                        // If no line matched, the name is empty and both cultures become the
                        // invariant culture. Only the calling thread is changed.
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(currentLanguage);
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(currentLanguage);
                    }
                }
                else
                {
                    currentLanguage = selectedLanguage;
                    string languageFilePath = GetLanguageFilePath();
                    if (File.Exists(languageFilePath))
                    {
                        // The file is overwritten only if it already exists; otherwise the chosen
                        // language is not stored.
                        File.WriteAllText(languageFilePath, currentLanguage);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, so a language file that cannot be opened leaves the result
            // empty.
            return currentLanguage;
        }
        public static string GetLanguageFilePath()
        {
            string tempPath = Globals.GetAppDataFolder();
            string filelang = string.Empty;
            if (!string.IsNullOrEmpty(tempPath))
            {
                filelang = Path.Combine(tempPath, "lang.ini");
                // The app data path is returned whether or not the file exists. When the file is
                // missing, lang.ini from the install folder named in the registry is copied there
                // if that copy exists.
                if (!File.Exists(filelang))
                {
                    // An empty InstallFolder value turns this into a bare lang.ini, relative to
                    // the current directory.
                    string appInstallDirLangFile = Path.Combine(Globals.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "InstallFolder"), "lang.ini");
                    string userLangFile = Path.Combine(tempPath, "lang.ini");

                    if (!File.Exists(userLangFile))
                    {
                        if (File.Exists(appInstallDirLangFile))
                        {
                            File.Copy(appInstallDirLangFile, userLangFile);
                            filelang = userLangFile;
                        }
                    }
                }
            }

            return filelang;
        }
    }
}
