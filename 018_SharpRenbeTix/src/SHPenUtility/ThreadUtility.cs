/*
 * Forces pending WPF rendering by queuing an empty delegate on the application dispatcher and
 * waiting for it to run.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace Sharp.RenbeTix.SHPenUtility
{
    /// <summary>
    /// スレッドユーティリティクラスです。
    /// </summary>
    class ThreadUtility
    {
        /// <summary>
        /// Windows 描画処理を強制的に実行するダミースレッド内容
        /// </summary>
        private static void DummySub() { }

        /// <summary>
        /// Windows の描画処理を強制的に実行する
        /// </summary>
        /// <param name="priority">DispatcherPriority(デフォルトはLoaded)</param>
        public static void FlushWindowsRendering(DispatcherPriority priority = DispatcherPriority.Loaded)
        {
            // Invoke blocks until DummySub runs at the given priority, and queued work of higher
            // priority, such as Render when Loaded is used, is processed first;
            // Application.Current must not be null.
            Application.Current.Dispatcher.Invoke(priority, new Action(DummySub));
            // Then gives up the thread for about one millisecond.
            Thread.Sleep(1);
        }
    }
}
