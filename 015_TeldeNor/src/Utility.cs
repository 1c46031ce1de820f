/*
 * Sets the thread culture from a language file, and finds another application's data folder from
 * HKEY_LOCAL_MACHINE values. Registry reads fall back to the Wow6432Node view when the first
 * lookup fails. Two further helpers find the bounds of the screen that contains a point.
 * SetCultureInfo relies on GetAppDataFolder, which relies on IsMichigan2STB and
 * GetHKLMRegistryValue, and all of them treat registry failures as an empty value. The screen
 * helpers rescale WPF coordinates by a DPI ratio before matching them against Screen.AllScreens.
 */
using System;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Linq;
using System.Threading;
using System.Drawing;

namespace TeldeNor
{
    class Utility
    {
        #region Private 変数宣言
        //Registryのキー情報    
        enum RegistryKey
        {
            /// <summary>
            /// Member names are turned into registry value names with ToString(), so renaming a
            /// member changes which value is read.
            /// </summary>
            AppDataType,    //appdataの場所
            Type,           //PenSoftのタイプ（PC版 or MICHIGAN2 STB版） 
            InstallFolder   //TESSERACTエンジン格納パス
        }

        /// <summary>
        /// IsMichigan2STB compares Embedded.ToString() with the Type registry value, ignoring case.
        /// </summary>
        enum RegistryKeyTypeValue
        {   
            Embedded,
        }

        //画面キャプチャーしてPivot画像の解析するためのレジストリキー
        private static string MICHIGAN2STB_APPDATA_PATH = @"D:\user\PenSoftware";   //ペンソフトを組み込んだモデルのappdataへのPATH
        /// <summary>
        /// GetHKLMRegistryValue retries this path with Software replaced by Software\Wow6432Node
        /// when it cannot open it directly.
        /// </summary>
        private static string HKLM_REGISTRYKEY_PATH = @"Software\SHARP\PenSoftware";  //レジストリのキー

        /// <summary>
        /// The file in the data folder whose lines choose the UI culture.
        /// </summary>
        private static string LANG_INI_FILENAME = "lang.ini";   //画面キャプチャーしてPivot画像の解析するためのTesseractの言語ファイル
        #endregion

        /// <summary>
        /// カルチャー情報を設定する
        /// </summary>
        internal static void SetCultureInfo()
        {
            try
            {
                // An empty folder path skips everything, leaving the thread culture unchanged.
                string path = GetAppDataFolder();
                if (!string.IsNullOrEmpty(path))
                {
                    string line;

                    //カルチャ情報ファイルが無い場合、または有効なカルチャが記載されていない場合は
                    //日本語(ja-JP)を設定
                    string strCultureInfo = "ja-JP";
                    // If lang.ini is missing from the data folder, the copy in the registry
                    // InstallFolder is copied there. If neither file exists, strLangPath still
                    // names the missing file, and ja-JP stays in effect.
                    string strLangPath = Path.Combine(path, LANG_INI_FILENAME);

                    //AppDataの下には無い。
                    //カルチャ情報ファイルが見つからない場合、インストールフォルダから取得
                    if (!File.Exists(strLangPath))
                    {
                        // 言語指定ファイルを取得
                        string strInstallFolderPath = Path.Combine(Utility.GetHKLMRegistryValue(HKLM_REGISTRYKEY_PATH,
                            RegistryKey.InstallFolder.ToString()), LANG_INI_FILENAME);
                                                
                        //AppDataの下に言語指定ファイルが無ければ、コピーする
                        string strProPath = Path.Combine(path, LANG_INI_FILENAME);
                        if (!File.Exists(strProPath) && File.Exists(strInstallFolderPath))
                        {
                            // If the copy throws, the outer catch swallows the exception and the
                            // culture stays unchanged.
                            File.Copy(strInstallFolderPath, strProPath);
                            strLangPath = strProPath;
                        }
                    }

                    if (File.Exists(strLangPath))
                    {
                        using (StreamReader sr = new StreamReader(strLangPath))
                        {
                            //　カルチャー情報リスト取得
                            CultureInfo[] cultureList = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);

                            // Each non-blank, trimmed line is checked against the installed
                            // specific cultures, ignoring case, and the last matching line wins.
                            // For example, the lines 'fr-FR', 'xx', 'en-US' give en-US.
                            while ((line = sr.ReadLine()) != null)
                            {
                                //　NULLチェック
                                if (!string.IsNullOrEmpty(line.Trim()))
                                {
                                    if (cultureList.FirstOrDefault(c => c.Name.Equals(line.Trim(), StringComparison.OrdinalIgnoreCase)) != null)
                                    {
                                        strCultureInfo = line.Trim();
                                    }
                                }
                            }
                        }
                    }

                    // Sets both the formatting culture and the resource lookup culture, but only
                    // for the calling thread.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(strCultureInfo);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(strCultureInfo);
                }
            }
            //　例外は無視
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ペンソフトのAppDataパスを取得
        /// </summary>
        /// <returns>AppData</returns>
        internal static string GetAppDataFolder()
        {
            // The default result. It is kept when AppDataType is missing or unrecognised, or when
            // a lookup throws.
            string strPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");

            try
            {
                // On this branch the fixed drive path is returned without checking that it exists.
                if (IsMichigan2STB())
                {
                    //　ペンソフトを組み込んだモデルのappdataへのPATH
                    strPath = MICHIGAN2STB_APPDATA_PATH;
                }
                else
                {
                    //　レジストリからパスを取得
                    string strRegistryValue = GetHKLMRegistryValue(HKLM_REGISTRYKEY_PATH, RegistryKey.AppDataType.ToString());

                    // An AppDataType of 'user' or 'common', in any case, selects
                    // LocalApplicationData or CommonApplicationData. Any other value keeps the
                    // default.
                    if (!string.IsNullOrEmpty(strRegistryValue))
                    {
                        if (String.Compare(strRegistryValue, "user", true) == 0)
                        {
                            //　ユーザー
                            strPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
                        }
                        else if (String.Compare(strRegistryValue, "common", true) == 0)
                        {
                            //　共通
                            strPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharp", "Pensoftware");
                        }
                    }

                    if (new DirectoryInfo(strPath).Exists)
                    {
                        return strPath;
                    }
                }
            }
            catch
            {
            }

            return strPath;
        }

