/*
 * Defines the settings objects and notification types exchanged with the DSS processing core. Five
 * parameter classes, CommonParams, MarkerParams, SbcParams, CaptureDeviceInfo and InputParams,
 * share one pattern: the parameterless constructor sets defaults, while the copy constructor and
 * op_Assign both call a protected copyMember that overwrites every field. InputParams holds one
 * SbcParams, one CaptureDeviceInfo and one MarkerParams, and copying an InputParams shares those
 * nested objects instead of cloning them. SoftDSSEventArgs carries a read-only snapshot of a job's
 * progress, and SoftDSSException adds an integer error code to ApplicationException.
 */
using System;

namespace Sharp
{
	namespace JALMETRA
	{
		namespace SoftDSS
		{
			// 共通詳細パラメータクラス
			public class CommonParams
			{
				/// <summary>
				/// Duplicates params by copying every field through copyMember. No defaults are
				/// applied first, and a null argument throws NullReferenceException on the first
				/// field access.
				/// </summary>
				public CommonParams(CommonParams @params)
				{
					// copy construct
					copyMember(@params);
				}
				/// <summary>
				/// Defaults are compression 25 (inside the 1-199 range noted on m_ucModeCicComp),
				/// crop mode 2, zero oversize on each side, and edge threshold 20. The fit position
				/// is CenterCenter, and the highlight colour is red 0, green 0, blue 255, which is
				/// pure blue.
				/// </summary>
				public CommonParams()
				{
					m_ucModeCicComp				= 25;
					m_ucModeCropping			= 2;
					m_sValOverSizeUpCrop		= 0;
					m_sValOverSizeLeftCrop		= 0;
					m_sValOverSizeDownCrop		= 0;
					m_sValOverSizeRightCrop		= 0;
					m_ucValEdgeDetectionThreshold = 20;
					m_ucFitCropInPosition		= FitCropInPosition.CenterCenter;
					m_ucLevelSidMeaningIndicator = 4;
					m_ucLevelSettingMvBps			= 60;
					m_ucDensitySettingMvBps		= 50;
					m_ucValSidTxtColorRed		= 0;
					m_ucValSidTxtColorGreen		= 0;
					m_ucValSidTxtColorBlue		= 255;
					m_uiExtraCommonSign			= 0;
				}
				/// <summary>
				/// Overwrites every field from params and returns this same instance, so existing
				/// references keep seeing it. Passing the instance itself is harmless because each
				/// field is copied onto itself.
				/// </summary>
				public CommonParams op_Assign( CommonParams @params )
				{
					copyMember(@params);
					return this;
				}

				public byte ucModeCicComp
				{
					get { return m_ucModeCicComp; }
					set { m_ucModeCicComp = value; }
				}
				public byte ucModeCropping
				{
					get { return m_ucModeCropping; }
					set { m_ucModeCropping = value; }
				}
				/// <summary>
				/// The four oversize values are signed 16-bit pixel counts, so they accept -32768
				/// to 32767, including negative numbers. Nothing here checks the range beyond what
				/// the type allows.
				/// </summary>
				public short sValOverSizeUpCrop
				{
					get { return m_sValOverSizeUpCrop; }
					set { m_sValOverSizeUpCrop = value; }
				}
				public short sValOverSizeLeftCrop
				{
					get { return m_sValOverSizeLeftCrop; }
					set { m_sValOverSizeLeftCrop = value; }
				}
				public short sValOverSizeDownCrop
				{
					get { return m_sValOverSizeDownCrop; }
					set { m_sValOverSizeDownCrop = value; }
				}
				public short sValOverSizeRightCrop
				{
					get { return m_sValOverSizeRightCrop; }
					set { m_sValOverSizeRightCrop = value; }
				}
				public byte ucValEdgeDetectionThreshold
				{
					get { return m_ucValEdgeDetectionThreshold; }
					set { m_ucValEdgeDetectionThreshold = value; }
				}
				public FitCropInPosition ucFitCropInPosition
				{
					get { return m_ucFitCropInPosition; }
					set { m_ucFitCropInPosition = value; }
				}
				public byte ucLevelSidMeaningIndicator
				{
					get { return m_ucLevelSidMeaningIndicator; }
					set { m_ucLevelSidMeaningIndicator = value; }
				}
				public byte ucLevelSettingMvBps
				{
					get { return m_ucLevelSettingMvBps; }
					set { m_ucLevelSettingMvBps = value; }
				}
				public byte ucDensitySettingMvBps
				{
					get { return m_ucDensitySettingMvBps; }
					set { m_ucDensitySettingMvBps = value; }
				}
				public byte ucValSidTxtColorRed
				{
					get { return m_ucValSidTxtColorRed; }
					set { m_ucValSidTxtColorRed = value; }
				}
				public byte ucValSidTxtColorGreen
				{
					get { return m_ucValSidTxtColorGreen; }
					set { m_ucValSidTxtColorGreen = value; }
				}
				public byte ucValSidTxtColorBlue
				{
					get { return m_ucValSidTxtColorBlue; }
					set { m_ucValSidTxtColorBlue = value; }
				}
				public uint uiExtraCommonSign
				{
					get { return m_uiExtraCommonSign; }
					set { m_uiExtraCommonSign = value; }
				}

