// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: the session of the stand-in
// application, whose default folders are made empty when first asked for and kept in memory.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> _folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            lock (_folders)
            {
                if (!_folders.TryGetValue(FolderType, out var folder))
                {
                    folder = new MAPIFolder();
                    _folders.Add(FolderType, folder);
                }
                return folder;
            }
        }
    }

    public enum OlDefaultFolders
    {
        olFolderSentMail = 5
    }
}
