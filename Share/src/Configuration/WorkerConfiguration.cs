namespace Quavezo.Share.Configuration
{
    using System.Collections.Generic;

    public class WorkerConfiguration
    {
        /// <summary>
        /// The HTTP listener prefixes the worker listens on.
        /// </summary>
        public List<string> Urls { get; set; }

        public static WorkerConfiguration GetDefault()
        {
            return new WorkerConfiguration { Urls = new List<string> { "http://+:8500/" } };
        }
    }
}
