/*
 * The Package.PCKS index of a package folder: a PackageInfo for each package GUID. Save writes a
 * Packages root with one PackageInfo child per entry, holding Name, GUID and Version attributes;
 * LoadXml reads them back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElreVan.Utilities;
using System.IO;

namespace ElreVan.Policy
{
    [Serializable]
    public class Package
    {
        private Dictionary<Guid, PackageInfo> packageInfos = new Dictionary<Guid, PackageInfo>();

        public Dictionary<Guid, PackageInfo> PackageInfos
        {
            get { return packageInfos; }
            set { packageInfos = value; }
        }

        /// <summary>
        /// Overwrites any existing file at filePath.
        /// </summary>
        public void Save(string filePath)
        {
            Tracer.LogEntrace(filePath);
            XElement rootElement = new XElement("Packages");
            foreach (PackageInfo pi in PackageInfos.Values)
                rootElement.Add(new XElement("PackageInfo", new XAttribute("Name", pi.PackageName),
                    new XAttribute("GUID", pi.PackageGUID), new XAttribute("Version", pi.PackageVersion)));
            rootElement.Save(filePath);
            Tracer.LogExit();
        }

        /// <summary>
        /// A missing file returns an empty index.
        /// </summary>
        public static Package LoadXml(string filePath)
        {
            Tracer.LogEntrace(filePath);
            Package package = new Package();

            if (File.Exists(filePath))
            {
                foreach (XElement e in XElement.Load(filePath).Elements("PackageInfo"))
                {
                    Guid guid = new Guid(e.Attribute("GUID").Value);
                    package.PackageInfos.Add(guid, new PackageInfo(e.Attribute("Name").Value, guid, int.Parse(e.Attribute("Version").Value)));
                }
            }
            Tracer.LogExit(package.PackageInfos.Count);
            return package;
        }
    }
}
