namespace Quavezo.Share.Configuration
{
    using System.IO;
    using Newtonsoft.Json;

    public static class WorkerConfigurationManager
    {
        public static string ConfigPath { get; set; }

        public static WorkerConfiguration LoadConfiguration()
        {
            return LoadConfiguration(ConfigPath);
        }

        /// <summary>
        /// Returns null for an empty file and throws on a file that is not JSON.
        /// </summary>
        public static WorkerConfiguration LoadConfiguration(string path)
        {
            return JsonConvert.DeserializeObject<WorkerConfiguration>(File.ReadAllText(path));
        }

        /// <summary>
        /// The configuration the service reads: its file, or the default while there is none.
        /// </summary>
        public static WorkerConfiguration LoadServiceConfiguration()
        {
            return File.Exists(PathParameters.WorkerConfigFile)
                ? LoadConfiguration(PathParameters.WorkerConfigFile)
                : WorkerConfiguration.GetDefault();
        }

        /// <summary>
        /// Writes to path, or to ConfigPath when path is null.
        /// </summary>
        public static void SaveConfiguration(WorkerConfiguration config, string path)
        {
            path = path ?? ConfigPath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
