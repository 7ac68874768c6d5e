/*
 * Tests the utility classes: FileUtil copying, Tracer output, StringUtil list helpers, the string
 * comparer, ListBoxItemWithTag, XmlWrapper and the directory helpers. Files are built inside a
 * TempFolder that is removed on dispose. The Tracer test captures trace output through a listener
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using ElreVan.Collections.Generic;
using ElreVan.DirectoryServices;
using ElreVan.Utilities;
using ElreVan.Windows.Forms;
using Xunit;

namespace ElreVan.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void FolderTreesAreCopied()
        {
            using (var temp = new TempFolder())
            {
                temp.File("src/a.txt", "a");
                temp.File("src/sub/b.txt", "b");
                string source = Path.Combine(temp.Path, "src");

                // CopyDirectory returns a flag and CopyFolder returns nothing, so both are judged
                // by sub/b.txt arriving, which shows they copy subfolders.
                Assert.True(FileUtil.CopyDirectory(source, Path.Combine(temp.Path, "copy")));
                FileUtil.CopyFolder(source, Path.Combine(temp.Path, "folder"));

                foreach (string copy in new[] { "copy", "folder" })
                    Assert.Equal("b", File.ReadAllText(Path.Combine(temp.Path, copy, "sub", "b.txt")));
            }
        }

        [Fact]
        public void CopyDirectoryOntoAnExistingFileNeedsOverwrite()
        {
            using (var temp = new TempFolder())
            {
                string source = Path.GetDirectoryName(temp.File("src/a.txt", "new"));
                string target = temp.File("dst/a.txt", "old");
                string destination = Path.GetDirectoryName(target);

                // With overwrite off, dst/a.txt keeps "old" and CopyDirectory returns false.
                Assert.False(FileUtil.CopyDirectory(source, destination, false, true));
                Assert.Equal("old", File.ReadAllText(target));
                // With overwrite on, the same copy succeeds and replaces the file.
                Assert.True(FileUtil.CopyDirectory(source, destination, true));
                Assert.Equal("new", File.ReadAllText(target));
            }
        }

        [Fact]
        public void TracerNamesTheCallerOfEachEntryExitAndMessage()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            // The listener is removed in finally, so later tests do not write into this writer
            // even if the assertion throws.
            Trace.Listeners.Add(listener);
            try
            {
                Assert.True(FileUtil.CopyDirectory("/no/such/folder", "/tmp/unused"));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            string trace = writer.ToString();
            // The defaulted optional arguments appear in the entry line as the two False values.
            Assert.Contains("Enter FileUtil.CopyDirectory(/no/such/folder, /tmp/unused, False, False)", trace);
            // The expected message shows the source path with a trailing separator added.
            Assert.Contains("FileUtil.CopyDirectory: Source folder does not exist while copying: /no/such/folder/", trace);
            Assert.Contains("Exit FileUtil.CopyDirectory: True", trace);
        }

        [Fact]
        public void StringUtilQuotesAndFiltersLists()
        {
            Assert.Equal("\"a b\"", StringUtil.AddDoubleQuotes("a b"));
            // Input that already starts with a quote comes back unchanged, not quoted twice.
            Assert.Equal("\"a b\"", StringUtil.AddDoubleQuotes("\"a b\""));
            Assert.Equal("a b", StringUtil.RemoveDoubleQuotes("\"a b\""));
            var list = new List<string> { "b", "a", "b", "c" };
            Assert.Equal(new[] { "b", "a", "c" }, StringUtil.RemoveDuplicates(list));
            // The list still holds its duplicate "b" here, showing RemoveDuplicates built a new
            // list rather than changing its input.
            Assert.Equal(new[] { "b", "c" }, StringUtil.RemoveEntriesFromList(list, new List<string> { "a", "z" }));
            // Index 2 equals each string's length, the largest startIndex Insert accepts, so the
            // value is appended at the end.
            Assert.Equal(new[] { "ab-", "cd-" }, StringUtil.Insert(new List<string> { "ab", "cd" }, 2, "-"));
            // The spaces after commas are taken into the separators, so they do not appear in the
            // values.
            Assert.Equal(new[] { "web01", "web02", "db01" }, StringUtil.GetCommaSeperatedValues("web01, web02,db01"));
        }

        [Fact]
        public void ListBoxItemShowsItsTextAndCarriesItsTag()
        {
            var tag = new object();
            var item = new ListBoxItemWithTag("Server 1", tag);

            Assert.Equal("Server 1", item.ToString());
            Assert.Same(tag, item.Tag);
        }

        [Fact]
        public void StringComparerIgnoresCaseUnlessToldOtherwise()
        {
            // The default comparer ignores case, so a key added as WEB01 is found as web01.
            var hosts = new Dictionary<string, int>(new ElreVanIEqualityStringComparer()) { { "WEB01", 1 } };

            Assert.Equal(1, hosts["web01"]);
            Assert.False(new ElreVanIEqualityStringComparer(StringComparison.Ordinal).Equals("WEB01", "web01"));

            // Where the current culture lowercases I as a dotless i, keys still hash alike.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                // The default mode, InvariantCultureIgnoreCase, makes GetHashCode use
                // ToLowerInvariant, so the Turkish current culture does not change the hash of
                // "FILE" or "file".
                Assert.Contains("file", new HashSet<string>(new[] { "FILE" }, new ElreVanIEqualityStringComparer()));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void XmlWrapperAppendsAnEscapedTextElement()
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("Config");
            document.AppendChild(root);

            // The text a<b&c should appear escaped in the serialized document.
            XmlWrapper.AddElement(document, root, "Path", "a<b&c");

            Assert.Equal("<Config><Path>a&lt;b&amp;c</Path></Config>", document.OuterXml);
        }

        [Fact]
        public void AccountPolicyRulesTakeTheDomainOfADnAndMinutesOfAnInterval()
        {
            // The escaped comma splits "Doe\, Ann" into two parts, but neither starts with DC=, so
            // both drop out and only the three DC parts remain.
            Assert.Equal("DC=corp,DC=example,DC=com", ActiveDirectoryUtility.GetDomainDNFromThisDN(@"CN=Doe\, Ann,OU=Staff,DC=corp,DC=example,DC=com"));
            // 1.5 hours is 90.0 TotalMinutes and the int cast gives 90; any fraction of a minute
            // would be truncated.
            Assert.Equal(90, ((TimeSpan?)TimeSpan.FromHours(1.5)).ConvertTimeSpanToMinutes());
            Assert.Null(((TimeSpan?)null).ConvertTimeSpanToMinutes());
        }
    }
}
