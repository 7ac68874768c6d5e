/*
 * Extends a package with a GUID identity and stores it as a GUID-named .pkgx file inside a folder.
 * Beside that file it keeps a Package.PCKS index mapping each GUID to a name and version. Save
 * writes the package file first and then updates the index, so a failure in the index step leaves
 * the new package file in place.
 */
using System;
using ElreVan.Utilities;
using System.IO;


namespace ElreVan.Policy
{
    [Serializable]
    public class FullPackage : PackageCore
    {
        #region Private Variables
        private Guid packageGuid;
        private String rootDirectory;
        #endregion


        #region Public

        /// <summary>
        /// An empty GUID is replaced by a new one on first read, which fixes the identity from then
        /// on. Setting Guid.Empty makes the next read generate another.
        /// </summary>
        public Guid PackageGUID
        {
            get
            {
                if (packageGuid.Equals(Guid.Empty))
                    packageGuid = Guid.NewGuid();
                return packageGuid;
            }
            set { packageGuid = value; }
        }

        public string RootDirectory
        {
            get { return rootDirectory; }
            set { rootDirectory = value; }
        }

        public string GetFilePath(string folder)
        {
            if (Directory.Exists(folder))
                return Path.Combine(folder, PackageGUID + ".pkgx");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, PackageGUID + ".pkgx");
        }

        /// <summary>
        /// Creates the parent of folder when folder is missing. Save calls GetFilePath first, which
        /// has already created folder itself.
        /// </summary>
        public string GetPackagesFilePath(string folder)
        {
            if (Directory.Exists(folder))
                return Path.Combine(folder, "Package.PCKS");
            Directory.CreateDirectory(Path.GetDirectoryName(folder));
            return Path.Combine(folder, "Package.PCKS");
        }

        public void DeleteXml(Guid pkgid, string folder)
        {
            File.Delete(Path.Combine(folder, pkgid + ".pkgx"));
        }

        /// <summary>
        /// An existing index entry gets the current name and its version raised by one. A new entry
        /// starts at version 0, so the first save gives 0 and the second gives 1. Exceptions are
        /// logged and rethrown.
        /// </summary>
        public void Save(string folder)
        {
            try
            {
                SaveguidXml(GetFilePath(folder));
                Package p = Package.LoadXml(GetPackagesFilePath(folder));
                if (p.PackageInfos.ContainsKey(this.PackageGUID))
                {
                    PackageInfo pi = p.PackageInfos[this.PackageGUID];
                    pi.PackageName = this.PackageName;
                    pi.PackageVersion=pi.PackageVersion+1;
                }
                else
                    p.PackageInfos.Add(this.PackageGUID, new PackageInfo(this.PackageName, this.PackageGUID, 0));
                p.Save(GetPackagesFilePath(folder));
            }
            catch (Exception ex)
            {
                Tracer.LogException(ex);
                throw ex;
            }
        }

        #endregion

    }
}
