/*
 * Exercises the running worker over HTTP: the about counters, building packages with scenario save
 * and saveas from the content server's files, cancel, progress and error codes. A few Worker types
 * are also called directly. xunit makes a new instance per test, so each test gets its own package
 * name and its own current directory. Progress is polled until it reaches 100, or 101 after a
 * cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Worker;
using Xunit;

namespace Tests
{
    [Collection("Worker")]
    public class WorkerTests
    {
        /// <summary>
        /// A relative name, resolved against the current directory set in the constructor.
        /// </summary>
        private readonly string package = "pkg-" + Guid.NewGuid().ToString("N") + ".zip";

        public WorkerTests()
        {
            // progress and cancel find a package by Utils.UrlToFilepath, which keeps a relative
            // name as it is, so the packages are named relative to a folder of their own.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void AboutInfoCountsRequests()
        {
            var first = XElement.Parse(WorkerFixture.ReadText(WorkerFixture.Request("api/v1/about/info")));
            var info = XElement.Parse(WorkerFixture.ReadText(WorkerFixture.Request("api/v1/about/info"))).Element("Server");

            Assert.Equal("Quavezo Worker", (string)info.Element("Name"));
            // The second info response counts exactly one request more than the first.
            Assert.Equal((long)first.Element("Server").Element("RequestsReceived") + 1, (long)info.Element("RequestsReceived"));
            Assert.True((long)info.Element("ResponsesSent") >= 1);
            Assert.True((long)info.Element("ContentBytesSent") > 0);
            Assert.Equal(1, (long)info.Element("ActiveTaskNumber"));
            Assert.True(TimeSpan.Parse((string)info.Element("Uptime")) > TimeSpan.Zero);
            // Parse throws on an unreadable build date, which fails the test.
            DateTime.Parse((string)first.Element("Build").Element("Date"));
            Assert.NotNull(info.Element("ErrorsSent"));
            Assert.NotNull(info.Element("RequestsDropped"));
            Assert.NotNull(info.Element("ContentBytesReceived"));
        }

        [Fact]
        public void SaveAsBuildsPackageFromRemoteSources()
        {
            // The first item has no Name, so its entry takes the name from its URL.
            var status = XElement.Parse(WorkerFixture.ReadText(SaveRequest("saveas", Item(null, "files/image.png"), Item("notes.txt", "files/notes.txt"))));
            // The state is matched by local name regardless of namespace; timing decides whether
            // it is still Scheduled or already InProgress.
            Assert.Contains(status.Elements().Single(e => e.Name.LocalName == "State").Value, new[] { "Scheduled", "InProgress" });

            WaitForProgress(100);

            // The png entry gets an image.pngqqq entry beside it, while notes.txt gets none.
            Assert.Equal(new[] { "image.png", "image.pngqqq", "notes.txt", "scenario.xml" }, Entries(package));
            // Progress asked with a different token gets 400.
            Assert.Equal(HttpStatusCode.BadRequest, Progress("another session").StatusCode);
        }

        [Fact]
        public void SaveDropsObsoleteFilesAndKeepsPreviewsOfUsedOnes()
        {
            // An existing package in which notes.txt and old.png each have a qqq entry.
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create)) {
                foreach (var name in new[] { "notes.txt", "notes.txtqqq", "old.png", "old.pngqqq", "scenario.xml" }) {
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) {
                        writer.Write(name);
                    }
                }
            }

            WorkerFixture.ReadText(SaveRequest("save", Item("notes.txt", "files/notes.txt")));
            WaitForProgress(100);

            // notes.txt is still used, so its qqq entry is kept; both old entries are dropped and
            // scenario.xml is written again.
            Assert.Equal(new[] { "notes.txt", "notes.txtqqq", "scenario.xml" }, Entries(package));
        }

        [Fact]
        public void CancelledSaveEndsFaulted()
        {
            WorkerFixture.ReadText(SaveRequest("saveas", Item("notes.txt", "slow/notes.txt")));

            // The cancel is sent right after saveas answers, addressing the package by a localhost
            // URL.
            var cancel = WorkerFixture.Request("api/v1/scenario/cancel", "<request url=\"http://localhost/" + package + "\"/>");
            Assert.Equal(HttpStatusCode.OK, cancel.StatusCode);
            cancel.Close();

            WaitForProgress(101);
            // A cancelled save leaves no package file behind.
            Assert.False(File.Exists(package));
        }

        [Fact]
        public void ErrorsAnswerTheirStatusCodes()
        {
            // With no job for this package, both progress and cancel answer 400.
            Assert.Equal(HttpStatusCode.BadRequest, Progress("test").StatusCode);
            var cancel = WorkerFixture.Request("api/v1/scenario/cancel", "<request url=\"http://localhost/" + package + "\"/>");
            Assert.Equal(HttpStatusCode.BadRequest, cancel.StatusCode);
            // The 400 body names the package.
            Assert.Contains(package, WorkerFixture.ReadText(cancel));
            Assert.Equal(HttpStatusCode.NotFound, WorkerFixture.Request("api/v1/unknown").StatusCode);
            // A body that is not XML gets 500, while an unknown route gets 404.
            Assert.Equal(HttpStatusCode.InternalServerError, WorkerFixture.Request("api/v1/scenario/save", "no xml").StatusCode);
        }

        [Fact]
        public void SetupSourcesSkipsContentAlreadyInThePackage()
        {
            var inPackage = new ScenarioItem { Url = "http://localhost/C:/data/pkg.zip/a.jpg" };
            var loopback = new ScenarioItem { Url = "http://127.0.0.1/C:/data/pkg.zip/d.jpg" };
            var remote = new ScenarioItem { Url = WorkerFixture.SourceUrl + "content/b%20c.jpg" };
            var root = new ScenarioRoot { Scenario = new List<ScenarioItem> { inPackage, loopback, remote } };

            Assert.Equal(new[] { remote }, root.SetupSources(@"c:\DATA\pkg.zip"));
            Assert.Equal(new[] { inPackage, loopback, remote }, root.SetupSources(""));
            Assert.Equal("a.jpg", inPackage.Name);
            // Names come from the last URL segment with escapes decoded, so b%20c.jpg becomes "b
            // c.jpg".
            Assert.Equal(new[] { "a.jpg", "d.jpg", "b c.jpg" }, root.GetScenarioContentFiles());
        }

        [Fact]
        public void UrlPrefixWithoutPortTakesTheDefaultPort()
        {
            // UrlPrefixToUri is public and static on Worker.Utils, so it is invoked with a null
            // target.
            var uri = (Uri)typeof(WorkerService).Assembly.GetType("Worker.Utils").GetMethod("UrlPrefixToUri").Invoke(null, new object[] { "https://*/api/" });

            Assert.Equal(443, uri.Port);
            // With no port, https gets 443, and the trailing slash is not part of AbsolutePath.
            Assert.Equal("/api", uri.AbsolutePath);
        }

        [Fact]
        public void MissingZipEntryThrowsFileNotFound()
        {
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create)) {
                zip.CreateEntry("A.JPG");
            }
            var session = new WorkerSession("key");
            string found = null;

            // The lookup ignores case, so a.jpg finds the A.JPG entry.
            session.GetZipEntry(package, "a.jpg", entry => found = entry.Name);

            Assert.Equal("A.JPG", found);
            // A name with no entry throws FileNotFoundException instead of calling the callback.
            Assert.Throws<FileNotFoundException>(() => session.GetZipEntry(package, "b.jpg", entry => { }));
        }

        private static string Item(string name, string path)
        {
            // Leaves out the Name attribute when name is null.
            return "<Item " + (name == null ? "" : "Name=\"" + name + "\" ") + "Url=\"" + WorkerFixture.SourceUrl + path + "\"/>";
        }

        private HttpWebResponse SaveRequest(string mode, params string[] items)
        {
            // The package path goes into the File element, followed by the items inside Scenario.
            return WorkerFixture.Request("api/v1/scenario/" + mode,
                "<ScenarioRoot><File Path=\"" + package + "\"/><Scenario>" + string.Concat(items) + "</Scenario></ScenarioRoot>");
        }

        private HttpWebResponse Progress(string token)
        {
            return WorkerFixture.Request("api/v1/scenario/progress", "<progress url=\"http://localhost/" + package + "\"/>", token);
        }

        private void WaitForProgress(int expected)
        {
            // Compares the text of the whole progress response with the expected number.
            WorkerFixture.WaitFor(() => XElement.Parse(WorkerFixture.ReadText(Progress("test"))).Value == expected.ToString());
        }

        private static string[] Entries(string zipPath)
        {
            using (var zip = ZipFile.OpenRead(zipPath)) {
                // Ordinal sorting gives a fixed order for the expected arrays.
                return zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }
    }
}
