/*
 * Lets callers show the about dialog modally without depending on the form.
 */
using System.Windows.Forms;

namespace OutlookAddIn.GUI.Forms
{
    public interface IAboutBox
    {
        DialogResult ShowDialog();
    }
}
