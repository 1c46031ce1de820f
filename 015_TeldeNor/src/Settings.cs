/*
 * Reads two keys from a line-based settings file, and builds the paths of that file and of the
 * tool's folder. Both readers scan the lines in order and skip empty lines and lines that start
 * with ';' or '['. They act on the first line that contains their key. Any read or parse failure
 * falls back to a default: None for the target application, true for the dialog setting. The path
 * helpers return an empty string when building the path throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace TeldeNor
{
    internal class Settings
    {
        //設定ファイルからこのタグを探す。
        private const string TAG_OPEN_DIALOG = "OpenDialog=";
        private const string TAG_SEND_APPNAME = "SendAppName=";      
        
        
        /// <summary>
        /// 送信先アプリケーションを取得する
        /// </summary>
        /// <param name="filePath">設定ファイルのパス</param>
        /// <returns>送信先アプリケーション</returns>
        public static Types.AppTypes ReadSendAppNameSetting(string filePath)
        {
            string sendToWhere;
            try
            {
                string[] lines = File.ReadAllLines(filePath);
                foreach (string Line in lines)
                {
                    //空行または[
                    if (0 == Line.Count() || Line[0] == ';' || Line[0] == '[')
                    {
                        continue;
                    }
                    //送信先を記載した行なら
                    else if (Line.Contains(TAG_SEND_APPNAME))
                    {
                        //送信先は、TAG_SEND_APPNAMEの後ろの文字列である。
                        //タグより後ろを切り出して、送信先名を求める。
                        sendToWhere = Line.Remove(0, TAG_SEND_APPNAME.Length);

                        // The comparison is exact and case-sensitive, so 'pensoft', or a value
                        // with a trailing space, returns None. The first SendAppName line decides,
                        // even when later lines repeat the key.
                        if (string.Equals(sendToWhere, "PenSoft"))
                        {
                            return Types.AppTypes.PenSoft;
                        }
                        if (string.Equals(sendToWhere, "PenMobile"))
                        {
                            return Types.AppTypes.PenMobile;
                        }

                        return Types.AppTypes.None;
                    }
                }
                return Types.AppTypes.None;
            }
            catch
            {
                //読み込みに失敗したときは、送信先なしとする。
                return Types.AppTypes.None;
            }
        }

        /// <summary>
        /// 開くダイアログ表示設定を取得する
        /// </summary>
        /// <param name="filePath">設定ファイルのパス</param>
        /// <returns>開くダイアログを表示するか</returns>
        public static bool ReadOpenDialogSetting(string filePath)
        {
            try
            {
                string[] lines = File.ReadAllLines(filePath);
                foreach (string Line in lines)
                {
                    //空行または[
                    if (0 == Line.Count() || Line[0] == ';' || Line[0] == '[')
                    {
                        continue;
                    }
                    //開くダイアログ非表示にしている行があれば        
                    else if (Line.Contains(TAG_OPEN_DIALOG))
                    {                        
                        // Only a value that parses to 0 returns true. 'OpenDialog=1' returns
                        // false, while 'OpenDialog=abc' makes int.Parse throw, and the catch below
                        // then returns true.
                        if (int.Parse(Line.Remove(0, TAG_OPEN_DIALOG.Length)) == 0)
                        {
                            //String->IntにParseし、0だったら trueを返す
                            return true;
                        }
                        else
                        {
                            return false;
                        }                       
                    }
                }
                // A file with no OpenDialog line also returns the default of true.
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// 自身のパスを取得する
        /// </summary>
        public static string GetSelfPath()
        {
            try
            {
                // Points at CaptureTool.dat next to the executing assembly, not at the per-user
                // copy that GetSettingsFilePath returns.
                string filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CaptureTool.dat");
                return filePath;
            }
            catch
            {
                //エラーまたはファイルが見付からない場合
                return string.Empty;
            }
        }

        /// <summary>
        /// 設定ファイルのパスを取得する
        /// </summary>
        public static string GetSettingsFilePath()
        {
            try
            {
                // The per-user path under the roaming ApplicationData folder. It is returned
                // whether or not the file exists.
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        "Sharp", "CaptureTool", "CaptureTool.dat");
                return filePath;
            }
            catch
            {
                //エラーまたはファイルが見付からない場合
                return string.Empty;
            }
        }

        /// <summary>
        /// CaptureToolのフォルダパスを取得し、無ければ作る
        /// </summary>
        public static string GetCreateTempPath()
        {
            try
            {
                //ApplicationData内にCaptureTool用のフォルダを作る
                string toolDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sharp", "CaptureTool");

                // This is the folder that holds the GetSettingsFilePath file. If creating it
                // fails, for example because access is denied, the method returns empty.
                if (!Directory.Exists(toolDirPath))
                {
                    //フォルダが無い時は、作る
                    Directory.CreateDirectory(toolDirPath);
                }

                return toolDirPath;
            }
            catch
            {
                //エラーの場合
                return string.Empty;
            }
        }
    }
}
