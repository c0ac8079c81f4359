using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Stubs;

namespace BrireLia.FP1.ControlPanel.Tests
{
    /// <summary>
    /// A pty pair made by socat stands for the USB cable: the device stand-in opens one end, the
    /// code under test gets the other as AppPort.
    /// </summary>
    public sealed class DeviceFixture : IDisposable
    {
        public String AppPort { get; }
        public FP1Device Device { get; }

        private String _dir = Directory.CreateTempSubdirectory("fp1").FullName;
        private Process _socat;

        public DeviceFixture()
        {
            AppPort = Path.Combine(_dir, "app");
            _socat = Process.Start("socat",
                $"pty,raw,echo=0,ignoreeof,link={_dir}/device pty,raw,echo=0,ignoreeof,link={AppPort}");
            for (int i = 0; i < 100 && !(File.Exists(AppPort) && File.Exists($"{_dir}/device")); i++)
            {
                Thread.Sleep(50);
            }
            Device = new FP1Device($"{_dir}/device");
        }

        public void Dispose()
        {
            Device.Close();
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(_dir, true);
        }
    }
}
