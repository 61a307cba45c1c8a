using System.Collections;
using System.IO;

namespace OutlookAddIn.Entity
{
    /// <summary>
    /// Keeps each package as a subfolder of one folder on disk.
    /// </summary>
    public sealed class PackageStore : IPackageStore
    {
        private readonly string _packagesPath;

        public PackageStore(string pPackagesPath)
        {
            _packagesPath = pPackagesPath;
        }

        /// <summary>
        /// The package folders' paths, read from disk on each call, so the caller owns the list.
        /// </summary>
        public ArrayList GetPackageFolderListCopy()
        {
            var packageFolders = new ArrayList();
            if (Directory.Exists(_packagesPath))
            {
                packageFolders.AddRange(Directory.GetDirectories(_packagesPath));
            }
            return packageFolders;
        }
    }
}