        /// <summary>
        /// Michiganな(今はもうないだろうけど)STB機種かどうか       
        /// </summary>        
        public static bool IsMichigan2STB()
        {     
            // True only when the Type value equals 'Embedded', compared ignoring case with the
            // invariant culture. A missing key or value gives false.
            bool isSTB = false;        
            //Typeを見て、STB機かどうかを判定する
            string strRegistryValue = Utility.GetHKLMRegistryValue(HKLM_REGISTRYKEY_PATH, RegistryKey.Type.ToString());        
            if (!String.IsNullOrEmpty(strRegistryValue))        
            {             
                if (String.Compare(strRegistryValue, RegistryKeyTypeValue.Embedded.ToString(), true, CultureInfo.InvariantCulture) == 0)
                {
                    isSTB = true;                
                }            
            }        
            return isSTB;    
        }

        /// <summary>
        /// HKLMからレジストリの値を取得する
        /// </summary>
        /// <param name="HKLMRegistryKeyPath">キーのパス</param>
        /// <param name="registryKey">キー</param>
        /// <returns>value</returns>
        public static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            // Returns empty for a missing key, a missing value or any of the caught exceptions.
            // Other exception types reach the caller.
            string value = string.Empty;

            try
            {
                // レジストリのパス検索
                Microsoft.Win32.RegistryKey targetRegistryKey = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath);

                // 引数で指定したパスで見つからない場合は、Wow6432Node側に差し替える
                if (targetRegistryKey == null)
                {
                    // Replace is case-sensitive, so 'Software\...' becomes
                    // 'Software\Wow6432Node\...'. A path spelled 'SOFTWARE' is left unchanged, and
                    // the retry opens the same path again.
                    string key = HKLMRegistryKeyPath.Replace("Software", @"Software\Wow6432Node");

                    // 再度レジストリ検索
                    targetRegistryKey = Registry.LocalMachine.OpenSubKey(key);
                }

                // レジストリのパス検索に成功した場合はレジストリ値を取得
                if (targetRegistryKey != null)
                {
                    //　レジストリ値を取得
                    object targetValue = targetRegistryKey.GetValue(registryKey);

                    // レジストリ値を保存
                    if (targetValue != null)
                    {
                        // Values that are not strings, such as a DWORD, go through ToString, so a
                        // stored 1 becomes '1'.
                        value = targetValue.ToString();
                    }

                    targetRegistryKey.Close();
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (NullReferenceException)
            {
            }

            //　結果をリターン
            return value;
        }

