/*
 * Window with no behaviour of its own beyond loading its XAML components.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrireLia.FP1.ControlPanel
{
    public partial class DebugWindow : MahApps.Metro.Controls.MetroWindow
    {
        public DebugWindow()
        {
            InitializeComponent();
        }
    }
}
