/*
 * Uploads a firmware file to a device on the given port through FirmwareUpdateService and shows
 * progress through a bound view model. The constructor routes the service's status callback to the
 * view model, with an optional message on the parent window, and routes its log callback to
 * timestamped log lines. Upload runs while a loader is visible and asks the user to confirm if the
 * device's firmware is foreign. FirmwareUploadDialogModel holds the status and the log and raises
 * change notifications for its computed properties. The log can be saved to a text file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;

namespace BrireLia.FP1.ControlPanel
{
    public partial class FirmwareUploadDialog : CustomDialog
    {
        private String _comPort;
        private String _filePath;
        private MainWindow _parentWindow;

        private FirmwareUploadDialogModel _viewModel;
        private FirmwareUpdateService _firmwareUpdateService;

        public FirmwareUploadDialog(MainWindow parentWnd, String comPort, String filePath)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new FirmwareUploadDialogModel();

            this._parentWindow = parentWnd;
            this._comPort = comPort;
            this._filePath = filePath;
            this.labelComPort.Content = comPort;
            this.labelFilePath.Content = filePath;

            // Every status change updates the view model. A message box on the parent window,
            // titled with the status display text, is shown only when displayDialog is true.
            this._firmwareUpdateService = new FirmwareUpdateService(async (status, text, displayDialog) =>
            {
                _viewModel.SetStatus(status, text);
                if (displayDialog) {
                    _parentWindow.ShowMessage(FirmwareUpdateService.GetUpdateStatusDisplay(status), text);
                }
            },
            (text, isError) =>
            {
                // Each line gets the local time in yyyy.MM.dd HH:mm:ss form and an INFO or ERROR
                // tag chosen by isError.
                _viewModel.AddLog($"{DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss")} [{(isError ? "ERROR" : "INFO")}]: {text}");
            });
        }

        private async void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // The loader stays visible for the whole awaited upload, including any confirmation
            // prompt, and is hidden once the upload returns.
            loader.Visibility = Visibility.Visible;
            await _firmwareUpdateService.UploadFirmwareArduinoNano(_comPort, _filePath,
            async () =>
            {
                // Callback for a device whose firmware is not BrireLia FP1; only an Affirmative
                // answer lets the upload continue, any other result returns false.
                MetroWindow parentWindow = Application.Current.MainWindow as MetroWindow;
                parentWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Theme;
                var result = await DialogManager.ShowMessageAsync(parentWindow, "Warning",
                    "The firmware of connected device is not BrireLia FP1. Do you wish to proceed?",
                    MessageDialogStyle.AffirmativeAndNegative, parentWindow.MetroDialogOptions);
                if (result == MessageDialogResult.Affirmative)
                {
                    return true;
                }
                return false;
            });
            loader.Visibility = Visibility.Hidden;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The hide task is discarded, so the click returns without waiting for the dialog to
            // close.
            _ = DialogManager.HideMetroDialogAsync(this._parentWindow, this);
        }

        private void btnSaveLog_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog d = new Microsoft.Win32.SaveFileDialog();
            // Suggests a default name of the form Log_yyyyMMdd_HHmmss.txt. Nothing is written if
            // the user cancels.
            d.FileName = "Log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";
            d.Filter = "Text File | *.txt";
            bool? result = d.ShowDialog();
            if (result == true) {
                var writer = new StreamWriter(d.OpenFile());
                foreach (var item in _viewModel.GetLog()) {
                    writer.WriteLine(item);
                }
                // Disposing the writer flushes the buffered lines and closes the stream that the
                // dialog opened.
                writer.Dispose();
            }            
        }
    }

    public class FirmwareUploadDialogModel : System.ComponentModel.INotifyPropertyChanged
    {
        private List<String> _log = null;
        private FirmwareUpdateStatus _status;
        private String _statusText;

        /// <summary>
        /// A new model starts at Ready, with no status text and an empty log.
        /// </summary>
        public FirmwareUploadDialogModel()
        {
            this._status = FirmwareUpdateStatus.Ready;
            this._statusText = null;
            this._log = new List<string>();
        }

        public String StatusText
        {
            get
            {                
                // Gives the status display text alone when _statusText is null or blank; otherwise
                // the display text is followed by " - " and _statusText.
                return $"{FirmwareUpdateService.GetUpdateStatusDisplay(_status)}{(String.IsNullOrWhiteSpace(_statusText) ? String.Empty : $" - {_statusText}")}";
            }
        }

        public System.Windows.Media.Brush StatusTextForegroundColor
        {
            get
            {
                // Yellow for Ready, green for Success, and red for every other status.
                return _status == FirmwareUpdateStatus.Ready ? System.Windows.Media.Brushes.Yellow :
                    _status == FirmwareUpdateStatus.Success ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
            }
        }

        public FirmwareUpdateStatus Status
        {
            get { return _status; }
        }

        public void SetStatus(FirmwareUpdateStatus status, String statusText)
        {
            this._status = status;
            this._statusText = statusText;
            // Both computed properties read the status fields, so both notifications are raised
            // for bindings to re-read them.
            OnPropertyChanged("StatusText");
            OnPropertyChanged("StatusTextForegroundColor");
        }

        public bool HasLog
        {
            get { return this._log.Count > 0; }
        }
        public void AddLog(String log)
        {
            this._log.Add(log);
            // HasLog is derived from the list count, so each addition raises a notification for
            // it.
            OnPropertyChanged("HasLog");
        }

        public List<String> GetLog()
        {
            // Returns the model's own list. Changes made through it raise no HasLog notification.
            return this._log;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
