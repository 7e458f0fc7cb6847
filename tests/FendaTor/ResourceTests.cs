using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests.FendaTor
{
    /// <summary>
    /// Windows and pages load dictionaries and pictures by pack URI and key; a missing one throws
    /// when the window or page is created. WPF cannot run here, so the test reads what the build
    /// compiled into FendaTor.exe and what the code names.
    /// </summary>
    public class ResourceTests
    {
        [Fact]
        public void DictionariesAndPicturesTheCodeNamesAreShipped()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "RacingWheel.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string project = Path.Combine(root, "FendaTor");

            Assembly fendaTor = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FendaTor.exe"));
            string[] shipped;
            using (ResourceReader reader = new ResourceReader(fendaTor.GetManifestResourceStream("FendaTor.g.resources")))
            {
                shipped = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToArray();
            }

            // Merged by MainWindow, loaded by the pages and FSDevice, and the skin App.xaml merges.
            foreach (string dictionary in new[] { "strings/labelsenglish.baml", "strings/hintsenglish.baml", "themes/images.baml", "themes/lightround.baml" })
            {
                Assert.Contains(dictionary, shipped);
            }

            // Every picture key FSDevice looks up is in Images.xaml, and its picture is shipped.
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var images = XDocument.Load(Path.Combine(project, "Themes", "Images.xaml")).Root.Elements()
                .ToDictionary(element => (string)element.Attribute(x + "Key"), element => element.Value);
            foreach (Match lookup in Regex.Matches(File.ReadAllText(Path.Combine(project, "src", "FSDevice.cs")), "res\\[\"(\\w+)\"\\]"))
            {
                string key = lookup.Groups[1].Value;
                Assert.True(images.ContainsKey(key), key);
                Assert.Contains(images[key].Substring(images[key].IndexOf("component/") + 10).ToLowerInvariant(), shipped);
            }
        }
    }
}
