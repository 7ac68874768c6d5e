/*
 * Saves a package with one deploy command into a folder, loads it back, and writes the folder's
 * Package.PCKS index as a CSV and an HTML report.
 * Usage: mono ElreVan.Example.exe FOLDER PACKAGE-NAME COMMAND [ARGUMENTS]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElreVan.Policy;
using ElreVan.Reports;

namespace ElreVan.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With fewer than three arguments the program prints usage and exits with code 2;
            // ARGUMENTS is optional and becomes an empty string.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: mono ElreVan.Example.exe FOLDER PACKAGE-NAME COMMAND [ARGUMENTS]");
                return 2;
            }
            // GetFullPath resolves a relative FOLDER against the current directory, so the printed
            // paths and the HTML title show an absolute folder.
            string folder = Path.GetFullPath(args[0]);

            // Save writes the package file and the folder's Package.PCKS index, and the report
            // further down reads that index back.
            var package = new FullPackage { PackageName = args[1] };
            package.DeployCommands.Add(new CommandAgent { Executer = args[2], Arguments = args.Length > 3 ? args[3] : "", SuccessCode = "0" });
            package.Save(folder);
            Console.WriteLine("Saved package: " + package.GetFilePath(folder));

            // Reading the file just written back through PackageCore.LoadXml shows the deploy
            // command survives the round trip.
            PackageCore loaded = PackageCore.LoadXml(package.GetFilePath(folder));
            foreach (CommandAgent command in loaded.DeployCommands)
                Console.WriteLine("Loaded {0}, deploy command: {1} {2}", loaded.PackageName, command.Executer, command.Arguments);

            string[] columns = { "Name", "GUID", "Version" };
            // Each index entry becomes a row keyed by the same names as columns, so both reports
            // fill each column from the matching key.
            List<Dictionary<string, object>> rows = Package.LoadXml(package.GetPackagesFilePath(folder)).PackageInfos.Values
                .Select(info => new Dictionary<string, object> { { "Name", info.PackageName }, { "GUID", info.PackageGUID }, { "Version", info.PackageVersion } })
                .ToList();
            string csv = Path.Combine(folder, "Packages.csv");
            CSVExport.Export(new CSVData(columns, rows), csv);
            Console.WriteLine("Wrote " + csv);
            string html = Path.Combine(folder, "Packages.html");
            // rows.Count is passed as the total record count that the report prints.
            HTMLReports.SaveReportToFile(columns, rows, html, "Packages in " + folder, "<TITLE>Packages</TITLE>", rows.Count);
            Console.WriteLine("Wrote " + html);
            return 0;
        }
    }
}