				/// <summary>
				/// Every field is a number or an enum, so after this copy the two objects share no
				/// state. A field added to the class must also be added here, or copies and
				/// op_Assign will leave it at its own value.
				/// </summary>
				protected void copyMember(CommonParams @params)
				{
					m_ucModeCicComp = @params.m_ucModeCicComp;
					m_ucModeCropping = @params.m_ucModeCropping;
					m_sValOverSizeUpCrop = @params.m_sValOverSizeUpCrop;
					m_sValOverSizeLeftCrop = @params.m_sValOverSizeLeftCrop;
					m_sValOverSizeDownCrop = @params.m_sValOverSizeDownCrop;
					m_sValOverSizeRightCrop = @params.m_sValOverSizeRightCrop;
					m_ucValEdgeDetectionThreshold = @params.m_ucValEdgeDetectionThreshold;
					m_ucFitCropInPosition = @params.m_ucFitCropInPosition;
					m_ucLevelSidMeaningIndicator = @params.m_ucLevelSidMeaningIndicator;
					m_ucLevelSettingMvBps = @params.m_ucLevelSettingMvBps;
					m_ucDensitySettingMvBps = @params.m_ucDensitySettingMvBps;
					m_ucValSidTxtColorRed = @params.m_ucValSidTxtColorRed;
					m_ucValSidTxtColorGreen = @params.m_ucValSidTxtColorGreen;
					m_ucValSidTxtColorBlue = @params.m_ucValSidTxtColorBlue;
					m_uiExtraCommonSign = @params.m_uiExtraCommonSign;
				}

				// 詳細設定（－１の設定はDSSの使用ＤＬＬの設定を使用することを意味する）
				private byte		m_ucModeCicComp;  				// ＣＩＣ圧縮モード（値は圧縮率を表す（１－１９９））
				private byte		m_ucModeCropping;					// クロップ自動検出 モード
				private short		m_sValOverSizeUpCrop;				// 上部ＯｖｅｒＳｉｚｅ調整値（単位pixel）
				private short		m_sValOverSizeLeftCrop;   			// 左部ＯｖｅｒＳｉｚｅ調整値（単位pixel）
				private short		m_sValOverSizeDownCrop;   			// 下部ＯｖｅｒＳｉｚｅ調整値（単位pixel）
				private short		m_sValOverSizeRightCrop;			// 右部ＯｖｅｒＳｉｚｅ調整値（単位pixel）
				private byte		m_ucValEdgeDetectionThreshold;		// エッジ検出しきい値
				private FitCropInPosition m_ucFitCropInPosition;				// フィット画像配置位置
				private byte		m_ucLevelSidMeaningIndicator; 		// 意味認識圧縮を行うかの指定（文字率指定）（単位ポイント）
				private byte		m_ucLevelSettingMvBps;				// ロスレススムージング領域設定（ＬＥＶＥＬ値）
				private byte		m_ucDensitySettingMvBps;				// ロスレススムージング領域設定（ＤＥＮＳＩＴＹ値）

				private byte		m_ucValSidTxtColorRed;				// 文字認識圧縮のハイライト文字色指定(赤成分値 0－255)
				private byte		m_ucValSidTxtColorGreen;				// 文字認識圧縮のハイライト文字色指定(緑成分値 0－255)
				private byte		m_ucValSidTxtColorBlue;				// 文字認識圧縮のハイライト文字色指定(青成分値 0－255)
				private uint		m_uiExtraCommonSign;				// 共通拡張設定（共通モード、共通の細部設定など）
			}

