using System;
using System.Diagnostics;
using System.IO;

namespace JaltaVia.Tests
{
    /// <summary>
    /// Starts the stand-in device (stubs/mfp-device/mfp_device.py) on a free port of 127.0.0.1.
    /// </summary>
    public sealed class DeviceFixture : IDisposable
    {
        private readonly Process _device;

        public DeviceFixture()
        {
            // CodeBase: the test folder itself, also where the runner shadow-copies the assembly.
            string script = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DeviceFixture).Assembly.CodeBase).LocalPath), "mfp_device.py");
            ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + script + "\" --port 0");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            _device = Process.Start(start);
            string line = _device.StandardOutput.ReadLine();
            Address = "127.0.0.1:" + line.Substring("PORT ".Length).Trim();
        }

        public string Address { get; }

        public void Dispose()
        {
            if (!_device.HasExited)
            {
                _device.Kill();
            }
            _device.Dispose();
        }
    }
}
