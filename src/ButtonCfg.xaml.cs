/*
 * Window that edits seven LED preset values. The constructor copies entries 0 to 6 of the given
 * list into numeric controls, and Save closes the window and then raises OnSave with the seven
 * values in the same order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BrireLia.FP1.ControlPanel
{
    public partial class ButtonCfg : MahApps.Metro.Controls.MetroWindow
    {
        public event Action<List<int>> OnSave;

        public ButtonCfg(List<int> ledPresetList)
        {
            InitializeComponent();

            // The list needs at least seven entries. Any entries after the seventh are ignored and
            // left out of the saved list.
            this.numericLedPreset0.Value = ledPresetList[0];
            this.numericLedPreset1.Value = ledPresetList[1];
            this.numericLedPreset2.Value = ledPresetList[2];
            this.numericLedPreset3.Value = ledPresetList[3];
            this.numericLedPreset4.Value = ledPresetList[4];
            this.numericLedPreset5.Value = ledPresetList[5];
            this.numericLedPreset6.Value = ledPresetList[6];
        }

        private void btnSaveBtnCfg_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            OnSave(new List<int>() {
                Convert.ToInt32(this.numericLedPreset0.Value),
                Convert.ToInt32(this.numericLedPreset1.Value),
                Convert.ToInt32(this.numericLedPreset2.Value),
                Convert.ToInt32(this.numericLedPreset3.Value),
                Convert.ToInt32(this.numericLedPreset4.Value),
                Convert.ToInt32(this.numericLedPreset5.Value),
                Convert.ToInt32(this.numericLedPreset6.Value)
            });
        }
    }
}
