/*
 * Main window of the control panel: the user picks a COM port, connects, applies a flap preset,
 * edits LED presets and ASIAIR control values in dialogs, and starts firmware uploads. One
 * connection lives in _device, and every device call goes through runOnDevice. runOnDevice shows a
 * message when there is no connection or a call throws. Sent and received lines reach the debug
 * window's text box only while that window is open. Starting a firmware upload closes the
 * connection first.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;

namespace BrireLia.FP1.ControlPanel
{
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        private DeviceService _device;
        private DebugWindow _debugWindow;

        public MainWindow()
        {
            InitializeComponent();
            // The port list is read once, when the window opens.
            this.comboComPort.ItemsSource = SerialPort.GetPortNames();
            // The Value strings are what ApplyPreset sends in SET PRESET, for example "270" for
            // Open.
            this.comboFlapPosition.ItemsSource = new List<CodelistItemDto>() {
                new CodelistItemDto() { Name = "Open", Value = "270" },
                new CodelistItemDto() { Name = "Closed", Value = "0" }
            };
            this.comboHeaterMode.ItemsSource = new List<CodelistItemDto>() {
                new CodelistItemDto() { Name = "Off", Value = "0" },
                new CodelistItemDto() { Name = "On", Value = "1" }
            };
            // Starts the controls at a new FlapPresetDto's defaults, which the device test shows
            // as brightness 0, position 270 and heater 0.
            FlapPresetDto preset = new FlapPresetDto();
            this.numericBrightness.Value = preset.Brightness;
            this.comboFlapPosition.SelectedValue = preset.FlapPosition;
            this.comboHeaterMode.SelectedValue = preset.FlapHeaterMode;
        }

        public void ShowMessage(String title, String message)
        {
            // The dialog task is discarded, so the caller carries on without waiting for the
            // user's answer.
            _ = this.ShowMessageAsync(title, message);
        }

        /// <summary>
        /// The chosen COM port, or null after telling the user to choose one.
        /// </summary>
        private String getComPort(String title)
        {
            String comPort = this.comboComPort.SelectedItem as String;
            if (comPort == null)
            {
                ShowMessage(title, "Choose a COM port first.");
            }
            return comPort;
        }

        /// <summary>
        /// Runs a device action on the connection; a missing connection or a device error is shown
        /// as a message.
        /// </summary>
        private void runOnDevice(Action<DeviceService> action)
        {
            if (_device == null)
            {
                ShowMessage("Not connected", "Connect to the device first.");
                return;
            }
            // Any exception ends as a message and the connection stays open, whether it is a
            // timeout, an ERR answer or a bad number in a GET answer.
            try
            {
                action(_device);
            }
            catch (Exception ex)
            {
                ShowMessage("Device error", ex.Message);
            }
        }

        private void closeDevice()
        {
            // Also clears the firmware label, so an empty label goes with having no connection.
            _device?.Close();
            _device = null;
            this.labelFirmwareName.Content = null;
        }

        private void log(String line)
        {
            // Lines logged while no debug window is open are lost.
            _debugWindow?.textBox.AppendText(line + Environment.NewLine);
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            String comPort = getComPort("Connect");
            if (comPort == null)
            {
                return;
            }
            // Closes any earlier connection first, so reconnecting to the same port doesn't find
            // it still held by the old one.
            closeDevice();
            try
            {
                // If opening fails, _device stays null from closeDevice, and later actions report
                // "Not connected".
                _device = new DeviceService(comPort, log);
            }
            catch (Exception ex)
            {
                ShowMessage("Device error", ex.Message);
                return;
            }
            // A timeout or ERR answer here shows a message but keeps the connection.
            runOnDevice(device => this.labelFirmwareName.Content = device.GetFirmwareName());
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // An empty brightness box gives a null Value, and Convert.ToInt32 of a boxed null
            // gives 0. A fraction is rounded to even, so 2.5 sends 2. A combo with nothing
            // selected sends an empty field.
            runOnDevice(device => device.ApplyPreset(new FlapPresetDto() {
                Brightness = Convert.ToInt32(this.numericBrightness.Value),
                FlapPosition = this.comboFlapPosition.SelectedValue as String,
                FlapHeaterMode = this.comboHeaterMode.SelectedValue as String
            }));
        }

        private void btnButtonCfg_Click(object sender, RoutedEventArgs e)
        {
            runOnDevice(device =>
            {
                // The presets are read before the dialog opens, so a read error opens no dialog.
                ButtonCfg window = new ButtonCfg(device.GetLedPresets()) { Owner = this };
                // ShowDialog blocks inside the outer runOnDevice. Each save therefore runs its own
                // runOnDevice, which shows a failed write as a message without ending the dialog's
                // action.
                window.OnSave += values => runOnDevice(d => d.SetLedPresets(values));
                window.ShowDialog();
            });
        }

        private void btnAsiairControlCfg_Click(object sender, RoutedEventArgs e)
        {
            runOnDevice(device =>
            {
                // Works as the LED presets do: read first, then each save goes through
                // runOnDevice.
                AsiairControlCfg window = new AsiairControlCfg(device.GetAsiairControlCfg()) { Owner = this };
                window.OnSave += values => runOnDevice(d => d.SetAsiairControlCfg(values));
                window.ShowDialog();
            });
        }

        private void btnDebug_Click(object sender, RoutedEventArgs e)
        {
            // Keeps one debug window at most. Closed clears the field, so the next click creates a
            // new window and log stops writing to the closed one.
            if (_debugWindow == null)
            {
                _debugWindow = new DebugWindow();
                _debugWindow.Owner = this;
                _debugWindow.Closed += (s, args) => _debugWindow = null;
                _debugWindow.Show();
            }
            // Brings an already open window to the front.
            _debugWindow.Activate();
        }

        private async void btnFirmwareUpload_Click(object sender, RoutedEventArgs e)
        {
            String comPort = getComPort("Firmware upload");
            if (comPort == null)
            {
                return;
            }
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "Firmware | *.hex";
            // ShowDialog returns bool?, and only an explicit true continues.
            if (d.ShowDialog() == true)
            {
                // avrdude needs the port.
                closeDevice();
                // The connection stays closed after the dialog, so using the device again needs
                // Connect.
                await this.ShowMetroDialogAsync(new FirmwareUploadDialog(this, comPort, d.FileName));
            }
        }
    }
}
