/*
 * Serves as the collection fixture for "Worker": xunit creates it once for all classes in that
 * collection and disposes it after them. It writes a PNG and a text file into a new folder and
 * starts content-server.sh on that folder with bash, then waits for its ready line. Next it writes
 * a configuration for port 18500 and calls the service's non-public OnStart. The static helpers
 * send Token-headed requests to the worker and poll conditions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Quavezo.Share;
using Quavezo.Share.Configuration;
using Worker;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts WorkerService as the service host does, on port 18500, and content-server.sh, whose
    /// address is not on the worker's host.
    /// </summary>
    public class WorkerFixture : IDisposable
    {
        public const string WorkerUrl = "http://127.0.0.1:18500/";
        public const string SourceUrl = "http://10.231.0.2:18600/";

        /// <summary>
        /// Owned by the fixture: started in the constructor and stopped in Dispose.
        /// </summary>
        private readonly WorkerService service = new WorkerService();
        private readonly Process sourceServer;

        public WorkerFixture()
        {
            string sources = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // A blank 40×30 bitmap, saved as PNG.
            using (var image = new Bitmap(40, 30)) {
                image.Save(Path.Combine(sources, "image.png"), ImageFormat.Png);
            }
            File.WriteAllText(Path.Combine(sources, "notes.txt"), "notes");

            sourceServer = Process.Start(new ProcessStartInfo("bash", "content-server.sh " + sources) {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // Blocks until the script prints its first line; any line other than "ready" fails the
            // fixture.
            Assert.Equal("ready", sourceServer.StandardOutput.ReadLine());

            // OnStart reads this file. It is deleted right after, so tests begin with no
            // configuration file.
            WriteServiceConfig(new WorkerConfiguration { Urls = new List<string> { "http://+:18500/" } });
            Invoke("OnStart", new object[] { new string[0] });
            File.Delete(PathParameters.WorkerConfigFile);
        }

        public static void WriteServiceConfig(WorkerConfiguration config)
        {
            WorkerConfigurationManager.SaveConfiguration(config, PathParameters.WorkerConfigFile);
        }

        public static HttpWebResponse Request(string path, string body = null, string token = "test")
        {
            var request = (HttpWebRequest)WebRequest.Create(WorkerUrl + path);
            // Every request carries a Token header, "test" by default; tests use other tokens for
            // other sessions.
            request.Headers.Add("Token", token);
            // A body turns the request into a POST; without one it stays a GET.
            if (body != null) {
                request.Method = "POST";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream()) {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            try {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null) {
                return (HttpWebResponse)e.Response;
            }
        }

        public static string ReadText(HttpWebResponse response)
        {
            // Disposes the response after reading it, so callers do not close it themselves.
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream())) {
                return reader.ReadToEnd();
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for up to 20 seconds.
            var end = DateTime.Now.AddSeconds(20);
            while (!condition()) {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // Stops the service before killing the content server.
            Invoke("OnStop", new object[0]);
            sourceServer.Kill();
            sourceServer.Dispose();
        }

        private void Invoke(string method, object[] args)
        {
            typeof(WorkerService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }
    }

    /// <summary>
    /// Binds the "Worker" name to the fixture, so every class marked with that collection shares
    /// one instance.
    /// </summary>
    [CollectionDefinition("Worker")]
    public class WorkerCollection : ICollectionFixture<WorkerFixture>
    {
    }
}
