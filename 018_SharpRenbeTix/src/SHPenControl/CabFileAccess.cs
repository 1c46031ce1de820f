/*
 * Expands and builds Windows cabinet archives using the system tools expand.exe, extrac32.exe and
 * makecab.exe, plus an in-process CabDotNet.MakeCab call. ExpandFiles and ExpandPmdbFiles both
 * follow the same steps. They empty the destination folder, sometimes extract from a randomly
 * named copy of the source, run the tool, and treat a .sws, .swsx or .swso source as expanded only
 * if index.xml appeared. Any exception makes them return false. For split pmdb archives,
 * makeCabFileList pairs each numbered part file with a temporary N.cab name, and the two move
 * helpers rename the parts to those names before extraction and back afterwards. CompressPmdbFiles
 * writes a makecab directive list into the source folder and runs makecab there. allCabfileCopy
 * then copies each diskN result to the destination, using the same numbered suffixes that
 * makeCabFileList later parses.
 */
using Sharp.RenbeTix.SHPenControl.CabLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl
{
    class CabFileAccess
    {
        /// <summary>
        /// File name of the makecab directive list that CompressPmdbFiles writes inside the source
        /// folder; it is left out of the list itself and deleted after makecab exits.
        /// </summary>
        const string CompressFileListName = "TempCabFileList.txt";

        /// <summary>
        /// Returns false without touching anything when srcFilePath is null, empty or not an
        /// existing file. After that point, every exception is caught and also turns into false.
        /// </summary>
        public static bool ExpandFiles( string dstFolderPath, string srcFilePath )
        {
            bool result = false;

            var dstPath = string.Empty;
            var temporaryCopyFlag = false;

            try
            {
                if( string.IsNullOrEmpty( srcFilePath ) || !File.Exists( srcFilePath ) )
                {
                    return false;
                }

                if( string.IsNullOrWhiteSpace( dstFolderPath ) )
                {
                    // A blank destination becomes a fresh random folder under the system temp
                    // path. The chosen path stays local to this call, so the caller cannot find
                    // the extracted files.
                    dstFolderPath = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
                }

                //dstFilePath先の初期化
                if( Directory.Exists( dstFolderPath ) && 0<Directory.EnumerateFiles( dstFolderPath ).Count() )
                {
                    // ファイルが存在する場合には削除を試みる
                    foreach( string deleteFile in Directory.EnumerateFiles( dstFolderPath ) )
                    {
                        try
                        {
                            // Each file is deleted separately, so one locked file does not stop
                            // the others or the extraction. Subfolders of the destination are left
                            // alone here, unlike in ExpandPmdbFiles.
                            DataUtility.DeleteFile( deleteFile );
                        }
                        catch
                        {
                            // ファイル削除できない（安全な名前で通常は通らない）場合は、
                            // 既存ノートアプリのファイル下に展開することになる
                        }
                    }
                }

                if( File.Exists( srcFilePath ) )
                {
                    if( !Directory.Exists( dstFolderPath ) )
                    {
                        Directory.CreateDirectory( dstFolderPath );
                    }

                    if( Directory.Exists( dstFolderPath ) )
                    {
                        // 展開先のパスに漢字等が含まれると展開できない不具合の対応として
                        // 一時フォルダにファイルをコピーして、そこから展開
                        dstPath = Path.Combine( Path.GetDirectoryName( dstFolderPath ), Path.GetRandomFileName() ) + Path.GetExtension( srcFilePath );
                        // The copy is placed next to dstFolderPath, not inside it.
                        // GetRandomFileName already has its own dot suffix, so for source a.sws
                        // the copy looks like name.abc.sws. The original extension therefore stays
                        // last, and the index.xml check below still sees it. The copy is only
                        // tried when IsLetter returns false for the source path.
                        if( !Sharp.RenbeTix.SHPenUtility.PageCanvasUtility.IsLetter( srcFilePath ) )
                        {
                            try
                            {
                                File.Copy( srcFilePath, dstPath, true );
                                // From here srcFilePath points at the copy. The flag records that
                                // the copy must be deleted after extraction. If File.Copy throws,
                                // the flag stays false and the original file is extracted instead.
                                srcFilePath = dstPath;
                                temporaryCopyFlag = true;
                            }
                            catch
                            {
                                // ファイル操作できない場合には、そのままのファイルを使わせる
                            }
                        }

                        using( Process p = new Process() )
                        {
                            p.StartInfo.FileName = "expand.exe";

                            p.StartInfo.RedirectStandardInput = false;
                            p.StartInfo.RedirectStandardOutput = true;
                            p.StartInfo.UseShellExecute = false;
                            p.StartInfo.CreateNoWindow = true;

                            // Each path is wrapped in quotes so spaces survive. -r and -F:* make
                            // expand extract every file in the cabinet into dstFolderPath.
                            p.StartInfo.Arguments = "-r \"" + srcFilePath + "\" \"" + dstFolderPath + "\" -F:* ";

                            p.Start();
                            // Standard output is drained before WaitForExit so the child process
                            // cannot stall on a full output pipe while this thread waits for it.
                            p.StandardOutput.ReadToEnd();
                            p.WaitForExit();

                            // A nonzero exit code throws, and the outer catch turns that into a
                            // false result. On that path the temporary copy below is not deleted.
                            if( p.ExitCode != 0 )
                            {
                                throw new SHPenException( SHPenException.Errors.FileAccess );
                            }
                        }

                        if( temporaryCopyFlag )
                        {
                            // srcFilePath is the temporary copy at this point. Clearing ReadOnly
                            // on it lets DataUtility.DeleteFile remove dstPath, which is the same
                            // file.
                            FileAttributes fa = File.GetAttributes( srcFilePath );
                            // ReadOnly属性をはずして消す
                            if( ( fa & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
                            {
                                File.SetAttributes( srcFilePath, fa & ~FileAttributes.ReadOnly );
                            }

                            //一時ファイルを削除
                            DataUtility.DeleteFile( dstPath ); // 通常はここで一時保存されて展開後は削除。
                        }

                        //正しく展開できず、ファイルが正しくみつからない場合には、ここで失敗にする
                        string NoteExtension = Path.GetExtension( srcFilePath ).ToLower();
                        // Example: a .swsx archive that expands with exit code 0 but has no
                        // index.xml at the top of dstFolderPath still returns false. A source with
                        // any other extension returns true once expand has succeeded.
                        if( NoteExtension.Equals( ".sws" ) || NoteExtension.Equals( ".swsx" ) || NoteExtension.Equals( ".swso" ) )
                        {
                            // 指定フォルダ内にindex.xmlファイルがあるか？
                            if( File.Exists(Path.Combine(dstFolderPath,"index.xml")) )
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            // ノートのSWSファイル以外（例えば、Elanファイルなど）は、
                            // 固定のファイル名は存在しないので無条件で成功にする
                            result = true;
                        }
                    }
                }

            }
            catch( Exception )
            {
                // エラーは全て捨てるだけ
            }
            return result;
        }


        /// <summary>
        /// Same flow as ExpandFiles, with three differences. It uses extrac32, it also deletes
        /// subfolders of the destination, and it never checks the tool's exit code. Split parts
        /// lying next to the source are renamed to N.cab for the extraction and renamed back
        /// afterwards.
        /// </summary>
        public static bool ExpandPmdbFiles( string dstFolderPath, string srcFilePath )
        {
            bool result = false;
            var dstPath = string.Empty;

            try
            {
                if( string.IsNullOrEmpty( srcFilePath ) || !File.Exists( srcFilePath ) )
                {
                    return false;
                }

                if( string.IsNullOrWhiteSpace( dstFolderPath ) )
                {
                    dstFolderPath = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
                }

                //dstFilePath先の初期化
                if( Directory.Exists( dstFolderPath ) && 0<Directory.EnumerateFiles( dstFolderPath ).Count() )
                {
                    // ファイルが存在する場合には削除を試みる
                    foreach( string deleteFile in Directory.EnumerateFiles( dstFolderPath ) )
                    {
                        try
                        {
                            DataUtility.DeleteFile( deleteFile );
                        }
                        catch
                        {
                            // ファイル削除できない（安全な名前で通常は通らない）場合は、
                            // 既存ノートアプリのファイル下に展開することになる
                        }
                    }

                    // ディレクトリが存在する場合には削除を試みる
                    foreach( string deleteDir in Directory.EnumerateDirectories( dstFolderPath ) )
                    {
                        try
                        {
                            // Subfolders are removed recursively, one at a time; a failure on one
                            // folder is ignored and the loop moves on.
                            System.IO.Directory.Delete( deleteDir, true );
                        }
                        catch
                        {
                            // ディレクトリ削除できない（安全な名前で通常は通らない）場合は、
                            // 既存ノートアプリのディレクトリ下に展開することになる
                        }
                    }
                }

                if( File.Exists( srcFilePath ) )
                {
                    // pmdbはcab（本体と分割分）で出来ているので拡張子を変えて戻して伸長できるようにする
                    // 分割数に関してはファイルを調べてその都度行う
                    Dictionary<string, string> fileList = makeCabFileList( srcFilePath );
                    // Renames each numbered part, for example data.pmdb.0002, to 2.cab in the same
                    // folder. The rename back happens near the end of this block.
                    moveFileNameValueToKey( fileList );

                    if( !Directory.Exists( dstFolderPath ) )
                    {
                        Directory.CreateDirectory( dstFolderPath );
                    }

                    if( Directory.Exists( dstFolderPath ) )
                    {
                        //展開先のパスに漢字等が含まれると展開できない不具合の対応として
                        //一時フォルダにファイルをコピーして、そこから展開
                        dstPath = Path.Combine( Path.GetDirectoryName( dstFolderPath ), Path.GetRandomFileName() ) + Path.GetExtension( srcFilePath );
                        // The random copy is only made when no part files were found, so a split
                        // archive is always extracted in place next to its renamed parts.
                        if( fileList.Count == 0 && !Sharp.RenbeTix.SHPenUtility.PageCanvasUtility.IsLetter( srcFilePath ) )
                        {
                            try
                            {
                                File.Copy( srcFilePath, dstPath, true );
                                srcFilePath = dstPath;
                            }
                            catch
                            {
                                //ファイル操作できない場合には、そのままのファイルを使わせる
                            }
                        }

                        using( Process p = new Process() )
                        {
                            p.StartInfo.FileName = "extrac32.exe";

                            p.StartInfo.RedirectStandardInput = false;
                            p.StartInfo.RedirectStandardOutput = true;
                            p.StartInfo.UseShellExecute = false;
                            p.StartInfo.CreateNoWindow = true;

                            // /Y overwrites without prompting, /A follows the cabinet chain from
                            // the first cabinet, /E extracts all files, and /L sets dstFolderPath
                            // as the target folder.
                            p.StartInfo.Arguments = "/Y /A /E /L \"" + dstFolderPath + "\" \"" + srcFilePath + "\"";

                            p.Start();
                            p.StandardOutput.ReadToEnd();
                            p.WaitForExit();

                            //展開は失敗しても気にしない
                        }

                        // dstPath is deleted whenever IsLetter is false for the current
                        // srcFilePath, whether or not the copy was actually made.
                        if( !Sharp.RenbeTix.SHPenUtility.PageCanvasUtility.IsLetter( srcFilePath ) )
                        {
                            //一時ファイルを削除
                            DataUtility.DeleteFile( dstPath );
                        }

                        //正しく展開できず、ファイルが正しくみつからない場合には、ここで失敗にする
                        var extentionTmp = Path.GetExtension( srcFilePath ).ToLower();
                        if( extentionTmp.Equals( ".sws" ) || extentionTmp.Equals( ".swsx" ) || extentionTmp.Equals( ".swso" ) )
                        {
                            // 指定フォルダ内にindex.xmlファイルがあるか？
                            if( File.Exists(Path.Combine(dstFolderPath,"index.xml")) )
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            // ノートのSWSファイル以外（例えば、pdfファイルなど）は、
                            // 固定のファイル名は存在しないので無条件で成功にする
                            result = true;
                        }
                    }

                    // Runs whether or not the extraction succeeded. It is skipped only when an
                    // exception left the try block before this line.
                    moveFileNameKeyToValue( fileList );
                }
            }
            catch( Exception )
            {
                // エラーは全て捨てるだけ
            }
            return result;
        }

        /// <summary>
        /// Maps a temporary cab path to each real part path. For C:\x\data.pmdb, the file
        /// data.pmdb.0002 has extension .0002, which parses to 2, giving the key C:\x\2.cab. The
        /// .pmdb file itself is skipped, compared case-insensitively. Files whose suffix is not an
        /// integer, and duplicates such as .2 beside .0002, throw inside the try and are left out.
        /// </summary>
        private static Dictionary<string, string> makeCabFileList( string cabFilePath )
        {
            Dictionary<string, string> cabFiles = new Dictionary<string, string>();

            // 分割の場合、ファイル名に番号が拡張子代わりに付くので、拡張子付きのファイル名に変更する必要がある
            FileInfo cabFile = new System.IO.FileInfo( cabFilePath );
            DirectoryInfo di = new DirectoryInfo( cabFile.DirectoryName );
            foreach( FileInfo info in di.EnumerateFiles( cabFile.Name + "*" ) )
            {
                if( !info.Extension.Equals( ".pmdb", StringComparison.OrdinalIgnoreCase ) )
                {
                    try
                    {
                        int partition = int.Parse( info.Extension.Substring( info.Extension.LastIndexOf( "." ) + 1 ) );
                        string id = Path.Combine( info.DirectoryName, partition + ".cab" );
                        cabFiles.Add( id, info.FullName );

                    }
                    catch
                    {
                        //ファイルは無視。
                    }
                }
            }

            return cabFiles;
        }

        /// <summary>
        /// Moves each N.cab key back to its original part name. A move that fails is ignored, so
        /// that part keeps its N.cab name.
        /// </summary>
        private static void moveFileNameKeyToValue( Dictionary<string, string> fileList )
        {
            foreach( string id in fileList.Keys )
            {
                try
                {
                    File.Move( id, fileList[ id ] );
                }
                catch( Exception )
                {
                    // エラーは全て捨てるだけ
                }
            }
        }

        /// <summary>
        /// Moves each part to its N.cab key. If an N.cab file already exists, File.Move throws and
        /// that part stays as it was.
        /// </summary>
        private static void moveFileNameValueToKey( Dictionary<string, string> fileList )
        {
            foreach( string id in fileList.Keys )
            {
                try
                {
                    File.Move( fileList[ id ], id );
                }
                catch( Exception )
                {
                    // エラーは全て捨てるだけ
                }
            }
        }

        /// <summary>
        /// Packs only the top-level files of srcFolderPath into a cabinet, using CabDotNet.MakeCab.
        /// It copies the result over dstFilePath and deletes the temporary cabinet. Exceptions are
        /// passed to the caller; otherwise it returns true.
        /// </summary>
        public static bool CompressFiles( string dstFilePath, string srcFolderPath, bool IsAllDirectories=false )
        {
            try
            {
                string[] files = Directory.GetFiles( srcFolderPath );

                string tmpPath = string.Empty;
                // The temporary cabinet goes to the configured working directory, with a trailing
                // backslash added, or to the system temp path when no working directory is set.
                if( string.IsNullOrWhiteSpace( SHPenController.GetInstance().GetBasicInfoData().WorkingDirectoryPath ) )
                {
                    tmpPath = Path.GetTempPath();
                }
                else
                {
                    tmpPath = CoreUtility.IncludeTrailingBackslash( SHPenController.GetInstance().GetBasicInfoData().WorkingDirectoryPath );
                }

                string cabFileName = Path.GetRandomFileName();
                CabDotNet.MakeCab( new ArrayList( files.ToList() ), tmpPath, cabFileName );

                // The cabinet is read back from tmpPath joined with the random name that was
                // passed to MakeCab.
                string srcPath = Path.Combine( tmpPath, cabFileName );
                string dstPath = dstFilePath;
                File.Copy( srcPath, dstPath, true );

                //一時ファイルを削除
                DataUtility.DeleteFile( srcPath );
            }
            catch( Exception aEx )
            {
                throw aEx;
            }

            return true;
        }

        public static bool CompressPmdbFiles( string dstFilePath, string srcFolderPath, bool IsAllDirectories=false )
        {
            try
            {
                // Deleting the old destination first means the existence check at the end only
                // passes if this run produced the file.
                DataUtility.DeleteFile( dstFilePath );

                string makeCabFileListFileName = srcFolderPath + "\\" + CompressFileListName;

                // makeCabのファイルリストファイルを作る
                using( StreamWriter writer = new StreamWriter( makeCabFileListFileName, false, Encoding.Default ) )
                {
                    string[] files;
                    // The list file already exists in srcFolderPath when GetFiles runs, so it
                    // appears in the results and must be filtered out by the exact path comparison
                    // below.
                    if( IsAllDirectories )
                    {
                        // pDFディレクトリ以下を含むファイルリスト
                        files = Directory.GetFiles( srcFolderPath,"*",SearchOption.AllDirectories );
                    }
                    else
                    {
                        files = Directory.GetFiles( srcFolderPath );
                    }

                    // 出力先のディレクトリを指定する
                    string nowDir = string.Empty;
                    string rootDir = string.Empty;
                    foreach( string file in files )
                    {
                        // makeCabFileListFileNameはファイルリストには含めない
                        if( !file.Equals( makeCabFileListFileName ) )
                        {
                            // Example: the first file is root\a.xml, so rootDir becomes root. Then
                            // root\pdf\1.png changes the folder, so .Set DestinationDir="\pdf" is
                            // written before it. A later return to root gives an empty dstText and
                            // writes nothing, so the last DestinationDir stays in effect.
                            if( IsAllDirectories )
                            {
                                if( nowDir == string.Empty )
                                {
                                    nowDir = Path.GetDirectoryName( file );
                                    rootDir = nowDir;
                                }
                                else if( nowDir != Path.GetDirectoryName( file ) )
                                {
                                    string dstText = Path.GetDirectoryName( file ).Replace( rootDir, "" );
                                    if( !string.IsNullOrEmpty( dstText ) )
                                    {
                                        writer.WriteLine( ".Set DestinationDir=\"" + dstText + "\"" );
                                    }
                                    nowDir = Path.GetDirectoryName( file );
                                }
                            }
                            writer.WriteLine( "\"" + file + "\"" );
                        }
                    }
                    writer.Close();
                }

                using( Process p = new Process() )
                {
                    p.StartInfo.FileName = "makecab.exe";
                    // makecab runs in srcFolderPath, so its output folders are created there.
                    // allCabfileCopy later searches that folder for subfolders with disk in their
                    // name.
                    p.StartInfo.WorkingDirectory = srcFolderPath;  // pmdb file出力先のディレクトリ

                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;

                    // Each output disk is limited to 1073741824 bytes. Output beyond that spills
                    // into further disk folders, which become dst, dst.0002, dst.0003 and so on.
                    string makeCabString =
                        @"/D RptFileName=NUL /D InfFileName=NUL " +   // Diffファイル, Inputファイルを使わない場合（Inputファイルも指定していないので）に同時に指定する
                        @"/D MaxCabinetSize=16106127360 " +           // ファイルが分割されないように大きく指定（最大値）
                        @"/D MaxDiskSize=1073741824 " +               // １ファイルの最大容量1GByte
                        @"/F " + "\"" + makeCabFileListFileName + "\"";

                    p.StartInfo.Arguments = makeCabString;

                    p.Start();
                    // The exit code is not read; a failed run is only detected when dstFilePath is
                    // missing at the check below.
                    p.WaitForExit();
                }

                //一時ファイルを削除
                DataUtility.DeleteFile( makeCabFileListFileName );

                // 保存したディレクトリから保存先にファイルをコピーする
                allCabfileCopy( srcFolderPath, dstFilePath );

                if ( !File.Exists(dstFilePath))
                {
                    throw new SHPenException( SHPenException.Errors.FileAccess );
                }
            }
            catch( Exception aEx )
            {
                throw aEx;
            }

            return true;
        }

        /// <summary>
        /// Looks at every subfolder of srcFolderPath whose name contains disk and copies the first
        /// file in it. Example: disk1 goes to dstFilePath, disk2 to dstFilePath.0002, and disk12 to
        /// dstFilePath.0012. Each folder is deleted right after its copy. Errors for disk1, for
        /// unparsable names such as mydisk1, or during the folder delete are dropped. A failed copy
        /// for disk2 or later is thrown to the caller.
        /// </summary>
        private static void allCabfileCopy( string srcFolderPath, string dstFilePath )
        {
            DirectoryInfo di = new DirectoryInfo( srcFolderPath );
            DirectoryInfo[] tmpDirs = di.GetDirectories();
            FileInfo fif = new FileInfo( dstFilePath );
            // The destination folder is created if needed, so File.Copy does not fail on a missing
            // folder.
            if( !Directory.Exists( fif.DirectoryName ) )
            {
                Directory.CreateDirectory( fif.DirectoryName );
            }

            foreach( DirectoryInfo tmpDir in tmpDirs )
            {
                // ディレクトリ名にdiskを含むものが対象
                if( tmpDir.Name.Contains( "disk" ) )
                {
                    int diskNo = 0;
                    bool copied = false;
                    try
                    {
                        string saveFileName;
                        diskNo = int.Parse( tmpDir.Name.Substring( "disk".Count() ) );
                        if( diskNo == 1 )
                        {
                            saveFileName = dstFilePath;
                        }
                        else
                        {
                            saveFileName = dstFilePath + "." + string.Format( "{0:D4}", diskNo );
                        }
                        File.Copy( tmpDir.GetFiles()[ 0 ].FullName, saveFileName, true );
                        copied = true;

                        // tmpディレクトリはすぐ消しておく
                        Directory.Delete( tmpDir.FullName, true );
                    }
                    catch( Exception )
                    {
                        // 分割分のコピー失敗は呼び出し元に返す
                        if( 1 < diskNo && !copied )
                        {
                            throw;
                        }
                        // それ以外のエラーは捨てるだけ
                    }
                }
            }
        }
    }
}