			// ソフトＤＳＳの場合
			public class SoftDSSEventArgs : EventArgs
			{
				/// <summary>
				/// Stores the arguments as given. Only totalMarkerNumberOut is converted, from int
				/// to uint, and in the default unchecked context a negative value wraps, so -1
				/// becomes 4294967295.
				/// </summary>
				public SoftDSSEventArgs(int JobHandlerID, 
					CoreStatus status, uint TotalPageNumber,
					uint CurrentPageNumber, uint Progress,
					int ErrorCode, PageAttributeCode attribute,
					OrientationCode orientation, int SkewAngle,
					int totalMarkerNumberOut)
				{
					m_JobHandlerID = JobHandlerID;
					m_Status = status;
					m_TotalPageNumber = TotalPageNumber;
					m_CurrentPageNumber = CurrentPageNumber;
					m_Progress = Progress;
					m_ErrorCode = ErrorCode;
					m_PageAttribute = attribute;
					m_Orientation = orientation;
					m_SkewAngle = SkewAngle;
					m_TotalMarkerNumberOut = (uint)totalMarkerNumberOut;
				}
				/// <summary>
				/// Every property of this class has only a getter, so a handler cannot change the
				/// values that another handler of the same event will read.
				/// </summary>
				public int jobHandler
				{
					get { return m_JobHandlerID; }
				}
				public CoreStatus Status
				{
					get { return m_Status; }
				}
				public uint TotalPageNumber
				{
					get { return m_TotalPageNumber; }
				}
				public uint CurrentPageNumber
				{
					get { return m_CurrentPageNumber; }
				}
				public uint Progress
				{
					get { return m_Progress; }
				}
				public int ErrorCode
				{
					get { return m_ErrorCode; }
				}
				public PageAttributeCode PageAttribute
				{
					get { return m_PageAttribute; }
				}
				public OrientationCode Orientation
				{
					get { return m_Orientation; }
				}
				public int SkewAngle
				{
					get { return m_SkewAngle; }
				}
				public uint TotalMarkerNumberOut
				{
					get { return m_TotalMarkerNumberOut; }
				}

				private int m_JobHandlerID;				/* ジョブハンドラの識別・管理に使用できるＩＤ */
				private CoreStatus m_Status;			/* 現在の実行状態 */
				private uint m_TotalPageNumber;		/* 対象文書の総ページ数 */
				private uint m_CurrentPageNumber;	/* 現在処理対象のページ */
				private uint m_Progress;		/* 現在の進捗バーの値 */
				private int m_ErrorCode;				/* エラーが発生している場合のエラーコード */
				private PageAttributeCode m_PageAttribute;	/* 読み取り中の文書ページ属性 */
				private OrientationCode m_Orientation;	/* ページ回転方向 */
				private int m_SkewAngle;				/* 傾き角度(degree) */
				private uint m_TotalMarkerNumberOut;	/* エリア検出数 */
			}

			/// <summary>
			/// Only the (message, errCode) constructor sets ErrCode. The other three leave it at 0,
			/// so a zero code cannot be told apart from no code given.
			/// </summary>
			public class SoftDSSException : ApplicationException
			{
				public SoftDSSException(string message, int errCode) : base(message) { m_ErrCode = errCode; }
				public SoftDSSException(string message, Exception innerException) : base(message, innerException) {}
				public SoftDSSException(string message) : base(message) {}
				public SoftDSSException() {}

				public int ErrCode
				{
					get { return m_ErrCode; }
				}

				private int m_ErrCode;
			}

			// エリア付加編集モード指定
			public class MarkerParams
			{
				/// <summary>
				/// Duplicates params field by field through copyMember. A null argument throws
				/// NullReferenceException.
				/// </summary>
				public MarkerParams(MarkerParams @params)
				{
					// copy construct
					copyMember(@params);
				}
				/// <summary>
				/// Defaults are the Area_Line shape, MarkerColor.All, cropping off, no removal
				/// target, marker layer output off, white fill, and a maximum area count of 0.
				/// </summary>
				public MarkerParams()
				{
					m_Shape = MarkerShape.Area_Line;
					m_Color = MarkerColor.All;
					m_CropMode = MarkerCropMode.Off;
					m_RemoveTarget = MarkerRemoveTarget.None;
					m_OutputMarkerLayer = MarkerOutputMarkerLayer.Off;
					m_FillColor = MarkerFillColor.White;
					m_MaximumMarkerAreaNumber = 0;
				}

