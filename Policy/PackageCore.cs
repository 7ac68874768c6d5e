/*
 * Holds a named package of deploy commands and cleanup commands, and writes it to or reads it from
 * an XML file. SaveguidXml writes a Package root with a Name attribute and one DeployCommands and
 * one CleanupCommands child, each holding the elements that CommandAgent produces. LoadXml
 * rebuilds the lists from CommandAgent children in the same order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElreVan.Utilities;
using System.IO;

namespace ElreVan.Policy
{
    [Serializable]
    public class PackageCore
    {
        private String packagename="";
        private List<CommandAgent> deployCommands = new List<CommandAgent>();
        private List<CommandAgent> cleanupCommands = new List<CommandAgent>();

        public string PackageName
        {
            get { return packagename; }
            set { packagename = value; }
        }

        public List<CommandAgent> DeployCommands
        {
            get { return deployCommands; }
            set { deployCommands = value; }
        }

        public List<CommandAgent> CleanupCommands
        {
            get { return cleanupCommands; }
            set { cleanupCommands = value; }
        }

        /// <summary>
        /// A null PackageName makes the XAttribute constructor throw ArgumentNullException. Save
        /// overwrites any existing file at filePath.
        /// </summary>
        public void SaveguidXml(string filePath)
        {
            Tracer.LogEntrace(filePath);
            XElement rootElement = new XElement("Package");
            rootElement.Add(new XAttribute("Name", PackageName));

            XElement deployCommandsElement = new XElement("DeployCommands");
            foreach (CommandAgent command in DeployCommands)
                deployCommandsElement.Add(command.GetXmlElement());

            XElement cleanupCommandsElement = new XElement("CleanupCommands");
            foreach (CommandAgent command in CleanupCommands)
                cleanupCommandsElement.Add(command.GetXmlElement());

            rootElement.Add(deployCommandsElement);
            rootElement.Add(cleanupCommandsElement);
            rootElement.Save(filePath);
            Tracer.LogExit();
        }

        /// <summary>
        /// A missing file returns an empty package with an empty name and empty lists. A root
        /// without a Name attribute throws NullReferenceException. Children of several
        /// DeployCommands or CleanupCommands elements are merged into one list, and child elements
        /// with any other name are ignored.
        /// </summary>
        public static PackageCore LoadXml(string filePath)
        {
            Tracer.LogEntrace(filePath);
            PackageCore pcore = new PackageCore();

            if (File.Exists(filePath))
            {
                XElement rootElement = XElement.Load(filePath);
                pcore.PackageName = rootElement.Attribute("Name").Value;
                List<CommandAgent> deploycommands = new List<CommandAgent>(); 
                foreach (XElement e in rootElement.Elements("DeployCommands"))
                    foreach (XElement e1 in e.Elements("CommandAgent"))
                        deploycommands.Add(CommandAgent.LoadXml(e1));
                List<CommandAgent> cleanupcommands = new List<CommandAgent>();
                foreach (XElement e in rootElement.Elements("CleanupCommands"))
                    foreach (XElement e1 in e.Elements("CommandAgent"))
                        cleanupcommands.Add(CommandAgent.LoadXml(e1));
                pcore.DeployCommands = deploycommands;
                pcore.CleanupCommands = cleanupcommands;
            }
            Tracer.LogExit();
            return pcore;
        }
    }
}
