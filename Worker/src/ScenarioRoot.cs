using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Serialization;

namespace Worker
{
    /// <summary>
    /// The body of a save request: the package to write and the scenario it holds.
    /// </summary>
    public class ScenarioRoot
    {
        public ScenarioFile File { get; set; }

        [XmlArrayItem("Item")]
        public List<ScenarioItem> Scenario { get; set; }

        /// <summary>
        /// Names the items that have no name after the last segment of their url, and returns
        /// the items whose content must be fetched: all of them for an empty scenarioPath (save
        /// as), else those that do not point into the package at scenarioPath.
        /// </summary>
        public IEnumerable<ScenarioItem> SetupSources(string scenarioPath)
        {
            foreach (var item in Scenario) {
                if (string.IsNullOrEmpty(item.Name)) {
                    item.Name = new Uri(item.Url).Segments.Last();
                }
            }

            if (string.IsNullOrEmpty(scenarioPath)) {
                return Scenario.ToList();
            }

            return Scenario.Where(item => !IsInPackage(new Uri(item.Url), scenarioPath)).ToList();
        }

        public ICollection<string> GetScenarioContentFiles()
        {
            return Scenario.Select(item => Path.GetFileName(HttpUtility.UrlDecode(item.Name))).ToList();
        }

        private static bool IsInPackage(Uri url, string scenarioPath)
        {
            if (!Utils.IsLocalAddressHost(url.Host)) {
                return false;
            }

            // UrlToFilepath gives a Windows path: the package is the folder part of it.
            string file = Utils.UrlToFilepath(url);
            int separator = file.LastIndexOf('\\');
            return separator > 0 && string.Equals(file.Substring(0, separator), scenarioPath, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class ScenarioFile
    {
        [XmlAttribute]
        public string Path { get; set; }
    }

    public class ScenarioItem
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Url { get; set; }
    }
}