        /// <summary>
        /// 渡されたポイントに対するスクリーンサイズを取得
        /// </summary>
        public static System.Drawing.Rectangle GetScreenRect(double x, double y , Window window)
        {
            // 各モニタの相対倍率測定
            System.Drawing.Graphics monitor = System.Drawing.Graphics.FromHwnd(
                ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(window)).Handle);
            // The ratio is 96 divided by the DPI, e.g. 96 / 144 = 0.667 at 150 % scaling. The
            // window must already have a PresentationSource, because its handle is taken from it.
            double ratio_x = ((double)(96 / monitor.DpiX));
            double ratio_y = ((double)(96 / monitor.DpiY));

            //絶対倍率を相対値に戻してから使う
            x = x / ratio_x;
            // Dividing by the ratio scales the point up before matching it against
            // Screen.AllScreens bounds, so x = 1000 at 0.667 becomes 1500.
            y = y / ratio_y;

            //　カーソルポジションから表示担当するスクリーンを計算
            var screens =
                from screen in System.Windows.Forms.Screen.AllScreens
                where
                screen.Bounds.Left <= x &&
                x < screen.Bounds.Right &&
                screen.Bounds.Top <= y &&
                y < screen.Bounds.Bottom
                select screen;

            //　スクリーンに合わせて位置修正
            var selectScreen = screens.ToArray();

            // The left and top edges count as inside and the right and bottom edges do not, so a
            // point on a shared edge belongs to the right or lower screen. If several screens
            // match, the first in AllScreens order is used.
            if (selectScreen.Length > 0)
            {
                //　選択されたスクリーン
                var screenbounds = selectScreen.First().Bounds;
                // Only X and Y are multiplied back by the ratio. Width and Height come back
                // exactly as the screen reports them.
                return new System.Drawing.Rectangle((int)(screenbounds.X * ratio_x) , (int)(screenbounds.Y * ratio_y) , screenbounds.Width ,screenbounds.Height);
            }
            else
            {
                //　スクリーンが見つからなかった場合プライマリ画面サイズを使用
                return new System.Drawing.Rectangle(0, 0, (int)(SystemParameters.PrimaryScreenWidth * ratio_x), (int)(SystemParameters.PrimaryScreenHeight * ratio_y));
            }
        }
        
        /// <summary>
        /// 撮影アプリ自動撮影開始時の監視スクリーンサイズを取得
        /// プライマリ画面の中心を含むスクリーンを監視する
        /// </summary>
        public static System.Drawing.Rectangle GetScreenRectForAuto()
        {
            //各モニタの相対倍率測定
            float dpi_x = 0f;
            float dpi_y = 0f;
            // The DPI is read from a Graphics created for a null window handle instead of a
            // window, and the using block disposes it once both values are read.
            using (Graphics monitor = Graphics.FromHwnd(IntPtr.Zero))
            {
                //モニタのDPI値取得
                dpi_x = monitor.DpiX;
                dpi_y = monitor.DpiY;         
            }       
            
            double ratio_x = ((double)(96 / dpi_x));
            double ratio_y = ((double)(96 / dpi_y));

            //絶対倍率を相対値に戻した上、
            //プライマリ画面の中心を含むスクリーンを求める
            var x = (System.Windows.SystemParameters.PrimaryScreenWidth /2);
            var y = (System.Windows.SystemParameters.PrimaryScreenHeight /2);
            // The probe point is the centre of the primary screen. For example, 1920 × 1080 halves
            // to (960, 540), and at a ratio of 0.667 that becomes (1440, 810).
            x = x / ratio_x;
            y = y / ratio_y;

            var screens =
                from screen in System.Windows.Forms.Screen.AllScreens
                where
                    screen.Bounds.Left <= x &&
                    x < screen.Bounds.Right &&
                    screen.Bounds.Top <= y &&
                    y < screen.Bounds.Bottom
                select screen;

            //　スクリーンに合わせて位置修正
            var selectScreen = screens.ToArray();
            // Uses the same edge and first-match rules as GetScreenRect, and again rescales only X
            // and Y of the result.
            if (selectScreen.Length > 0)
            {
                var screenBounds = selectScreen.First().Bounds;
                return  new System.Drawing.Rectangle((int)(screenBounds.X * ratio_x) ,(int)(screenBounds.Y * ratio_y) , screenBounds.Width ,screenBounds.Height);
            }
            else
            {
                //　スクリーンが見つからなかった場合プライマリ画面サイズを使用
                return  new System.Drawing.Rectangle(0, 0, (int)(System.Windows.SystemParameters.PrimaryScreenWidth * ratio_x), (int)(System.Windows.SystemParameters.PrimaryScreenHeight * ratio_y));
            }
        }
    }
}
