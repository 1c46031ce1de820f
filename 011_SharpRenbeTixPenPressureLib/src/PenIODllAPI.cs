/*
 * Wraps a native pen-input library through P/Invoke. The nested structs copy its C layouts, using
 * sequential 8-byte packing, or overlapping explicit offsets for the two dongle parameter unions.
 * The constants name its function numbers, result codes, parameter numbers and modes, and the
 * private extern declarations bind its Cdecl entry points. Public static wrappers turn WPF windows
 * into native handles and copy results out of pinned arrays or unmanaged buffers into managed
 * structs. Where that suits callers, they also turn the native success code into a boolean.
 * Initialization and finalization are separate calls, and both pass connect type 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Sharp.RenbeTix.PenPressureLib
{
    /// <summary>
    /// Every member is static and no instance state exists, so callers use the wrappers without
    /// creating the class, and each wrapper goes straight to the native library.
    /// </summary>
    public class PenIODllAPI
    {
        #region import
        #region 構造体の宣言
        //-------------------------------------------------
        //構造体の宣言
        //-------------------------------------------------
        //window構造体
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct HWND
        {
            /// <summary>
            /// A single 32-bit field, so this struct marshals as four bytes inside TD_MSG_ID_INFO,
            /// whereas the window-registration imports take their handles as IntPtr.
            /// </summary>
            private Int32 unused;
        }

        //タッチウィンドウ用構造体
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TD_MSG_ID_INFO
        {
            /// <summary>
            /// Both fields are private and nothing in the class assigns them, so a TD_MSG_ID_INFO
            /// created in C# keeps its default zero contents, which is what PenIODllInitialize
            /// passes.
            /// </summary>
            private HWND hAppWnd;// :アプリケーションウインドウハンドル
            private UInt32 MsgID;// :送信メッセージID

        }

        //加速度センサ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct ACCEL_DATA_ST
        {
            /// <summary>
            /// Signed bytes, so each axis reads back in the range -128 to 127.
            /// </summary>
            public SByte AccelX;
            public SByte AccelY;
            public SByte AccelZ;
        };

        //アクセサリ機能用パラメータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct ADC_PARAM_ST
        {
            /// <summary>
            /// In sequential layout the Int16 sits at offset 0 and the SByte at offset 2, and the
            /// struct pads to 4 bytes; Pack=8 never raises alignment above a field's own size, so
            /// the widest field (2 bytes) decides it.
            /// </summary>
            public Int16 PressADCPeriod;    // 筆圧値測定周期(1～10ms,初期5ms,1bit=1ms)
            public SByte AverageNumver;    // 筆圧平滑化データ数(1～16)
        };


        //アプリケーションデータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct APP_DATA_ST
        {
            /// <summary>
            /// ByValArray with SizeConst 8 marshals the array inline as exactly eight bytes rather
            /// than as a pointer, so the struct is eight bytes long.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] AppData;						// アプリケーションデータ
        }


        //Dongle-ID
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct DONGLE_ID_ST
        {
            /// <summary>
            /// Four bytes held as one Int32, one byte for each of the four characters the note
            /// mentions.
            /// </summary>
            public Int32 DongleID;// Dongle-ID(4字符組み合わせ)
        };

        //Dongle通信エラー
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct DONGLE_PACKET_ERROR_ST
        {
            /// <summary>
            /// The Int64 pen ID comes first and the two Int32 counts sit at offsets 8 and 12, so
            /// the sequential layout is 16 bytes with no padding; these fields are private and only
            /// fill through marshaling.
            /// </summary>
            PEN_ID_ST			pen_id_st;						// ペンID
            Int32					NormalNum;						// 正常パケット数
            Int32					ErrorNum;						// エラーパケット数

        };


        //Dongleバインド情報の取得
        [StructLayout(LayoutKind.Explicit)]
        public struct DONGLE_PARAM1_ST
        {
            /// <summary>
            /// All three fields start at offset 0, so they overlap like a C union: the struct is
            /// four bytes wide, and the channel and change-period bytes both alias the first byte
            /// of the dongle ID.
            /// </summary>
            [FieldOffset(0)]
            DONGLE_ID_ST		dongle_id_st;					// dongle id
            [FieldOffset(0)]
            Byte						dongle_ch;						// dongle ch
            [FieldOffset(0)]
            Byte						pen_change_period;				// ペン交替周期
        }

        /// <summary>
        /// The MAC address and the error report both start at offset 0, union-style, so only one of
        /// them describes the bytes at a time.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DONGLE_PARAM2_ST
        {
            [FieldOffset(0)]
            MAC_ADDRESS_ST		mac_address_st;					// MACアドレス
            [FieldOffset(0)]
            DONGLE_REPORT_ST		dongle_report_st;				// dongle通信エラー
        }


        //Dongle通信エラー
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct DONGLE_REPORT_ST
        {
            /// <summary>
            /// ErrorNum counts the entries reached through the pointer that follows; in a 64-bit
            /// process the pointer lands at offset 8 after four bytes of padding, and at offset 4
            /// in a 32-bit process.
            /// </summary>
            UInt32					ErrorNum;						// 下記配列個数
            unsafe private DONGLE_PACKET_ERROR_ST* pDongle_packet_error_st;// 下記配列
        };

        //アクセサリ機能用パラメータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct GSENSER_SEND_ST
        {
            public SByte GSenserSend;	// G SENRSER(0:消し,1:表示)
        };


        //アクセサリ機能用パラメータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct LEVEL_SEND_ST
        {
            public SByte Level_Send;		// 通信筆圧値
        };

        //MACアドレス
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct MAC_ADDRESS_ST
        {
            /// <summary>
            /// Marshals inline as eight bytes, the same width as the application data block.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] MacAddress;	// MACアドレス(数字とアルファベットの組)
        };


        //動作モード機能用パラメータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct MODE_ST
        {
            /// <summary>
            /// Mode values line up with the MODE_* constants below (0 to 3); one pad byte follows
            /// Mode so that ThresholdON starts at offset 2, giving a 4-byte struct.
            /// </summary>
            public SByte Mode;					// 0:Standard,1:Pen only,2:Finger,3:PenDigitizer
            public Int16 ThresholdON;			// Threshold設定
        };

        //動き検出データ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct MOTION_DATA_ST
        {
            /// <summary>
            /// Each byte packs a detection count in bits 0-5, so value &amp; 0x3F gives the count
            /// from 0 to 63; for example 0x45 reads as 5.
            /// </summary>
            public Byte Forward;				// Forward Flip(Bit 0-5 : Number of detected)
            public Byte Back;					// Back Flip(Bit 0-5 : Number of detected)
            public Byte Up;						// Up Flip(Bit 0-5 : Number of detected)
            public Byte Down;					// Down Flip(Bit 0-5 : Number of detected)
            public Byte Left;					// Left Flip(Bit 0-5 : Number of detected)
            public Byte Right;					// Right Flip(Bit 0-5 : Number of detected)
            public Byte Swing;					// Swing/Circle(Bit 0-5 : Number of detected)
            public Byte DoubeTap;				// Double tap(Bit 0-5 : Number of detected)
        };


        //動作検出機能用パラメータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct MOTION_PARAM_ST
        {
            /// <summary>
            /// These are SByte, so a raw byte of 0x80 or above reads back negative; cast to byte
            /// before masking bit fields such as the ones the notes describe.
            /// </summary>
            public SByte MotionMode;				// 動作モード(Bit0⇒b00:Disable,b01:Request,b10:Auto report,b11:Memory)
            public SByte ThresholdGSenser;			// 動作検出閾値
            public SByte ChangeGSenser;			// Forward/Back/Up/Down/Left/Right(Bit0-2=Forward, Bit3-5=Back, Bit6-7=Up)
            public SByte CircleGSenser;			// Down/Left/Right/Swing/Circle(Bit0-2=Down, Bit3-5=Left, Bit6-7=Right)
            public SByte ThresholdGSenser2;		// 動作検出閾値2
        };
        //ペンデータ
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct PEN_DATA_ST
        {
            /// <summary>
            /// Counts in 100 µs steps, so 50 means 5 ms; as a UInt16 it holds at most 65535 steps,
            /// about 6.55 s.
            /// </summary>
            public UInt16 TimerCount;					//ペン座標取得時間(100us Steps,オーバー分送出なし)
            public UInt16 Thickness;					//ペン先：筆圧逐次値(0～4096)最新値、ペン尻：消しゴム入力値(0～16383)
            public PEN_SW_DATA_ST sw_data_st;			//スイッチ状態				
            public ACCEL_DATA_ST accel_data_st;	    //加速度センサ出力(ジャイロ非搭載Pen時のみ絶対加速度出力)
            /// <summary>
            /// Sequential layout puts the switch byte at offset 4, the three acceleration bytes at
            /// 5-7 and this flag at 8, and the 2-byte alignment of the UInt16 fields pads the
            /// struct to 10 bytes.
            /// </summary>
            public SByte accelFlg;							//加速度センサあり＝1、なし=-1
        };


        //Pen-ID
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct PEN_ID_ST
        {
            public Int64 PenID;
        }


        //各種機能に対するParameter設定
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct PEN_PARAM1_ST
        {
            /// <summary>
            /// The nested structs are marshaled inline one after another in this order, each
            /// aligned to its own widest field; TABLE_PARAM_ST brings two fixed-length arrays into
            /// the middle of the block.
            /// </summary>
            public MODE_ST mode_st;
            public TABLE_PARAM_ST table_param_st;
            public LEVEL_SEND_ST level_send_st;
            public STANDBY_PARAM_ST standby_param_st;
            public VOLTAGE_LOW_ST voltage_low_st;
            public ADC_PARAM_ST adc_param_st;
            public MOTION_PARAM_ST motion_param_st;
            public PEN_ID_ST pen_id_st;
        }

        //各種機能に対するParameter設定
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct PEN_PARAM2_ST
        {
            /// <summary>
            /// Marshals inline in this order: 8 application bytes, 4 switch bytes, the 4-byte
            /// dongle ID, 8 MAC bytes, then the sensor flag.
            /// </summary>
            public APP_DATA_ST app_data_st;
            public SW_CONFIG_ST sw_config_st;
            public DONGLE_ID_ST dongle_id_st;
            public MAC_ADDRESS_ST mac_address_st;
            public GSENSER_SEND_ST gsenser_send_st;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct PEN_SW_DATA_ST
        {
            public Byte DataSw;			// ペン筆圧/消しゴム：2(1ビット時)
        }

        //ペン未接触時LAN出力設定
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct STANDBY_PARAM_ST
        {
            public SByte StandbyGSenser;		// スタンバイ時加速度出力(0x00:加速度出力しない,0x01:加速度出力する)
            public SByte ThresholdGSenser;		// 加速度値変化の閾値(0～15)
            public SByte StandbySwich;			// 入力サンプリング切替(0x00:1/16,0x01:1/2)
        };


        //スイッチ設定
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct SW_CONFIG_ST
        {
            public Byte Sw1Config;						// SW1_Configuration(数字とアルファベットの組)
            public Byte Sw2Config;						// SW2_Configuration(数字とアルファベットの組)
            public Byte Sw3Config;						// SW3_Configuration(数字とアルファベットの組)
            public Byte Sw4Config;						// SW4_Configuration(数字とアルファベットの組)
        };


        //ペンテーブル設定
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TABLE_PARAM_ST
        {
            /// <summary>
            /// A byte of 0xFF does not fit in an SByte, so the fixed-width table number the note
            /// gives arrives here as -1.
            /// </summary>
            public SByte TableNumber;		// テーブル番号(0～15、0xFFで線幅を固定[3ST])
            /// <summary>
            /// SizeConst comes from PEN_SECTION_POINTS_MAX, so each array marshals inline as 8
            /// Int16 values (16 bytes); after the table number and one pad byte, the struct spans
            /// 34 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = PEN_SECTION_POINTS_MAX)]
            public Int16[] TablePress;				// ペン座標テーブル(最大8分割分の筆圧値)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = PEN_SECTION_POINTS_MAX)]
            public Int16[] TableThickness;				// ペン座標テーブル(最大8分割分の線幅値)
        };

        //動き情報(12バイト)
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TD_PENINF_MOTION
        {
            public Int16 Gsen_x;	// 方向３軸加速度値(X軸)
            public Int16 Gsen_y;	// 方向３軸加速度値(Y軸)
            public Int16 Gsen_z;	// 方向３軸加速度値(Z軸)
            public Int16 Gyro_x;	// 方向３軸角加速度値(X軸)
            public Int16 Gyro_y;	// 方向３軸角加速度値(Y軸)
            public Int16 Gyro_z;	// 方向３軸角加速度値(Z軸)
        }

        //スイッチ情報(4バイト)
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TD_PENINF_SW
        {
            public SByte Sw_1;	// ペンSW1信号 トグル
            public SByte Sw_2;	// ペンSW2信号 トグル
            public SByte Sw_3;	// ペンSW3信号 トグル
            public SByte Sw_4;	// ペンSW4信号 トグル
        }

        //ペン筆圧データ(20バイト)
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TD_PRES4_DATA
        {
            /// <summary>
            /// The offsets are 0-3 for the switches, 4-5 for pressure, 6 for mode, 7 for the
            /// standby flag and 8-19 for motion. That adds up to the 20 bytes the heading gives,
            /// with no padding, and GetMultiPenData sizes its output buffer from this layout.
            /// </summary>
            public TD_PENINF_SW PenSw4;				// ペンスイッチ
            public UInt16 PenPresLvl;					// Byte4:～5:筆圧値
            public SByte PenMod;					// 動作中のモードNo.
            public SByte Gsen_send;					// スタンバイ時加速度出力(0x00:加速度出力しない,0x01:加速度出力する)
            public TD_PENINF_MOTION acc;
        }


        //ペンID取得
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TD_REQ_PENID_INF
        {
            /// <summary>
            /// Bits 0-1 pick eraser (00) or pen 1 to 3 (01 to 11) as the note gives, so PenID &amp;
            /// 3 yields 0 for the eraser and 1 to 3 for the pen; a PenID of 0x6 gives 2.
            /// </summary>
            public UInt64 PenID;	// イレーサ(Bit0=0/線),ペンID(Bit0-1=00/イレーサ、01/ペン1、10/ペン2、11/ペン３)
            public Byte ConnectType;// 接続手段(0x00:Dongle,0x01:Bluetooth)
        }


        //表示座標・筆圧取得/アクセス範囲要求
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct TD_REQ_PENNUM_INF
        {
            /// <summary>
            /// GetMultiPenData fills this from native output; an Int32 followed by one byte
            /// marshals as 8 bytes, including three bytes of tail padding.
            /// </summary>
            public Int32 PenNUM;			// タッチID
            public Byte ConnectType;	// （0x00:Dongle,0x01:Bluetooth）
        }



        //電圧値異常通知閾値
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct VOLTAGE_LOW_ST
        {
            public Int16 VoltageLow;					// 単三一次電池(1～6000mV)
        }

        #endregion

        #region エラーコード

        //機能定数
        public const int DLL_GET_PENDATA = 0x00000001;
        /// <summary>
        /// Function numbers continue one step at a time from DLL_GET_PENDATA; none of the wrappers
        /// in this class takes or passes them.
        /// </summary>
        public const int DLL_GET_RSSI = 0x00000002;
        public const int DLL_GET_MOTIONDATA = 0x00000003;
        public const int DLL_GET_VOLTAGE = 0x00000004;
        public const int DLL_GET_PENSTATUS = 0x00000005;
        public const int DLL_SET_SELECT = 0x00000006;
        public const int DLL_GET_PENVERSION = 0x00000007;
        public const int DLL_GET_DONGLEVERSION = 0x00000008;
        public const int DLL_TIMERSTART = 0x00000009;
        public const int DLL_GET_PENPARAM = 0x0000000a;
        public const int DLL_SET_PENPARAM = 0x0000000b;
        public const int DLL_GET_DONGLEPARAM = 0x0000000c;
        public const int DLL_GET_PACKET_ERROR_REPORT = 0x0000000d;
        public const int DLL_SET_DONGLEPARAM = 0x0000000e;
        public const int DLL_GET_PAIRINGLIST = 0x0000000f;
        public const int DLL_DELETE_PAIRING = 0x00000010;
        public const int DLL_GET_KBDWAITTIME = 0x000000011;
        public const int DLL_SET_KBDWAITTIME = 0x000000012;
        //!ID-6000対応
        public const int DLL_SET_KBDMSGRCV_WINDOW = 0x00000013;
        public const int DLL_GET_EXPFUNC_BUTTON = 0x00000014;
        public const int DLL_GET_COMPORT = 0x00000015;
        public const int DLL_SET_COMPORT = 0x00000016;

        //! エラーコード

        public const int DLL_SUCCEEDED = 0x00000001;			// エラー無し(正常終了)
        /// <summary>
        /// Same value (1) as DLL_SUCCEEDED but typed uint, so it compares with the UInt32 results
        /// the wrappers return without a cast.
        /// </summary>
        public const uint NoError = DLL_SUCCEEDED;
        /// <summary>
        /// ResetEraserFlag and IsStrokeCanceled treat every result other than DLL_SUCCEEDED as
        /// failure, whether or not it is one of the codes listed here.
        /// </summary>
        public const int DLL_ERROR_PEN_ID = 0x0000000A;	// ペンIDミス
        public const int DLL_ERROR_DONGLE_ID = 0x0000000B;	// ドングルIDミス
        public const int DLL_ERROR_OUT_OF_RANGE = 0x0000000C;	// 設定値がパラメータ範囲外
        public const int DLL_ERROR_COM_TIMEOUT = 0x0000000F;	// 通信時間エラー
        public const int DLL_ERROR_COM_RETRYOVER = 0x00000010;// リトライ確認中にリトライアウト
        public const int DLL_ERROR_API_TIMEOUT = 0x00000015;	// API-DLL間通信時間エラー
        public const int DLL_ERROR_COM_SEND = 0x00000016;// 送信コマンドスレッド強制終了
        public const int DLL_ERROR_COM_WAIT = 0x00000017;// 受信レスポンスウエイト強制終了
        public const int DLL_ERROR_COM_UNKNOWN = 0x0000001e;	// その他の通信error
        public const int DLL_ERROR_PARAMETER = 0x00000028;		// 引数エラー
        public const int DLL_ERROR_SHERED_MEMORY = 0x00000029;	// 共有メモリ取得error
        public const int DLL_ERROR_COMMAND_BUSY = 0x0000002A;	// API-DLL間潤滑コマンド処理中
        public const int DLL_ERROR_MEMORY = 0x0000002B; //メモリ確保失敗
        /// <summary>
        /// GetInputMode and GetMultiPenData also return this code themselves when a managed call
        /// throws, so the code alone does not show whether the exception came from inside the
        /// library or from the managed side.
        /// </summary>
        public const int DLL_ERROR_EXCEPTION = 0x000003E7;		// DLL内処理で例外が発生
        #endregion

        #region 定数の宣言
        //-------------------------------------------------
        //定数の宣言
        //-------------------------------------------------

        // Parameter番号設定
        public const int NUM_MODE = 0x01; //モード
        public const int NUM_TABLE = 0x02; //ペン筆圧テーブル
        public const int NUM_LEVEL_SEND = 0x03; //有効筆圧値
        public const int NUM_STANDBY = 0x04; //スタンバイモード
        public const int NUM_VOLTAGE_LOW = 0x05; //低電圧通知閾値
        public const int NUM_ADC = 0x06; //アナログ出力機能
        public const int NUM_MOTION = 0x07; //動き検出機能
        public const int NUM_PEN_ID = 0x08; //ペンIDの設定
        public const int NUM_APP_DATA = 0x09; //アプリケーションデータ
        public const int NUM_SW_CONFIG = 0x0A; //SW情報設定
        public const int NUM_PEN_DONGLE_ID = 0x0B; //Dongle-ID設定(RF-ID)
        public const int NUM_PEN_MAC_ADDRESS = 0x0C; //Mac-ID設定(BT-ID)
        public const int NUM_GSENSER_SEND = 0x0D; //3軸加速度センサー出力有無
        //ペン設定基本
        public const int NUM_PEN_MIN = NUM_MODE;
        /// <summary>
        /// The pen parameter numbers run from 0x01 to 0x0D, so a number n is in range when
        /// NUM_PEN_MIN &lt;= n &lt;= NUM_PEN_MAX.
        /// </summary>
        public const int NUM_PEN_MAX = NUM_GSENSER_SEND;

        // Dongle-ID用Parameter番号
        public const int NUM_DONGLE_ID = 0x01; // Dongle-ID
        /// <summary>
        /// Dongle parameter numbers reuse the values from 0x01 up, so the same number means a
        /// different parameter depending on whether it is aimed at the pen or at the dongle.
        /// </summary>
        public const int NUM_DONGLE_CH = 0x02; // Dongle Channel
        public const int NUM_PEN_CHANGE_PERIOD = 0x03; // Pen Change周期
        public const int NUM_DONGLE_MAC_ADDRESS = 0x04; // Mac-Address
        public const int NUM_REPORT = 0x05; // 通信エラー
        public const int NUM_REPORT_CLEAR = 0x06; // 通信エラー格納領域クリア
        public const int NUM_SWx_CFG = 0x07; // 言語設定
        //Dongle設定基本
        public const int NUM_DONGLE_MIN = NUM_DONGLE_ID;
        /// <summary>
        /// The dongle range is 0x01 to 0x07; a number must lie between NUM_DONGLE_MIN and
        /// NUM_DONGLE_MAX inclusive.
        /// </summary>
        public const int NUM_DONGLE_MAX = NUM_SWx_CFG;

        // 全設定Popen用の設定番号
        public const int NUM_ALL = 0x64; // ペンPramaterID

        // PEN SELECT
        public const int PEN_SELECT_NONE = 0x00;
        public const int PEN_SELECT_WAIT_NOTIFY = 0x01;
        public const int PEN_SELECT_CHANGED = 0x02;

        // パリング状態
        public const int PAIRING_NONE = 0x00;
        public const int PAIRING_OPERATION_WAIT = 0x01;
        public const int PAIRING_OPERATED = 0x02;
        public const int PAIRING_PAIRED = 0x03;
        public const int PAIRING_FAILED = 0x04;

        //アクセサリボタン
        public const int EXP_FUNCTION_KEY_1 = 0x00;
        public const int EXP_FUNCTION_KEY_2 = 0x01;
        public const int EXP_FUNCTION_KEY_3 = 0x02;
        public const int EXP_FUNCTION_KEY_4 = 0x03;

        //WAITTIME指定値
        public const int KBDEMU_WAIT_100 = 100;
        public const int KBDEMU_WAIT_200 = 200;
        public const int KBDEMU_WAIT_300 = 300;
        public const int KBDEMU_WAIT_500 = 500;
        public const byte KBDEMU_SELECT = 0xFF;		// 各ペン設定
        public const int KBDEMU_WINDOW_NAME_MAX = 30;
        public const int KBDEMU_CLASS_NAME_MAX = 30;
        public const int KBDEMU_KEY_NAME = 10;		// フラグ数
        public const int PORT_NAME_BUF_SIZE = 10;
        public const int PEN_NUM_MAX = 10;	// ペン最大本数（エラーコード用情報）
        public const int PEN_SECTION_POINTS_MIN = 2;	// 線幅の最小分割数
        /// <summary>
        /// TABLE_PARAM_ST sizes its two arrays from this value, so changing it changes that
        /// struct's marshaled size and that of PEN_PARAM1_ST, which contains it.
        /// </summary>
        public const int PEN_SECTION_POINTS_MAX = 8;	// 線幅の最大分割数


        //モード選択情報
        public const int MODE_STANDARD = 0x00;		// Standard
        public const int MODE_PENONLY = 0x01;		// Pen Only
        public const int MODE_FINGER = 0x02;		// Finger Touch
        public const int MODE_PENDIGITIZER = 0x03;	// PenDigitizer (USB MultiTouch)

        // Input modes as the callers name them.
        public const uint INPUTMDPEN = MODE_PENONLY;
        /// <summary>
        /// uint copies of the mode values (INPUTMDPEN is 1, INPUTMDDG is 3) so that they compare
        /// with UInt32 values without casts.
        /// </summary>
        public const uint INPUTMDDG = MODE_PENDIGITIZER;

        // Structure alignment
        const int PackValue = 8;  //8Byte align

        public const byte DEF_ZPEN = 0;
        #endregion
        #region 初期化・終了処理
        /// <summary>
        /// The bool return marshals by default as a 4-byte Win32 BOOL, and TD_MSG_ID_INFO is passed
        /// by value rather than through a pointer.
        /// </summary>
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_Initialize", CallingConvention = CallingConvention.Cdecl)]
        unsafe extern private static bool _PenIODllInitialize(Byte ConnectType, TD_MSG_ID_INFO wm_info);

        /// <summary>
        /// Takes the same connect-type byte as the initialize entry point.
        /// </summary>
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_Finalize", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern void _PenIODllFinalize(Byte ConnectType);
        #endregion

        #region マルチメッセージ受信用
        //マルチメッセージ定義
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_GetPenNumData", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern UInt32 _GetMultiUiPenData(UInt32 touchEvent, int x, int y, UInt32 dwTouchID, UInt32* pdwLinkage, IntPtr pPenId, IntPtr pPen_data_st);

        /// <summary>
        /// Takes a raw window handle; SHRegisterApplicationLinkMessage gets it from a WPF window.
        /// </summary>
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_RegisterApplicationLinkMessage", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern UInt32 _SHRegisterApplicationLinkMessage(IntPtr hWnd, UInt32 Msg);

        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_UnregisterApplicationLinkMessage", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern UInt32 _SHUnregisterApplicationLinkMessage(IntPtr hWnd);

        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_GetInputMode", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern UInt32 _GetInputMode(UInt32* pInput);

        /// <summary>
        /// pData receives the value that IsStrokeCanceled tests for nonzero.
        /// </summary>
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_GetExtraData", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 _GetExtraData(UInt32 eventType, int x, int y, UInt32 dwTouch, out UInt32 pData);

        /// <summary>
        /// Both values go to the native side by reference, so what the caller puts in them is
        /// visible there, and they change only if the native code writes back.
        /// </summary>
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_GetWideBoardMode", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 _GetWideBoardMode(ref UInt32 mode, ref UInt32 displaynum);

        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_RegisterTouchWindow", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern UInt32 _SHRegisterTouchWindowUi(IntPtr hWnd, UInt32 ulFlags);

        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_UnregisterTouchWindow", CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern UInt32 _SHUnregisterTouchWindowUi(IntPtr hWnd);
        #endregion

        #region 非タッチ
        /// <summary>
        /// Each channel goes as a separate byte; SetPenColor scales the channels down before
        /// calling.
        /// </summary>
        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_SetPenColor", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 _SetPenColor(int iPenNum, byte byR, byte byG, byte byB);

        [DllImport("SHTPAPI.dll", EntryPoint = "shtp_ResetEraserFlag", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 _ResetEraserFlag();
        #endregion
        #endregion

        #region public

        /****************************************
        *	消しゴムフラグリセット関数
        /****************************************/
        public static bool ResetEraserFlag()
        {
            // Any result other than DLL_SUCCEEDED, not just the listed error codes, maps to false.
            if (_ResetEraserFlag() != DLL_SUCCEEDED)
            {
                return false;
            }
            return true;
        }

        /****************************************
        *	ペン色設定関数
        /****************************************/
        public static uint SetPenColor(int penid, System.Windows.Media.Color color)
        {
                // Each 0-255 channel is scaled by integer division (c + 1) / 8: 255 gives 32, 127
                // gives 16, 7 gives 1 and 6 gives 0. Color is a struct passed by value, so these
                // writes change only the local copy, never the caller's color.
                color.R = (byte)((color.R + 1) / 8);
                color.G = (byte)((color.G + 1) / 8);
                color.B = (byte)((color.B + 1) / 8);
            // The native result is returned unchanged, so DLL_SUCCEEDED (1) signals success.
            return _SetPenColor(penid, color.R, color.G, color.B);
        }

        /****************************************
        *	ウインドウ指定 関数(Arg-Window)
        /****************************************/
        public static void SHRegisterTouchWindow(Window w, UInt32 ulFlags)
        {
            // WindowInteropHelper.Handle is IntPtr.Zero until the window's native window exists,
            // so a call made before then passes a zero handle; the method returns nothing, so the
            // native result does not reach the caller.
            WindowInteropHelper wIop = new WindowInteropHelper(w);
            _SHRegisterTouchWindowUi(wIop.Handle, ulFlags);
        }
        /****************************************
        *	ウインドウ指定解除 関数(Arg-Window)
        /****************************************/
        public static void SHUnregisterTouchWindow(Window w)
        {
            // Builds the handle the same way as SHRegisterTouchWindow and also drops the native
            // result.
            WindowInteropHelper wIop = new WindowInteropHelper(w);
            _SHUnregisterTouchWindowUi(wIop.Handle);
        }
        /****************************************
        *	リンクアプリケーション指示用ウインドウ指定 関数(Arg-Window)
        /****************************************/
        public static void SHRegisterApplicationLinkMessage(Window w, UInt32 ulFlags)
        {
            // ulFlags is passed on as the message number the native side should use for the
            // window.
            WindowInteropHelper wIop = new WindowInteropHelper(w);
            _SHRegisterApplicationLinkMessage(wIop.Handle, ulFlags);
        }
        /****************************************
        *	リンクアプリケーション指示用ウインドウ指定解除 関数(Arg-Window)
        /****************************************/
        public static void SHUnregisterApplicationLinkMessage(Window w)
        {
            // Builds the handle the same way as the registration wrapper and drops the native
            // result.
            WindowInteropHelper wIop = new WindowInteropHelper(w);
            _SHUnregisterApplicationLinkMessage(wIop.Handle);
        }
        /****************************************
        *	DLL初期化処理 関数(Arg-Variable)
        /****************************************/
        //Ver1.00 Add
        public static bool PenIODllInitialize()
        {
            // Passes connect type 0 and a default TD_MSG_ID_INFO whose fields stay zero; the
            // ConnectType notes on the request structs give 0x00 as Dongle.
            return _PenIODllInitialize(0, new TD_MSG_ID_INFO());
        }
        /****************************************
        *	DLL終了処理 関数(Arg-Variable)
        /****************************************/
        //Ver1.00 Add
        public static void PenIODllFinalize()
        {
            // Uses the same connect type 0 as PenIODllInitialize.
            _PenIODllFinalize(0);
        }
        /****************************************
        *	入力モード取得関数(Arg-Variable)
        /****************************************/
        //Ver1.00 Add
        public static UInt32 GetInputMode(ref UInt32 mode)
        {
            // Any managed exception, including a missing native library or entry point, becomes
            // DLL_ERROR_EXCEPTION, and mode then keeps the value the caller passed in.
            try
            {
                UInt32 ret = 0;
                unsafe
                {
                    // A one-element array is pinned with fixed so the native side gets a stable
                    // UInt32 pointer; the array starts zeroed, so mode reads 0 if the native call
                    // leaves it unwritten.
                    UInt32[] ulMode = new UInt32[1];
                    fixed (UInt32* pulMode = &ulMode[0])	// ゼロ初期化
                        ret = _GetInputMode(pulMode);
                    mode = (UInt32)ulMode[0];

                }
                return ret;
            }
            catch (Exception)
            {
                return DLL_ERROR_EXCEPTION;
            }
        }
        /****************************************
        *	複数ペン同時取得関数(Multi-pen用;Ver1.0~)
        /****************************************/
        public static UInt32 GetMultiPenData(UInt32 touchEvent
            , int x
            , int y
            , UInt32 dwTouchID
            , ref UInt32 pdwLinkage
            , ref TD_REQ_PENNUM_INF pPenID
            , ref TD_PRES4_DATA pen_data_st)
        {
            try
            {
                UInt32 bRet = 0;
                unsafe
                {
                    // Linkage uses a pinned one-element array as GetInputMode does; the incoming
                    // ref value is never passed to the native side, only overwritten afterwards.
                    UInt32[] dwLinkage = new UInt32[1];
                    fixed (UInt32* pdwLinkage2 = &dwLinkage[0])
                    {
                        // The two unmanaged buffers are sized from the marshaled struct sizes, 8
                        // bytes for TD_REQ_PENNUM_INF and 20 for TD_PRES4_DATA, and receive the
                        // native output.
                        IntPtr pIntPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(pPenID));
                        IntPtr pIntPtr2 = Marshal.AllocCoTaskMem(Marshal.SizeOf(pen_data_st));
                        bRet = _GetMultiUiPenData(touchEvent, x, y, dwTouchID, pdwLinkage2, pIntPtr, pIntPtr2);
                        pdwLinkage = (UInt32)dwLinkage[0];
                        // PtrToStructure copies each buffer into a new boxed struct, which is
                        // unboxed into the ref argument; each buffer is read before FreeCoTaskMem
                        // releases it.
                        pPenID = (TD_REQ_PENNUM_INF)Marshal.PtrToStructure(pIntPtr, pPenID.GetType());
                        Marshal.FreeCoTaskMem(pIntPtr);
                        pen_data_st = (TD_PRES4_DATA)Marshal.PtrToStructure(pIntPtr2, pen_data_st.GetType());
                        Marshal.FreeCoTaskMem(pIntPtr2);
                    }
                }
                return bRet;
            }
            catch (Exception)
            {
                // On an exception the result is DLL_ERROR_EXCEPTION, and the ref arguments keep
                // whatever was assigned to them before the throw.
                return DLL_ERROR_EXCEPTION;
            }
        }
        /// <summary>
        /// キャンセル判定
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="dwTouchID"></param>
        /// <returns>True:Canceled/False:Other</returns>
        public static bool IsStrokeCanceled(UInt32 eventType, int x, int y, UInt32 dwTouchID)
        {
            // Exceptions are swallowed and read as "not canceled", so the result is false whenever
            // the call cannot be made.
            try
            {
                UInt32 pData = 0;
                UInt32 ret = _GetExtraData(eventType, x, y, dwTouchID, out pData);
                // True only when the call succeeds and the extra data is nonzero: DLL_SUCCEEDED
                // with data 0 gives false, and so does any failure code.
                if (ret == PenIODllAPI.DLL_SUCCEEDED
                    && pData != 0)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Unlike GetInputMode and GetMultiPenData, this wrapper has no try block, so an exception
        /// from the native binding reaches the caller.
        /// </summary>
        public static UInt32 GetWideBoardMode(ref UInt32 mode, ref UInt32 displaynum)
        {
            return _GetWideBoardMode(ref mode, ref displaynum);
        }
        #endregion
    }
}
namespace Sharp.RenbeTix.PenPressureLib
{
    /// <summary>
    /// Result codes of the pen driver calls, as the callers compare them.
    /// </summary>
    public static class PenIoErrCodes
    {
        /// <summary>
        /// Mirrors DLL_SUCCEEDED as a uint, equal to PenIODllAPI.NoError, so UInt32 results such as
        /// those of GetMultiPenData compare with it without a cast.
        /// </summary>
        public const uint Success = PenIODllAPI.DLL_SUCCEEDED;
    }
}
