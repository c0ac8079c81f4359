/*
 * Checks which firmware the device on a COM port reports, then flashes an Intel HEX file into its
 * ATmega328P with avrdude and reports the outcome through the status and log callbacks.
 * UploadFirmwareArduinoNano first opens a DeviceService on the port in readFirmwareName and closes
 * it again before avrdude needs the port. An unreadable or foreign firmware name goes to the
 * confirm callback. avrdude's output is logged as plain lines, while a failed start or a non-zero
 * exit goes through fail.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace BrireLia.FP1.ControlPanel
{
    /// <summary>
    /// UploadFirmwareArduinoNano reports only Success, Cancelled and Failed; Ready is the state
    /// before any upload.
    /// </summary>
    public enum FirmwareUpdateStatus
    {
        Ready,
        Success,
        Cancelled,
        Failed
    }

    /// <summary>
    /// Uploads a firmware file to the Arduino Nano of the device with avrdude. The bool of onStatus
    /// asks for a dialog; the bool of onLog marks an error.
    /// </summary>
    public class FirmwareUpdateService
    {
        private Func<FirmwareUpdateStatus, String, bool, Task> _onStatus;
        private Action<String, bool> _onLog;

        public FirmwareUpdateService(Func<FirmwareUpdateStatus, String, bool, Task> onStatus, Action<String, bool> onLog)
        {
            this._onStatus = onStatus;
            this._onLog = onLog;
        }

        /// <summary>
        /// Any value outside the three named cases, Ready included, gives "Ready".
        /// </summary>
        public static String GetUpdateStatusDisplay(FirmwareUpdateStatus status)
        {
            switch (status)
            {
                case FirmwareUpdateStatus.Success: return "Upload finished";
                case FirmwareUpdateStatus.Cancelled: return "Upload cancelled";
                case FirmwareUpdateStatus.Failed: return "Upload failed";
                default: return "Ready";
            }
        }

        /// <summary>
        /// Asks the device for its firmware name first; a device that doesn't answer as BrireLia FP1
        /// is only written when confirmOtherFirmware gives true.
        /// </summary>
        public async Task UploadFirmwareArduinoNano(String comPort, String filePath, Func<Task<bool>> confirmOtherFirmware)
        {
            String firmwareName;
            try
            {
                // Task.Run keeps the blocking serial query, which can wait up to DeviceService's
                // three-second timeout, off the caller's thread.
                firmwareName = await Task.Run(() => readFirmwareName(comPort));
            }
            catch (Exception ex)
            {
                // Reached when the port can't be opened, because the DeviceService constructor
                // runs outside readFirmwareName's try, and that try only catches timeouts and ERR
                // answers.
                await fail(ex.Message);
                return;
            }
            // A null name (no answer or an ERR answer) or any other name asks the user. Because &&
            // short-circuits, a name starting with "BrireLia FP1" never calls
            // confirmOtherFirmware.
            if ((firmwareName == null || !firmwareName.StartsWith("BrireLia FP1")) && !await confirmOtherFirmware())
            {
                await _onStatus(FirmwareUpdateStatus.Cancelled, null, false);
                return;
            }

            // -D skips the chip erase and -U writes filePath to flash as Intel HEX (":i"). avrdude
            // talks at 115200 baud here, unlike DeviceService's 9600.
            ProcessStartInfo info = new ProcessStartInfo("avrdude", new[] {
                "-p", "atmega328p", "-c", "arduino", "-P", comPort, "-b", "115200", "-D", "-U", $"flash:w:{filePath}:i" });
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            int exitCode;
            try
            {
                using (Process process = Process.Start(info))
                {
                    // avrdude writes its progress to stderr.
                    Task<String> output = process.StandardOutput.ReadToEndAsync();
                    // Stdout is drained in the background while stderr is read line by line, so
                    // neither pipe can fill up and stall avrdude.
                    String line;
                    while ((line = await process.StandardError.ReadLineAsync()) != null)
                    {
                        _onLog(line, false);
                    }
                    // Stdout lines are logged only after stderr has closed, so they follow all
                    // progress lines. Empty lines are dropped and a trailing \r is trimmed.
                    foreach (String outputLine in (await output).Split('\n', StringSplitOptions.RemoveEmptyEntries))
                    {
                        _onLog(outputLine.TrimEnd('\r'), false);
                    }
                    await process.WaitForExitAsync();
                    exitCode = process.ExitCode;
                }
            }
            catch (Win32Exception ex)
            {
                // Process.Start throws Win32Exception when the avrdude executable can't be found
                // or started.
                await fail($"avrdude can't start: {ex.Message}");
                return;
            }
            if (exitCode != 0)
            {
                await fail($"avrdude exited with code {exitCode}");
                return;
            }
            await _onStatus(FirmwareUpdateStatus.Success, "The firmware was written to the device", true);
        }

        private String readFirmwareName(String comPort)
        {
            // The device's sent and received lines go to the log as non-error lines.
            DeviceService device = new DeviceService(comPort, line => _onLog(line, false));
            try
            {
                return device.GetFirmwareName();
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                // A timeout or an ERR answer counts as an unknown firmware: null makes the caller
                // ask for confirmation.
                _onLog(ex.Message, true);
                return null;
            }
            finally
            {
                // Runs even when the query failed, so the port is free for avrdude.
                device.Close();
            }
        }

        /// <summary>
        /// Logs the reason as an error, then reports Failed with the same text and asks for a
        /// dialog.
        /// </summary>
        private async Task fail(String reason)
        {
            _onLog(reason, true);
            await _onStatus(FirmwareUpdateStatus.Failed, reason, true);
        }
    }
}
