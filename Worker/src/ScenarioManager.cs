/*
 * Runs package saves in the background and lets callers poll or cancel them by file path.
 * ScenarioManager keeps one ScenarioTask per package path in a shared dictionary; Save starts a
 * task unless one for that path is still scheduled or running, and GetProgress and Cancel find it
 * again from a url attribute in an XML request, mapped to a path by Utils.UrlToFilepath. A
 * ScenarioTask runs SaveScenario on the thread pool, rebuilding the package in a temporary folder
 * and zipping it back over the original. Progress runs 0 to 100 on success and is set to 101 on
 * any failure or cancel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml;

namespace Worker
{
    using NLog;

    /// <summary>
    /// Copy of one task's state as handed to callers; later progress doesn't change an instance
    /// already returned.
    /// </summary>
    public class ScenarioTaskStatus
    {
		public string Id { get; set; }

        public string StartTime { get; set; }

        public ScenarioTaskState State { get; set; }

        /// <summary>
        /// 0 to 100 while saving, or 101 once the save failed or was cancelled.
        /// </summary>
        public int Progress { get; set; }
    }

    public class ScenarioManager
    {
        /// <summary>
        /// Keyed by package file path with the default case-sensitive comparer, so Cancel and
        /// GetProgress must derive exactly the same string from the request url. Finished tasks
        /// stay until evicted by Save.
        /// </summary>
        private readonly ConcurrentDictionary<string, ScenarioTask> scenarioTasks;
        private readonly WorkerSession session;

        public ScenarioManager(WorkerSession session)
        {
            this.session = session;
            scenarioTasks = new ConcurrentDictionary<string, ScenarioTask>();
        }

        /// <summary>
        /// Starts a background save of the package at scenario.File.Path, or returns the status of
        /// the save already scheduled or running for that path. A new task's status is read before
        /// its thread sets isSaving, so it normally reports Scheduled with progress 0.
        /// </summary>
        public ScenarioTaskStatus Save(ScenarioRoot scenario, bool saveAsMode = false)
        {
            ScenarioTaskStatus result = null;
            string path = scenario.File.Path;

            // At most one finished task is dropped per call, so the count can stay above 42 while
            // tasks are running.
            if (scenarioTasks.Count > 42) {
				ScenarioTask oldTask;
				// Only a finished task is evicted, so progress and cancel still find a running one.
				string firstKey = scenarioTasks.Where(t => t.Value.Progress >= 100).Select(t => t.Key).FirstOrDefault();
				if (firstKey != null && scenarioTasks.TryRemove(firstKey, out oldTask) && oldTask != null) {
					oldTask.Dispose();
				}
            }

            // Two saves of one package must not both find no running task and start two.
            lock (scenarioTasks) {
                ScenarioTask existingTask;
                if (scenarioTasks.TryGetValue(path, out existingTask)) {
                    result = existingTask.GetStatus();
                }

                // A Completed or Faulted task for the path is replaced and its final status
                // discarded; a scheduled or running one is reused.
                if (result == null || result.State == ScenarioTaskState.Completed || result.State == ScenarioTaskState.Faulted) {
                    var task = new ScenarioTask(scenario, this);
                    scenarioTasks[path] = task;
                    result = task.GetStatus();

                    // Not awaited, so Save returns at once; the continuation only logs the inner
                    // exception when the task ended faulted.
                    task.Save(saveAsMode)
                        .ContinueWith(t => {
                        	Exception taskException = t.Exception;
                        	if (taskException != null) {
                        		Exception innerException = taskException.InnerException;
                        		if (innerException != null) {
									logger.Error(innerException);
                        		}
                        	}
                        });
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the url of the first request element, maps it to a path and flags that task; the
        /// flag only acts at the next check inside SaveScenario, so a finished task is found but
        /// unaffected. An unknown path raises HttpException 400.
        /// </summary>
        public void Cancel(string inputXml)
        {
            XmlDocument xmlRequest = new XmlDocument();
            // With no resolver, external DTDs or entities named in the request are not fetched
            // while it loads.
            xmlRequest.XmlResolver = null;
            xmlRequest.LoadXml(inputXml);

            string filePath = Utils.UrlToFilepath(new Uri((xmlRequest.SelectNodes("//request")[0] as XmlElement).GetAttribute("url")));

            ScenarioTask task;
            if (scenarioTasks.TryGetValue(filePath, out task)) {
                task.CancelSaving();
                return;
            }

            throw new HttpException((int)HttpStatusCode.BadRequest, "Task " + filePath + " not found");
        }

        /// <summary>
        /// Same lookup as Cancel on the first progress element; returns the last reported value,
        /// including 101 for a failed save.
        /// </summary>
        public int GetProgress(string inputXml)
        {
            int result = 0;

            XmlDocument xmlRequest = new XmlDocument();
            xmlRequest.XmlResolver = null;
            xmlRequest.LoadXml(inputXml);

            string filePath = Utils.UrlToFilepath(new Uri((xmlRequest.SelectNodes("//progress")[0] as XmlElement).GetAttribute("url")));

            ScenarioTask task;
            if (scenarioTasks.TryGetValue(filePath, out task)) {
                result = task.Progress;
            }
            else {
                throw new HttpException((int)HttpStatusCode.BadRequest, "Task " + filePath + " not found");
            }

            return result;
        }

		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One save of one package. Progress, isSaving and cancelled are written on the pool thread
        /// and read from request threads without locking.
        /// </summary>
        private class ScenarioTask
        {
            public int Progress { get; private set; }

            /// <summary>
            /// Also names this task's subfolder under the worker temp folder, so concurrent saves
            /// get separate folders.
            /// </summary>
            private readonly string id = Guid.NewGuid().ToString("N");
            private readonly DateTime startTime = DateTime.Now;
			private ScenarioRoot scenarioRoot;
			private readonly ScenarioManager manager;

            public ScenarioTask(ScenarioRoot scenario ,ScenarioManager man)
            {
                manager = man;
                scenarioRoot = scenario;
            }

            /// <summary>
            /// Checks run in rising priority: Scheduled, InProgress while isSaving, then Completed
            /// at 100 or Faulted at 101, which win over isSaving.
            /// </summary>
            public ScenarioTaskStatus GetStatus()
            {
                var state = ScenarioTaskState.Scheduled;
                if (isSaving) {
                    state = ScenarioTaskState.InProgress;
                }
                if (Progress == 100) {
                    state = ScenarioTaskState.Completed;
                }
                if (Progress == 101) {
                    state = ScenarioTaskState.Faulted;
                }
                return new ScenarioTaskStatus() {Id = id, Progress = Progress, StartTime = startTime.ToString("yyyy-MM-ddTHH:mm:ssZ"), State = state};
            }

            bool isSaving;
            bool cancelled;

            /// <summary>
            /// Every exception, including the OperationCanceledException raised by a cancel, is
            /// logged and turned into progress 101 instead of faulting the returned task; isSaving
            /// is cleared in all cases.
            /// </summary>
            public Task Save(bool saveAsMode = false)
            {
                // isSaving is set only once the pool thread starts, so this catches a call during
                // a running save, not one made right after the first.
                if (isSaving) {
                    throw new InvalidOperationException("Invalid scenario task state");
                }

                return Task.Run(() =>
                    {
                        try {
                            isSaving = true;

                            IProgress<int> progress = new SynchronousProgress(p => {
                                Progress = p;
                            });
                            // Cancellation is cooperative: SaveScenario calls this between
                            // sources, between buffer writes and before replacing the package.
                            Action checkCancellation = () =>
                            {
                                if (cancelled) {
                                    throw new OperationCanceledException();
                                }
                            };

                            var tempFolder = Path.Combine(WorkerService.GetTempFolder(), id);

                            SaveScenario(scenarioRoot, tempFolder, saveAsMode, progress, checkCancellation);
                        }
                        catch (Exception ex) {
                            ScenarioManager.logger.Error(ex);
                            Progress = 101;
                        }
                        finally {
                            isSaving = false;
                        }
                    });
            }

            /// <summary>
            /// Rebuilds the package at scenarioRoot.File.Path. Normally the existing package is
            /// unpacked first and entries the scenario no longer uses are deleted; in save-as mode
            /// the path must be non-empty and not exist yet, and the package starts empty. The
            /// finally block deletes tempFolder whether the save succeeded or not.
            /// </summary>
            public void SaveScenario(ScenarioRoot scenarioRoot, string tempFolder, bool saveAsMode, IProgress<int> reportProgress = null, Action checkCancellation = null)
            {
                try {
                    var sess = manager.session;

                    if (reportProgress != null) {
                        reportProgress.Report(0);
                    }

                    string scenarioPath = scenarioRoot.File.Path;

                    if (saveAsMode) {
                        if (string.IsNullOrEmpty(scenarioPath)) {
                            throw new ArgumentNullException(scenarioPath);
                        }

                        if (File.Exists(scenarioPath)) {
                            throw new InvalidOperationException("File already exists " + scenarioPath);
                        }
                    }

                    if (!Directory.Exists(tempFolder)) {
                        Directory.CreateDirectory(tempFolder);
                    }

                    // One fresh name for both the working folder and the zip built from it, side
                    // by side in tempFolder.
                    var filename = Guid.NewGuid().ToString("N");
                    string target = Path.Combine(tempFolder, filename);

                    if (!saveAsMode) {
                        using (ZipArchive archive = ZipFile.Open(scenarioPath, ZipArchiveMode.Read)) {
                            archive.ExtractToDirectory(target);
                        }
                    }

                    var targetDirectory = new DirectoryInfo(target);
                    if (!targetDirectory.Exists) {
                        targetDirectory.Create();
                    }

                    // Snapshot taken before any source is fetched, so only files from the old
                    // package are candidates for deletion below.
                    var existingZippedFiles = targetDirectory.GetFiles();

                    var userFiles = scenarioRoot.SetupSources(saveAsMode ? "" : scenarioPath);

                    int processed = 0;
                    // Divisor for progress; with no sources the loop doesn't run, so zero never
                    // divides.
                    int totalCount = userFiles.Count();

                    foreach(var item in userFiles) {
                        
                        if (checkCancellation != null) {
                            checkCancellation();
                        }

                        // Only the last segment of the decoded name is kept, so every source lands
                        // directly in the working folder, overwriting an entry of the same name.
                        var realName = Path.GetFileName(HttpUtility.UrlDecode(item.Name));
                        string tmpFilePath = Path.Combine(target, realName);

                        Uri url = new Uri(item.Url);
                        
                        // Sources on this machine are read from disk rather than over HTTP.
                        if (Utils.IsLocalAddressHost(url.Host)) {
                            string file = Utils.UrlToFilepath(url);

                            // non zipped content
                            if (!url.AbsolutePath.Contains(".zip")) {

                                if (File.Exists(tmpFilePath)) {
                                    Utils.RemoveReadOnlyAttr(tmpFilePath);
                                }

                                File.Copy(file, tmpFilePath, true);
                            }
                            // zipped content
                            else {
                                // A url into a package: the parent segment is the zip and the last
                                // is the entry, so .../pack.zip/img.png reads entry img.png from
                                // pack.zip through the session.
                                var zip = Path.GetDirectoryName(file);
                                var entry = Path.GetFileName(file);
                                sess.GetZipEntry(zip, entry, (ZipArchiveEntry entry1) => {
                                    using (Stream input = entry1.Open()) {
                                        using (FileStream output = File.Create(tmpFilePath)) {
                                            // 8 MiB buffer; cancellation is checked after each
                                            // read, before the chunk is written.
                                            byte[] buffer = new byte[8388608];
                                            int readed = 0;
                                            while ((readed = input.Read(buffer, 0, buffer.Length)) > 0) {
                                                checkCancellation();
                                                output.Write(buffer, 0, readed);
                                            }
                                        }
                                    }
                                });
                            }
                        }
                        else {
                            // Sent with the session's ApiKey in a Token header; 3 s is allowed to
                            // get the response and 10 s for each read of the stream.
                            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(item.Url);
                            webReq.Method = "GET";
                            webReq.Headers.Add("Token", sess.ApiKey);
                            webReq.Timeout = 3000;
                            webReq.ReadWriteTimeout = 10000;
                            
                            using (HttpWebResponse response = (HttpWebResponse)webReq.GetResponse()) {
                                using (Stream input = response.GetResponseStream()) {
                                    using (FileStream output = File.Create(tmpFilePath)) {
                                        byte[] buffer = new byte[8388608];
                                        int readed = 0;

                                        while ((readed = input.Read(buffer, 0, buffer.Length)) > 0) {
                                            checkCancellation();
                                            output.Write(buffer, 0, readed);
                                        }
                                    }
                                }
                            }
                        }

                        // Copied files can keep a read-only flag, which would make a later
                        // overwrite or the recursive delete of tempFolder fail.
                        Utils.RemoveReadOnlyAttr(tmpFilePath);

                        // A non-empty preview is stored beside the file under realName plus
                        // PreviewSuffix.
                        var preview = sess.GetFilePreviewBytes(tmpFilePath, false);

                        if (preview != null && preview.Length > 0) {
                            var previewFileName = realName + WorkerSession.PreviewSuffix;
                            File.WriteAllBytes(Path.Combine(target, previewFileName), preview);
                        }

                        // Computed before processed is incremented, so 4 sources report 0, 25, 50
                        // and 75; 100 comes only after the package is replaced.
                        var currentProgress = (int)Math.Round((processed * 100.0) / totalCount, 0);
                        
                        if (reportProgress != null) {
                            reportProgress.Report(currentProgress);
                        }
                        processed++;
                    }

                    if (checkCancellation != null) {
                        checkCancellation();
                    }

                    var usedScenarioFiles = scenarioRoot.GetScenarioContentFiles();
                    List<FileInfo> obsoleteContentFiles = new List<FileInfo>();

                    // Files whose extension ends in xml, such as scenario.xml, are kept; other
                    // names go through GetPreviewRealFileName and are deleted when the scenario no
                    // longer lists the result.
                    foreach (var f in existingZippedFiles) {
                        var fileName = f.Name;
                        if (!Path.GetExtension(fileName).EndsWith("xml")) {
                            fileName = sess.GetPreviewRealFileName(fileName);
                            if (!usedScenarioFiles.Contains(fileName)) {
                                obsoleteContentFiles.Add(f);
                            }
                        }
                    }

                    if (checkCancellation != null) {
                        checkCancellation();
                    }

                    if (obsoleteContentFiles.Count > 0) {
                        foreach(var f in obsoleteContentFiles) {
                            f.Delete();
                        }
                    }

                    var scenarioContent = Utils.SerializeToXml(scenarioRoot.Scenario);

                    File.WriteAllBytes(Path.Combine(target, "scenario.xml"), scenarioContent);

                    var newZip = Path.Combine(tempFolder, filename + ".zip");

                    // Entries are stored uncompressed with UTF-8 names, relative to the folder
                    // since its own name is excluded.
                    ZipFile.CreateFromDirectory(target, newZip, CompressionLevel.NoCompression, false, Encoding.UTF8);

                    if (checkCancellation != null) {
                        checkCancellation();
                    }

                    // The package is replaced only here, after the last cancellation check, so a
                    // cancel or failure before this leaves the existing file as it was; a later
                    // cancel no longer stops the save.
                    File.Copy(newZip, scenarioPath, true);
                    
                    if (File.Exists(target)) {
                        File.Delete(target);
                    }

                    if (reportProgress != null) {
                        reportProgress.Report(100);
                    }
                }
                finally {
                    // Cleanup errors are caught and logged at debug level, so they don't replace
                    // an exception thrown by the try block.
                    try {
                        if (Directory.Exists(tempFolder)) {
                            Directory.Delete(tempFolder, true);
                        }
                    }
                    catch(Exception e) {
                        logger.Debug(e.Message);
                    }
                }
            }

            public void CancelSaving()
            {
                // Only sets the flag; the running save throws at its next check.
                cancelled = true;
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Sets the progress on the saving thread. Progress&lt;T&gt; posts each report to the thread
        /// pool, where a late report overwrote the final 100 or 101 and left the task pending.
        /// </summary>
        private class SynchronousProgress : IProgress<int>
        {
            private readonly Action<int> report;

            public SynchronousProgress(Action<int> report)
            {
                this.report = report;
            }

            public void Report(int value)
            {
                report(value);
            }
        }
    }
}
