/*
 * Formats tagged performance messages and appends them to Performance_Log.log in the application
 * data folder. Each line is stamped with the time and the calling method, file and line.
 * WriteLineToFile and WriteStringToFile build the message, and WriteOutput finds the caller and
 * writes the line. The WriteLine and Trace overloads are marked Conditional, so calls to them
 * exist only in DEBUG builds.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Diagnostics;

namespace Sharp.RenbeTix.ElnoVo
{
    internal static class PerfLogger
    {
        private static IList<string> LOG_FILTER = new List<string>()
        {
        };

        /// <summary>
        /// Fixed to true, so every IsLogEnable check passes.
        /// </summary>
        private static bool IsLogEnable
        {
            get
            {
                return true;
            }
        }

        private const string LOG_TAG_TRACE      = "TRACE";
        /// <summary>
        /// hh is a 12-hour clock with no AM/PM marker, and / is replaced by the current culture's
        /// date separator.
        /// </summary>
        private const string LogLineTimeFormat  = "yyyy/MM/dd hh:mm:ss.fff";
        /// <summary>
        /// The placeholders are time, caller file, line number, method name and message.
        /// </summary>
        private const string LogLineFormat      = "{0} [{1}({2}) {3}()]:{4}";
        private const string LogFileExtention   = ".log";
        private const string LogFilePrefix      = "Pensoft Performance - ";
        private const string logFileName        = "Performance_Log";

        [Conditional("DEBUG")]
        public static void WriteLine(string tag, string format, params object[] args)
        {
            if (IsLogEnable)
            {
                string message = string.Format(format, args);
                Output(string.Format("[{0}] {1}", tag, message));
            }
        }

        [Conditional("DEBUG")]
        static void Trace(string format, params object[] args)
        {
            if (IsLogEnable)
            {
                string message = string.Format(format, args);
                Output(string.Format("[{0}] {1}", LOG_TAG_TRACE, message));
            }
        }

        [Conditional("DEBUG")]
        public static void WriteLine(string message)
        {
            if (IsLogEnable)
            {
                Output(message);
            }
        }


        [Conditional("DEBUG")]
        public static void WriteLine(Exception ex)
        {
            if (IsLogEnable)
            {
            }
        }

        static void Output(string message)
        {
            string timeStamp = DateTime.Now.ToString(LogLineTimeFormat);
            StackFrame sf = new StackFrame(2, true);
            string methodName = sf.GetMethod().Name;
            string fileNameWithoutPath = Path.GetFileName(sf.GetFileName());
            string lineNumber = sf.GetFileLineNumber().ToString();
        }

        private static string GenerateLogFileStr(string file)
        {
            return (string)Path.Combine(Globals.GetAppDataFolder(), file + LogFileExtention);
        }

        private static void WriteOutput(string message)
        {
            string timeStamp = DateTime.Now.ToString(LogLineTimeFormat);
            // Frame 0 is this method and frame 1 is the public wrapper, so frame 2 is the code
            // that asked to log. File and line come only when symbol files are available;
            // otherwise they are null and 0.
            StackFrame sf = new StackFrame(2, true);
            string methodName = sf.GetMethod().Name;
            string fileNameWithoutPath = Path.GetFileName(sf.GetFileName());
            string lineNumber = sf.GetFileLineNumber().ToString();
            string perfLogFile = string.Empty;


            // Write log to Performance_Log.log
            perfLogFile = GenerateLogFileStr(logFileName);

            StreamWriter sw_Perf = null;

            try
            {
                // AppendText creates the file if it is missing, and the writer closes after each
                // line; any write failure is discarded.
                using (sw_Perf = File.AppendText(perfLogFile))
                {
                    sw_Perf.WriteLine(LogLineFormat, timeStamp, fileNameWithoutPath, lineNumber, methodName, message);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Formatting happens outside WriteOutput's try, so a format string whose placeholders do
        /// not match args throws to the caller.
        /// </summary>
        public static void WriteLineToFile(string tag, string format, params object[] args)
        {
            if (IsLogEnable)
            {
                string message = string.Format(format, args);
                WriteOutput(string.Format("[{0}] {1}", tag, message));
            }
        }

        public static void WriteStringToFile(string format)
        {
            if (IsLogEnable)
            {
                // With no arguments, any placeholder throws FormatException, so literal braces
                // must be doubled. The text is wrapped in brackets, e.g. "[load done]".
                string message = string.Format(format, new object[0]);
                WriteOutput(string.Format("[{0}]", message));
            }
        }
    }
}
