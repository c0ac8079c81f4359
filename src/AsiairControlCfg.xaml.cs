/*
 * Edits a 19-entry integer configuration in a window. The constructor loads a checkbox from entry
 * 0 and seventeen numeric controls from entries 2 to 18. The Save button closes the window and
 * raises OnSave with a new list in the same layout. The checkbox sets both of the first two saved
 * entries and decides the text of two labels, which setSystemLabels updates when the box is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BrireLia.FP1.ControlPanel
{
    public partial class AsiairControlCfg : MahApps.Metro.Controls.MetroWindow
    {
        public event Action<List<int>> OnSave;

        public AsiairControlCfg(List<int> asiairControlCfg)
        {
            InitializeComponent();
            // Only entry 0 decides the checkbox. Entry 1 is not read, because saving rebuilds it
            // from the checkbox. The list must have at least 19 entries, or the indexing below
            // throws.
            this.chkEnableShutdownAsiairMode.IsChecked = asiairControlCfg[0] == 0;
            this.setSystemLabels();

            this.asiairDc10.Value = asiairControlCfg[2];
            this.asiairDc15.Value = asiairControlCfg[3];
            this.asiairDc20.Value = asiairControlCfg[4];
            this.asiairDc25.Value = asiairControlCfg[5];
            this.asiairDc30.Value = asiairControlCfg[6];
            this.asiairDc35.Value = asiairControlCfg[7];
            this.asiairDc40.Value = asiairControlCfg[8];
            this.asiairDc45.Value = asiairControlCfg[9];
            this.asiairDc50.Value = asiairControlCfg[10];
            this.asiairDc55.Value = asiairControlCfg[11];
            this.asiairDc60.Value = asiairControlCfg[12];
            this.asiairDc65.Value = asiairControlCfg[13];
            this.asiairDc70.Value = asiairControlCfg[14];
            this.asiairDc75.Value = asiairControlCfg[15];
            this.asiairDc80.Value = asiairControlCfg[16];
            this.asiairDc85.Value = asiairControlCfg[17];
            this.asiairDc90.Value = asiairControlCfg[18];
        }

        /// <summary>
        /// Swaps the texts of lblOff and lbl5: when checked, lblOff reads "LID CLOSED" and lbl5
        /// reads "LID OPENED", and when unchecked it is the reverse.
        /// </summary>
        private void setSystemLabels()
        {
            lblOff.Content = this.chkEnableShutdownAsiairMode.IsChecked == true ? "LID CLOSED, LED OFF" : "LID OPENED, LED OFF";
            lbl5.Content = this.chkEnableShutdownAsiairMode.IsChecked == true ? "LID OPENED, LED OFF" : "LID CLOSED, LED OFF";
        }

        private void btnSaveAsiairControlCfg_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Checked yields [0, 4097, dc10 … dc90] and unchecked yields [4097, 0, dc10 … dc90].
            // Reopening with either list restores the checkbox, since entry 0 equal to 0 means
            // checked.
            OnSave(new List<int>() {
                this.chkEnableShutdownAsiairMode.IsChecked == true ? 0 : 4096 + 1,
                this.chkEnableShutdownAsiairMode.IsChecked == true  ? 4096 + 1 : 0,
                Convert.ToInt32(this.asiairDc10.Value),
                Convert.ToInt32(this.asiairDc15.Value),
                Convert.ToInt32(this.asiairDc20.Value),
                Convert.ToInt32(this.asiairDc25.Value),
                Convert.ToInt32(this.asiairDc30.Value),
                Convert.ToInt32(this.asiairDc35.Value),
                Convert.ToInt32(this.asiairDc40.Value),
                Convert.ToInt32(this.asiairDc45.Value),
                Convert.ToInt32(this.asiairDc50.Value),
                Convert.ToInt32(this.asiairDc55.Value),
                Convert.ToInt32(this.asiairDc60.Value),
                Convert.ToInt32(this.asiairDc65.Value),
                Convert.ToInt32(this.asiairDc70.Value),
                Convert.ToInt32(this.asiairDc75.Value),
                Convert.ToInt32(this.asiairDc80.Value),
                Convert.ToInt32(this.asiairDc85.Value),
                Convert.ToInt32(this.asiairDc90.Value)
            });            
        }

        private void chkEnableShutdownAsiairMode_Checked(object sender, RoutedEventArgs e)
        {
            this.setSystemLabels();
        }
    }
}
