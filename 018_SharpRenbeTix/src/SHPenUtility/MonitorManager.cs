/*
 * Keeps one process-wide instance that records the process's working set and virtual memory size
 * when it is first requested. A DEBUG-only background thread can refresh the process information
 * every two seconds until IsFinishing is set. The static IsLimitedMemory overloads estimate a size
 * in megabytes, from a bitmap's size or an object's binary serialised length, and probe with
 * MemoryFailPoint whether that much memory is available. DotsPerInch supplies the fixed 96 dpi
 * used when rendering bitmaps.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenUtility {
	/// <summary>	MonitorManagerクラス	</summary>
	internal class MonitorManager : IDisposable {
		/// <summary>	唯一のインスタンス用フィールド	</summary>
		private static MonitorManager singleton;
		/// <summary>	スレッドフィールド	</summary>
		private Thread workerThread;
		/// <summary>	監視間隔フィールド(ミリ秒)	</summary>
		private const Int32 interval = 2000;
		/// <summary>	完了フラグフィールド	</summary>
		private Boolean finish = false;
		/// <summary>	物理メモリサイズ	</summary>
		private Int64 physicalMemory;
		/// <summary>	仮想メモリサイズ	</summary>
		private Int64 virtualMemory;

		/// <summary>	監視スレッドの完了フラグ　プロパティ	</summary>
		public Boolean IsFinishing {
			get { return finish; }
			// A one-way latch: once true it cannot be set back to false.
			set { if (!finish) finish = value; }
		}
		
		/// <summary>	コンストラクタ	</summary>
		private MonitorManager() {
		
		}
		/// <summary>	唯一のインスタンスの取得     </summary>
		public static MonitorManager GetInstance() {
			if (singleton == null) {
				singleton = new MonitorManager();
				// The memory snapshot is taken once, when the single instance is created.
				singleton.InitializeMonitor();
			}
			return singleton;
		}
		/// <summary>	<para>監視スレッドの開始	</para>	</summary>
		[Conditional("DEBUG")]
		private void Start() {
			workerThread = new Thread(new ThreadStart(DoWork));
			// As a background thread it does not keep the process alive at exit.
			workerThread.IsBackground = true;
			workerThread.Start();
		}

		/// <summary>	ワーカーメソッド群	<para>並列に動作する処理のメソッド	</para></summary>
		private void DoWork() {
			// The flag is checked only between sleeps, so stopping can take up to one interval of
			// 2000 ms.
			while (!IsFinishing) {
				try {
					// すごく小さいブロックなので、リソースは掴まなくても大丈夫だと判断。
					MonitoringMemory();
				}
				catch (Exception e) {
					throw SHPenException.Get(e);
				}
				// 一定時間intervalスリープ
				Thread.Sleep(interval);
			}
			Dispose();
		}
		/// <summary>	メモリ監視の初期情報をセットするメソッド     </summary>
		private void InitializeMonitor() {
			Process p = Process.GetCurrentProcess();
			p.Refresh();
			physicalMemory = p.WorkingSet64;
			virtualMemory = p.VirtualMemorySize64;
		}
		/// <summary>	<para>プロセス情報を現在化するメソッド	</para></summary>
		private void MonitoringMemory() {
			Process p = Process.GetCurrentProcess();
			p.Refresh();		// 情報の現在化
		}

		/// <summary>
		/// Returns false for zero or negative sizes without probing. Otherwise MemoryFailPoint
		/// throws when the requested megabytes cannot be ensured, and any exception counts as
		/// limited memory; the result of SHPenException.Get is discarded.
		/// </summary>
		public static Boolean IsLimitedMemory(Int32 limitMByte) {
			try {
				if (limitMByte > 0) {
					using (new MemoryFailPoint(limitMByte)) {
					}
				}
				return false;
			}
			catch (Exception ex) {
				SHPenException.Get(ex);
				return true;
			}
		}
		public static Boolean IsLimitedMemory(Object obj) {
			Int32 size = 0;
			// One extra megabyte is added as headroom to the estimated size.
			Int32 margin = 1;
			if (obj is System.Windows.Media.Imaging.BitmapImage) {
				size += ImageUtility.GetBitmapSize(obj as System.Windows.Media.Imaging.BitmapImage);
			}
			else {
				size += GetObjectByte(obj);
			}
			return IsLimitedMemory(GetMByte(size) + margin);
		}
		public static Int32 GetMByte(Int32 bytes) {
			Int32 toCalc = 1024;
			// Rounds up twice, bytes to KB and then KB to MB; for example 1,500,000 bytes gives
			// 1465 KB and then 2 MB. Values within 1023 of Int32.MaxValue overflow when 1023 is
			// added.
			return (((bytes + toCalc - 1) / toCalc) + toCalc - 1) / toCalc;
		}
		/// <summary>指定したオブジェクトのバイト数を取得</summary>
		/// <param name="obj">Object型		取得するObject</param>
		/// <returns>Int32シリアライズ化した場合のバイト数</returns>
		public static Int32 GetObjectByte(Object obj) {
			Int64 ret = 0;
			try {
				using (MemoryStream ms = new MemoryStream()) {
					using (BinaryWriter writer = new BinaryWriter(ms)) {
						BinaryFormatter f = new BinaryFormatter();
						// The size is the length of the BinaryFormatter output, not the object's
						// memory footprint; objects that cannot be serialised make this throw a
						// wrapped exception.
						f.Serialize(writer.BaseStream, obj);
						writer.Flush();
						ret = ms.Length;
					}
				}
			}
			catch (Exception e) {
				throw SHPenException.Get(e);
			}
			// Lengths above Int32.MaxValue do not fit this cast.
			return (Int32)ret;
		}
		/// <summary>	破棄メソッド	</summary>
		public void Dispose() {

		}
	}

	/// <summary>
	/// 画像解像度取得Utility
	/// </summary>
	internal class DotsPerInch {
		/// <summary>
		/// X解像度取得
		/// </summary>
		public static Double X {
			get {
				// A constant 96, not read from any device; Y is the same.
				return 96;
			}
		}
		/// <summary>
		/// Y解像度取得
		/// </summary>
		public static Double Y {
			get {
				return 96;
			}
		}
		/// <summary>
		/// デスクトップ画像を取得
		/// </summary>
		/// <returns>デスクトップの画像を持つGraphicsオブジェクト</returns>
		private static System.Drawing.Graphics getDesktop() {
			return System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
		}

        public static Double PDF
        {
            get
            {
                return 200;
            }
        }
	}
}
