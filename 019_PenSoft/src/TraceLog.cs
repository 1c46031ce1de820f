/*
 * Buffers trace lines in memory and writes them in batches to rotating log files from one
 * background thread. Initialize points the Trace and TraceFunc delegates at AddEvent only when
 * tracing is enabled. AddEvent fills currentEvents under eventLock and hands full batches to
 * QueueFlushTask, which queues them under taskLock and wakes the worker. The worker writes each
 * batch through Actual_Flush_Function, which rolls over to a new file near 512 KB and prunes old
 * files. An idle timer and the Exit handler push smaller batches, and Dispose lets the worker
 * drain everything before it ends.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Reflection;
using System.Management;
using System.Windows;

namespace PenSoft
{
	public class TraceLog : IDisposable
	{
		/// <summary>
		/// Batches waiting to be written, each a whole queue taken from currentEvents. This queue
		/// is read and changed only under taskLock.
		/// </summary>
		private Queue<Queue<ILogEvent>> flushTaskBlocks = new Queue<Queue<ILogEvent>>();
		/// <summary>
		/// Starts true, so Dispose skips signalling and joining when StartQueue never ran. The
		/// worker leaves its loop once this is true and no batches remain.
		/// </summary>
		private bool isTerminated = true;
		private object taskLock = new object();
		private Thread tasksThread;

		/// <summary>
		/// The batch AddEvent is filling. It is replaced with a new queue under eventLock whenever
		/// it is handed off.
		/// </summary>
		private Queue<ILogEvent> currentEvents = new Queue<ILogEvent>();
		private object eventLock = new object();

		string logFolder = string.Empty;
		string logFile = string.Empty;

		private DispatcherTimer idleTimer;
		/// <summary>
		/// AddEvent hands off the batch once it already holds 100 events.
		/// </summary>
		const int kMaxStackSize = 100;
		const int kMinStackSize = 10;
		const int kMinitsForSavingCachedEvents_DuringApplicationIdleTime = 10;


		const string kLogFileExtention = ".log";
		const string kLogFilePrefix = "Pensoft Trace - ";
		const string kDateTimeFormatForFile = "yyyyMMddHHmmss";
		const string kDateTimeFormatForEvent = "yyyy/MM/dd HH:mm:ss.fff ";
		const long kmaxlogFileSize = 524288; //500 KB =524288 Bytes
		/// <summary>
		/// Number of trace files counted in logFolder. Initialize sets it from a directory listing,
		/// and rollover adjusts it as files are created or deleted.
		/// </summary>
		int totalLogFiles;
		const int kmaxlogFiles = 10;

		DateTime pensoftStartTime = DateTime.Now;

		/// <summary>
		/// This is Queues the Log messages in The Background Worker Thread.
		/// <remarks>This function is lockless and  Thread safe</remarks>
		/// </summary>
		private void StartQueue()
		{
			this.isTerminated = false;
			this.tasksThread = new Thread(new ThreadStart(ThreadTask_FlushAlltheEventsSerially));
			this.tasksThread.Start();

			//register application idle event
			this.idleTimer = new DispatcherTimer(TimeSpan.FromMinutes(10),
												DispatcherPriority.ApplicationIdle,
												(s, e) => { this.QueueAnyPendingEvents(); },
												Application.Current.Dispatcher);

			// The timer above ticks every 10 minutes on the application dispatcher at
			// ApplicationIdle priority, giving QueueAnyPendingEvents a chance to push a partial
			// batch.
			this.idleTimer.Start();
		}

		public void Dispose()
		{
			// Expects StartQueue to have run, since idleTimer is created only there.
			this.idleTimer.Stop();

			if (!this.isTerminated)
			{
				// The flag is set before the pulse under taskLock, so a waiting worker wakes, sees
				// it and still flushes every queued batch before exiting. Join blocks until that
				// drain finishes.
				this.isTerminated = true;
				lock (this.taskLock)
				{
					Monitor.PulseAll(this.taskLock);
				}
				this.tasksThread.Join();
			}
		}


		private string GenerateLogFileStr(DateTime date)
		{
			// The 14-digit, second-resolution stamp makes names sort by creation time. Two calls
			// within the same second give the same name, and AppendText then appends to that file.
			return Path.Combine(logFolder,
								kLogFilePrefix + date.ToString(kDateTimeFormatForFile) + kLogFileExtention);
		}


		/// <summary>
		/// Queue the flush task for logging
		/// <remarks> Should be invoked from critical section of code. lock onto Event
		/// </remarks>
		/// </summary>
		/// <param name="storedEvents"></param>
		private void Actual_Flush_Function(Queue<ILogEvent> storedEvents)
		{
			StreamWriter writer = null;
			string strToWrite = null;
			try
			{
				// Runs on the worker while it holds taskLock, so only one flush at a time changes
				// logFile and totalLogFiles. An exception ends the batch, and the events not yet
				// dequeued are not written.
				writer = File.AppendText(logFile);
				while (0 < storedEvents.Count)
				{
					var thisEvent = storedEvents.Dequeue();
					strToWrite = thisEvent.ToString();

					//check File size
					if ((writer.BaseStream.Position + strToWrite.Length) >= kmaxlogFileSize)
					{
						// Rollover happens when the current position plus the next line's length
						// reaches 524288. For example, at position 524200 a 100-character line
						// gives 524300, so that line goes to a new file named for the current
						// second.
						logFile = GenerateLogFileStr(DateTime.Now);

						writer.Close();

						//check if total files has exceeeded maximum num
						if (kmaxlogFiles <= this.totalLogFiles)
						{
							// Once 10 files are counted, files are listed newest first and all but
							// the newest 9 are deleted, so the new file brings the count back to
							// 10. For example, 12 files lose their 3 oldest.
							var dir = new DirectoryInfo(this.logFolder);
							var oldestFiles = dir.GetFiles(kLogFilePrefix + "*" + kLogFileExtention)
													.OrderByDescending(x => x.LastWriteTime)
													.Skip(kmaxlogFiles - 1);

							foreach (var file in oldestFiles)
							{
								file.Delete();
								--this.totalLogFiles;
							}
						}

						writer = File.AppendText(logFile);
						++this.totalLogFiles;
					}

					//write
					thisEvent.Write(writer);
				}
			}
			catch (Exception)
			{
				// We just configured the thread to allow for the possibility of not
				// being able to trace. We're going to suppress any exceptions here
			}
			finally
			{
				// Closing in finally flushes whatever was written, including when a write failed
				// part-way.
				if (writer != null)
				{
					writer.Close();
				}
			}
		}

		private void QueueFlushTask(Queue<ILogEvent> storedEvents)
		{
			lock (taskLock)
			{
				this.flushTaskBlocks.Enqueue(storedEvents);
				// Pulsing under the lock the worker waits on means the wake-up cannot slip in
				// between the worker's empty check and Monitor.Wait.
				Monitor.PulseAll(this.taskLock);
			}
		}
		private void ThreadTask_FlushAlltheEventsSerially()
		{
			while (true)
			{
				lock (this.taskLock)
				{
					// One batch is flushed per pass while taskLock is held, so producers calling
					// QueueFlushTask wait until the current write finishes.
					while (!this.isTerminated && this.flushTaskBlocks.Count == 0)
					{
						//待ち状態  Wait until the tasks is available or ended.
						Monitor.Wait(this.taskLock);
					}

					//実行中状態
					if (0 < flushTaskBlocks.Count)
					{
						//dequeue and flush the events in the queue.	
						var storedEvents = flushTaskBlocks.Dequeue();
						this.Actual_Flush_Function(storedEvents);
					}
					//実行中終了状態
					if (this.isTerminated && flushTaskBlocks.Count == 0)
						break;
				}
			}
		}

		private void QueueAnyPendingEvents()
		{
			lock (this.eventLock)
			{
				// Fewer than 10 buffered events stay in currentEvents until the next tick, a full
				// batch or exit.
				if (kMinitsForSavingCachedEvents_DuringApplicationIdleTime <= this.currentEvents.Count)//10
				{
					var pendingEvents = this.currentEvents;
					// Swapping in a fresh queue lets AddEvent keep filling while the worker owns
					// the old batch.
					this.currentEvents = new Queue<ILogEvent>();
					this.QueueFlushTask(pendingEvents);
				}
			}
		}

		/// <summary>
		/// Queue up the log event.
		/// <remarks>Only modification to the Queue should be locked</remarks>
		/// </summary>
		/// <param name="newEvent"></param>
		private void AddEvent(ILogEvent newEvent)
		{
			// When the 101st event arrives, the first 100 are handed off and the new queue starts
			// with that event.
			lock (this.eventLock)
			{
				//item counter check
				if (kMaxStackSize <= this.currentEvents.Count)//100
				{
					//queue if reached kmaxstacksize
					var fullBlock = this.currentEvents;

					this.currentEvents = new Queue<ILogEvent>();
					this.QueueFlushTask(fullBlock);
				}

				this.currentEvents.Enqueue(newEvent);
			}

			// Echoed to System.Diagnostics.Trace outside the lock, using the event's ToString.
			System.Diagnostics.Trace.WriteLine(newEvent);
		}

		/// <summary>
		/// Write outputs an event's line, and Actual_Flush_Function also uses ToString to measure
		/// that line before rollover.
		/// </summary>
		private interface ILogEvent
		{
			void Write(StreamWriter logStream);
			DateTime GetEventTime();
		}

		/// <summary>
		/// The time is captured at construction, so the logged time is when AddEvent was called,
		/// not when the batch is written.
		/// </summary>
		private struct GenericEvent : ILogEvent
		{
			public string EventMessage;
			public DateTime eventTime;
			public GenericEvent(string eventMessage)
			{
				this.EventMessage = eventMessage;
				this.eventTime = DateTime.Now;
			}

			void ILogEvent.Write(StreamWriter logStream)
			{
				logStream.WriteLine(this.ToString());
			}

			DateTime ILogEvent.GetEventTime()
			{
				return this.eventTime;
			}

			public override string ToString()
			{
				// The line is the time in kDateTimeFormatForEvent, which already ends in a space,
				// then a tab, then the message.
				return this.eventTime.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + this.EventMessage;
			}
		}
		private struct FunctionTraceEvent : ILogEvent
		{
			public string Function;
			object[] args;
			public DateTime eventTime;

			public FunctionTraceEvent(string function, params object[] args)
			{
				this.Function = function;
				this.args = args;
				this.eventTime = DateTime.Now;
			}

			public void Write(StreamWriter logStream)
			{
				logStream.WriteLine(this.ToString());
			}

			public DateTime GetEventTime()
			{
				return this.eventTime;
			}
			public override string ToString()
			{
				// Example: function "Open" with args 3 and "a.txt" gives the time, a tab, "Open:",
				// a tab, then "3 a.txt".
				return this.eventTime.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
						this.Function + ":\t" + string.Join(" ", args);
			}
		}


		/// <summary>
		/// Writes straight to logFile rather than through batches. Initialize calls it before
		/// StartQueue, so the worker is not writing yet. An exception outside the monitor lookup
		/// ends the dump silently and keeps the lines already written.
		/// </summary>
		private void DumpFullConfig()
		{
			try
			{
				using (var logstream = File.AppendText(logFile))
				{

					logstream.WriteLine(pensoftStartTime.ToString(TraceLog.kDateTimeFormatForEvent) + "\tStart Pensoft");

					//----------------------------------------------------------------------------------------
					//システム情報を出力する
					//----------------------------------------------------------------------------------------

					//モニタ情報を取得する
					List<string> monitorList = new List<string>();
					// A failed monitor lookup writes an error line and leaves the list empty, so
					// the Monitor line below is still written.
					try
					{
						// Versions below 6.1 use the older monitor lookup, and later versions the
						// newer one.
						if (Environment.OSVersion.Version < new Version(6, 1))
						{
							//XP や Vistaの場合
							monitorList = MonitorInformation.GetFriendlyNamesForMonitorMethod_OldOS();
						}
						else
						{
							//Win7以降の場合
							monitorList = MonitorInformation.GetFriendlyNamesForMonitorMethod_Windows7Andabove();
						}
					}
					catch (Exception)
					{ logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "[System info] Monitor: Error while getting the info"); }

					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "[System info] Monitor: " + string.Join(", ", monitorList));

					//OS情報を取得する
					using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
					{
						// Writes one line per WMI result, printing Unknown when Caption is null.
						foreach (var os in searcher.Get())
						{
							var osname = ((ManagementObject)os).GetPropertyValue("Caption");
							logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "[System info] OS: " + (osname == null ? "Unknown" : osname.ToString()));
						}
					}

					//OS 32bit or 64 bit
					bool isWOW64;
					bool functionSuccess = Globals.IsWow64Process(Process.GetCurrentProcess().Handle, out isWOW64);
					// Writes 64Bit only when Globals.IsWow64Process sets isWOW64, and 32Bit
					// otherwise.
					if (isWOW64)
					{
						logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "[System info] OS Type: 64Bit");
					}
					else
					{
						logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "[System info] OS Type: 32Bit");
					}

					//CPU情報を取得する
					using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
					{

						// Writes one CPU line per Win32_Processor instance returned.
						foreach (ManagementObject queryObj in searcher.Get())
						{
							logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "[System info]CPU: " + queryObj["Name"]);
						}

					}

					//PenSoftバージョンを取得する
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									   "[System info] " +
						Process.GetCurrentProcess().ProcessName +
						", Version=" +
						Assembly.GetExecutingAssembly().GetName().Version);


					//----------------------------------------------------------------------------------------
					//ソフトウェア設定情報を出力する
					//----------------------------------------------------------------------------------------

					//アカウント設定
					//私の設定ファイルと共通の設定ファイルを使用する
					var sharePolicy = Globals.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "AppDataType");
					// Sharing counts only when the AppDataType value is non-empty and equals
					// "common", ignoring case.
					bool shareWithCommonAccount = false;
					if (!string.IsNullOrEmpty(sharePolicy) &&
						string.Compare(sharePolicy, "common", true) == 0)
					{
						shareWithCommonAccount = true;
					}
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[System info] Share software settings with all users : " + shareWithCommonAccount.ToString());


					//Education
					string stEducataionalFunction = Globals.CheckEducationFeature();
					// Only "1", compared case-insensitively, counts as enabled.
					bool isEducationalFunctionEnabled = string.Compare(stEducataionalFunction, "1", true) == 0;

					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									"[System info] Educational function : " + isEducationalFunctionEnabled.ToString());


					//メニュースタイル
					string menuStlye = UsageLog.GetDescription(App.DefaultSettings.PensoftAppSettings.MenuStyle);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[Settings] Menu: " + menuStlye);

					//アイコンサイズ
					//Menuのサイズ
					var menuSize = App.DefaultSettings.PensoftAppSettings.IconSize;
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[Settings] Icon Size: " + menuSize);

					//ペンモード
					string activePenMode = UsageLog.GetDescription(App.DefaultSettings.PensoftAppSettings.ActivePenMode);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[Settings] Touch Pen: " + activePenMode);


					//Two Fingers Drawing
					string twofinger = UsageLog.ConvertBoolToEnableDisable(App.DefaultSettings.PensoftAppSettings.DualTouch);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[Settings] Dual-Touch Gesture: " + twofinger);


					//Simultaneous Drawing
					string multitouch = UsageLog.ConvertBoolToEnableDisable(App.DefaultSettings.PensoftAppSettings.MultiTouch);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[Settings] Simultaneous Drawing with Multiple Fingers: " + multitouch);


					//Automatically Find Eraser
					string penautoeraser = UsageLog.ConvertBoolToEnableDisable(App.DefaultSettings.PensoftAppSettings.OriginalAutoPenEraser);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
									 "[Settings] Automatically Find Eraser: " + penautoeraser);

					//Whiteboard mode
					string whiteboardsize = UsageLog.ConvertWhiteboardMode(App.DefaultSettings.PensoftAppSettings.WhiteBoardSize);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Mode when whiteboard is started: " + whiteboardsize);

					//Overlay Board to Front
					string moveOverlayBoard = UsageLog.ConvertBoolToOnOff(App.DefaultSettings.PensoftAppSettings.MoveOverlayBoardToFront);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Move Overlay board to front: " + moveOverlayBoard);


					//Show Window upon restoring from Minimize
					string showMinimizeMemo = UsageLog.ConvertBoolToOnOff(App.DefaultSettings.PensoftAppSettings.ShowMinimizedWindowOnDesktop);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Show window to be restored from minimize: " + showMinimizeMemo);


					//On-Screen Keyboard
					string onscreenkeyboard = UsageLog.ConvertBoolToOnOff(App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Show soft keyboard when entering text: " + onscreenkeyboard);

					//Show Mouse Cursor
					string mousecursorsetting = UsageLog.ConvertBoolToShowHide(App.DefaultSettings.PensoftAppSettings.MouseCursor);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Mouse cursor: " + mousecursorsetting);

					//Show Grid Lines
					string showgridlines = UsageLog.ConvertBoolToShowHide(App.DefaultSettings.PensoftAppSettings.ShowGridLines);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Show the grid lines: " + showgridlines);

					//Grid Interval
					string gridinterval = App.DefaultSettings.PensoftAppSettings.GridLineSpacing.ToString();
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Grid interval: " + gridinterval);

					//Default background of sheets
					var bgcolor = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
					// Only the R, G and B channels are logged.
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
								"[Settings] Background color of new sheet:(R,G,B)= (" +
								bgcolor.R + "," +
								bgcolor.G + "," +
								bgcolor.B + ")");

					//Default Width & Height
					var dim = App.DefaultSettings.PensoftAppSettings.SheetSettings.SheetDimension;
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
												   "[Settings] Size of new sheet: " + UsageLog.ConvertScreenSize(dim));

					//Capture Desktop
					string capdesktop = UsageLog.ConvertBoolToOnOff(App.DefaultSettings.PensoftAppSettings.SheetSettings.CaptureDesktopScreen);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] When moving through sheets on the Overlay board,show captured desktop in background: " + capdesktop);


					//Import Images
					string impImages = UsageLog.ConvertImportImageStatus(App.DefaultSettings.PensoftAppSettings.SheetSettings.ImportImages);
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Import images: " + impImages);

					//Default image format
					var imageformat = App.DefaultSettings.PensoftAppSettings.SheetSettings.FileType;
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Image format: " + imageformat);

					//Effect on image recognition
					var time = App.DefaultSettings.PensoftAppSettings.CaptureInterval;
					logstream.WriteLine(DateTime.Now.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" +
										"[Settings] Object Recognition Time: " + time);


					logstream.Close();
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Generic Trace function to be used by the clients to log messages
		/// </summary>
		/// <param name="msg">message to log</param>
		private void TrackGeneric_function(string msg)
		{
			this.AddEvent(new GenericEvent(msg));
		}

		public delegate void TraceGenericDelegate(string msg);
		/// <summary>
		/// The no-op defaults let callers trace before Initialize, or with tracing off, without
		/// null checks. Initialize rebinds both delegates.
		/// </summary>
		public TraceGenericDelegate Trace = (string a) => { };


		/// <summary>
		/// Generic Function based Trace function to be used by the clients to log messages
		/// </summary>
		/// <param name="function"></param>
		/// <param name="args"></param>
		private void TrackFunction_function(string function, params object[] args)
		{
			this.AddEvent(new FunctionTraceEvent(function, args));
		}
		public delegate void TraceFunctionDelegate(string function, params object[] args);
		public TraceFunctionDelegate TraceFunc = (string a, object[] c) => { };


		/// <summary>
		/// Initialize the Trace class and start monitoring of the application
		/// </summary>
		public void Initialize()
		{
			//default pensoft log setting is off			
			if (App.DefaultSettings.PensoftAppSettings.TraceLog && this.tasksThread == null)
			{
				// This block runs only when the TraceLog setting is on and no worker exists, so a
				// repeated call does not start a second thread.
				string appData = Globals.GetAppDataFolder();
				logFolder = Path.Combine(appData, "Trace");

				//check if Log folder already exist, if not exist create one
				if (!Directory.Exists(logFolder))
				{
					// A newly created folder gets a fresh file and a full configuration dump.
					Directory.CreateDirectory(logFolder);
					//compose new trace log filename 
					logFile = GenerateLogFileStr(DateTime.Now);

					//write profile of execution the first time 
					//of system information（OS、CPU、memory）、software setting
					DumpFullConfig();
				}
				else
				{
					//check if there's already the existing file

					var dir = new DirectoryInfo(logFolder);
					// Counted with the same pattern that kLogFilePrefix and kLogFileExtention
					// build for rotation.
					this.totalLogFiles = dir.GetFiles("Pensoft Trace - *.log").Count();

					//----------------------------------------------
					//Set Current Log file 
					//----------------------------------------------

					if (this.totalLogFiles <= 0)
					{
						//if there are no files, create new one!
						logFile = GenerateLogFileStr(DateTime.Now);

						//write profile of execution the first time
						//of system information（OS、CPU、memory）、software setting
						DumpFullConfig();
					}
					else
					{
						//get the latest file using selected from the folder
						var latestfile = dir.GetFiles("Pensoft Trace - *.log").OrderByDescending(f => f.LastWriteTime)
																			.First();
						// With existing files, logging continues in the most recently written one,
						// and only a start line is queued instead of a full dump.
						logFile = latestfile.FullName;

						this.AddEvent(new GenericEvent(this.pensoftStartTime.ToString(TraceLog.kDateTimeFormatForEvent) + "\t" + "Start Pensoft"));
					}

				}


				//bind Trace to declared functions
				this.Trace = this.TrackGeneric_function;
				this.TraceFunc = this.TrackFunction_function;


				//bind Current_Exit fn
				Application.Current.Exit += new ExitEventHandler(Current_Exit);
				// The worker and timer start last, after logFile has been chosen.
				this.StartQueue();
			}
		}

		void Current_Exit(object sender, ExitEventArgs e)
		{
			//clear event handler
			Application.Current.Exit -= Current_Exit;

			// Elapsed session time is formatted as hh:mm:ss.
			var time = DateTime.Now - this.pensoftStartTime;

			//write exit time and usage duration to log
			this.AddEvent(new GenericEvent("Exit Pensoft" + "\t" + "Using Time: " + time.ToString(@"hh\:mm\:ss")));
			// The separator ends with two CRLFs, leaving blank lines between sessions when a file
			// is reused.
			this.AddEvent(new GenericEvent("----------------------------------------------------------------------------\r\n\r\n"));
			lock (this.eventLock)
			{
				// The current batch is handed off whatever its size. Dispose then waits for the
				// worker to write it before shutdown continues.
				this.QueueFlushTask(this.currentEvents);
			}

			this.Dispose();
		}
	}
}
