/*
 * Runs the worker's HTTP API as a Windows service. OnStart sets up file logging, reads the
 * configuration, registers each url as a listener prefix and starts one pending accept. Each
 * accepted request first re-arms the accept and is then handled on the callback thread, so
 * requests can run concurrently. Handle turns the bytes from Answer, or its exception, into an XML
 * or plain-text response and updates counters with Interlocked, which GetInfo reports. Answer
 * strips the matching base path, picks the session for the Token header and dispatches on the rest
 * of the path.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Quavezo.Share;
using Quavezo.Share.Configuration;

namespace Worker
{
    using NLog;

    /// <summary>
    /// The service "Quavezo Worker": serves the HTTP API on every configured url prefix.
    /// </summary>
    public class WorkerService : ServiceBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        // One session per value of the Token header, kept for the life of the service.
        private readonly ConcurrentDictionary<string, WorkerSession> sessions = new ConcurrentDictionary<string, WorkerSession>();
        private HttpListener listener;
        /// <summary>
        /// Holds the prefix paths without a trailing slash, longest first, for example "/worker"
        /// before "". Answer removes the first one that the request path starts with.
        /// </summary>
        private string[] basePaths;
        /// <summary>
        /// Set in OnStart; GetInfo measures Uptime from it.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// These counters are changed with Interlocked from concurrent request callbacks and are
        /// reported by GetInfo.
        /// </summary>
        private long requestsReceived;
        private long responsesSent;
        private long errorsSent;
        private long requestsDropped;
        private long contentBytesReceived;
        private long contentBytesSent;
        /// <summary>
        /// Raised when Handle starts and lowered in its finally block, so it counts the requests
        /// currently being answered.
        /// </summary>
        private long activeTaskNumber;

        public WorkerService()
        {
            ServiceName = "Quavezo Worker";
        }

        /// <summary>
        /// A Quavezo\Worker folder under the temp path of the account that runs the process.
        /// </summary>
        public static string GetTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), "Quavezo", "Worker");
        }

        protected override void OnStart(string[] args)
        {
            // Logging is set up first, so the start message and every later request go to
            // Worker.log in the shared logs folder. Assigning the configuration replaces any
            // earlier NLog setup.
            var logConfig = new NLog.Config.LoggingConfiguration();
            logConfig.AddRuleForAllLevels(new NLog.Targets.FileTarget("file") { FileName = Path.Combine(PathParameters.WorkerLogsPath, "Worker.log") });
            LogManager.Configuration = logConfig;

            var config = WorkerConfigurationManager.LoadServiceConfiguration();

            listener = new HttpListener();
            foreach (var url in config.Urls) {
                listener.Prefixes.Add(url);
            }
            // The API paths follow the path of the prefix; the longest prefix path is tried first.
            basePaths = config.Urls.Select(url => Utils.UrlPrefixToUri(url).AbsolutePath.TrimEnd('/')).OrderByDescending(p => p.Length).ToArray();
            // Taken just before listening starts, so Uptime covers the whole time the listener is
            // up.
            startTime = DateTime.Now;
            listener.Start();
            // Only one accept is pending at a time; OnContext starts the next one.
            listener.BeginGetContext(OnContext, listener);
            logger.Info("Listening on " + string.Join(", ", config.Urls));
        }

        protected override void OnStop()
        {
            // Closing aborts the pending accept; its callback then sees EndGetContext throw and
            // ends the accept loop.
            listener.Close();
            logger.Info("Stopped");
        }

        private void OnContext(IAsyncResult result)
        {
            var current = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try {
                context = current.EndGetContext(result);
            }
            catch (Exception e) {
                // The listener was closed by OnStop.
                logger.Debug(e.Message);
                return;
            }

            // Re-arming before Handle lets the next request be accepted while this one is still
            // being answered on this thread.
            current.BeginGetContext(OnContext, current);
            Handle(context);
        }

        private void Handle(HttpListenerContext context)
        {
            // Both counters are raised before answering; the finally block below undoes only
            // activeTaskNumber.
            Interlocked.Increment(ref requestsReceived);
            Interlocked.Increment(ref activeTaskNumber);
            var response = context.Response;
            byte[] body;
            try {
                body = Answer(context.Request);
                response.ContentType = "text/xml; charset=utf-8";
            }
            catch (Exception ex) {
                var httpException = ex as HttpException;
                // An HttpException keeps its own status, such as 404 for an unknown path. Any
                // other exception becomes 500, and its message is sent as plain text.
                response.StatusCode = httpException != null ? httpException.GetHttpCode() : (int)HttpStatusCode.InternalServerError;
                response.ContentType = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes(ex.Message);
                Interlocked.Increment(ref errorsSent);
                logger.Error(ex);
            }

            try {
                // The length is set before the first write, because that write sends the headers.
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
                Interlocked.Increment(ref responsesSent);
                Interlocked.Add(ref contentBytesSent, body.Length);
            }
            catch (Exception ex) {
                // A failure while writing, for example on a closed connection, counts as dropped
                // instead of sent.
                Interlocked.Increment(ref requestsDropped);
                logger.Warn(ex);
            }
            finally {
                // The finally block keeps activeTaskNumber balanced even when writing throws.
                Interlocked.Decrement(ref activeTaskNumber);
            }
        }

        private byte[] Answer(HttpListenerRequest request)
        {
            string input;
            using (var received = new MemoryStream()) {
                // The whole body is buffered so its length can be counted before it is decoded.
                // StreamReader detects a BOM and otherwise reads UTF-8.
                request.InputStream.CopyTo(received);
                Interlocked.Add(ref contentBytesReceived, received.Length);
                received.Position = 0;
                input = new StreamReader(received).ReadToEnd();
            }

            string path = request.Url.AbsolutePath;
            // With base paths "/worker" and "", the path "/worker/api/v1/about/info" becomes
            // "api/v1/about/info". A path that matches no base path throws from First and is
            // answered with 500.
            path = path.Substring(basePaths.First(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)).Length).Trim('/');
            // Requests without a Token header all share the session stored under the empty string.
            // A session is created on the first request that uses its key.
            var session = sessions.GetOrAdd(request.Headers["Token"] ?? string.Empty, key => new WorkerSession(key));

            // Lowercasing makes route matching case-insensitive.
            switch (path.ToLowerInvariant()) {
                case "api/v1/about/info":
                    return Utils.SerializeToXml(GetInfo());
                case "api/v1/scenario/save":
                    return Utils.SerializeToXml(session.ScenarioManager.Save(Utils.DeserializeFromXml<ScenarioRoot>(input), false));
                case "api/v1/scenario/saveas":
                    // This is the same Save as the save route, with the flag set to true.
                    return Utils.SerializeToXml(session.ScenarioManager.Save(Utils.DeserializeFromXml<ScenarioRoot>(input), true));
                case "api/v1/scenario/progress":
                    return Utils.SerializeToXml(session.ScenarioManager.GetProgress(input));
                case "api/v1/scenario/cancel":
                    session.ScenarioManager.Cancel(input);
                    // Cancel answers with status 200, an empty body and the XML content type set
                    // in Handle.
                    return new byte[0];
                default:
                    // Handle turns this into a 404 response with the message as text.
                    throw new HttpException((int)HttpStatusCode.NotFound, "Not found: " + request.Url.AbsolutePath);
            }
        }

        private XElement GetInfo()
        {
            // One timestamp serves both SystemTime and Uptime, so the two agree.
            var now = DateTime.Now;
            return new XElement("Info",
                new XElement("Build",
                    new XElement("Date", BuildConsts.BuildDate),
                    new XElement("Version", typeof(WorkerService).Assembly.GetName().Version)),
                new XElement("Server",
                    new XElement("Name", ServiceName),
                    new XElement("SystemTime", now),
                    new XElement("StartTime", startTime),
                    new XElement("Uptime", (now - startTime).ToString()),
                    new XElement("RequestsReceived", requestsReceived),
                    new XElement("ResponsesSent", responsesSent),
                    new XElement("ErrorsSent", errorsSent),
                    new XElement("RequestsDropped", requestsDropped),
                    new XElement("ContentBytesReceived", contentBytesReceived),
                    new XElement("ContentBytesSent", contentBytesSent),
                    new XElement("ActiveTaskNumber", activeTaskNumber)));
        }
    }
}