				/// <summary>
				/// Overwrites all seven fields from params and returns this instance.
				/// </summary>
				public MarkerParams op_Assign( MarkerParams @params )
				{
					copyMember(@params);
					return this;
				}

				public MarkerShape Shape
				{
					get { return m_Shape; }
					set { m_Shape = value; }
				}
				public MarkerColor Color
				{
					get { return m_Color; }
					set { m_Color = value; }
				}
				public MarkerCropMode CropMode
				{
					get { return m_CropMode; }
					set { m_CropMode = value; }
				}
				public MarkerRemoveTarget RemoveTarget
				{
					get { return m_RemoveTarget; }
					set { m_RemoveTarget = value; }
				}
				public MarkerOutputMarkerLayer OutputMarkerLayer
				{
					get { return m_OutputMarkerLayer; }
					set { m_OutputMarkerLayer = value; }
				}
				public MarkerFillColor FillColor
				{
					get { return m_FillColor; }
					set { m_FillColor = value; }
				}
				public uint MaximumMarkerAreaNumber
				{
					get { return m_MaximumMarkerAreaNumber; }
					set { m_MaximumMarkerAreaNumber = value; }
				}

				/// <summary>
				/// All seven fields are enums or a uint, so the copy shares no state with params.
				/// </summary>
				protected void copyMember(MarkerParams @params)
				{
					m_Shape = @params.m_Shape;
					m_Color = @params.m_Color;
					m_CropMode = @params.m_CropMode;
					m_RemoveTarget = @params.m_RemoveTarget;
					m_OutputMarkerLayer = @params.m_OutputMarkerLayer;
					m_FillColor = @params.m_FillColor;
					m_MaximumMarkerAreaNumber = @params.m_MaximumMarkerAreaNumber;
				}

				private MarkerShape m_Shape;
				private MarkerColor m_Color;
				private MarkerCropMode m_CropMode;
				private MarkerRemoveTarget m_RemoveTarget;
				private MarkerOutputMarkerLayer m_OutputMarkerLayer;
				private MarkerFillColor m_FillColor;
				private uint m_MaximumMarkerAreaNumber;
			}

			// 編集パラメータ
			public class SbcParams
			{
				public SbcParams(SbcParams @params)
				{
					// copy construct
					copyMember(@params);
				}
				/// <summary>
				/// Defaults are Middle quality, Auto output colour, Standard target and Auto ROI
				/// position, with all eight coordinates at 0 and text noise enhancement set to
				/// Skip.
				/// </summary>
				public SbcParams()
				{
					m_HQLevel = SbCHQLevel.Middle;
					m_OutColor = SbCOutColor.Auto;
					m_Target = SbCTarget.Standard;
					m_ROIPosition = SbCROIPosition.Auto;
					// The eight ints form four X/Y pairs, TL, TR, BR and BL, each set on its own.
					// Nothing here checks them against each other or against ROIPosition.
					m_iROITL_X = 0;
					m_iROITL_Y = 0;
					m_iROITR_X = 0;
					m_iROITR_Y = 0;
					m_iROIBR_X = 0;
					m_iROIBR_Y = 0;
					m_iROIBL_X = 0;
					m_iROIBL_Y = 0;
					m_iOverSizeCropRatio = 0;
					m_TextNoiseEnhancement = SbCTextNoiseEnhancement.Skip;
				}

				/// <summary>
				/// Overwrites all fourteen fields from params and returns this instance.
				/// </summary>
				public SbcParams op_Assign( SbcParams @params )
				{
					copyMember(@params);
					return this;
				}

