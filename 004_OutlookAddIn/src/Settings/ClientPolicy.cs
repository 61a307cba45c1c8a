/*
 * Holds the message options form for the message being written.
 */
using OutlookAddIn.GUI.Forms;

namespace OutlookAddIn.Settings
{
    public sealed class ClientPolicy : IClientPolicy
    {
        public MessageOptions PolicyForm { get; set; }
    }
}
