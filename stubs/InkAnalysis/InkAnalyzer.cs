// Stand-in for Windows' Ink Analysis API (InkAnalyzer and the types ElnoVo's CharacterRecognition
// uses). Handwriting recognisers ship only with Windows; this analyser keeps the strokes it is given
// and has no recogniser installed, so it recognises no text: GetRecognizedString() is empty and there
// are no alternates.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace System.Windows.Ink
{
    public enum StrokeType { Unspecified, Writing, Drawing }

    public class AnalysisStatus
    {
    }

    public class AnalysisAlternate
    {
        public string RecognizedString { get; internal set; }
    }

    public class AnalysisAlternateCollection : ReadOnlyCollection<AnalysisAlternate>
    {
        internal AnalysisAlternateCollection(IList<AnalysisAlternate> list) : base(list) { }
    }

    public class InkRecognizer : IDisposable
    {
        public string Name { get; internal set; }
        public Guid Guid { get; internal set; }
        public void Dispose() { }
    }

    public class InkRecognizerCollection : ReadOnlyCollection<InkRecognizer>
    {
        internal InkRecognizerCollection(IList<InkRecognizer> list) : base(list) { }
    }

    public class CustomRecognizerNode
    {
    }

    public class InkAnalyzer
    {
        private readonly List<Stroke> strokes = new List<Stroke>();
        private readonly Dictionary<Stroke, StrokeType> types = new Dictionary<Stroke, StrokeType>();
        private string recognized = string.Empty;

        public InkAnalyzer(Dispatcher dispatcher) { }

        /// <summary>No handwriting recogniser is installed here.</summary>
        public InkRecognizerCollection GetInkRecognizersByPriority()
        {
            return new InkRecognizerCollection(new List<InkRecognizer>());
        }

        public void AddStrokes(StrokeCollection strokeCollection)
        {
            foreach (Stroke s in strokeCollection) strokes.Add(s);
        }

        public void AddStrokes(StrokeCollection strokeCollection, int languageId)
        {
            AddStrokes(strokeCollection);
        }

        public void RemoveStrokes(StrokeCollection strokeCollection)
        {
            if (strokeCollection == null) return;
            foreach (Stroke s in strokeCollection) { strokes.Remove(s); types.Remove(s); }
        }

        public void SetStrokesType(StrokeCollection strokeCollection, StrokeType type)
        {
            foreach (Stroke s in strokeCollection) types[s] = type;
        }

        /// <summary>A recogniser GUID names an engine that is not installed here; Windows throws then.</summary>
        public CustomRecognizerNode CreateCustomRecognizer(Guid recognizerGuid)
        {
            throw new ArgumentException("recognizer not installed", "recognizerGuid");
        }

        public void AddStrokesToCustomRecognizer(StrokeCollection strokeCollection, CustomRecognizerNode customRecognizer)
        {
            AddStrokes(strokeCollection);
        }

        /// <summary>Analyses the writing strokes held; with no recogniser no text results.</summary>
        public AnalysisStatus Analyze()
        {
            recognized = string.Empty;
            return new AnalysisStatus();
        }

        public string GetRecognizedString()
        {
            return recognized;
        }

        public AnalysisAlternateCollection GetAlternates()
        {
            return new AnalysisAlternateCollection(new List<AnalysisAlternate>());
        }
    }
}
