using System;
using System.Collections.Generic;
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
    /// Starts WorkerService as the service host does, on port 18500, and a content server on
    /// 127.0.0.2:18600, an address the worker does not count as its own.
    /// </summary>
    public class WorkerFixture : IDisposable
    {
        public const string WorkerUrl = "http://127.0.0.1:18500/";
        public const string SourceUrl = "http://127.0.0.2:18600/";

        public readonly Dictionary<string, byte[]> Sources = new Dictionary<string, byte[]>();
        private readonly WorkerService service = new WorkerService();
        private readonly HttpListener sourceServer = new HttpListener();

        public WorkerFixture()
        {
            using (var image = new Bitmap(40, 30))
            using (var buffer = new MemoryStream()) {
                image.Save(buffer, ImageFormat.Png);
                Sources["image.png"] = buffer.ToArray();
            }
            Sources["notes.txt"] = Encoding.UTF8.GetBytes("notes");

            sourceServer.Prefixes.Add(SourceUrl);
            sourceServer.Start();
            new Thread(Serve) { IsBackground = true }.Start();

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
            request.Headers.Add("Token", token);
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
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream())) {
                return reader.ReadToEnd();
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition()) {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            Invoke("OnStop", new object[0]);
            sourceServer.Close();
        }

        private void Invoke(string method, object[] args)
        {
            typeof(WorkerService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        private void Serve()
        {
            while (sourceServer.IsListening) {
                HttpListenerContext context;
                try {
                    context = sourceServer.GetContext();
                }
                catch (HttpListenerException) {
                    return;
                }
                string name = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
                if (context.Request.Url.AbsolutePath.StartsWith("/slow/")) {
                    Thread.Sleep(1500);
                }
                byte[] content;
                context.Response.StatusCode = Sources.TryGetValue(name, out content) ? 200 : 404;
                content = content ?? new byte[0];
                context.Response.OutputStream.Write(content, 0, content.Length);
                context.Response.Close();
            }
        }
    }

    [CollectionDefinition("Worker")]
    public class WorkerCollection : ICollectionFixture<WorkerFixture>
    {
    }
}
