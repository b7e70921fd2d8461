/*
 * Tests WorkerConfigurationManager's JSON save and load, and HttpBinding's parsing of URL
 * prefixes. The assembly attribute turns off test parallelization for the whole test assembly.
 * Tests that change shared state, such as ConfigPath, the current directory or the service
 * configuration file, therefore never overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Quavezo.Share;
using Quavezo.Share.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ShareTests
    {
        [Fact]
        public void ConfigurationRoundTripCreatesTheFolder()
        {
            // Two folder levels that do not exist yet, which the save must create.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "sub", "Configuration.json");
            var config = new WorkerConfiguration { Urls = new List<string> { "http://+:9100/", "https://127.0.0.1:9443/api/" } };

            WorkerConfigurationManager.SaveConfiguration(config, path);

            Assert.Equal(config.Urls, WorkerConfigurationManager.LoadConfiguration(path).Urls);
        }

        [Fact]
        public void SaveWithoutPathWritesConfigPath()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Configuration.json");
            // ConfigPath is static: a null path passed to Save, and Load with no argument, both
            // use it.
            WorkerConfigurationManager.ConfigPath = path;

            WorkerConfigurationManager.SaveConfiguration(WorkerConfiguration.GetDefault(), null);

            Assert.Equal(new[] { "http://+:8500/" }, WorkerConfigurationManager.LoadConfiguration().Urls);
        }

        [Fact]
        public void EmptyFileLoadsNullAndNonJsonThrows()
        {
            // GetTempFileName creates an empty file, which loads as null rather than throwing.
            string path = Path.GetTempFileName();
            Assert.Null(WorkerConfigurationManager.LoadConfiguration(path));

            File.WriteAllText(path, "Urls = http://+:8500/");
            // ThrowsAny also accepts types derived from JsonException, such as the reader's parse
            // error.
            Assert.ThrowsAny<JsonException>(() => WorkerConfigurationManager.LoadConfiguration(path));
        }

        [Fact]
        public void WildcardBindingIsIpAddressAny()
        {
            var binding = new HttpBinding("http://+:8500/");

            // Both the + and * hosts give the shared IPAddress.Any instance itself.
            Assert.Same(IPAddress.Any, binding.GetIpAddress());
            Assert.Equal("http", binding.Schema);
            Assert.Equal(8500, binding.Port);
            Assert.Same(IPAddress.Any, new HttpBinding("http://*:8501/").GetIpAddress());
        }

        [Fact]
        public void IpBindingAndDefaultPort()
        {
            var binding = new HttpBinding("https://10.1.2.3/worker/");

            Assert.Equal(IPAddress.Parse("10.1.2.3"), binding.GetIpAddress());
            Assert.Equal("https", binding.Schema);
            // Without a port in the URL, https takes 443.
            Assert.Equal(443, binding.Port);
        }

        [Fact]
        public void HostNameBindingResolvesToIpv4()
        {
            var binding = new HttpBinding("http://localhost:8502/");

            Assert.Equal(IPAddress.Loopback, binding.GetIpAddress());
            Assert.Equal(8502, binding.Port);
        }
    }
}
