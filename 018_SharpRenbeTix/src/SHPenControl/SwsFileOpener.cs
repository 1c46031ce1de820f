/*
 * Extracts an SWS file, a cab archive opened with the system expand.exe, into a working directory,
 * then loads that directory as a Cabinet. expandFile prepares the directory, may work from a
 * temporary copy of the source, and runs expand.exe. It counts the extraction as done only if
 * index.xml appears, returning that directory or an empty string. loadFile passes the directory to
 * Cabinet.Create together with the static onFind and onLoad delegates, so these need assigning
 * beforehand. Both methods call the optional callback from a finally block, so it runs on early
 * returns and exceptions too.
 */
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenUtility;
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// ＳＷＳファイル操作
    /// </summary>
    class SwsFileOpener
    {
        /// <summary>
        /// ファイル展開完了デリゲート定義
        /// </summary>
        public delegate void OnComplete();

        /// <summary>
        /// アイテム読込み 
        /// </summary>
        public static LoadWorkSpaceElement onLoad;
        /// <summary>
        /// アイテム検索
        /// </summary>
        public static FindWorkSpaceElement onFind;

        /// <summary>
        /// ＳＷＳファイルをコピーしてから解凍する
        /// </summary>
        /// <param name="swsFilePath">ＳＷＳファイルのパス</param>
        /// <param name="expandBasePath">解凍ディレクトリ名</param>
        /// <param name="callback">呼び出し元へのコールバックメソッド</param>
        /// <returns>解凍先ディレクトリ（失敗時は空文字列）</returns>
        public static string expandFile(string swsFilePath, string expandBasePath, OnComplete callback = null)
        {
            bool success = false;
            string createdDirectory = string.Empty;
            bool needDelete = false;
            try
            {
                if (string.IsNullOrEmpty(swsFilePath) || !File.Exists(swsFilePath))
                {
                    // A missing source yields the empty string; the finally block still runs the
                    // callback.
                    return createdDirectory;
                }

                if(string.IsNullOrWhiteSpace(expandBasePath))
                {
                    // Without a base path, a fresh random directory under the system temp folder
                    // is used.
                    expandBasePath = Path.Combine(Path.GetTempPath(),Path.GetRandomFileName());
                }

                // Only top-level files are removed and any delete failure is ignored, so
                // subdirectories and undeletable files from an earlier extraction stay.
                if (Directory.Exists(expandBasePath) && Directory.EnumerateFiles(expandBasePath).Count() > 0)
                {
                    foreach (var file in Directory.EnumerateFiles(expandBasePath))
                    {
                        try
                        {
                            DataUtility.DeleteFile(file);
                        }
                        catch
                        {
                        }
                    }
                }

                if (File.Exists(swsFilePath))
                {
                    if (!Directory.Exists(expandBasePath))
                    {
                        Directory.CreateDirectory(expandBasePath);
                    }

                    if (Directory.Exists(expandBasePath))
                    {
                        // The temporary copy is placed in the parent of the extraction directory
                        // under a random name that keeps the source's extension.
                        String swsTempPath = System.IO.Path.Combine(Path.GetDirectoryName(expandBasePath), Path.GetRandomFileName()) + Path.GetExtension(swsFilePath);

                        // When IsLetter returns false, the source is copied first; if the copy
                        // fails, the original path is used and nothing is deleted afterwards.
                        if (!PageCanvasUtility.IsLetter(swsFilePath))
                        {
                            // 必要に応じて一時ファイルにコピーして使う
                            try
                            {
                                File.Copy(swsFilePath, swsTempPath, true);
                                swsFilePath = swsTempPath;
                                needDelete = true;
                            }
                            catch
                            {
                            }
                        }
                        //cabファイルを解凍
                        using (Process p = new Process())
                        {
                            p.StartInfo.FileName = Path.Combine(System.Environment.SystemDirectory, "expand.exe");
                            p.StartInfo.RedirectStandardInput = false;
                            p.StartInfo.RedirectStandardOutput = true;
                            p.StartInfo.UseShellExecute = false;
                            p.StartInfo.CreateNoWindow = true;
                            // -F:* asks expand.exe for every file in the archive; both paths are
                            // quoted so spaces in them survive.
                            p.StartInfo.Arguments = "\"" + swsFilePath + "\" \"" + expandBasePath + "\" -F:* ";
                            p.Start();
                            // Standard output is read to the end before WaitForExit so a full
                            // output pipe cannot block the child; neither the text nor the exit
                            // code is checked.
                            string s = p.StandardOutput.ReadToEnd();
                            p.WaitForExit();
                        }
                        DataUtility.RemoveReadonlyAttribute(new DirectoryInfo(expandBasePath));
                        if (needDelete)
                        {
                            DataUtility.DeleteFile(swsTempPath);
                        }

                        // Success is judged only by index.xml existing in the extraction
                        // directory.
                        if (File.Exists(Path.Combine(expandBasePath, "index.xml")))
                        {
                            createdDirectory = expandBasePath;
                            success = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is rewrapped with SHPenException.Get, and the finally block runs
                // before it propagates.
                throw SHPenException.Get(ex);
            }
            finally
            {
                // 失敗した場合は解凍先ディレクトリを削除しておく
                if (!success && Directory.Exists(createdDirectory))
                {
                    Directory.Delete(createdDirectory,true);
                }

                // The callback runs last on every path: success, empty result or exception.
                if(callback != null)
                {
                    callback();
                }
            }
            return createdDirectory;
        }

        /// <summary>
        /// ＳＷＳファイル読込み
        /// </summary>
        /// <param name="expandedPath">展開場所</param>
        /// <param name="callback">呼出元へのコールバックメソッド</param>
        /// <returns>SWSファイルの読み込み情報</returns>
        public static Cabinet loadFile(string expandedPath, OnComplete callback = null)
        {
            try
            {
                Cabinet c = null;
                // A null or empty path, such as a failed expandFile result, gives null without
                // calling Cabinet.Create.
                if (!string.IsNullOrEmpty(expandedPath))
                {
                    c = Cabinet.Create(expandedPath,onFind,onLoad);
                }
                return c;
            }
            finally
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