				public SbCHQLevel HQLevel
				{
					get { return m_HQLevel; }
					set { m_HQLevel = value; }
				}
				public SbCOutColor OutColor
				{
					get { return m_OutColor; }
					set { m_OutColor = value; }
				}
				public SbCTarget Target
				{
					get { return m_Target; }
					set { m_Target = value; }
				}
				public SbCROIPosition ROIPosition
				{
					get { return m_ROIPosition; }
					set { m_ROIPosition = value; }
				}
				public int iROITL_X
				{
					get { return m_iROITL_X; }
					set { m_iROITL_X = value; }
				}
				public int iROITL_Y
				{
					get { return m_iROITL_Y; }
					set { m_iROITL_Y = value; }
				}
				public int iROITR_X
				{
					get { return m_iROITR_X; }
					set { m_iROITR_X = value; }
				}
				public int iROITR_Y
				{
					get { return m_iROITR_Y; }
					set { m_iROITR_Y = value; }
				}
				public int iROIBR_X
				{
					get { return m_iROIBR_X; }
					set { m_iROIBR_X = value; }
				}
				public int iROIBR_Y
				{
					get { return m_iROIBR_Y; }
					set { m_iROIBR_Y = value; }
				}
				public int iROIBL_X
				{
					get { return m_iROIBL_X; }
					set { m_iROIBL_X = value; }
				}
				public int iROIBL_Y
				{
					get { return m_iROIBL_Y; }
					set { m_iROIBL_Y = value; }
				}
				public int iOverSizeCropRatio
				{
					get { return m_iOverSizeCropRatio; }
					set { m_iOverSizeCropRatio = value; }
				}
				public SbCTextNoiseEnhancement TextNoiseEnhancement
				{
					get { return m_TextNoiseEnhancement; }
					set { m_TextNoiseEnhancement = value; }
				}

				/// <summary>
				/// Copies all fourteen fields. Each is an enum or an int, so the result is
				/// independent of params.
				/// </summary>
				protected void copyMember(SbcParams @params)
				{
					m_HQLevel = @params.m_HQLevel;
					m_OutColor = @params.m_OutColor;
					m_Target = @params.m_Target;
					m_ROIPosition = @params.m_ROIPosition;
					m_iROITL_X = @params.m_iROITL_X;
					m_iROITL_Y = @params.m_iROITL_Y;
					m_iROITR_X = @params.m_iROITR_X;
					m_iROITR_Y = @params.m_iROITR_Y;
					m_iROIBR_X = @params.m_iROIBR_X;
					m_iROIBR_Y = @params.m_iROIBR_Y;
					m_iROIBL_X = @params.m_iROIBL_X;
					m_iROIBL_Y = @params.m_iROIBL_Y;
					m_iOverSizeCropRatio = @params.m_iOverSizeCropRatio;
					m_TextNoiseEnhancement = @params.m_TextNoiseEnhancement;
				}

				private SbCHQLevel m_HQLevel;				/* 画像クオリティレベル */
				private SbCOutColor m_OutColor;
				private SbCTarget m_Target;				// データ作成先（CIC/MV）
				private SbCROIPosition m_ROIPosition;		// ROI指定（Auto/マニュアル）
				private int m_iROITL_X;
				private int m_iROITL_Y;
				private int m_iROITR_X;
				private int m_iROITR_Y;
				private int m_iROIBR_X;
				private int m_iROIBR_Y;
				private int m_iROIBL_X;
				private int m_iROIBL_Y;
				private int m_iOverSizeCropRatio;
				private SbCTextNoiseEnhancement m_TextNoiseEnhancement;
			}

			// 装置情報
			public class CaptureDeviceInfo
			{
				/// <summary>
				/// Copies the three strings from params. A null argument throws
				/// NullReferenceException.
				/// </summary>
				public CaptureDeviceInfo(CaptureDeviceInfo @params)
				{
					// copy construct
					copyMember(@params);
				}
				/// <summary>
				/// All three strings start empty, so a new instance never returns null from its
				/// getters.
				/// </summary>
				public CaptureDeviceInfo()
				{
					string strInit = "";
					m_strModel = strInit;
					m_strVersion = strInit;
					m_strBuildID = strInit;
				}

				public CaptureDeviceInfo op_Assign( CaptureDeviceInfo @params )
				{
					copyMember(@params);
					return this;
				}

				public string Model
				{
					get
					{
						return m_strModel;
					}
					set
					{
						// A null assignment is ignored and the previous value stays; on a new
						// object Model remains empty.
						if (value != null)
						{
							m_strModel = value;
						}
					}
				}
				public string Version
				{
					get
					{
						return m_strVersion;
					}
					set
					{
						if (value != null)
						{
							m_strVersion = value;
						}
					}
				}
				public string BuildID
				{
					get
					{
						return m_strBuildID;
					}
					set
					{
						if (value != null)
						{
							m_strBuildID = value;
						}
					}
				}

