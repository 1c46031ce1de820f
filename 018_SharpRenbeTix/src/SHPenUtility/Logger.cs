/*
 * Writes formatted log lines to numbered text files under the local application data folder, or to
 * the console when LogOutPutConsole is set. The public level methods all go through Output. Output
 * filters by level, stamps the time and the caller's file, line and method from a stack frame, and
 * passes the line to Write. Write opens a file lazily through CreateLogFile and opens a new one
 * once the line limit is passed; GetLogFileNo picks the number. All state is static, and Fin
 * closes the writer and stops new files from being opened.
 */
namespace Sharp.RenbeTix.SHPenUtility
{
    using Sharp.RenbeTix.SHPenDataAccess;
    using System;
    using System.IO;
    using System.Diagnostics;

    /// <summary>
    /// テキストファイルへのログ出力を行います。
    /// </summary>
    public class Logger
    {
        public static string LogFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"ExampleVendor\PenSoftware\Log");

        /// <summary>
        /// Set by Fin. Once true, CreateLogFile refuses to open a file, so every later file write
        /// is dropped.
        /// </summary>
        private static bool IsFin = false;      //Finメソッドの呼び出し有無
        private static bool LogOutPutConsole = false;
        /// <summary>
        /// 現在出力中のログファイルへのインスタンスを保持
        /// </summary>
        private static StreamWriter Writer = null;
        /// <summary>
        /// 現在出力中のログファイルの行数を保持
        /// </summary>
        private static int LineCounter = 0;

        /// <summary>ログレベル</summary>
        private enum LogLevel : int
        {
            /// <summary>致命的な障害</summary>
            Fatal = 0,
            /// <summary>普通の障害</summary>
            Error = 1,
            /// <summary>警告</summary>
            Warn = 2,
            /// <summary>情報</summary>
            Info = 3,
            /// <summary>デバッグ用の情報</summary>
            Debug = 4,
            /// <summary>データベースのSQL情報</summary>
            Database = 5,
            /// <summary>タイム計測系</summary>
            Time = 6,
            /// <summary>出力しない</summary>
            None = 7,
        }
        
        /// <summary>呼び出し元のメソッドの時点</summary>
        public enum ClientMethodType : int
        {
            /// <summary>通常</summary>
            Normal = 2,
            /// <summary>非同期処理</summary>
            Async = 5,
        }

        /// <summary>ここより下のログレベルを出力しない</summary>
        private const LogLevel LogOutPutLevel = LogLevel.Error;

        /// <summary>ログ１ファイル当たりの出力の最大行数</summary>
        private const int LogLineMax = 30000;

        /// <summary>ログの時間表記フォーマット</summary>
        private const string LogLineTimeFormat = "yyyy/MM/dd hh:mm:ss.fff";

        /// <summary>ログに記入する行のフォーマット</summary>
        private const string LogLineFormat = "{0} [{1}] {2} line{3} {4}(): {5}";
    
        /// <summary>ログファイル名使用文字</summary>
        private const string LogFileNameTag = "PenSoftMobile_Log_";

        /// <summary>ログファイル名に記録する日付フォーマット</summary>
        private const string LogFileNameTimeFormat = "yyyyMMdd";

        /// <summary>ログファイルの拡張子</summary>
        private const string LogFileNameExtension = ".txt";

        /// <summary>ログ出力</summary>
        /// <param name="level">ログレベル</param>
        /// <param name="text">出力するテキスト</param>
        /// <param name="type">呼び出し元のメソッドの状態</param>
        private static void Output(LogLevel level, string text, ClientMethodType type = ClientMethodType.Normal)
        {
            // Levels with a larger value than LogOutPutLevel are dropped. With Error as the
            // threshold, only Fatal and Error are written, and Warn through Time produce nothing.
            if (LogOutPutLevel < level) return;

            string strTime = DateTime.Now.ToString(LogLineTimeFormat);
            string strLevel = "";
            switch (level)
            {
                case LogLevel.Fatal:    strLevel = "F"; break;
                case LogLevel.Error:    strLevel = "E"; break;
                case LogLevel.Warn:     strLevel = "W"; break;
                case LogLevel.Info:     strLevel = "I"; break;
                case LogLevel.Debug:    strLevel = "D"; break;
                case LogLevel.Database: strLevel = "d"; break;
                case LogLevel.Time:     strLevel = "T"; break;
                default:                strLevel = "_"; break;
            }

            // The frame index skips the logger's own frames. With Normal (2), frame 0 is Output,
            // frame 1 is the wrapper such as Error or Exception, and frame 2 is the code that
            // called the wrapper. Async uses 5 to skip further frames.
            StackFrame frame = new StackFrame((int)type, true);
            string strClientMethod = frame.GetMethod().Name;
            // File and line come from debug symbols; the file part is cut down to its bare name.
            string strClientMethodFile = Path.GetFileName(frame.GetFileName());
            string strClientMethodLine = frame.GetFileLineNumber().ToString();

            Write(strTime, strLevel, strClientMethodFile, strClientMethodLine, strClientMethod, text);
        }

