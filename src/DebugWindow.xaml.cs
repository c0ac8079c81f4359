using System;
using System.Windows;
using System.Windows.Controls;
using static System.Environment;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Text.Json;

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
