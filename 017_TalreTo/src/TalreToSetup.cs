using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TalreTo
{
    /// <summary>
    /// Settings of the folder watcher, read from TalreTo.dat next to the executable. One
    /// "Name=Value" per line; blank lines and lines starting with ';' or '[' are skipped:
    /// <code>
    /// WatchPath=C:\ProgramData\ExampleVendor\PenSoftware\JPEG
    /// Interval=1000              polling period in ms
    /// EndWaitingTime=3000        quiet time in ms before a flush after changes
    /// NoticeTiming=FileAmount    or AnyTime
    /// PasteType=background       or object; empty lets the user choose
    /// AlignType=center           full, image, center, tiled, vertical or horizontal
    /// SendAppNumber=1            1 PenSoft, 2 PenMobile, 0 lets the user choose
    /// StartUpApp=Execute         or NotExecute: start the program when it is not running
    /// SendApp=PenSoft,SHPenSoftware.exe
    /// SendApp=PenMobile,SHPenMobile.exe
    /// </code>
    /// </summary>
    public class TalreToSetup
    {
        private const string SETTING_FILE_NAME = "TalreTo.dat";

        public string WatchPath = "";
        public int Interval = 1000;
        public int EndWaitingTime = 3000;
        public EnumTypes.NoticeTiming NoticeTiming = EnumTypes.NoticeTiming.FileAmount;
        public string PasteType = "";
        public string AlignType = "center";
        public int SendAppNumber = 0;
        public EnumTypes.StartUp StartUpApp = EnumTypes.StartUp.Execute;
        /// <summary>
        /// Executable per program name ("PenSoft", "PenMobile").
        /// </summary>
        public Dictionary<string, string> SendApp = new Dictionary<string, string>();

        /// <summary>
        /// Reads TalreTo.dat from the executable's folder.
        /// </summary>
        public bool Setting()
        {
            return Setting(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SETTING_FILE_NAME));
        }

        /// <summary>
        /// False when the file cannot be read, a number or name does not parse, or the watch
        /// folder or polling period is missing; the watcher then does not start.
        /// </summary>
        internal bool Setting(string filePath)
        {
            try
            {
                foreach (string line in File.ReadAllLines(filePath))
                {
                    if (line.Length == 0 || line[0] == ';' || line[0] == '[')
                        continue;
                    int pos = line.IndexOf('=');
                    if (pos <= 0)
                        continue;
                    string name = line.Substring(0, pos).Trim();
                    string value = line.Substring(pos + 1).Trim();

                    switch (name)
                    {
                        case "WatchPath":
                            WatchPath = value;
                            break;
                        case "Interval":
                            Interval = int.Parse(value);
                            break;
                        case "EndWaitingTime":
                            EndWaitingTime = int.Parse(value);
                            break;
                        case "NoticeTiming":
                            NoticeTiming = (EnumTypes.NoticeTiming)Enum.Parse(typeof(EnumTypes.NoticeTiming), value, true);
                            break;
                        case "PasteType":
                            PasteType = value;
                            break;
                        case "AlignType":
                            AlignType = value;
                            break;
                        case "SendAppNumber":
                            SendAppNumber = int.Parse(value);
                            break;
                        case "StartUpApp":
                            StartUpApp = (EnumTypes.StartUp)Enum.Parse(typeof(EnumTypes.StartUp), value, true);
                            break;
                        case "SendApp":
                            string[] app = value.Split(new[] { ',' }, 2);
                            if (app.Length == 2)
                                SendApp[app[0].Trim()] = app[1].Trim();
                            break;
                    }
                }
            }
            catch
            {
                return false;
            }
            return WatchPath.Length != 0 && Interval > 0;
        }
    }
}
