// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: a folder holding its items in memory.
namespace Microsoft.Office.Interop.Outlook
{
    public class MAPIFolder
    {
        public Items Items { get; } = new Items();
    }
}
