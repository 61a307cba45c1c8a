// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: the main window of the mail client.
namespace Microsoft.Office.Interop.Outlook
{
    public class Explorer
    {
        private readonly Application _application;

        public Explorer(Application pApplication, string pCaption)
        {
            _application = pApplication;
            Caption = pCaption;
        }

        public string Caption { get; }

        /// <summary>The reply being written inside the explorer, or null. A public instance property, as the
        /// add-in reads it by late binding.</summary>
        public object ActiveInlineResponse { get; set; }

        public void Activate()
        {
            _application.Activate(this);
        }
    }
}
