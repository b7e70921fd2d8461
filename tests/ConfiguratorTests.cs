/*
 * Drives the ServiceControllerForm window through its buttons and menu items and checks two
 * things: the text of every modal dialog it opens, and the configuration file left on disk. A
 * DialogDriver is created before each form and answers the dialogs in queue order. The start of
 * the window always shows a first dialog, which the first queued action answers. Each test first
 * writes or deletes the service configuration file, so the form starts from a known state. Private
 * static helpers of the form are reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Quavezo.Share;
using Quavezo.Share.Configuration;
using WorkerGUI;
using Xunit;
using static Tests.DialogDriver;

namespace Tests
{
    [Collection("Worker")]
    public class ConfiguratorTests
    {
        /// <summary>
        /// This is the default message of NotImplementedException, which the dialogs at start and
        /// from the service menu carry.
        /// </summary>
        private const string NotImplemented = "The method or operation is not implemented.";

        [Fact]
        public void StartOffersTheDefaultConfiguration()
        {
            File.Delete(PathParameters.WorkerConfigFile);
            // The dialogs are modal, so each Show runs its own message loop in which the driver's
            // timer fires; the start dialogs are therefore answered before Open returns.
            using (var driver = new DialogDriver(Answer(DialogResult.OK), Answer(DialogResult.Yes)))
            using (var form = Open()) {
                Assert.Contains(NotImplemented, driver.Seen[0]);
                Assert.Contains("Create default configuration?", driver.Seen[1]);
                Assert.Equal(new[] { "http://+:8500/" }, WorkerConfigurationManager.LoadConfiguration(PathParameters.WorkerConfigFile).Urls);
                // After creating the default, the grid selection lands on the Urls item.
                Assert.Equal("Urls", Get<PropertyGrid>(form, "propertyGrid").SelectedGridItem.Label);
                Assert.Equal("Non Installed", Get<Label>(form, "labelAppVersion").Text);
            }
        }

        [Fact]
        public void SaveSettingsWritesTheFileAndOffersRestart()
        {
            // A file already exists, so there is no create prompt; the second answer, No, goes to
            // the restart question that Apply raises.
            WorkerFixture.WriteServiceConfig(WorkerConfiguration.GetDefault());
            using (var driver = new DialogDriver(Answer(DialogResult.OK), Answer(DialogResult.No)))
            using (var form = Open()) {
                // Setting the model directly skips the grid; Apply saves whatever the model holds.
                Get<ServiceConfigModel>(form, "configModel").Urls = new List<string> { "http://+:9100/" };

                Get<Button>(form, "buttonApply").PerformClick();

                Assert.Contains("restart now?", driver.Seen[1]);
                Assert.Equal(new[] { "http://+:9100/" }, WorkerConfigurationManager.LoadConfiguration(PathParameters.WorkerConfigFile).Urls);
            }
        }

        [Fact]
        public void RestoreDefaultSettingsChangesOnlyTheModel()
        {
            // The Yes answer goes to the dialog that the Settings item opens.
            WorkerFixture.WriteServiceConfig(Config("http://+:9100/"));
            using (var driver = new DialogDriver(Answer(DialogResult.OK), Answer(DialogResult.Yes)))
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "toolStripMenuItemSettings").PerformClick();

                // The defaults reach only the model; the file keeps 9100 until something saves it.
                Assert.Equal(new[] { "http://+:8500/" }, Get<ServiceConfigModel>(form, "configModel").Urls);
                Assert.Equal(new[] { "http://+:9100/" }, WorkerConfigurationManager.LoadConfiguration(PathParameters.WorkerConfigFile).Urls);
            }
        }

        [Fact]
        public void ImportThenExportCarriesTheConfiguration()
        {
            // Uses a fresh folder with a GUID name, so leftovers from other runs cannot collide.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string imported = Path.Combine(folder, "in.json");
            string exported = Path.Combine(folder, "out.json");
            WorkerConfigurationManager.SaveConfiguration(Config("http://+:9200/"), imported);
            WorkerFixture.WriteServiceConfig(WorkerConfiguration.GetDefault());

            // Queue order is: start OK, open dialog, OK to the import message, save dialog. The
            // export message then gets the driver's default OK, which is why the messages sit at
            // Seen[2] and Seen[4].
            using (var driver = new DialogDriver(Answer(DialogResult.OK), ChooseFile(imported), Answer(DialogResult.OK), ChooseFile(exported)))
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "toolStripMenuItemLoad").PerformClick();
                // toolStripMenuItem6 is the item that opens the save dialog and writes the model
                // to the chosen file.
                Get<ToolStripMenuItem>(form, "toolStripMenuItem6").PerformClick();

                Assert.Contains("Configuration imported...", driver.Seen[2]);
                Assert.Contains("Configuration exported...", driver.Seen[4]);
                Assert.Equal(new[] { "http://+:9200/" }, WorkerConfigurationManager.LoadConfiguration(exported).Urls);
            }
        }

        [Fact]
        public void ImportRefusesAFileThatIsNoConfiguration()
        {
            // An empty file loads as null and is reported as an invalid format; "not json" makes
            // the JSON reader throw, and its message is shown instead.
            string empty = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            string broken = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(empty, "");
            File.WriteAllText(broken, "not json");
            WorkerFixture.WriteServiceConfig(Config("http://+:9100/"));

            using (var driver = new DialogDriver(Answer(DialogResult.OK), ChooseFile(empty), Answer(DialogResult.OK), ChooseFile(broken)))
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "toolStripMenuItemLoad").PerformClick();
                Get<ToolStripMenuItem>(form, "toolStripMenuItemLoad").PerformClick();

                Assert.Contains("Invalid configuration file format!", driver.Seen[2]);
                Assert.Contains("Unexpected character", driver.Seen[4]);
                // Neither failed import touches the model, which keeps the 9100 URL from the file.
                Assert.Equal(new[] { "http://+:9100/" }, Get<ServiceConfigModel>(form, "configModel").Urls);
            }
        }

        [Fact]
        public void TestConnectionReportsTheRunningWorker()
        {
            // The port matches the fixture's running worker, so the test reaches a live server.
            WorkerFixture.WriteServiceConfig(Config("http://+:18500/"));
            // No answers are queued, so every dialog gets OK.
            using (var driver = new DialogDriver())
            using (var form = Open()) {
                Get<Button>(form, "buttonTestConnection").PerformClick();
                // The result arrives after the click returns, so messages are pumped until a
                // second dialog, after the start one, has been seen.
                Pump(() => driver.Seen.Count == 2);

                Assert.Contains("Connection: OK", driver.Seen[1]);
                // The wildcard host of the configured URL is reported as 127.0.0.1.
                Assert.Contains("Host: 127.0.0.1:18500", driver.Seen[1]);
                Assert.Contains("Quavezo Worker 3.12.0.0", driver.Seen[1]);
            }
        }

        [Fact]
        public void TestConnectionReportsFailureWhenNothingListens()
        {
            // Nothing listens on 18599, so the connection attempt ends in the failure message.
            WorkerFixture.WriteServiceConfig(Config("http://localhost:18599/"));
            using (var driver = new DialogDriver())
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "toolStripMenuItemTestConnection").PerformClick();
                Pump(() => driver.Seen.Count == 2);

                Assert.Contains("Connection: Failed", driver.Seen[1]);
            }
        }

        [Fact]
        public void ServiceMenuReportsWhatTheServiceControllerSays()
        {
            WorkerFixture.WriteServiceConfig(WorkerConfiguration.GetDefault());
            using (var driver = new DialogDriver())
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "toolStripMenuItemStartStop").PerformClick();
                // Each service action reports through a dialog shown after the click, hence a pump
                // for each one.
                Pump(() => driver.Seen.Count == 2);
                Get<ToolStripMenuItem>(form, "toolStripMenuItemRestart").PerformClick();
                Pump(() => driver.Seen.Count == 3);

                Assert.Contains(NotImplemented, driver.Seen[1]);
                Assert.Contains(NotImplemented, driver.Seen[2]);
                // The menu strip is enabled again once both actions have reported.
                Assert.True(Get<ToolStrip>(form, "MenuStrip").Enabled);
            }
        }

        [Fact]
        public void FirewallRuleIsAddedForTheConfiguredPortsAndRemoved()
        {
            // The three URLs use the ports 9100, 9100 and 9443. The rule lists them as 9100,9443,
            // so the repeated port appears once.
            WorkerFixture.WriteServiceConfig(Config("http://+:9100/", "http://127.0.0.1:9100/api/", "https://+:9443/"));
            var shown = new List<string>();
            // Runs on the firewall dialog. It records the text box before any action, after Add
            // Rule and after Remove Rule, then closes the dialog.
            Action<Form> manage = dialog => {
                var buttons = dialog.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().ToList();
                var text = dialog.Controls.OfType<TextBox>().Single();
                shown.Add(text.Text);
                buttons.Single(b => b.Text == "Add Rule").PerformClick();
                shown.Add(text.Text);
                buttons.Single(b => b.Text == "Remove Rule").PerformClick();
                shown.Add(text.Text);
                dialog.Close();
            };

            using (var driver = new DialogDriver(Answer(DialogResult.OK), manage))
            using (var form = Open()) {
                // The firewall dialog is modal, so this click returns only after manage has closed
                // it.
                Get<ToolStripMenuItem>(form, "toolStripMenuItemFirewallRule").PerformClick();

                // The listing starts with no matching rule, and removing the rule brings it back
                // to that.
                Assert.Contains("No rules match", shown[0]);
                Assert.Contains("LocalPort:    9100,9443", shown[1]);
                Assert.Contains("Rule Name:    Quavezo Worker", shown[1]);
                Assert.Contains("No rules match", shown[2]);
            }
        }

        [Fact]
        public void HttpServiceMenuShowsNetshOutput()
        {
            WorkerFixture.WriteServiceConfig(WorkerConfiguration.GetDefault());
            using (var driver = new DialogDriver())
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "showAclToolStripMenuItem").PerformClick();
                // The netsh output is shown after the click returns, so messages are pumped until
                // its dialog has been seen.
                Pump(() => driver.Seen.Count == 2);

                Assert.Contains("Http Service Info", driver.Seen[1]);
                Assert.Contains("netsh.exe http show urlacl", driver.Seen[1]);
                Assert.Contains("URL Reservations:", driver.Seen[1]);
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndExitCloses()
        {
            WorkerFixture.WriteServiceConfig(WorkerConfiguration.GetDefault());
            using (var driver = new DialogDriver())
            using (var form = Open()) {
                Get<ToolStripMenuItem>(form, "toolStripMenuItemAbout").PerformClick();
                // The About box is modal and answered inside the click, so no pump is needed.
                Assert.Contains("Version 3.12.0", driver.Seen[1]);

                Get<ToolStripMenuItem>(form, "toolStripMenuItemExit").PerformClick();
                // Exit may either dispose the form or only hide it; both are accepted.
                Assert.True(form.IsDisposed || !form.Visible);
            }
        }

        [Fact]
        public void TryOpenConfigLoadsAFileOrAsksAgain()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            WorkerConfigurationManager.SaveConfiguration(Config("http://+:9300/"), path);
            WorkerFixture.WriteServiceConfig(WorkerConfiguration.GetDefault());
            // The Cancel answer goes to the dialog about the missing file.
            using (var driver = new DialogDriver(Answer(DialogResult.OK), Answer(DialogResult.Cancel)))
            using (var form = Open()) {
                Assert.Equal(new[] { "http://+:9300/" }, form.TryOpenConfig(path).Urls);
                // A successful load also makes the loaded path the manager's ConfigPath.
                Assert.Equal(path, WorkerConfigurationManager.ConfigPath);

                // After the missing-file dialog is cancelled, TryOpenConfig returns null.
                Assert.Null(form.TryOpenConfig(path + ".missing"));
                Assert.Contains("Cannot find configuration file", driver.Seen[1]);
            }
        }

        [Fact]
        public void LogServerInfoKeepsMissingFieldsAndSkipsRatesWithoutUptime()
        {
            // With a zero uptime no per-minute rates are computed, and every missing field prints
            // as ---.
            string zero = LogServerInfo("<Info><Server><Name>W</Name><Uptime>00:00:00</Uptime><RequestsReceived>5</RequestsReceived></Server></Info>");
            string twoMinutes = LogServerInfo("<Info><Server><Uptime>00:02:00</Uptime><RequestsReceived>10</RequestsReceived><ContentBytesSent>1536</ContentBytesSent></Server></Info>");

            Assert.Contains("W --- (---)", zero);
            Assert.Contains("Contents Received: ---", zero);
            Assert.DoesNotContain("Per Minute", zero);
            // 10 requests over an uptime of 2 minutes give 5 per minute; 1536 bytes are printed as
            // 1.5 KB along with the raw count.
            Assert.Contains("Requests Per Minute: 5", twoMinutes);
            Assert.Contains("Contents Sent: 1.5 KB (1536)", twoMinutes);
        }

        [Fact]
        public void TryFindGridItemSearchesPropertiesInCategoriesOnly()
        {
            using (var grid = new PropertyGrid { PropertySort = PropertySort.Categorized }) {
                // The third slot receives the out value, because MethodInfo.Invoke copies out
                // arguments back into the array.
                var args = new object[] { grid, "Urls", null };
                // With no selected object there is nothing to search, so the result is false.
                Assert.False(TryFindGridItem(args));

                grid.SelectedObject = new ServiceConfigModel(WorkerConfiguration.GetDefault());
                args[1] = "ServiceUserName";
                Assert.True(TryFindGridItem(args));
                Assert.Equal("ServiceUserName", ((GridItem)args[2]).Label);
                args[1] = "Http";
                // Http is not the label of any property item, so the search returns false.
                Assert.False(TryFindGridItem(args));
            }
        }

        [Fact]
        public void SizeSuffixScalesByThousandTwentyFour()
        {
            // The invariant culture fixes '.' as the decimal separator for the expected strings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("0.0 bytes", Utils.SizeSuffix(0, 1));
            Assert.Equal("1023 bytes", Utils.SizeSuffix(1023, 0));
            // 1572864 is 1.5 × 1048576, so with 2 decimals it prints as 1.50 MB; the sign of -2048
            // is kept, giving -2.0 KB.
            Assert.Equal("1.50 MB", Utils.SizeSuffix(1572864, 2));
            Assert.Equal("-2.0 KB", Utils.SizeSuffix(-2048, 1));
        }

        private static WorkerConfiguration Config(params string[] urls)
        {
            return new WorkerConfiguration { Urls = urls.ToList() };
        }

        /// <summary>
        /// Opens the window as Program.Main does; the driver answers the dialogs of the start.
        /// </summary>
        private static ServiceControllerForm Open()
        {
            var form = new ServiceControllerForm();
            form.Show();
            // Lets the messages queued by Show run before the test touches the form.
            Application.DoEvents();
            return form;
        }

        private static string LogServerInfo(string xml)
        {
            // LogServerInfo is private and static; it receives the parsed XML and a host string
            // and returns the formatted text.
            return (string)typeof(ServiceControllerForm).GetMethod("LogServerInfo", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { XElement.Parse(xml), "127.0.0.1:1" });
        }

        private static bool TryFindGridItem(object[] args)
        {
            // args is passed through unchanged, so the caller reads the out result from args[2].
            return (bool)typeof(ServiceControllerForm).GetMethod("TryFindGridItem", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
        }
    }
}
