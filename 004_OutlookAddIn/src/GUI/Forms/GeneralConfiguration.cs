/*
 * A dialog that shows the add-in's status and lets the user change the log file location. The form
 * is built once in code and can be shown many times. Each time it becomes visible, the status line
 * and text box are refilled from the state and settings it was given. Only OK, by click or by
 * Enter, passes the box's text to the logger. Cancel or Esc closes the form with nothing applied.
 */
using OutlookAddIn.Log;
using OutlookAddIn.Service;
using OutlookAddIn.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.GUI.Forms
{
    /// <summary>
    /// Shows the add-in's status and edits the log file location; OK applies the location.
    /// </summary>
    public sealed class GeneralConfiguration : Form
    {
        private readonly Outlook.Application _application;
        private readonly IAddinSettings _addinSettings;
        private readonly IAddinState _addinState;
        private readonly IHttpService _httpService;
        private readonly IOutlookMessageBox _outlookMessageBox;
        private readonly IServicePointConfig _servicePointConfig;
        private readonly Label _lblStatus;
        private readonly TextBox _txtLogFileLocation;

        public GeneralConfiguration(Outlook.Application pApplication, IAddinSettings pAddinSettings, IAddinState pAddinState, IHttpService pHttpService, IOutlookMessageBox pOutlookMessageBox, IServicePointConfig pServicePointConfig)
        {
            _application = pApplication;
            _addinSettings = pAddinSettings;
            _addinState = pAddinState;
            _httpService = pHttpService;
            _outlookMessageBox = pOutlookMessageBox;
            _servicePointConfig = pServicePointConfig;

            _lblStatus = new Label { AutoSize = true, Location = new Point(12, 15) };
            var lblLogFileLocation = new Label { Text = "Log file location:", AutoSize = true, Location = new Point(12, 45) };
            _txtLogFileLocation = new TextBox { Location = new Point(12, 65), Width = 360 };
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, 100) };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(297, 100) };
            // This handler runs before the dialog closes with OK. AcceptButton performs a click,
            // so the location is applied both when the user clicks and when they press Enter.
            btnOK.Click += btnOK_Click;

            Text = "General Configuration";
            ClientSize = new Size(384, 135);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { _lblStatus, lblLogFileLocation, _txtLogFileLocation, btnOK, btnCancel });
        }

        /// <summary>
        /// The form is shown again and again, so its fields are filled each time it appears.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                // Refilled on each show, so an edit discarded with Cancel does not linger in the
                // box, and the status reflects any state change since the last show.
                _lblStatus.Text = new DisplayStatus(_addinState).GetDisplayStatus();
                _txtLogFileLocation.Text = _addinSettings.LogFileLocation;
            }
            base.OnVisibleChanged(e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The text goes over exactly as typed, empty or not; no check of the path is made
            // here.
            Logger.SetLogFileLocation(_txtLogFileLocation.Text);
        }
    }
}
