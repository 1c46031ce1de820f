/*
 * Wraps one SoftDSS engine and keeps its per-job input settings in a private InputParams object.
 * InitInputParams resets those settings to fixed defaults, and the matching properties change them
 * afterwards. InitCommonParams and InitPropertyParams write straight onto the engine instead.
 * Execute hands the InputParams object to the engine for a synchronous run, while Add, Fin and
 * Cancel pass a job ID through for background work. State and Error hold whatever the last
 * progress event reported through DSS_ProgressEvent.
 */
using System;
using System.Text;
using Sharp.JALMETRA.SoftDSS;

namespace Sharp.RenbeTix.SHPenControl.FileAccess.SoftDss
{
    /// <summary>
    /// Owns the engine created in _SDSS and releases it in Dispose; most members read or write that
    /// engine directly.
    /// </summary>
    internal class SoftDssControl : IDisposable
    {
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call does nothing because the field is cleared after disposal, but
            // any later member that reads _SDSS would then dereference null.
            if (_SDSS != null)
            {
                _SDSS.Dispose();
                _SDSS = null;
            }
        }
        /// <summary>
        /// 実行時に必要なパラメータのみ初期化を行います。
        /// </summary>
        public void InitInputParams()
        {

            // Only the fields held in _InP are reset, and nothing reaches the engine until Execute
            // passes _InP along. Any ModeFunc, HighCompression, ModeIq or ModePdf value set before
            // this call is overwritten by these defaults.
            _InP.modeFunc				= FunctionMode.ImageAnalyzeReturn;
            _InP.ucModeCicFunc			= CompressionMode.Default;			// JPEG圧縮レベルデフォルト
            _InP.ucModeSidFunc			= TranslationMode.Default;
            _InP.ucModeMvFunc			= BPSMode.Default;
            _InP.ucModeIq				= ACSMode.Enable;
            _InP.ucPaperSizeFitCrop		= 0x00;								// 標準はなし
            _InP.uiModePdf				= 0x01;
            _InP.EmbInfoStrings			= "";	


            _InP.uiExtraInputSign		= 0x00;											// 付加機能がない


            // Marker settings still get concrete values even though marker processing is switched
            // off, so enabling ModeMarkerFunc later starts from a defined shape, colour and fill.
            _InP.ucModeMarkerFunc				= ModeMarkerFunc.Disable;				// マーカ処理なし
            _InP.Marker.Shape					= MarkerShape.Rectangle;				// 赤い四角
            _InP.Marker.Color					= MarkerColor.Red;
            _InP.Marker.CropMode				= MarkerCropMode.Default;
            _InP.Marker.RemoveTarget			= MarkerRemoveTarget.Default;
            _InP.Marker.OutputMarkerLayer		= MarkerOutputMarkerLayer.Default;
            _InP.Marker.FillColor				= MarkerFillColor.White;				// 白で塗りつぶし
            _InP.Marker.MaximumMarkerAreaNumber = 0;									// 制限なし

        }
        /// <summary>
        /// 処理機能のセット
        /// </summary>
        public FunctionMode ModeFunc
        {
            get
            {
                return _InP.modeFunc;
            }
            set
            {
                _InP.modeFunc = value;
            }
        }
        /// <summary>
        /// JPEG圧縮率のセット
        /// </summary>
        public CompressionMode HighCompression
        {
            get
            {
                return _InP.ucModeCicFunc;
            }
            set
            {
                _InP.ucModeCicFunc = value;
            }
        }
        /// <summary>
        /// 画質処理モードのセット
        /// </summary>
        public ACSMode ModeIq
        {
            get
            {
                return _InP.ucModeIq;	
            }
            set
            {
                _InP.ucModeIq = value;
            }
        }
        /// <summary>
        /// PDF生成時の形式セット
        /// </summary>
        public uint ModePdf
        {
            get
            {
                // Only bit 0 is reported, and InitInputParams leaves it at 1, so the getter
                // returns 1 until the value is changed.
                return _InP.uiModePdf & 0x01;	
            }
            set
            {
                // Clears bit 0 and ORs in the new value, leaving the other bits as they were. With
                // a stored 0x01, setting 0 gives 0x00 and setting 1 gives 0x01 again.
                _InP.uiModePdf = (uint)((_InP.uiModePdf & ~0x01u) | value );
            }
        }

        /// <summary>
        /// コモンに属しているパラメータの初期化を行います。
        /// </summary>
        public void InitCommonParams()
        {
            // Writes onto the engine's own Params object rather than _InP, so these values are not
            // undone by InitInputParams and are not part of what Execute passes.
            _SDSS.Params.ucModeCicComp				= 0x0f;
            _SDSS.Params.ucModeCropping				= 2;
            _SDSS.Params.sValOverSizeUpCrop			= 0;	// 誤差によるトリミング処理を行わない
            _SDSS.Params.sValOverSizeLeftCrop		= 0;	// 誤差によるトリミング処理を行わない
            _SDSS.Params.sValOverSizeDownCrop		= 0;	// 誤差によるトリミング処理を行わない
            _SDSS.Params.sValOverSizeRightCrop		= 0;	// 誤差によるトリミング処理を行わない
            _SDSS.Params.ucValEdgeDetectionThreshold= 20;
            _SDSS.Params.ucFitCropInPosition		= 0;
            _SDSS.Params.ucLevelSidMeaningIndicator = 4;
            _SDSS.Params.ucLevelSettingMvBps		= 60;
            _SDSS.Params.ucDensitySettingMvBps		= 50;
            _SDSS.Params.ucValSidTxtColorRed		= 0x00;	// SID文字色
            _SDSS.Params.ucValSidTxtColorGreen		= 0x00;	// SID文字色
            _SDSS.Params.ucValSidTxtColorBlue		= 0xff;	// SID文字色
            _SDSS.Params.uiExtraCommonSign			= 0x00; // 付加機能がない
    }

