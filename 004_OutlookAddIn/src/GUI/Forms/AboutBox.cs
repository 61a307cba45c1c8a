/*
 * A fixed-size modal dialog that shows the assembly's name and version, with one OK button that
 * closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OutlookAddIn.GUI.Forms
{
    /// <summary>
    /// Names the add-in and its version.
    /// </summary>
    public sealed class AboutBox : Form, IAboutBox
    {
        public AboutBox()
        {
            // The name and version come from the assembly's own metadata, so the label always
            // matches the running build with nothing to update by hand.
            var name = typeof(AboutBox).Assembly.GetName();
            var lblProduct = new Label { Text = name.Name + " " + name.Version, AutoSize = true, Location = new Point(12, 15) };
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(197, 50) };

            Text = "About";
            ClientSize = new Size(284, 85);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            Controls.Add(lblProduct);
            Controls.Add(btnOK);
        }
    }
}
