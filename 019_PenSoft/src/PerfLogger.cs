/*
 * Provides logging helpers. The WriteLine and Trace methods are marked Conditional("DEBUG"), so
 * calls to them are compiled away unless the calling code defines DEBUG. Those methods format
 * their message with an optional tag and pass it to Output, which collects a time stamp and the
 * caller's method, file and line. WriteLineToFile has no such condition. It formats its message
 * and WriteOutput appends it, with time and caller details, to a log file in the application data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PenSoft
{
    /// <summary>
    /// This class encapsulates all the details of perf logging, for easing debugging
    /// </summary>
    internal static class PerfLogger
    {
        private const string LOG_TAG_TRACE = "TRACE";

        /// <summary>
        /// Trace writes only when this list contains the "TRACE" tag.
        /// </summary>
        private static IList<string> LOG_FILTER = new List<string>();

        private const string LogLineTimeFormat = "yyyy/MM/dd hh:mm:ss.fff";
        private const string LogLineFormat = "{0} [{1}({2}) {3}()]:{4}";
        private const string LogFileExtention = ".log";
        private const string LogFilePrefix = "Pensoft Performance - ";
        private const string logFileName = "Performance_Log";
        

        private static bool IsLogEnable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each format argument fills the {n} slots of format. The tag is then added in brackets,
        /// for example tag "UI" with message "done" gives "[UI] done".
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteLine(string tag, string format, params object[] args)
        {
            if (IsLogEnable)
            {
                string message = string.Format(format, args);
                Output(string.Format("[{0}] {1}", tag, message));
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void Trace(string format, params object[] args)
        {
            if (IsLogEnable && LOG_FILTER.Contains(LOG_TAG_TRACE))
            {
                string message = string.Format(format, args);
                Output(string.Format("[{0}] {1}", LOG_TAG_TRACE, message));
            }
        }


        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteLine(string message)
        {
            if (IsLogEnable)
            {
                Output(message);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteLine(Exception ex)
        {
            if (IsLogEnable)
            {
            }
        }

        private static void Output(string message)
        {
            string now = DateTime.Now.ToString(LogLineTimeFormat);
            // Frame 0 is Output and frame 1 is the WriteLine or Trace method that called it, so
            // frame 2 is the code that did the logging.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, true);
            string methodName = frame.GetMethod().Name;
            string fileName = Path.GetFileName(frame.GetFileName());
            string lineNum = frame.GetFileLineNumber().ToString();
        }

        private static string GenerateLogFileStr(string file)
        {
            return Path.Combine(Globals.GetAppDataFolder(), file + LogFileExtention);
        }

        private static void WriteOutput(string message)
        {
            string now = DateTime.Now.ToString(LogLineTimeFormat);
            // Frame 0 is WriteOutput and frame 1 is WriteLineToFile, so frame 2 is the caller of
            // WriteLineToFile.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, true);
            string methodName = frame.GetMethod().Name;
            string fileName = Path.GetFileName(frame.GetFileName());
            string lineNum = frame.GetFileLineNumber().ToString();

            string logpath = string.Empty;
            // Resolves to "Performance_Log.log" inside Globals.GetAppDataFolder().
            logpath = GenerateLogFileStr(logFileName);
            try
            {
                // Any failure to open or write the file is caught and the line is dropped.
                using (StreamWriter sw = File.AppendText(logpath))
                {
                    // The line is laid out as time, then file(line) and method() in brackets, then
                    // a colon and the message.
                    sw.WriteLine(LogLineFormat, now, fileName, lineNum, methodName, message);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void WriteLineToFile(string format, params object[] args)
        {
            if (IsLogEnable)
            {
                string message = string.Format(format, args);
                // The tag is null, which string.Format prints as empty. For example, "n={0}" with
                // 5 gives "[] n=5".
                WriteOutput(string.Format("[{0}] {1}", null, message));
            }
        }

    }
}
