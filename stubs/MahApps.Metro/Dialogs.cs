// Stand-in for the MahApps.Metro dialogs: a message dialog is a WPF message box, and a custom
// dialog is shown in a window of its own, owned by the window that shows it.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle { Affirmative, AffirmativeAndNegative }

    public enum MessageDialogResult { Negative, Affirmative }

    public enum MetroDialogColorScheme { Theme }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public class CustomDialog : ContentControl
    {
        public string Title { get; set; }
    }

    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            // The settings argument is ignored, and the message box blocks until it is closed,
            // returning a completed task. In MahApps the dialog is drawn inside the window and the
            // task completes when the user answers.
            MessageBoxResult result = MessageBox.Show(window, message, title,
                style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.YesNo : MessageBoxButton.OK);
            return Task.FromResult(result == MessageBoxResult.Yes || result == MessageBoxResult.OK
                ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }

        public static Task ShowMetroDialogAsync(this MetroWindow window, CustomDialog dialog)
        {
            new Window
            {
                Owner = window,
                Title = dialog.Title,
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.Show();
            return Task.CompletedTask;
        }

        public static Task HideMetroDialogAsync(this MetroWindow window, CustomDialog dialog)
        {
            Window.GetWindow(dialog)?.Close();
            return Task.CompletedTask;
        }
    }
}
