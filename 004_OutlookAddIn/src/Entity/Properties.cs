using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Entity
{
    /// <summary>
    /// The user properties the add-in sets on mail items.
    /// </summary>
    public static class Properties
    {
        /// <summary>
        /// Holds the guid of the package a sent mail belongs to.
        /// </summary>
        public static readonly string PackageGuidTag = "PackageGuid";

        /// <summary>
        /// The folder's items whose property is set to a non-empty value.
        /// </summary>
        public static Outlook.Items GetItemsWithProperty(Outlook.MAPIFolder pFolder, string pPropertyName)
        {
            return pFolder.Items.Restrict(string.Format("[{0}] <> ''", pPropertyName));
        }
    }
}
