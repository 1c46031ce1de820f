using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Xml;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenControl.FileAccess.SpmConverter.Data
{
    internal class SpmDoc
    {
        public void ConvertSpm(Note note, Collection<PageId> pageIds, bool canPdfAnalyze, BitmapSource transparentBoardBackgroundImage)
        {
            throw new NotImplementedException();
        }

        public void InitializeWriterSettings(XmlWriterSettings settings)
        {
        }

        public void WriteHeader(XmlWriter writer)
        {
        }

        public void WriteElements(XmlWriter writer)
        {
        }
    }
}
