/*
 * Launches the Python stub server as a child process over a fresh temporary root folder. It reads
 * the port from the stub's first output line and publishes that address in the DCO_SERVER
 * environment variable, so code under test connects to it. Dispose clears the variable first, then
 * stops the process and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DataCabinetOnlineSDK.Tests
{
    // Starts stubs/dco-server/dco_server.py on 127.0.0.1 over a temporary folder and points DCO_SERVER at it.
    public sealed class DcoServerFixture : IDisposable
    {
        public const string Tenant = "T001", User = "alice", Password = "secret";
        public string Root { get; }
        private readonly Process server;

        public DcoServerFixture()
        {
            // Walks up from the test binaries' folder until a parent holds the stub script under
            // stubs/dco-server.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "dco-server", "dco_server.py")))
                dir = dir.Parent;
            Root = Path.Combine(Path.GetTempPath(), "dco-" + Guid.NewGuid().ToString("N"));
            var psi = new ProcessStartInfo("python3",
                $"\"{Path.Combine(dir.FullName, "stubs", "dco-server", "dco_server.py")}\" --root \"{Root}\" --account {Tenant}:{User}:{Password} --capacity 1000000")
            { UseShellExecute = false, RedirectStandardOutput = true };
            server = Process.Start(psi);
            // ReadLine blocks until the stub prints its first line, and the port is taken as that
            // line's second space-separated word.
            string port = server.StandardOutput.ReadLine().Split(' ')[1];
            Environment.SetEnvironmentVariable("DCO_SERVER", "http://127.0.0.1:" + port + "/");
        }

        public string Cabinet => Path.Combine(Root, Tenant);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DCO_SERVER", null);
            if (!server.HasExited) server.Kill();
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
