using System;
using System.Threading;
using System.Windows;
using TalreTo.EnumTypes;
using ArgumentMessage = TeldeNor.ArgumentMessage;
using HandleArgument = TeldeNor.HandleArgument;

namespace TalreTo
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>ミューテックス名</summary>
        private const string KEY_NAME = "vendor_TalreTo";

        /// <summary>プロセス間通信用</summary>
        private static System.String ipcName = Environment.UserName + KEY_NAME;

        /// <summary>ミューテックス</summary>
        private static System.Threading.Mutex mutex = new Mutex(false, KEY_NAME);

        /// <summary>メインウィンドウ</summary>
        private MainWindow mainWindow = null;

        /// <summary>
        /// 起動イベント
        /// </summary>
        /// <param name="sender">n/a</param>
        /// <param name="e">起動イベント引数</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool startup = false;

            // WaitOne(0) returns at once. True means this process now owns the mutex and is the
            // first instance; false means another process holds it.
            try
            {
                // 初プロセス判定
                startup = mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException err)
            {
                // 不正な終了
                if (err.Mutex != null)
                {
                    // ミューテックスは見つかるので解放
                    err.Mutex.ReleaseMutex();
                    err.Mutex.Close();
                }
                else
                {
                    // 自前のミューテックスを解放
                    mutex.ReleaseMutex();
                    mutex.Close();
                    mutex = null;
                }
                // When the wait reports an abandoned mutex, the process does not start and shuts
                // down without opening a window.
                this.Shutdown();
                return;
            }

            if (startup)
            {
                // 初回時
                if (CheckStartupEvent(e.Args) == StartType.Shutdown)
                {
                    // ウィンドウ未作成なら即時終了
                    this.Shutdown();
                    // A first instance started with a shutdown argument has nothing to stop, so it
                    // exits before any channel or window exists.
                    return;
                }

                // プロセス間通信の鯖化（接続は同一ユーザーのみ許可）
                System.Collections.Hashtable channelProperties = new System.Collections.Hashtable();
                // The port name includes the user name, so each user's instances use their own
                // port.
                channelProperties["portName"] = ipcName;
                // Setting authorizedGroup to the current account name limits which callers may
                // connect to the channel.
                channelProperties["authorizedGroup"] = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                channelProperties["exclusiveAddressUse"] = true;
                System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider sinkProvider =
                    new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
                sinkProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(
                    new System.Runtime.Remoting.Channels.Ipc.IpcServerChannel(channelProperties, sinkProvider),
                    true);
                // Later processes reach the object published under the URI "Message". Its handler
                // sends forwarded arguments to startUpNext.
                System.Runtime.Remoting.RemotingServices.Marshal(
                    new ArgumentMessage
                    {
                        dispacher = this.Dispatcher,
                        handler = new HandleArgument((args) =>
                        {
                            this.startUpNext(args);
                        })
                    },
                    @"Message");

                // メインを開く
                this.mainWindow = new MainWindow();

                // If MainWindow reports that its directory was not created, the app shuts down
                // rather than running without it.
                if (this.mainWindow.IsCreatedDirectory == false)
                {
                    // 済みディレクトリの初期化が失敗した場合
                    this.Shutdown();
                    return;
                }
            }
            else
            {
                // 既存の通常プロセスへ制御のみ渡す
                if (CheckStartupEvent(e.Args) == StartType.Shutdown)
                {
                    // 引数が関連
                    try
                    {
                        // 既にあるプロセスに遅延イベント等々の設定を依頼
                        System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(
                            new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel(),
                            true);
                        (System.Runtime.Remoting.RemotingServices.Connect(
                            typeof(ArgumentMessage),
                            @"ipc://" + ipcName + @"/Message") as ArgumentMessage)
                            .RaisHandler(e.Args);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                
                // このプロセスはこれで終わり
                mutex.Close();
                // This process never owned the mutex, so nulling it keeps Application_Exit from
                // calling ReleaseMutex on it.
                mutex = null;
                this.Shutdown();
            }
        }

        /// <summary>
        /// 終了イベント
        /// </summary>
        /// <param name="sender">n/a</param>
        /// <param name="e">終了イベント引数</param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // 常駐ツールがいたら、ミューテックスを解放して削除
            if (mutex != null)
            {
                // Release comes before Close, because the handle cannot be released once it is
                // closed.
                mutex.ReleaseMutex();
                mutex.Close();
                mutex.Dispose();
            }
        }

        /// <summary>
        /// 起動引数のチェック
        /// </summary>
        /// <param name="args">起動引数</param>
        /// <returns>起動タイプ</returns>
        private StartType CheckStartupEvent(System.String[] args)
        {
            // A null argument array counts as a normal start.
            if (args == null)
            {
                // 引数が無い
                return StartType.Normal;
            }
            // The scan stops at the first match. For example, {"-a", "/ShutdownTools"} returns
            // Shutdown at the second element. Matching is exact and case-sensitive, so
            // "-shutdowntools" gives Normal. An empty array skips the loop and gives Normal.
            foreach (System.String str in args)
            {
                if (str.Equals(@"-ShutdownTools"))
                {
                    return StartType.Shutdown;
                }
                else if (str.Equals(@"/ShutdownTools"))
                {
                    return StartType.Shutdown;
                }
            }
            return StartType.Normal;
        }

        /// <summary>
        /// アプリケーション開始のための準備
        /// </summary>
        /// <param name="args">起動引数</param>
        private void startUpNext(System.String[] args)
        {
            // Runs in the resident instance when a later process forwards its arguments through
            // RaisHandler. Only a shutdown request has any effect.
            switch (CheckStartupEvent(args))
            {
                // 引数チェック
                case StartType.Shutdown:

                    // 再起動時に遅延していた場合を回避するために、少し待っておく
                    Thread.Sleep(500);

                    // The window is closed before Shutdown. Shutdown then raises Application_Exit,
                    // which releases the mutex this process holds.
                    this.mainWindow.Close();
                    this.Shutdown();

                    break;

                // Any other start type is ignored, and the resident instance keeps running.
                default:
                    break;
            }
        }
    }
}
