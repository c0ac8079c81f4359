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

            Assert.Equal(new[] { "0", "270", "0" }, _cable.Device.Preset);
            Assert.Equal(new[] { "> SET PRESET 0,270,0", "< OK" }, _log);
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
