using System;
using System.Diagnostics;
using System.IO;

namespace ConfigureTouchPanels
{
    /// <summary>
    /// Log Common Class for PensoftMobile.
    /// Writes the log under [LocalAppData]\SHARP\PenSoftware\Log\PenSoftMobile_Log_[YYYYMMDD]_[NUM].txt
    /// </summary>
    public class Logger
    {
        // Log Output Definition
        private enum LogLevel
        {
            Fatal,
            Error,
            Warn,
            Info,
            Debug,
            Database,
            Time,
            None
        }

        public enum ClientMethodType
        {
            Normal = 2,
            Async = 5
        }

        // Log Output Level
        private const LogLevel LogOutPutLevel = LogLevel.Error;

        // Max lines per log file
        private const int LogLineMax = 30000;

        // Log Output Time Format
        private const string LogLineTimeFormat = "yyyy/MM/dd hh:mm:ss.fff";
        private const string LogLineFormat = "{0} [{1}] {2} line{3} {4}(): {5}";

        // Log File Prefix
        private const string LogFileNameTag = "PenSoftMobile_Log_";

        // Log File Date Format
        private const string LogFileNameTimeFormat = "yyyyMMdd";

        // Log File Extension
        private const string LogFileNameExtension = ".txt";

        // Log File Path
        public static string LogFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SHARP", "PenSoftware", "Log");

        // Fin flag (see Fin method)
        private static bool IsFin = false;

        // Console log flag
        private static bool LogOutPutConsole = false;

        // Log Text writing parameters
        private static StreamWriter Writer = null;
        private static int LineCounter = 0;

        /// <summary>
        /// Write out
        /// </summary>
        /// <param name="level"> log level</param>
        /// <param name="text"> log</param>
        private static void Output(LogLevel level, string text, ClientMethodType type = ClientMethodType.Normal)
        {
            // Levels are ordered by severity, so only Fatal and Error pass while LogOutPutLevel is
            // Error.
            if (LogOutPutLevel < level)
            {
                // Not output
                return;
            }

            // Get Time
            DateTime now = DateTime.Now;

            // Format Time
            string time = now.ToString(LogLineTimeFormat);

            // Get level string
            string levelString = "";
            switch (level)
            {
                case LogLevel.Fatal:
                    levelString = "F";
                    break;
                case LogLevel.Error:
                    levelString = "E";
                    break;
                case LogLevel.Warn:
                    levelString = "W";
                    break;
                case LogLevel.Info:
                    levelString = "I";
                    break;
                case LogLevel.Debug:
                    levelString = "D";
                    break;
                case LogLevel.Database:
                    levelString = "d";
                    break;
                case LogLevel.Time:
                    levelString = "T";
                    break;

                default:
                    levelString = "_";
                    break;
            }

            // The frame skip count comes from ClientMethodType: 2 reaches the public caller of
            // Fatal, Error and the like through Output, and 5 allows for the extra frames of an
            // async state machine.
            StackFrame clientMethod = new StackFrame((int)type, true);
            string strClientMethodName = clientMethod.GetMethod().Name;
            // Without a PDB the file name is null and the line number 0, so lines still print,
            // just without a location.
            string strClientMethodFile = Path.GetFileName(clientMethod.GetFileName());
            string strClientMethodLine = clientMethod.GetFileLineNumber().ToString();

            // Write
            Write(time, levelString, strClientMethodFile, strClientMethodLine, strClientMethodName, text);
        }

        /// <summary>
        /// Writes one log line
        /// </summary>
        private static void Write(string strTime, string strLevel, string strClientMethodFile, string strClientMethodLine, string strClientMethod, string text)
        {
            // Debug for Console
            if (LogOutPutConsole)
            {
                Console.WriteLine(LogLineFormat, strTime, strLevel, strClientMethodFile, strClientMethodLine, strClientMethod, text);
                return;
            }

            // A new file is started on first use and after more than 30000 lines, so each file
            // holds at most 30001 lines.
            if (Writer == null || LogLineMax < LineCounter)
            {
                if (!CreateLogFile())
                {
                    return;
                }

                // The counter is reset only after a file was created; on failure the line is
                // dropped and the next write tries again.
                LineCounter = 0;
            }

            // Write
            Writer.WriteLine(LogLineFormat, strTime, strLevel, strClientMethodFile, strClientMethodLine, strClientMethod, text);

            // Immidiate put
            Writer.Flush();

            // line++
            LineCounter++;
        }

