using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;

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

        /// <summary>
        /// The seven LED presets, in ButtonCfg's order.
        /// </summary>
        public List<int> GetLedPresets()
        {
            return getValues("LED");
        }

        public void SetLedPresets(List<int> values)
        {
            setValues("LED", values);
        }

        /// <summary>
        /// The 19 ASIAIR control values, in AsiairControlCfg's order.
        /// </summary>
        public List<int> GetAsiairControlCfg()
        {
            return getValues("ASIAIR");
        }

        public void SetAsiairControlCfg(List<int> values)
        {
            setValues("ASIAIR", values);
        }

        private List<int> getValues(String name)
        {
            return SendCommand("GET " + name).Split(',').Select(int.Parse).ToList();
        }

        private void setValues(String name, List<int> values)
        {
            SendCommand($"SET {name} {String.Join(",", values)}");
        }

        public void Close()
        {
            _port.Close();
        }
    }
}
