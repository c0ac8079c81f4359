using System;
using System.IO.Ports;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;

namespace BrireLia.FP1.ControlPanel
{
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            this.comboComPort.ItemsSource = SerialPort.GetPortNames();
        }

        public void ShowMessage(String title, String message)
        {
            _ = this.ShowMessageAsync(title, message);
        }

        private async void btnFirmwareUpload_Click(object sender, RoutedEventArgs e)
        {
            String comPort = this.comboComPort.SelectedItem as String;
            if (comPort == null)
            {
                ShowMessage("Firmware upload", "Choose a COM port first.");
                return;
            }
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "Firmware | *.hex";
            if (d.ShowDialog() == true)
            {
                await this.ShowMetroDialogAsync(new FirmwareUploadDialog(this, comPort, d.FileName));
            }
        }
    }
}