				/// <summary>
				/// Strings are immutable, so sharing these references has the same effect as
				/// copying the text.
				/// </summary>
				protected void copyMember(CaptureDeviceInfo @params)
				{
					m_strModel = @params.m_strModel;
					m_strVersion = @params.m_strVersion;
					m_strBuildID = @params.m_strBuildID;
				}

				private string m_strModel;		// 装置モデル名
				private string m_strVersion;	// バージョン
				private string m_strBuildID;	// ビルドID
			}


			// インプットパラメータクラス
			public class InputParams
			{
				/// <summary>
				/// Built through copyMember, so the new object shares its Sbc, DeviceInfo and
				/// Marker instances with params.
				/// </summary>
				public InputParams(InputParams @params)
				{
					// copy construct
					copyMember(@params);
				}
				/// <summary>
				/// Each default instance creates its own SbcParams, CaptureDeviceInfo and
				/// MarkerParams, so two freshly built InputParams never share nested objects. Other
				/// defaults are OCR_Orientation_Skew, HighCompression, translation, BPS, SbC and
				/// marker functions off, Auto ACS mode, Rotation_Up, skew 0, uiModePdf 1 and
				/// priority 4.
				/// </summary>
				public InputParams()
				{
					m_modeFunc				= FunctionMode.OCR_Orientation_Skew;
					m_ucModeCicFunc		= CompressionMode.HighCompression;
					m_ucModeSidFunc		= TranslationMode.Translation_OFF;
					m_ucModeMvFunc			= BPSMode.BPS_OFF;
					m_ucModeIq				= ACSMode.Auto;
					m_ucPaperSizeFitCrop	= 0;
					m_uiModePdf			= 1;
					m_strEmbInfoStrings		= "";
					m_uiExtraInputSign		= 0;
					m_uiJobPriority				= 4;
					m_ucModeSbCFunc			= ModeSbCFunc.SbC_Off;
					m_ucRotation				= Rotation.Rotation_Up;
					m_sSkewAngleIn				= 0;
					m_SbcParams				= new SbcParams();
					m_CaptureDeviceInfo	= new CaptureDeviceInfo();
					m_ucModeMarkerFunc    = ModeMarkerFunc.Off;
					m_MarkerParams         = new MarkerParams();
				}

				/// <summary>
				/// Overwrites every field from params, including the three nested references, and
				/// returns this. See copyMember for the sharing this causes.
				/// </summary>
				public InputParams op_Assign( InputParams @params )
				{
					copyMember(@params);
					return this;
				}

				public FunctionMode modeFunc
				{
					get { return m_modeFunc; }
					set { m_modeFunc = value; }
				}
				public CompressionMode ucModeCicFunc
				{
					get { return m_ucModeCicFunc; }
					set { m_ucModeCicFunc = value; }
				}
				public TranslationMode ucModeSidFunc
				{
					get { return m_ucModeSidFunc; }
					set { m_ucModeSidFunc = value; }
				}
				public BPSMode ucModeMvFunc
				{
					get { return m_ucModeMvFunc; }
					set { m_ucModeMvFunc = value; }
				}
				public ACSMode ucModeIq
				{
					get { return m_ucModeIq; }
					set { m_ucModeIq = value; }
				}
				public byte ucPaperSizeFitCrop
				{
					get { return m_ucPaperSizeFitCrop; }
					set { m_ucPaperSizeFitCrop = value; }
				}
				public uint uiModePdf
				{
					get { return m_uiModePdf; }
					set { m_uiModePdf = value; }
				}
				public string EmbInfoStrings
				{
					get { return m_strEmbInfoStrings; }
					set { m_strEmbInfoStrings = value; }
				}
				public uint uiExtraInputSign
				{
					get { return m_uiExtraInputSign; }
					set { m_uiExtraInputSign = value; }
				}
				public uint uiJobPriority
				{
					get { return m_uiJobPriority; }
					set { m_uiJobPriority = value; }
				}
				public ModeSbCFunc ucModeSbCFunc
				{
					get { return m_ucModeSbCFunc; }
					set { m_ucModeSbCFunc = value; }
				}
				public Rotation ucRotation
				{
					get { return m_ucRotation; }
					set { m_ucRotation = value; }
				}
				public short sSkewAngleIn
				{
					get { return m_sSkewAngleIn; }
					set { m_sSkewAngleIn = value; }
				}
				/// <summary>
				/// The setter stores the reference it is given, without copying it and without a
				/// null check, so later changes to the passed object show through this property.
				/// </summary>
				public SbcParams Sbc
				{
					get { return m_SbcParams; }
					set { m_SbcParams = value; }
				}
				public CaptureDeviceInfo DeviceInfo
				{
					get { return m_CaptureDeviceInfo; }
					set { m_CaptureDeviceInfo = value; }
				}
				public ModeMarkerFunc ucModeMarkerFunc
				{
					get { return m_ucModeMarkerFunc; }
					set { m_ucModeMarkerFunc = value; }
				}
				public MarkerParams Marker
				{
					get { return m_MarkerParams; }
					set { m_MarkerParams = value; }
				}

