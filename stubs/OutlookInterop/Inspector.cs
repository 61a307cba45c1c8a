// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: a window showing one item.
namespace Microsoft.Office.Interop.Outlook
{
    public class Inspector
    {
        private readonly Application _application;

        public Inspector(Application pApplication, object pItem, string pCaption)
        {
            _application = pApplication;
            CurrentItem = pItem;
            Caption = pCaption;
        }

        public object CurrentItem { get; }
        public string Caption { get; }

        public void Activate()
        {
            _application.Activate(this);
        }
    }
}
