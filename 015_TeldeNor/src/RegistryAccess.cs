/*
 * Maps an application choice to a registry key under HKEY_LOCAL_MACHINE and an executable name. It
 * reads the install folder stored in that key and joins it with the executable name into the full
 * path that SendMessage.StartProcess launches.
 */
using System.Windows;
using Microsoft.Win32;
using System.IO;

namespace TeldeNor
{
    internal class RegistryAccess
    {
        //レジストリアクセス
        //レジストリキー
        private const string RegKeyPenSoft = @"SOFTWARE\SHARP\PenSoftware";
        private const string RegKeyPenMobile = @"SOFTWARE\SHARP\PenMobile";
        //exe名
        private const string PenSoftExeName = "SHPenSoftware.exe";
        private const string PenMobileExeName = "SHPenMobile.exe";

        /// <summary>
        /// レジストリからインストール先のパスを取得する
        /// </summary>
        /// <param name="type">取得するアプリケーション</param>
        /// <returns>アプリケーションパス</returns>
        public static string GetApplicationPath(Types.AppTypes type)
        {
            string path = string.Empty;
            string regKey = string.Empty;
            //SHPenSoftware.exe or SHPenMobile.exe
            string exeName = string.Empty;
            
            // Any other type, such as None or CaptureTool, leaves both regKey and exeName empty.
            switch (type)
            {
                case Types.AppTypes.PenSoft:
                    regKey = RegKeyPenSoft;
                    exeName = PenSoftExeName;
                    break;
                case Types.AppTypes.PenMobile:
                    regKey = RegKeyPenMobile;
                    exeName = PenMobileExeName;
                    break;
            }
            RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
            if (key != null)
            {
                // The value is used only when it is stored as a string. A missing value, or one of
                // another type, leaves path null, and the check below treats null the same as
                // empty.
                path = key.GetValue("InstallFolder") as string;
            }
            // pathが空でないとき、ファイル名を追加してexeのパスを作る
            if (!string.IsNullOrEmpty(path))
            {
                path = System.IO.Path.Combine(path, exeName);
            }
            // Returns null or empty when the key or the value is absent. Otherwise it returns the
            // folder joined with the exe name, e.g. C:\App becomes C:\App\ followed by that name.
            return path;
        }
        
    }
}
