/*
 * Carries four folder paths (application, temporary, backup and note) as plain read/write string
 * properties on a serializable DataDefinition. The pen and text controls take an instance and pass
 * it to the PenObject or TextObject they create.
 */
using System;
using System.Windows;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenObject;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenUtility;
using System.Printing;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl
{
    [Serializable]
    internal class DataConnection : DataDefinition
    {
        public string AppFolderPath
        {
            get { return this.app; }
            set { this.app = value; }
        }

        public string TempFolderPath
        {
            get { return this.temporary; }
            set { this.temporary = value; }
        }

        public string BackupFolderPath
        {
            get { return this.backup; }
            set { this.backup = value; }
        }

        public string NoteFolderPath
        {
            get { return this.note; }
            set { this.note = value; }
        }
        
        /// <summary>
        /// Each path is null until set. The properties store and return values as given, with no
        /// checks or normalization.
        /// </summary>
        private string temporary;
        private string backup;
        private string note;
        private string app;
    }
}
