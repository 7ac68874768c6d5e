/*
 * Checks that a CommandAgent and a PackageCore come back unchanged after writing to XML and
 * loading, and how FullPackage saves into a folder. The Command helper sets every CommandAgent
 * property to a non-default value, so a field lost on the way fails an assertion. The FullPackage
 * test reads the Package.PCKS index through Package.LoadXml and the package file through
 * PackageCore.LoadXml.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElreVan.Policy;
using Xunit;

namespace ElreVan.Tests
{
    public class PolicyTests
    {
        private static CommandAgent Command(string executer)
        {
            return new CommandAgent
            {
                Executer = executer, Arguments = "/s /y", FileCopyOption = CopyOption.Overwrite,
                FileOrFolderPath = @"C:\src", CopyTo = @"D:\dst", RunInteractively = true, SuccessCode = "0", QuitOnFailure = true
            };
        }

        [Fact]
        public void CommandAgentReadsBackFromItsXml()
        {
            // Converting to text and parsing again checks that the element survives its string
            // form, not just the in-memory tree.
            CommandAgent back = CommandAgent.LoadXml(XElement.Parse(Command("xcopy").GetXmlElement().ToString()));

            Assert.Equal("xcopy", back.Executer);
            Assert.Equal("/s /y", back.Arguments);
            Assert.Equal(CopyOption.Overwrite, back.FileCopyOption);
            Assert.Equal(@"C:\src", back.FileOrFolderPath);
            Assert.Equal(@"D:\dst", back.CopyTo);
            Assert.True(back.RunInteractively);
            Assert.Equal("0", back.SuccessCode);
            Assert.True(back.QuitOnFailure);
        }

        [Fact]
        public void CommandAgentWithAnUnknownCopyOptionDoesNotLoad()
        {
            XElement xml = Command("xcopy").GetXmlElement();
            // CopyOption has only DoNotOverwrite and Overwrite, so LoadXml is expected to reject
            // "Merge" with ArgumentException rather than fall back to a default.
            xml.Element("FileCopyOption").Value = "Merge";

            Assert.Throws<ArgumentException>(() => CommandAgent.LoadXml(xml));
        }

        [Fact]
        public void PackageLoadsBackWithItsCommandsInOrder()
        {
            using (var temp = new TempFolder())
            {
                var package = new PackageCore { PackageName = "Agent" };
                package.DeployCommands.Add(Command("setup.exe"));
                package.DeployCommands.Add(Command("xcopy"));
                package.CleanupCommands.Add(Command("cleanup.cmd"));
                string file = Path.Combine(temp.Path, "agent.xml");
                package.SaveguidXml(file);

                // The Executer names are compared in order, so LoadXml must keep commands in the
                // order they were saved.
                PackageCore back = PackageCore.LoadXml(file);

                Assert.Equal("Agent", back.PackageName);
                Assert.Equal(new[] { "setup.exe", "xcopy" }, back.DeployCommands.ConvertAll(c => c.Executer));
                Assert.Equal("cleanup.cmd", Assert.Single(back.CleanupCommands).Executer);
            }
        }

        [Fact]
        public void FullPackageSavedTwiceIsIndexedAtVersionOneAndDeletes()
        {
            using (var temp = new TempFolder())
            {
                string folder = Path.Combine(temp.Path, "packages");
                // Saving the same package again under a new name should leave one index entry
                // under its GUID, holding the new name and still version 1.
                var package = new FullPackage { PackageName = "Agent" };
                package.DeployCommands.Add(Command("setup.exe"));
                package.Save(folder);
                package.PackageName = "Agent 2";
                package.Save(folder);

                PackageInfo info = Package.LoadXml(package.GetPackagesFilePath(folder)).PackageInfos[package.PackageGUID];
                Assert.Equal("Agent 2", info.PackageName);
                Assert.Equal(1, info.PackageVersion);
                string file = package.GetFilePath(folder);
                // The file is named by the GUID plus .pkgx, so renaming the package does not move
                // it.
                Assert.Equal(package.PackageGUID + ".pkgx", Path.GetFileName(file));
                Assert.Equal("setup.exe", Assert.Single(PackageCore.LoadXml(file).DeployCommands).Executer);

                package.DeleteXml(package.PackageGUID, folder);
                // DeleteXml, given the GUID and folder, removes that .pkgx file.
                Assert.False(File.Exists(file));
            }
        }
    }
}
