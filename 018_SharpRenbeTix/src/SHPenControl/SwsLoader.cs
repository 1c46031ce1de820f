/*
 * Expands an Sws file into a per-file working directory, loads it with SwsFileOpener, and deletes
 * that directory on Clear. The directory path is kept in a static field shared by every instance.
 * GetExpandPath overwrites it on each call, and Clear removes whichever directory was prepared
 * last.
 */
using System;
using System.IO;
using System.Windows.Ink;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Sws格納解凍クラス
    /// </summary>
    internal class SwsLoader
    {
        /// <summary>
        /// ワークディレクトリ名
        /// </summary>
        private const string WorkingDirectoryName = "SwsLoader";

        /// <summary>解凍先</summary>
        private static string expandPath;
        
        /// <summary>
        /// 格納解凍先パスを取得する
        /// </summary>
        /// <param name="openPath">Sws自身のパス</param>
        /// <returns>Sws格納解凍先のフルパス</returns>
        public static string GetExpandPath(string openPath)
        {
            try
            {
                // The path is the controller's working directory, then "sws", then a key taken
                // from the file name.
                expandPath = Path.Combine(
                    SHPenController.GetInstance().GetBasicInfoData().WorkingDirectoryPath,
                    /* Directory name of Sws files */"sws");
                
                string key = Path.GetFileNameWithoutExtension(openPath);
                // A name that fails PageCanvasUtility.IsLetter is replaced by a random name, so
                // such a file gets a new folder on every load.
                if (!PageCanvasUtility.IsLetter(key))
                {
                    key = Path.GetRandomFileName();
                }

                expandPath = Path.Combine(expandPath, key);

                // An existing folder is deleted with its contents first, so every load expands
                // into an empty directory. Two files with the same base name share one folder.
                if (Directory.Exists(expandPath))
                {
                    Directory.Delete(expandPath, true);
                }

                Directory.CreateDirectory(expandPath);

                return expandPath;
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }
        }

        #region Loadメソッド

        /// <summary>
        /// Swsファイルをロードする
        /// </summary>
        /// <param name="filePath">ファイルフルパス</param>        
        /// <returns>cabinet情報</returns>
        public Cabinet LoadSwsFile(string filePath)
        {
            Cabinet retCabinet = null;
            try
            {
                string openPath = filePath;

                //一時フォルダを取得する
                string path = GetExpandPath(filePath);

                //Swsを格納する
                if (!string.IsNullOrWhiteSpace(path))
                {
                    Directory.Exists(path);
                }

                //Swsファイルの場合
                if (".sws".Equals(Path.GetExtension(openPath), StringComparison.CurrentCultureIgnoreCase))
                {
                    //1.Swsファイルを展開する
                    path = SwsFileOpener.expandFile(openPath, path, null);

                    //2.展開したファイル位置を指定し、ファイルを読み込む
                    retCabinet = SwsFileOpener.loadFile(path, null);
                }
            }
            catch (Exception e)
            {
                throw SHPenException.Get(e);
            }

            return retCabinet;
        }

        #endregion

        #region publicメソッド
        /// <summary>
        /// 画像、Swsをクリアする
        /// </summary>      
        public void Clear()
        {
            if (Directory.Exists(expandPath))
            {
                // Errors while deleting are ignored, so a file that cannot be removed may leave
                // the folder behind without any exception reaching the caller.
                try
                {
                    Directory.Delete(expandPath, true);
                }
                catch
                {
                    //ignore.
                }
            }
        }
        #endregion publicメソッド
    }
}
