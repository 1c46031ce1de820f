/*
 * Runs as a one-shot command: if another process of the same name started less than a second
 * before this one, it exits at once; otherwise it passes the arguments to the command-line
 * handler. Every path through OnStartup, exceptions included, ends in Shutdown.
 */
using System;
using System.Linq;
using System.Windows;


namespace ZalriRa
{
    public partial class App : Application
    {
        private ICommandLineHandler commandLineHandler;

        public App()
        {
            this.commandLineHandler = new CommandLineHandler();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                // Keeps other processes with this process name that started before this one.
                var processes =
                    System.Diagnostics.Process.GetProcesses()
                                              .Where(p => p.ProcessName == System.Diagnostics.Process.GetCurrentProcess().ProcessName
                                                                 && System.Diagnostics.Process.GetCurrentProcess().Id != p.Id
                                                                 && System.Diagnostics.Process.GetCurrentProcess().StartTime > p.StartTime);

                if (0 < processes.Count())
                {
                    // 一番起動時間が遅いプロセスを取得
                    processes = processes.OrderBy(p => p.StartTime);
                    // After the ascending sort the last element is the newest earlier instance;
                    // e.g. others at 2.0 s and 5.7 s and this one at 6.3 s give a 0.6 s gap, so
                    // this run quits.
                    DateTime latestDateTime = processes.ElementAt(processes.Count() - 1).StartTime;

                    // 自分のスタート時間と最終起動プロセスの時間が1秒以内だった場合起動しない
                    if (System.Diagnostics.Process.GetCurrentProcess().StartTime - latestDateTime < TimeSpan.FromSeconds(1))
                    {
                        App.Current.Shutdown();
                        return;
                    }
                }
                this.commandLineHandler.Execute(e.Args);
                App.Current.Shutdown();
            }
            catch (Exception)
            {
                App.Current.Shutdown();
            }
        }
    }
}