				/// <summary>
				/// Number, enum and string fields are copied by value, but m_SbcParams,
				/// m_CaptureDeviceInfo and m_MarkerParams are copied by reference. For example,
				/// after a.op_Assign(b), setting a.Sbc.HQLevel also changes b.Sbc.HQLevel.
				/// Independent nested objects need an explicit copy, such as a.Sbc = new
				/// SbcParams(b.Sbc).
				/// </summary>
				protected void copyMember(InputParams @params)
				{
					m_modeFunc = @params.m_modeFunc;
					m_ucModeCicFunc = @params.m_ucModeCicFunc;
					m_ucModeSidFunc = @params.m_ucModeSidFunc;
					m_ucModeMvFunc = @params.m_ucModeMvFunc;
					m_ucModeIq = @params.m_ucModeIq;
					m_ucPaperSizeFitCrop = @params.m_ucPaperSizeFitCrop;
					m_uiModePdf = @params.m_uiModePdf;
					m_strEmbInfoStrings = @params.m_strEmbInfoStrings;
					m_uiExtraInputSign = @params.m_uiExtraInputSign;
					m_uiJobPriority = @params.m_uiJobPriority;
					m_ucModeSbCFunc = @params.m_ucModeSbCFunc;
					m_ucRotation = @params.m_ucRotation;
					m_sSkewAngleIn = @params.m_sSkewAngleIn;
					m_SbcParams = @params.m_SbcParams;
					m_CaptureDeviceInfo = @params.m_CaptureDeviceInfo;
					m_ucModeMarkerFunc = @params.m_ucModeMarkerFunc;
					m_MarkerParams = @params.m_MarkerParams;
				}

				// 文書処理ファンクションフラグ
				private FunctionMode m_modeFunc;
				// 圧縮モード設定
				private CompressionMode m_ucModeCicFunc;  		// ＣＩＣ圧縮モード
				// クロスメディア設定
				private TranslationMode m_ucModeSidFunc;		// SID合成モード
				private BPSMode m_ucModeMvFunc;					// MV合成モード
				// 画質モード設定
				private ACSMode m_ucModeIq;					// 画像クオリティモード
				// フィットクロップ
				private byte m_ucPaperSizeFitCrop;	// フィットクロップ自動検出用紙サイズ
				// PDFファイル作成設定
				private uint m_uiModePdf;			// ページフロンガイド出力有効モード
				// データベース関連
				private string m_strEmbInfoStrings;		// データベース情報
				// 共通拡張設定
				private uint m_uiExtraInputSign;	// 共通拡張設定（共通モード、共通の細部設定など）
				// ジョブ処理
				private uint m_uiJobPriority;				// ジョブ優先度指定
				// 自動文字認識圧縮／マークリーダー
				private ModeSbCFunc m_ucModeSbCFunc;	// 自動文字認識圧縮／編集エンジン
				private Rotation m_ucRotation;			// 入力画像の回転指定
				private short    m_sSkewAngleIn;		// 入力画像の傾き角度指定
				private SbcParams m_SbcParams;			// 編集パラメータ
				// ハードウェアの情報
				private CaptureDeviceInfo m_CaptureDeviceInfo;		// ハードウェアの情報
				private ModeMarkerFunc m_ucModeMarkerFunc;	// エリア付加編集モード
				private MarkerParams m_MarkerParams;	// エリア付加編集
			}
		}
	}
}
