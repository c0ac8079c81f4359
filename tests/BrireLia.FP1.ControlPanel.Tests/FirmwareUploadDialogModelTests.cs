/*
 * Checks that FirmwareUploadDialogModel's status text starts as "Ready" and joins the status label
 * and its text with " - ". Also checks that HasLog turns true after AddLog.
 */
using Xunit;

namespace BrireLia.FP1.ControlPanel.Tests
{
    public class FirmwareUploadDialogModelTests
    {
        [Fact]
        public void StatusTextAddsTheTextOnlyWhenThereIsOne()
        {
            FirmwareUploadDialogModel model = new FirmwareUploadDialogModel();
            Assert.Equal("Ready", model.StatusText);

            model.SetStatus(FirmwareUpdateStatus.Failed, "port gone");
            Assert.Equal("Upload failed - port gone", model.StatusText);
        }

        [Fact]
        public void HasLogAfterAddLog()
        {
            FirmwareUploadDialogModel model = new FirmwareUploadDialogModel();
            Assert.False(model.HasLog);

            model.AddLog("line");
            Assert.True(model.HasLog);
        }
    }
}
