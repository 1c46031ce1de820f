/*
 * Packs a Cabinet into a .sws file by writing its parts into a scratch folder and bundling that
 * folder with makecab. CreateSheetXml and the other writers run in order inside CreateSwsFile:
 * check the arguments, recreate the scratch folder, write index.xml and wspace.xml, then copy each
 * sheet's images and write that sheet's XML, and finally compress. Every instance uses the same
 * folder under the temp path, held in WorkingDirectoryPath, and each call deletes it and creates
 * it again. Any failure is rethrown as an SHPenException with a Parameter or System error code.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Ink;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace;
using DrawItem = Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl
{
    class SwsCreator
    {
        //ディレクトリ名
        private const string WorkingDirectoryName = "SwsCreator";
        //一時ファイルのファイル名
        private const string CompressFileListName = "TempSwsFileList.txt";

        //作業ディレクトリの絶対パス
        private string WorkingDirectoryPath = "";

        /// <summary>
        /// SwsCreatorクラスの新しいインスタンスを初期化します。
        /// </summary>
        public SwsCreator()
        {
            // The folder name is fixed, so every instance resolves to the same scratch folder, for
            // example %TEMP%\SwsCreator.
            WorkingDirectoryPath = Path.Combine(Path.GetTempPath(), WorkingDirectoryName);
        }

        /// <summary>
        /// Cabinetからsws形式へファイルを生成します。
        /// </summary>
        /// <param name="cabinet"></param>
        /// <param name="outFilePath"></param>
        public void CreateSwsFile(Cabinet cabinet, string outFilePath)
        {
            if (cabinet == null || outFilePath == null)
            {
                throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
            }
            // The comparison is ordinal, so "out.SWS" is rejected and only a lowercase ".sws"
            // extension passes.
            if (!(Path.GetExtension(outFilePath).Equals(".sws")))
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            string outDirectoryPath;
            try
            {
                //ファイル名を取得し、ディレクトリパスを取得。ディレクトリの存在を確認。
                outDirectoryPath = Path.GetDirectoryName(outFilePath);
                if (!Directory.Exists(outDirectoryPath))
                {
                    throw new SHPenException(SHPenException.Errors.FileNotFound);
                }
            }
            catch
            {
                // This catch also catches the FileNotFound exception thrown above, so a missing
                // output folder reaches the caller as a Parameter error.
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            //出力先のファイルが存在すれば削除。
            DataUtility.DeleteFile(outFilePath);

            string outFileName;//出力ファイル名

            XmlWriterSettings settings = new XmlWriterSettings();
            // The same settings object is changed and returned, then shared by every XML writer in
            // this call.
            settings = InitializeWriterSettings(settings);


            try
            {
                //作業ディレクトリの存在チェック。
                //あれば削除して新規作成。なければ新規作成。
                if (Directory.Exists(WorkingDirectoryPath))
                {
                    // Emptying the folder first removes files left by an earlier call that failed
                    // before its cleanup, since CompressFiles packs everything it finds in the
                    // folder.
                    Directory.Delete(WorkingDirectoryPath, true);
                }
                Directory.CreateDirectory(WorkingDirectoryPath);
            }
            catch
            {
                throw new SHPenException(SHPenException.Errors.System);
            }



            //IndexXmlファイルの生成
            CreateIndexXml(cabinet, settings, WorkingDirectoryPath);
            //WorkSpaceXmlファイルの生成
            CreateWorkSpaceXml(cabinet.topLevel as Workspace, settings, WorkingDirectoryPath);


            //WorkSpaceにあるShhetのリストを使って、シートのxmlファイルを作成。
            foreach (Sheet item in (cabinet.topLevel as Workspace).sheets)
            {
                // Images are copied before the sheet XML is written, and the sheet's path
                // properties are rewritten to point at the copies.
                CreateImageFile(item, WorkingDirectoryPath);
                CreateSheetXml(item, settings, WorkingDirectoryPath);
            }

            //========ここまで、作業ディレクトリへの一時ファイルの作成=================

            //出力ファイル名を生成。
            outFileName = Path.GetFileName(outFilePath);

            // The scratch folder now holds index.xml, wspace.xml, each sheet's XML file and the
            // copied images, and all of them go into the cabinet.
            CompressFiles(WorkingDirectoryPath, outDirectoryPath, outFileName);


            //一時ファイルおよびファイルを残さないように作業領域のディレクトリと中身を削除しておく。
            try
            {
                // Cleanup errors are ignored because the .sws file has already been written. If an
                // earlier step threw, this line is never reached, and the folder is cleared on the
                // next call instead.
                Directory.Delete(WorkingDirectoryPath, true);
            }
            catch
            {
            }

        }


        //画像ファイルのパスを変更してファイルも複写する
        private void CreateImageFile(Sheet sheet, string DirectoryPath)
        {
            try
            {
                //Preview
                if (!string.IsNullOrEmpty(sheet.Preview) && File.Exists(sheet.Preview))
                {
                    string fileName = Path.Combine(DirectoryPath, Path.GetFileName(sheet.Preview));
                    // File.Copy does not overwrite here, so if a file with the same name is
                    // already in the folder, it throws and the catch below turns that into a
                    // System error.
                    File.Copy(sheet.Preview, fileName);
                    sheet.Preview = fileName;
                }

                //BackGround
                BackGroundImage backgImage = sheet.backGround as BackGroundImage;
                if (backgImage != null)
                {
                    if (!string.IsNullOrEmpty(backgImage.FileName) && File.Exists(backgImage.FileName))
                    {
                        string fileName = Path.Combine(DirectoryPath, Path.GetFileName(backgImage.FileName));
                        File.Copy(backgImage.FileName, fileName);
                        // Only image files that exist are copied and relinked; a missing or empty
                        // path is left as it was.
                        backgImage.FileName = fileName;
                    }
                }

                //オブジェクト
                foreach (DrawItem.SheetElement item in sheet.Objects.Values)
                {
                    if (item is DrawItem.ImageItem)
                    {
                        DrawItem.ImageItem imageItem = (DrawItem.ImageItem)item;
                        if (!string.IsNullOrEmpty(imageItem.FileName) && File.Exists(imageItem.FileName))
                        {
                            string fileName = Path.Combine(DirectoryPath, Path.GetFileName(imageItem.FileName));
                            // File.Copy does not overwrite, so a name already used in the working
                            // folder is replaced with a unique one.
                            if (File.Exists(fileName))
                            {
                                // The "N" format gives 32 hex digits with no hyphens, and the
                                // original extension is kept.
                                fileName = Path.Combine(DirectoryPath, Guid.NewGuid().ToString("N") + Path.GetExtension(imageItem.FileName));
                            }
                            File.Copy(imageItem.FileName, fileName);
                            imageItem.FileName = fileName;
                        }
                    }
                }
            }
            catch
            {
                // Every I/O error during copying, whatever its cause, is reported as a System
                // error.
                throw new SHPenException(SHPenException.Errors.System);
            }
        }

        //XmlWriterの設定
        private XmlWriterSettings InitializeWriterSettings(XmlWriterSettings settings)
        {
            settings.Indent = true;
            // Document conformance requires a single root element in each file that is written.
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.Encoding = Encoding.UTF8;
            return settings;
        }

        //IndexXML生成
        private void CreateIndexXml(Cabinet cabinet, XmlWriterSettings settings, string DirectoryPath)
        {
            try
            {
                XmlWriter writer;
                writer = XmlWriter.Create(File.Create(DirectoryPath + "\\" + "index.xml"), settings);
                writer.WriteStartDocument();
                // Cabinet.WriteElements writes the body after the XML declaration.
                Cabinet.WriteElements(writer, cabinet);
                writer.Flush();
                writer.Close();
            }
            catch
            {
                throw new SHPenException(SHPenException.Errors.System);
            }
        }

        //WorkSpaceXML生成
        private void CreateWorkSpaceXml(Workspace workspace, XmlWriterSettings settings, string DirectoryPath)
        {
            try
            {
                XmlWriter writer;
                writer = XmlWriter.Create(File.Create(DirectoryPath + "\\" + "wspace.xml"), settings);
                writer.WriteStartDocument();
                Workspace.WriteElements(writer, workspace);
                writer.Flush();
                writer.Close();
            }
            catch
            {
                throw new SHPenException(SHPenException.Errors.System);
            }
        }

        //Sheet XML作成
        private void CreateSheetXml(Sheet sheet, XmlWriterSettings settings, string DirectoryPath)
        {
            try
            {
                XmlWriter writer;
                // The sheet's XmlFile value is used as a file name inside the scratch folder.
                writer = XmlWriter.Create(File.Create(DirectoryPath + "\\" + sheet.XmlFile), settings);

                writer.WriteStartDocument();
                Sheet.WriteElements(writer, sheet);
                writer.Flush();
                writer.Close();
            }
            catch
            {
                throw new SHPenException(SHPenException.Errors.System);
            }
        }

        //ファイル圧縮
        private void CompressFiles(string inputDirectoryPath, string outputDirectoryPath, string outputFileName)
        {
            try
            {
                //ファイルリストの作成
                string ListFilePath = inputDirectoryPath + "\\" + CompressFileListName;
                // The list file is created in the same folder it describes, so it is skipped below
                // by comparing full paths.
                StreamWriter stream = File.CreateText(ListFilePath);

                //=====================                    
                foreach (string filePath in Directory.GetFiles(inputDirectoryPath))
                {
                    if (!filePath.Equals(ListFilePath))
                    {
                        // Each path is quoted so that makecab accepts paths that contain spaces.
                        stream.WriteLine("\"" + filePath + "\"");
                    }
                }
                //=====================
                stream.Flush();
                stream.Close();


                //ファイルの圧縮
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "makecab.exe";
                    process.StartInfo.WorkingDirectory = inputDirectoryPath;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    string commandName = 
                        "/D RptFileName=NUL /D InfFileName=NUL /D MaxDiskSize=0 /F \"" + ListFilePath + "\"";
                    process.StartInfo.Arguments = commandName;
                    process.Start();
                    // The exit code is not checked. If makecab writes nothing, the copy below
                    // throws and the caller gets a System error.
                    process.WaitForExit();
                    process.Close();
                }
                // With no templates given, makecab writes its output to disk1\1.cab under the
                // working directory.
                string diskPath = inputDirectoryPath + "\\disk1\\1.cab";
                string swsPath = outputDirectoryPath + "\\" + outputFileName;


                //コピー
                File.Copy(diskPath, swsPath);
                // Removing disk1 leaves only the source files in the scratch folder until the
                // caller deletes it.
                Directory.Delete(inputDirectoryPath + "\\disk1", true);
            }
            catch
            {
                throw new SHPenException(ElnoVo.SHPenException.Errors.System);
            }
        }
    }
}
