// Stand-in for the MahApps.Metro controls that the control panel uses: plain WPF controls with
// only the members that the project calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MahApps.Metro.Controls.Dialogs;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public MetroDialogSettings MetroDialogOptions { get; } = new MetroDialogSettings();
    }

    /// <summary>
    /// A text box holding a number; Value is null while the text is not a number, and never below
    /// Minimum.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public double Minimum { get; set; } = double.MinValue;

        public double? Value
        {
            get { return double.TryParse(Text, out double value) ? Math.Max(value, Minimum) : null; }
            set { Text = value?.ToString(); }
        }
    }

    public class ProgressRing : ProgressBar
    {
        public ProgressRing()
        {
            IsIndeterminate = true;
        }
    }
}
