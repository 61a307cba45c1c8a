/*
 * A fixed-size modal dialog of message options that holds only OK and Cancel buttons. Either
 * button closes it, and ShowDialog returns the matching result; Enter and Esc are mapped to them.
 * The client and server policies, the ribbon invalidator and the message box are taken in and kept
 * in fields, while the form itself applies nothing on either button.
 */
using OutlookAddIn.Settings;
using System.Drawing;
using System.Windows.Forms;

namespace OutlookAddIn.GUI.Forms
{
    /// <summary>
    /// The options of the message being written, under the client and server policies.
    /// </summary>
    public sealed class MessageOptions : Form, IMessageOptions
    {
        private readonly IClientPolicy _clientPolicy;
        private readonly IServerPolicy _serverPolicy;
        private readonly IRibbonInvalidator _ribbonInvalidator;
        private readonly IOutlookMessageBox _outlookMessageBox;

        public MessageOptions(IClientPolicy pClientPolicy, IServerPolicy pServerPolicy, IRibbonInvalidator pRibbonInvalidator, IOutlookMessageBox pOutlookMessageBox)
        {
            _clientPolicy = pClientPolicy;
            _serverPolicy = pServerPolicy;
            _ribbonInvalidator = pRibbonInvalidator;
            _outlookMessageBox = pOutlookMessageBox;

            // Setting DialogResult on each button is what closes the modal form, so no click
            // handlers are needed.
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 50) };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 50) };

            Text = "Message Options";
            ClientSize = new Size(284, 85);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
        }
    }
}