        /// <summary>ログ出力</summary>
        /// <param name="strTime">時刻を表す文字列</param>
        /// <param name="strLevel">ログレベルを表す文字列</param>
        /// <param name="strClientMethodFile">呼び出し元のファイル名</param>
        /// <param name="strClientMethodLine">呼び出し元の行数</param>
        /// <param name="strClientMethod">呼び出し元のメソッド名</param>
        /// <param name="text">出力するテキスト</param>
        private static void Write(string strTime, string strLevel, string strClientMethodFile, string strClientMethodLine, string strClientMethod, string text)
        {
            // Console mode skips the file and the line counter entirely.
            if (LogOutPutConsole)
            {
                Console.WriteLine(LogLineFormat, strTime, strLevel, strClientMethodFile, strClientMethodLine, strClientMethod, text);
                return;
            }

            // The first write opens a file, and once more than 30000 lines have gone to the
            // current file, the next write opens a new one. If opening fails, this line is lost
            // and the next call tries again.
            if (Writer == null || LogLineMax < LineCounter)
            {
                if (!CreateLogFile()) return;
                LineCounter = 0;
            }

            Writer.WriteLine(LogLineFormat, strTime, strLevel, strClientMethodFile, strClientMethodLine, strClientMethod, text);
            // Flushing after every line keeps the file complete even if the process ends without
            // calling Fin.
            Writer.Flush();
            LineCounter++;
        }

        /// <summary>ログファイルを作成する</summary>
        /// <returns>結果。成功時はture、失敗時はfalse</returns>
        /// <remarks>
        /// 同日内にログが一定の行数量に達した際に新しくファイルを作成するための
        /// メソッド
        /// </remarks>
        private static bool CreateLogFile()
        {
            // すでにオブジェクトが生成されている場合は解放しておく
            if (Writer != null)
            {
                // The old writer is released first, so a failed open leaves Writer null and Write
                // retries on its next call.
                Writer.Dispose();
                Writer = null;
            }

            if (IsFin) return false;

            // ログファイル名の作成
            string time = DateTime.Now.ToString(LogFileNameTimeFormat);
            // A null number means the folder could not be read or an existing name did not parse,
            // and no file is opened.
            string no = GetLogFileNo(time);
            if (no == null) return false;
            // The name is the tag, the yyyyMMdd date, an underscore and the sequence number,
            // followed by .txt.
            string file = LogFilePath + "\\" + LogFileNameTag + time + "_" + no + LogFileNameExtension;

            try
            {
                // ログファイルに対して書き込むストリームの作成
                Writer = File.CreateText(file);
            }
            catch
            {
                // Any failure to create the file returns false instead of throwing into the code
                // that is logging.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans every .txt file whose path contains the tag and reads the text after the last
        /// underscore, up to the first dot, as a number. It returns the highest number plus one,
        /// with at least two digits. Files from every date count, so numbering continues across
        /// days: with _00 and _07 present the result is 08, with none it is 00, and after 99 it is
        /// 100.
        /// </summary>
        private static string GetLogFileNo(string time)
        {
            int no = -1;
            try
            {
                // ファイル名検索用
                var search = "*" + LogFileNameExtension;
                // ディレクトリが存在しない場合は作る
                if (!Directory.Exists(LogFilePath)) Directory.CreateDirectory(LogFilePath);

                // ログファイル名の最後の2桁にある連番の最大値を取得する
                foreach (string lfc in Directory.GetFiles(LogFilePath, search))
                {
                    // 自分のアプリケーションで作成したログファイルのみを対象とする
                    if (!lfc.Contains(LogFileNameTag)) continue;

                    // ログファイル名の最後の2桁を抽出
                    var words = lfc.Split('_');
                    // A matching name whose last segment is not a number makes Parse throw, and
                    // the whole lookup returns null.
                    var n = int.Parse(words[words.Length - 1].Split('.')[0]);
                    if (no < n) no = n;
                }
            }
            catch
            {
                return null;
            }
            no++;
            return no.ToString("D2");
        }

        /// <summary>重篤な障害ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Fatal(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            // Because of Conditional("DEBUG"), calls to this and the other level methods are left
            // out of builds without DEBUG; the Exception overloads are the only path that logs in
            // every build.
            Output(LogLevel.Fatal, text, type);
        }

        /// <summary>通常の障害ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Error(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Error, text, type);
        }

        /// <summary>警告ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Warn(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            // Warn ranks below the Error threshold, so Output filters it out; the same holds for
            // Info, Debug, Database and Time.
            Output(LogLevel.Warn, text, type);
        }

        /// <summary>情報ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Info(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Info, text, type);
        }

        /// <summary>デバッグ用情報ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Debug(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Debug, text, type);
        }

        /// <summary>データベース情報ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Database(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Database, text, type);
        }

        /// <summary>タイム計測ログ出力</summary>
        /// <param name="text">出力する文字列</param>
        /// <param name="type">呼び出し元メソッドのあり方</param>
        [Conditional("DEBUG")]
        public static void Time(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Time, text, type);
        }

        /// <summary>
        /// Not conditional, so it logs at Error level in every build; a null or empty message is
        /// ignored.
        /// </summary>
        public static void Exception(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Output(LogLevel.Error, message, ClientMethodType.Normal);
            }
        }

        /// <summary>
        /// Logs only the stack trace, not the message or the exception type; an exception that was
        /// never thrown has a null StackTrace.
        /// </summary>
        public static void Exception(Exception e)
        {
            if (e != null)
            {
                Output(LogLevel.Error, e.StackTrace, ClientMethodType.Normal);
            }
        }

        /// <summary>
        /// Closes the current file and blocks new ones. Later Output calls reach CreateLogFile,
        /// which returns false, so nothing more is written to file.
        /// </summary>
        public static void Fin()
        {
            if (Writer != null)
            {
                Writer.Dispose();
                Writer = null;
            }
            IsFin = true;
        }
    }
}
