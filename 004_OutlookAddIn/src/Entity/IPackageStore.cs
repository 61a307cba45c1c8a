using System.Collections;

namespace OutlookAddIn.Entity
{
    /// <summary>
    /// The packages the add-in keeps, one folder each.
    /// </summary>
    public interface IPackageStore
    {
        ArrayList GetPackageFolderListCopy();
    }
}
