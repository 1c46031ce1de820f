/*
 * Gathers static helpers that test the OS version, add a trailing directory separator to a path
 * when it lacks one, and write an object graph to a file with BinaryFormatter or read it back.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Sharp.RenbeTix.SHPenUtility
{
    class CoreUtility
    {
        #region OS関連(Windows 7以上が動作環境)

        /// <summary>
        /// Windows7以降のバージョンかどうかを返します。
        /// </summary>
        internal static bool isWin7OrAbove()
        {
            bool result = false;
            // Windows 7 is version 6.1: a major version above 6 passes here, and for major 6 the
            // minor must be at least 1, so 6.0 gives false and 6.1 gives true.
            if (Environment.OSVersion.Version.Major > 6)
            {
                result = true;
            }
            else if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 1)
            {
                result = true;
            }
            return result;
        }
        #endregion

        #region ファイル関連

        /// <summary>
        /// パスの後にDirectorySeparatorCharを含むかチェック、含まない場合はパスの後にDirectorySeparatorCharを付ける
        /// </summary>
        internal static string IncludeTrailingBackslash(string path)
        {
            string result = path;

            // On Windows the separator is a backslash, so "notes" becomes "notes\" while "notes\"
            // is returned unchanged; a null path throws here.
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                result = path + Path.DirectorySeparatorChar;
            }

            return result;
        }

        /// <summary>
        /// オブジェクトをバイナリで出力したファイルを元にオブジェクトを生成する。
        /// </summary>
        /// <param name="path">バイナリで出力したファイルのパス</param>
        /// <returns>generic型のオブジェクト</returns>
        internal static object LoadFromBinaryFile(string path)
        {
            // A missing file yields null rather than an exception, and callers must cast the
            // result to the type they expect.
            if (File.Exists(path))
            {
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryFormatter f = new BinaryFormatter();
                object result = f.Deserialize(fs);
                fs.Close();

                return result;
            }

            return null;
        }

        /// <summary>
        /// オブジェクトをバイナリで出力したファイルを出力する。
        /// </summary>
        /// <param name="obj">出力対象のオブジェクト</param>
        /// <returns>path 出力されたファイルのパス</returns>
        internal static string SaveToBinaryFile(object obj, string path)
        {
            // バイナリファイルを作る
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);

            // BinaryFormatterでシリアライズする。
            BinaryFormatter f = new BinaryFormatter();
            // FileMode.Create above replaces any existing file at path, and BinaryFormatter
            // requires the object's types to be marked Serializable.
            f.Serialize(fs, obj);

            fs.Close();

            // Returns the same path it was given.
            return path;
        }

        #endregion

    }
}
