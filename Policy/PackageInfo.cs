/*
 * One entry of the Package.PCKS index: a package's name and version under its GUID.
 */
using System;

namespace ElreVan.Policy
{
    /// <summary>
    /// Serializable like Package, though Package.Save and LoadXml go through XML attributes and do
    /// not use it.
    /// </summary>
    [Serializable]
    public class PackageInfo
    {
        private String packageName;
        private Guid packageGuid;
        private int packageVersion;

        public PackageInfo(string packageName, Guid packageGuid, int packageVersion)
        {
            this.packageName = packageName;
            this.packageGuid = packageGuid;
            this.packageVersion = packageVersion;
        }

        public string PackageName
        {
            get { return packageName; }
            set { packageName = value; }
        }

        /// <summary>
        /// PackageGUID has no setter because it is the key of this entry in Package.PackageInfos,
        /// and changing it would leave the entry filed under its old key.
        /// </summary>
        public Guid PackageGUID
        {
            get { return packageGuid; }
        }

        public int PackageVersion
        {
            get { return packageVersion; }
            set { packageVersion = value; }
        }
    }
}
