/*
 * Keeps one stub server process for a test class. The first start passes --port 0 and takes
 * whatever port the stub prints. Restart then passes that remembered port back, so the DCO_SERVER
 * address set once in the constructor stays valid.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace GallaVan.Tests
{
    // Runs stubs/dco-server/dco_server.py on 127.0.0.1 over a temporary folder; Restart drops all
    // sessions while keeping the port and the files.
    public sealed class DcoServer : IDisposable
    {
        public const string Tenant = "T001", User = "alice", Password = "secret";
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "gvdco-" + Guid.NewGuid().ToString("N"));
        public string Cabinet => Path.Combine(Root, Tenant);
        private readonly string script;
        private Process server;
        private string port = "0";

        public DcoServer()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "dco-server", "dco_server.py")))
                dir = dir.Parent;
            script = Path.Combine(dir.FullName, "stubs", "dco-server", "dco_server.py");
            Start();
            // Set only after Start, because the port is known only once the stub has printed it.
            Environment.SetEnvironmentVariable("DCO_SERVER", "http://127.0.0.1:" + port + "/");
        }

        private void Start()
        {
            var psi = new ProcessStartInfo("python3", $"\"{script}\" --root \"{Root}\" --port {port} --account {Tenant}:{User}:{Password}")
            { UseShellExecute = false, RedirectStandardOutput = true };
            server = Process.Start(psi);
            // ReadLine blocks until the stub prints its first line; the port is that line's second
            // space-separated word.
            port = server.StandardOutput.ReadLine().Split(' ')[1];
        }

        private void Stop()
        {
            if (!server.HasExited) server.Kill();
            server.WaitForExit();
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public void Dispose()
        {
            // The address is cleared before the server stops, so later code in the process does
            // not reach a dead port.
            Environment.SetEnvironmentVariable("DCO_SERVER", null);
            Stop();
            Directory.Delete(Root, true);
        }
    }
}