        /// <summary>
        /// Create new Log file
        /// </summary>
        /// <returns>true=OK / false=NG</returns>
        private static bool CreateLogFile()
        {
            // File close
            if (Writer != null)
            {
                Writer.Dispose();
                Writer = null;
            }

            // Fin directly
            if (IsFin)
            {
                return false;
            }

            // Time Date Format
            string time = DateTime.Now.ToString(LogFileNameTimeFormat);

            string No = GetLogFileNo(time);
            if (No == null)
            {
                return false;
            }

            // File Name 
            string strFilePath = LogFilePath + "\\" + LogFileNameTag + time + "_" + No + LogFileNameExtension;

            try
            {
                Writer = File.CreateText(strFilePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get File number
        /// </summary>
        /// <param name="time"></param>
        /// <returns>null=NG </returns>
        private static string GetLogFileNo(string time)
        {
            int number = -1;
            try
            {
                // Include File Extension
                string searchPattern = "*" + LogFileNameExtension;

                // Create folder if not exist
                if (Directory.Exists(LogFilePath) == false)
                {
                    Directory.CreateDirectory(LogFilePath);
                }

                // All file in
                foreach (string path in Directory.GetFiles(LogFilePath, searchPattern))
                {
                    // Include Log file tag
                    if (path.Contains(LogFileNameTag))
                    {
                        // Separate "_"
                        // Get number from file path
                        string[] str = path.Split('_');

                        // File No part
                        int n = int.Parse(str[str.Length - 1].Split('.')[0]);

                        // Comparison the number
                        if (number < n)
                        {
                            // Overwriite
                            number = n;
                        }
                    }
                }
            }
            catch
            {
                // Failed
                return null;
            }

            // File number, Plus of one (00, 01, 02...)
            number++;
            // With no earlier log the result is "00"; past 99 it simply grows to three digits.
            return number.ToString("D2");
        }

        /// <summary>
        /// [publicInterface]Log for Fatal
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Fatal(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Fatal, text, type);
        }

        /// <summary>
        /// [publicInterface]Log for Error
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Error(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Error, text, type);
        }

        /// <summary>
        /// [publicInterface]Log for Warn
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Warn(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Warn, text, type);
        }

        /// <summary>
        /// [publicInterface]Log for Info
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Info(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Info, text, type);
        }

        /// <summary>
        /// [publicInterface]Log for Debug
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Debug(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Debug, text, type);
        }

        /// <summary>
        /// [publicInterface]Log for Database
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Database(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Database, text, type);
        }

        /// <summary>
        /// [publicInterface]Log for Time
        /// </summary>
        /// <param name="text">Log</param>
        [Conditional("DEBUG")]
        public static void Time(string text, ClientMethodType type = ClientMethodType.Normal)
        {
            Output(LogLevel.Time, text, type);
        }

        /// <summary>
        /// [publicInterface]Output Exception
        /// </summary>
        /// <param name="message"></param>
        public static void Exception(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Output(LogLevel.Error, message);
            }
        }

        /// <summary>
        /// [publicInterface]Output Exception
        /// </summary>
        /// <param name="e"></param>
        public static void Exception(System.Exception e)
        {
            if (e != null)
            {
                // Only the stack trace is written, not the message; an exception that was never
                // thrown has a null trace.
                Output(LogLevel.Error, e.StackTrace);
            }
        }

        /// <summary>
        /// [publicInterface]Log finish (Close the FileStream)
        /// <para>Finish the log if you want to END or return</para>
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