        /// <summary>
        /// プロパティクラスに属しているパラメータを初期化します。
        /// </summary>
        public void InitPropertyParams()
        {
            // Sets engine-level properties directly. UseManyCore and UseManyProcess start at 0
            // here and can be changed afterwards through this class's properties of the same name.
            _SDSS.Language = "ja-JP";		// 認識言語
            _SDSS.LanguageSid = "ja-JP";	// SID言語	
            _SDSS.MaximumJobQueue = 10;		// ジョブの最大数
            _SDSS.UseManyCore = 0;			// コア利用数
            _SDSS.UseManyProcess = 0;		// 並列処理数
            _SDSS.AppNumber = 4;			// アプリの種類
            _SDSS.ExtraSign = 0;							// 付加機能がない
            _SDSS.UseManyProcess = 0;		// マルチプロセス処理
        }
        /// <summary>
        /// バージョン名
        /// </summary>
        public string Version
        {
            get
            {
                return _SDSS.Version;
            }
            set
            {
				;
            }
        }
        /// <summary>
        /// 現在処理中のジョブ数
        /// </summary>
        public uint ProcessingJobs
        {
            get
            {
                // Reads the engine's live count on every access; nothing is cached in this class.
                return _SDSS.ProcessingJobs;
            }
            set
            {
				;
            }
        }
        /// <summary>
        /// 現在処理中のページ数
        /// </summary>
        public uint ProcessingPages
        {
            get
            {
                return _SDSS.ProcessingPages;
            }
            set
            {
				;
            }
        }
        /// <summary>
        /// マルチコアの利用数を設定します。
        /// </summary>
        public byte UseManyCore
        {
            get
            {
                return _SDSS.UseManyCore;
            }
            set
            {
                _SDSS.UseManyCore = value;
            }
        }
        /// <summary>
        /// マルチプロセスの利用数を設定します。
        /// </summary>
        public byte UseManyProcess
        {
            get
            {
                return _SDSS.UseManyProcess;
            }
            set
            {
                _SDSS.UseManyProcess = value;
            }
        }

        /// <summary>
        /// PDF Creator
        /// </summary>
        public string PdfCreator
        {
            get
            {
                return _SDSS.PdfCreator;
            }
            set
            {
                _SDSS.PdfCreator = value;
            }
        }
        /// <summary>
        /// PDF Producer
        /// </summary>
        public string PdfProducer
        {
            get
            {
                return _SDSS.PdfProducer;
            }
            set
            {
                _SDSS.PdfProducer = value;
            }
        }
        /// <summary>
        /// PDF CreationDate
        /// </summary>
        public ModePdfCreationDateCode ModePdfCreationDate
        {
            get
            {
                return _SDSS.ModePdfCreationDate;
            }
            set
            {
                _SDSS.ModePdfCreationDate = value;
            }
        }

        /// <summary>
        /// 状態
        /// </summary>
        public CoreStatus State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
            }
        }
        /// <summary>
        /// _State and _Error are written only by their setters and by DSS_ProgressEvent, so they
        /// keep their default values until one of those runs.
        /// </summary>
        CoreStatus _State;

        /// <summary>
        /// ErrorCode
        /// </summary>
        public int Error
        {
            get
            {
                return _Error;
            }
            set
            {
                _Error = value;
            }
        }
        int _Error;

        /// <summary>
        /// ログ
        /// </summary>
        public string Log
        {
            get
            {
                return _Log.ToString();
            }
            set
            {
				;
            }
        }

        /// <summary>
        /// Created together with this object, so each SoftDssControl has its own engine instance,
        /// which Dispose releases.
        /// </summary>
        public SoftDSS _SDSS = new SoftDSS();
        InputParams _InP = new InputParams();
        CommonParams _CoP = new CommonParams();
        StringBuilder _Log = new StringBuilder();

        /// <summary>
        /// 同期的に処理を実行します。
        /// </summary>
        public int Execute(string InImage, string OutImage, string TempFolder, ref int JobID)
        {
            // Passes the current _InP contents to the engine, so every input setting must be in
            // place before this call. The engine's return code comes back unchanged.
            return _SDSS.Execute(InImage, OutImage, TempFolder, _InP, ref JobID);
        }
        /// <summary>
        /// バックグラウンドで処理を実行させます。
        /// </summary>
        public int Add(string InImage, int JobID)
        {
            // Add, Fin and Cancel forward the job ID to the engine and return its result code
            // unchanged; none of them reads or changes _InP.
            return _SDSS.Add(InImage, JobID);
        }
        /// <summary>
        /// 指定した処理を終了させます。
        /// </summary>
        public int Fin(int JobID)
        {
            return _SDSS.Fin(JobID);
        }
        /// <summary>
        /// 指定した処理を中止させます。
        /// </summary>
        public int Cancel(int JobID)
        {
            return _SDSS.Cancel(JobID);
        }
        /// <summary>
        /// 進捗イベントハンドラ
        /// </summary>
        public void DSS_ProgressEvent(object sender, SoftDSSEventArgs e)
        {
            // Goes through the State setter but writes _Error directly. Both only store the value,
            // so either path has the same effect.
            State = e.Status;
            _Error = e.ErrorCode;
        }

    }

}
