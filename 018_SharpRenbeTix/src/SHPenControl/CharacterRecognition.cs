/*
 * Wraps the WPF InkAnalyzer for handwriting recognition behind static state shared by all callers.
 * Initialize chooses a recognition interface and creates the analyzer on the NoteManager
 * dispatcher. For the ja-JP culture it switches to a custom engine when one with a fixed code is
 * installed. Callers then pass a StrokeCollection to AddAnalyzeTarget, which copies it, shrinks it
 * to at most 100 units high and hands it to the analyzer. Analyze then returns the best string
 * plus alternates and removes those strokes again. Every public method branches on
 * CurrentRecognitionInterface, so NotUse makes the module return early or null, and every call on
 * the shared analyzer happens under one static lock.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Threading;

using System.Globalization;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl
{
    class CharacterRecognition
    {
        /// <summary>
        /// Serializes every call on Analyzer across Initialize, GetEnableRecognitionEngines,
        /// AddAnalyzeTarget and Analyze, so adding, analyzing and removing strokes do not
        /// interleave between threads.
        /// </summary>
        private static object locker = new object();


        #region - internal data structures -

        //recognition engine information
        public struct RecognitionEngine
        {
            /// <summary>
            /// Display name of an installed recognizer, copied from InkRecognizer.Name.
            /// </summary>
            public string EngineName;
            /// <summary>
            /// Recognizer GUID in string form; AddAnalyzeTarget parses it back with new Guid, so it
            /// must stay in a format Guid accepts.
            /// </summary>
            public string EngineCode;
            public RecognitionEngine(string name, string code)
            {
                EngineName = name;
                EngineCode = code;
            }
        }

        //recognition interfaces
        protected enum RecognitionInterface
        {
            /// <summary>
            /// Every public method returns early or returns null in this mode; Initialize also
            /// falls back to it on any failure.
            /// </summary>
            NotUse,
            InkAnalyzer,
            /// <summary>
            /// Strokes go to a custom recognizer node built from CurrentRecognitionEngine instead
            /// of the analyzer's language-based routing.
            /// </summary>
            InkAnalyzerWithCustomEngine
        }

        //normalized size for recognition
        private const int NormalizedHeightForRecognition = 100;
        #endregion

        #region - static properties -

        //recognition interface to use on this time
        protected static RecognitionInterface CurrentRecognitionInterface { get; set; }

        // recognition target culture
        protected static CultureInfo RecognitionCulture { get; set; }

        //get enable recognition interface method
        private static RecognitionInterface[] GetEnableRecognitionInterfaces()
        {
            // Copies every declared enum value, in declared order, into a typed array; with the
            // three members here the result is NotUse, InkAnalyzer, InkAnalyzerWithCustomEngine.
            Array allVals = Enum.GetValues(typeof(RecognitionInterface));
            RecognitionInterface[] retval = new RecognitionInterface[allVals.Length];
            int idx = 0;
            foreach (RecognitionInterface iFace in allVals)
            {
                retval[idx++] = iFace;
            }
            return retval;
        }

        //analyzer object(cannot use in other thread)
        public static object Analyzer { get; private set; }
        #endregion

        #region - static method -

        //initialize character recognition module
        public static void Initialize(CultureInfo recognitionCulture)
        {
            // Any exception in the steps below, including the Parameter exception thrown by the
            // default case, is caught at the end, reported through ErrorDispatcher, and leaves the
            // module disabled.
            try
            {
                // finalize analyzer
                if (Analyzer != null)
                {
                    // Drops the previous analyzer so a repeated Initialize replaces it instead of
                    // adding to it.
                    Analyzer = null;
                }

                // set culture
                RecognitionCulture = recognitionCulture ?? CultureInfo.CurrentCulture;

                //recognition enable check
                if (System.IO.File.Exists(System.IO.Path.Combine(ElnoVo.Globals.GetAppDataFolder(), "DisableCharacterRecognition.cnf")))
                {
                    // Only the presence of a file named DisableCharacterRecognition.cnf in the app
                    // data folder matters here; its contents are never read.
                    CurrentRecognitionInterface = RecognitionInterface.NotUse;
                }
                else
                {
                    CurrentRecognitionInterface = RecognitionInterface.InkAnalyzer;
                }

                switch (CurrentRecognitionInterface)
                {
                    case RecognitionInterface.NotUse:
                        return;
                    case RecognitionInterface.InkAnalyzer:
                    case RecognitionInterface.InkAnalyzerWithCustomEngine:
                        lock (locker)
                        {
                            // The analyzer is bound to NoteManager's dispatcher, so it belongs to
                            // that dispatcher's thread.
                            Analyzer = new InkAnalyzer(NoteManager.GetInstance().Dispatcher);
                        }
                        //if culture is Japanese convert to CustomRecognizer
                        if (RecognitionCulture != null && RecognitionCulture.Name.Equals("ja-JP"))
                        {
                            // GetEnableRecognitionEngines throws NotSupported unless the interface
                            // is already InkAnalyzerWithCustomEngine. The interface is therefore
                            // set temporarily to list the engines, then put back to InkAnalyzer,
                            // so it stays custom only if the loop finds a match.
                            CurrentRecognitionInterface = RecognitionInterface.InkAnalyzerWithCustomEngine;
                            RecognitionEngine[] recognitionEngines = GetEnableRecognitionEngines();
                            CurrentRecognitionInterface = RecognitionInterface.InkAnalyzer;
                            foreach (RecognitionEngine engine in recognitionEngines)
                            {
                                // Only an exact match on this fixed engine code enables the custom
                                // engine; if no installed recognizer has it, ja-JP keeps the plain
                                // InkAnalyzer path.
                                if (engine.EngineCode.Equals("6d4087d7-61d2-495f-9293-5b7b1c3fceab"))
                                {
                                    CurrentRecognitionEngine = engine;
                                    CurrentRecognitionInterface = RecognitionInterface.InkAnalyzerWithCustomEngine;
                                    break;
                                }
                            }
                        }
                        break;
                    default:
                        throw new SHPenException(SHPenException.Errors.Parameter);
                }
            }
            catch
            {
                NoteManager.GetInstance().ErrorDispatcher(new SHPenException(SHPenException.Errors.RecognitionInitialize));
                // CurrentRecognitionInterface is reset here, so later calls never find a null
                // Analyzer.
                CurrentRecognitionInterface = RecognitionInterface.NotUse;
                finalize();
            }
        }

        //finalize character recognition module
        public static void finalize()
        {
            Analyzer = null;
            // Also forgets the strokes last handed to the analyzer, which Analyze would otherwise
            // try to remove.
            CurrentRecognitionTargetData = null;
        }

        // Accessor method of list of recognition engine
        public static RecognitionEngine[] GetEnableRecognitionEngines()
        {
            RecognitionEngine[] retval;
            // Returns null when disabled and throws NotSupported for the plain analyzer, so only
            // the custom-engine mode yields a list, in the order GetInkRecognizersByPriority
            // gives.
            switch (CurrentRecognitionInterface)
            {
                case RecognitionInterface.NotUse:
                    return null;
                case RecognitionInterface.InkAnalyzer:
                    throw new SHPenException(SHPenException.Errors.NotSupported);
                case RecognitionInterface.InkAnalyzerWithCustomEngine:
                    lock (locker)
                    {
                        InkRecognizerCollection recognizers = ((InkAnalyzer)Analyzer).GetInkRecognizersByPriority();
                        // The struct entries start with null fields and are filled in place by
                        // index.
                        retval = new RecognitionEngine[recognizers.Count];
                        int idx = 0;
                        foreach (InkRecognizer recognizer in recognizers)
                        {
                            retval[idx].EngineName = recognizer.Name;
                            retval[idx].EngineCode = recognizer.Guid.ToString();
                            // Each recognizer is disposed right after its name and GUID are
                            // copied, so the returned structs hold only strings.
                            recognizer.Dispose();
                            idx++;
                        }
                        break;
                    }
                default:
                    throw new SHPenException(SHPenException.Errors.Parameter);
            }
            return retval;
        }

        // property - current recognition engine
        public static RecognitionEngine CurrentRecognitionEngine { get; set; }

        //save is analyze target
        private static object CurrentRecognitionTargetData { get; set; }
        #endregion

        #region - public method -
        //add recognition target data
        public static void AddAnalyzeTarget(object target)
        {
            switch (CurrentRecognitionInterface)
            {
                case RecognitionInterface.NotUse:
                    return;
                case RecognitionInterface.InkAnalyzer:
                    lock (locker)
                    {
                        InkAnalyzer localAnalyzer = (InkAnalyzer)Analyzer;
                        StrokeCollection originalTarget = ToStrokeCollection(target);
                        if (RecognitionCulture == null)
                        {
                            // Without a culture the strokes are added with no language hint.
                            localAnalyzer.AddStrokes(originalTarget);
                        }
                        else
                        {
                            try
                            {
                                // If adding with the culture's LCID throws, the strokes are added
                                // without a language and RecognitionCulture is cleared. Every
                                // later call then takes the no-culture branch until Initialize
                                // sets a culture again.
                                localAnalyzer.AddStrokes(originalTarget, RecognitionCulture.LCID);
                            }
                            catch
                            {
                                localAnalyzer.AddStrokes(originalTarget);
                                RecognitionCulture = null;
                            }
                        }
                        
                        // Marks the added strokes as handwriting so the analyzer treats them as
                        // text.
                        localAnalyzer.SetStrokesType(originalTarget, StrokeType.Writing);
                        // Kept so Analyze can remove exactly these strokes after recognition; each
                        // call replaces the reference, so only the latest target is tracked.
                        CurrentRecognitionTargetData = originalTarget;
                    }
                    break;
                case RecognitionInterface.InkAnalyzerWithCustomEngine:
                    lock (locker)
                    {
                        InkAnalyzer localAnalyzer = (InkAnalyzer)Analyzer;
                        StrokeCollection originalTarget = ToStrokeCollection(target);
                        // A new custom recognizer node is created on each call from the engine
                        // chosen in Initialize; new Guid throws if EngineCode is not a valid GUID
                        // string.
                        CustomRecognizerNode recognizerNode = localAnalyzer.CreateCustomRecognizer(new Guid(CurrentRecognitionEngine.EngineCode));
                        localAnalyzer.AddStrokesToCustomRecognizer(originalTarget, recognizerNode);

                        localAnalyzer.SetStrokesType(originalTarget, StrokeType.Writing);
                        
                        CurrentRecognitionTargetData = originalTarget;
                    }
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Parameter);
            }
        }

        // strokeCollection convertor
        private static StrokeCollection ToStrokeCollection(object target)
        {
            StrokeCollection retobj = null;
            switch (CurrentRecognitionInterface)
            {
                case RecognitionInterface.NotUse:
                    return null;
                case RecognitionInterface.InkAnalyzer:
                case RecognitionInterface.InkAnalyzerWithCustomEngine:
                    if (target is StrokeCollection)
                    {
                        // Cloned so that scaling never alters the caller's strokes.
                        retobj = ((StrokeCollection)target).Clone();
                        Rect rect = retobj.GetBounds();
                        // Only strokes taller than 100 are shrunk; shorter ones keep their size.
                        // For example, a bounding height of 250 gives a ratio of 100/250 = 0.4,
                        // which scales both axes, so the result is 100 high with the same aspect
                        // ratio.
                        if (rect.Height > NormalizedHeightForRecognition)
                        {
                            double ratio = NormalizedHeightForRecognition / rect.Height;
                            // The matrix scales about the origin, so the strokes' position shrinks
                            // along with their size.
                            System.Windows.Media.Matrix matrix = new System.Windows.Media.Matrix(ratio, 0, 0, ratio, 0, 0);
                            retobj.Transform(matrix, false);
                        }
                    }
                    else
                    {
                        // Any target that is not a StrokeCollection is rejected with a Parameter
                        // exception.
                        throw new SHPenException(SHPenException.Errors.Parameter);
                    }
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Parameter);
            }
            return retobj;
        }

        // do analyze
        public static string[] Analyze()
        {
            string[] retval = null;
            switch (CurrentRecognitionInterface)
            {
                case RecognitionInterface.NotUse:
                    return null;
                case RecognitionInterface.InkAnalyzer:
                case RecognitionInterface.InkAnalyzerWithCustomEngine:
                    lock (locker)
                    {
                        InkAnalyzer localAnalyzer = (InkAnalyzer)Analyzer;
                        AnalysisStatus status = localAnalyzer.Analyze();

                        string rec = localAnalyzer.GetRecognizedString();
                        AnalysisAlternateCollection altCollection = localAnalyzer.GetAlternates();
                        // Index 0 holds the top result and the alternates follow it; for example,
                        // two alternates give a three-element array.
                        retval = new string[altCollection.Count + 1];
                        retval[0] = rec;
                        int idx = 1;
                        foreach (AnalysisAlternate alt in altCollection)
                        {
                            retval[idx] = alt.RecognizedString;
                            idx++;
                        }

                        // Removes the strokes from the latest AddAnalyzeTarget so that they are
                        // not analyzed again on the next call.
                        localAnalyzer.RemoveStrokes((StrokeCollection)CurrentRecognitionTargetData);
                    }
                    break;
                default:
                    throw new SHPenException(SHPenException.Errors.Parameter);
            }
            return retval;
        }
        #endregion
    }
}
