using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace BrireLia.FP1.ControlPanel.Tests
{
    public class FirmwareUpdateServiceTests : IDisposable
    {
        /// <summary>
        /// Equals the data field of the first record in the HEX text below. After a successful
        /// upload these bytes must sit at the start of the flash.
        /// </summary>
        private static readonly byte[] Firmware = {
            0x0C, 0x94, 0x34, 0x00, 0x0C, 0x94, 0x3E, 0x00, 0x0C, 0x94, 0x3E, 0x00, 0x0C, 0x94, 0x3E, 0x00 };

        private DeviceFixture _cable = new DeviceFixture();
        private String _file = Path.GetTempFileName();
        private List<FirmwareUpdateStatus> _statuses = new List<FirmwareUpdateStatus>();
        private List<String> _log = new List<String>();
        private bool _confirmAsked;

        public void Dispose()
        {
            _cable.Dispose();
            File.Delete(_file);
        }

        private Task upload(String fileText)
        {
            File.WriteAllText(_file, fileText);
            // Only the status is recorded. Log lines get an ERROR or INFO prefix from the error
            // flag, so tests can match them as text.
            FirmwareUpdateService service = new FirmwareUpdateService(
                (status, text, displayDialog) => { _statuses.Add(status); return Task.CompletedTask; },
                (text, isError) => _log.Add($"{(isError ? "ERROR" : "INFO")} {text}"));
            return service.UploadFirmwareArduinoNano(_cable.AppPort, _file, () =>
            {
                _confirmAsked = true;
                return Task.FromResult(false);
            });
        }

        [Fact]
        public async Task UploadWritesTheHexFileToTheDevice()
        {
            await upload(":100000000C9434000C943E000C943E000C943E0082\n:00000001FF\n");

            Assert.Equal(new[] { FirmwareUpdateStatus.Success }, _statuses);
            Assert.Equal(Firmware, _cable.Device.Flash.Take(Firmware.Length));
            // The firmware query's traffic lands in the same log as INFO lines, through
            // readFirmwareName's callback.
            Assert.Contains("INFO > ID", _log);
            Assert.Contains("INFO < BrireLia FP1 1.0", _log);
            Assert.False(_confirmAsked);
        }

        /// <summary>
        /// Covers both paths to confirmation: another name, and an ERR answer that readFirmwareName
        /// turns into null.
        /// </summary>
        [Theory]
        [InlineData("Other firmware 2.0")]
        [InlineData("ERR")]
        public async Task OtherFirmwareIsLeftAloneWhenNotConfirmed(String answer)
        {
            _cable.Device.Name = answer;

            await upload(":100000000C9434000C943E000C943E000C943E0082\n:00000001FF\n");

            Assert.True(_confirmAsked);
            Assert.Equal(new[] { FirmwareUpdateStatus.Cancelled }, _statuses);
            Assert.All(_cable.Device.Flash, b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public async Task AvrdudeFailingEndsInFailed()
        {
            // The firmware check passes here, so text that isn't HEX makes avrdude itself fail,
            // and the non-zero exit goes through fail.
            await upload("this is not Intel HEX\n");

            Assert.Equal(new[] { FirmwareUpdateStatus.Failed }, _statuses);
            Assert.Contains(_log, line => line.StartsWith("ERROR avrdude exited with code"));
        }
    }
}
