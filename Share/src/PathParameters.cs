/*
 * Fixed locations of the worker's data under the machine-wide application data folder: the
 * configuration file and the logs folder both sit in one Worker directory, which the service and
 * the configurator both read.
 */
namespace Quavezo.Share
{
    using System;
    using System.IO;

    public static class PathParameters
    {
        private static readonly string WorkerDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quavezo", "Worker");

        public static readonly string WorkerConfigFile = Path.Combine(WorkerDataPath, "Configuration.json");

        public static readonly string WorkerLogsPath = Path.Combine(WorkerDataPath, "Logs");
    }
}
