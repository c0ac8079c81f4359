using System;
using System.IO;
using System.IO.Ports;

namespace BrireLia.FP1.ControlPanel
{
    /// <summary>
    /// Talks to the device on its serial port: 9600 baud, 8N1, one command a line and one answer
    /// line. Every line sent ("> ") and received ("< ") goes to the log callback.
    /// </summary>
    public class DeviceService
    {
        private SerialPort _port;
        private Action<String> _onLog;

        public DeviceService(String comPort, Action<String> onLog)
        {
            this._onLog = onLog;
            this._port = new SerialPort(comPort, 9600, Parity.None, 8, StopBits.One);
            this._port.NewLine = "\n";
            this._port.ReadTimeout = 3000;
            this._port.WriteTimeout = 3000;
            this._port.Open();
        }

        /// <summary>
        /// Sends one command line and returns the answer line; no answer in time throws a
        /// TimeoutException, an answer starting with "ERR" an IOException with its text.
        /// </summary>
        public String SendCommand(String command)
        {
            _onLog("> " + command);
            _port.WriteLine(command);
            String answer = _port.ReadLine().TrimEnd('\r');
            _onLog("< " + answer);
            if (answer.StartsWith("ERR"))
            {
                throw new IOException(answer);
            }
            return answer;
        }

        public String GetFirmwareName()
        {
            return SendCommand("ID");
        }

        public void ApplyPreset(FlapPresetDto preset)
        {
            SendCommand($"SET PRESET {preset.Brightness},{preset.FlapPosition},{preset.FlapHeaterMode}");
        }

        public void Close()
        {
            _port.Close();
        }
    }
}
