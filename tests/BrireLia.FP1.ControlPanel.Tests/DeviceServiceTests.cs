using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BrireLia.FP1.ControlPanel.Tests
{
    public class DeviceServiceTests : IDisposable
    {
        private DeviceFixture _cable = new DeviceFixture();
        private List<String> _log = new List<String>();
        private DeviceService _device;

        public DeviceServiceTests()
        {
            _device = new DeviceService(_cable.AppPort, _log.Add);
        }

        public void Dispose()
        {
            _device.Close();
            _cable.Dispose();
        }

        [Fact]
        public void ApplyPresetSendsTheFieldsOfThePreset()
        {
            _device.ApplyPreset(new FlapPresetDto());

            // A new FlapPresetDto sends 0, 270 and 0. The log holds exactly the sent line and the
            // answer.
            Assert.Equal(new[] { "0", "270", "0" }, _cable.Device.Preset);
            Assert.Equal(new[] { "> SET PRESET 0,270,0", "< OK" }, _log);
        }

        [Fact]
        public void LedPresetsAndAsiairControlCfgComeBackAsSet()
        {
            List<int> led = new List<int>() { 1, 2, 3, 4, 5, 6, 7 };
            List<int> asiair = new List<int>() { 4097, 0, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27 };

            _device.SetLedPresets(led);
            _device.SetAsiairControlCfg(asiair);

            Assert.Equal(led, _device.GetLedPresets());
            Assert.Equal(asiair, _device.GetAsiairControlCfg());
        }

        [Fact]
        public void ErrAnswerRaisesItsText()
        {
            IOException error = Assert.Throws<IOException>(() => _device.ApplyPreset(new FlapPresetDto() { FlapPosition = "270,0" }));

            Assert.Equal("ERR", error.Message);
            Assert.Null(_cable.Device.Preset);
        }
    }
}
