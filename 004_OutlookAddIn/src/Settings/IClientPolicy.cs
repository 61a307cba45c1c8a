using OutlookAddIn.GUI.Forms;

namespace OutlookAddIn.Settings
{
    /// <summary>
    /// The policy the user sets for the message being written.
    /// </summary>
    public interface IClientPolicy
    {
        /// <summary>
        /// The message options form being shown.
        /// </summary>
        MessageOptions PolicyForm { get; set; }
    }
}
