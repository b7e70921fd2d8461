/*
 * Runs the configurator window for the worker Windows service. It edits the worker configuration
 * in a property grid, watches the service's status, and lets the user start, stop or restart the
 * service, test its HTTP endpoint, import or export settings, and run netsh queries. The
 * constructor opens the service controller and starts a background poller that pushes status
 * changes onto the UI thread. OnLoad then loads or creates the configuration model and binds it to
 * the grid. Long service operations run on the thread pool between BeginWait and EndWait, which
 * disable the menu and main panel until they finish.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Xml.Linq;
using System.Configuration;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Net;
using System.Globalization;
using Quavezo.Share;
using Quavezo.Share.Configuration;
using System.Diagnostics.Eventing.Reader;
using System.Threading;
using WorkerGUI.Dialogs;

namespace WorkerGUI
{
	public partial class ServiceControllerForm : Form
	{
		/// <summary>
		/// Holds the settings being edited; stays null when no configuration could be loaded or
		/// created, and UpdateControls uses that to disable the grid and the save and reset
		/// buttons.
		/// </summary>
		ServiceConfigModel configModel;
		/// <summary>
		/// Null when the service could not be opened. The polling task reads it from a pool thread
		/// while UpdateServiceControls reads it on the UI thread.
		/// </summary>
		ServiceController workerServiceController;
		/// <summary>
		/// Name passed to every ServiceController and to Utils.GetServiceStatusProcess to identify
		/// the worker service.
		/// </summary>
		const string ServiceName = "Quavezo Worker";

		/// <summary>
		/// Builds the designer controls and attaches the load-settings drop-down menu. It then
		/// opens the service and shows its first status; loading the configuration waits for
		/// OnLoad.
		/// </summary>
		public ServiceControllerForm()
		{
			InitializeComponent();

			this.Text = "Quavezo Worker Configurator 3.12.0";
			this.labelAppVersion.Text = $"3.12.0.5251-release-3.12+46c6676 ({BuildConsts.BuildDate.ToString()})";
			this.linkLabelOpenLogFolder.Text = "_Open log folder...";


			// The split button's drop-down offers the same two actions as the File menu: import
			// from a file or reset to defaults.
			var loadSettingsMenu = new System.Windows.Forms.ContextMenuStrip();
			loadSettingsMenu.Items.Add("_Load from file...", null, this.OnImportConfigSettings);
			loadSettingsMenu.Items.Add("_Load default settings", null, this.OnResetSettingsToDefault);
			splitButtonLoadSettings.ContextMenuStrip = loadSettingsMenu;
			splitButtonLoadSettings.ShowSplit = true;

			try
			{
				// Creating a ServiceController does not check that the service exists. Reading
				// Status queries the service manager and throws if it is not installed, so the
				// poller only starts for a service that is present.
				workerServiceController = new ServiceController(ServiceName);
				_ = workerServiceController.Status;
				this.StartServiceControlTask();
			}
			catch (Exception e)
			{
				// With the controller null, UpdateServiceControls shows "Non Installed" and the
				// configuration load in OnLoad skips the service path fields.
				workerServiceController = null;
				MessageBox.Show(e.Message);
			}

			this.UpdateServiceControls();
			this.UpdateControls();
		}

		/// <summary>
		/// Polls the service once per second on a thread-pool thread for as long as the process
		/// runs, and redraws the status only when the numeric status changes.
		/// </summary>
		void StartServiceControlTask()
		{
			Task.Run(() =>
			{
				// Starts at 0, which is not a ServiceControllerStatus value (Stopped is 1), so the
				// first successful poll always redraws the status.
				int status = 0;
				while(true)
				{
					try
					{
						// Refresh drops the cached status; without it Status would keep returning
						// the value read when the controller was first queried.
						this.workerServiceController.Refresh();
						var svcStatus = (int)this.workerServiceController.Status;
						if(status != svcStatus)
						{
							status = svcStatus;
							// UpdateServiceControls sets label text and images, so it is
							// marshalled to the UI thread with Invoke.
							this.Invoke(new Action(() =>
							{
								this.UpdateServiceControls();
							}));
						}
					}
					catch(Exception)
					{ }
					// Exceptions in one iteration are swallowed, so the loop simply tries again
					// one second later.
					Thread.Sleep(1000);
				}
			});
		}

		/// <summary>
		/// Points the configuration manager at the worker config file and loads it, or offers to
		/// create a default one if it is missing. It then binds the model to the grid and
		/// preselects the Urls property.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			string configPath = PathParameters.WorkerConfigFile;
			WorkerConfigurationManager.ConfigPath = configPath;

			if(File.Exists(configPath))
			{
				try
				{
					WorkerConfiguration config = WorkerConfigurationManager.LoadConfiguration();
					// A null result is turned into an exception so that it takes the same error
					// path as a parse or I/O failure.
					if(config == null)
						throw new InvalidOperationException("Invalid format or corrupted");

					configModel = new ServiceConfigModel(config);
				}
				catch(Exception exc)
				{
					Trace.TraceError(exc.ToString());
					configModel = null;
					string message = "Cannot open configuration file.";
					message += "\r\n\r\n" + configPath + "\r\n\r\n";
					message += exc.Message;
					MessageBox.Show(this, message, "Quavezo Worker Configurator", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// On a failed load the manager's config path is cleared, the model stays null,
					// and the editing controls end up disabled.
					WorkerConfigurationManager.ConfigPath = "";
				}
			}
			else
			{
				string message = "Cannot find configuration file. Create default configuration?";
				var res = MessageBox.Show(this, message, "Configuration Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(res == System.Windows.Forms.DialogResult.Yes)
				{
					try
					{
						var config = WorkerConfiguration.GetDefault();
						// Writes the default configuration to disk first and builds the model only
						// if that save succeeds.
						WorkerConfigurationManager.SaveConfiguration(config, null);
						configModel = new ServiceConfigModel(config);
					}
					catch(Exception exc)
					{
						Trace.TraceError(exc.ToString());
						configModel = null;
						message = "Cannot create default configuration";
						message += "\r\n\r\n" + configPath + "\r\n\r\n";
						message += exc.Message;
						MessageBox.Show(this, message, "Quavezo Worker Configurator", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				else
				{
					WorkerConfigurationManager.ConfigPath = "";
				}
			}


			// Fills two extra grid fields from the service manager record. Surrounding quotes are
			// trimmed from the binary path, so a quoted path such as "C:\svc\w.exe" is shown as
			// C:\svc\w.exe.
			if(this.workerServiceController != null && this.configModel != null)
			{
				var svcconfig = Utils.GetServiceConfig(this.workerServiceController);
				this.configModel.ServiceImagePath = svcconfig.lpBinaryPathName.Trim(new char[] { '"' });
				this.configModel.ServiceUserName = svcconfig.lpServiceStartName;
			}

			// Assigning null when no model was loaded leaves the grid empty; UpdateControls then
			// disables it.
			this.propertyGrid.SelectedObject = this.configModel;


			System.Windows.Forms.GridItem selGrid;
			// Must run after SelectedObject is set, because TryFindGridItem starts its search from
			// the grid's currently selected item.
			if(TryFindGridItem(this.propertyGrid, "Urls", out selGrid))
			{
				propertyGrid.SelectedGridItem = selGrid;
			}

			this.UpdateControls();
		}

		/// <summary>
		/// Shared by the Save Settings button and the File menu item. It saves the model, then asks
		/// whether to restart the service, since the worker reads its settings at startup.
		/// </summary>
		async private void buttonApply_Click(object sender, EventArgs e)
		{
			string message = "Unknown Error";

			try
			{
				this.configModel.Save();
				message = "Quavezo Worker settings successfully saved. To apply the settings, you need to restart the service, restart now?";
			}
			catch(Exception er)
			{
				// On failure the exception text takes the place of the success question in the
				// same Yes/No box.
				message = er.Message;
			}


			if(System.Windows.Forms.MessageBox.Show(this, message, "Quavezo Worker Configurator", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
			{
				await RestartWorkerService();
			}

			// Refresh redraws values that Save or the restart may have changed in the model.
			this.propertyGrid.Refresh();
			this.UpdateControls();
		}
		/// <summary>
		/// After a confirmation, replaces the model's values with the built-in defaults. This
		/// changes only the in-memory model; nothing reaches disk until Save.
		/// </summary>
		void OnResetSettingsToDefault(object sender, EventArgs e)
		{
			try
			{
				string caption = "Quavezo Worker Configurator";
				if(System.Windows.Forms.MessageBox.Show(Resources.ResetToDefaultConfirmationMessage, caption,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
				{
					var defaultSetting = WorkerConfiguration.GetDefault();
					this.configModel.Load(defaultSetting);
					this.propertyGrid.Refresh();
				}
			}
			catch(Exception er)
			{
				// Also catches the NullReferenceException raised when no model is loaded.
				System.Windows.Forms.MessageBox.Show(er.Message);
			}
			this.UpdateControls();
		}

		/// <summary>
		/// Restart button and Service &gt; Restart menu item both run this, which awaits the full
		/// stop-then-start sequence.
		/// </summary>
		async private void buttonRestartService_Click(object sender, EventArgs e)
		{
			await this.RestartWorkerService();
		}

		/// <summary>
		/// Opens the worker logs folder through the shell. Failures go only to the trace log, so
		/// the user sees nothing.
		/// </summary>
		private void linkLabelOpenLogFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(PathParameters.WorkerLogsPath);
			}
			catch(Exception exc)
			{
				Trace.TraceError(exc.Message);
			}
		}

		/// <summary>
		/// Sends a GET request to the worker's info endpoint at the first configured URL and shows
		/// either the parsed server statistics or the full exception. Any failure along the way
		/// lands in the catch: a missing URL, an unparsable binding, a timeout, or a non-XML reply.
		/// </summary>
		async private void buttonTestConnection_Click(object sender, EventArgs e)
		{
			string title = "Test Connection";
			int timeout = 5000;
			this.BeginWait();
			try
			{
				var tmpurl = this.configModel.Urls.FirstOrDefault();
				HttpBinding binding = new HttpBinding(tmpurl);
				IPAddress ipAddress = binding.GetIpAddress();
				// A wildcard binding listens on all interfaces but cannot be a connection target,
				// so the test connects to loopback instead.
				if(ipAddress == IPAddress.Any)
				{
					ipAddress = IPAddress.Loopback;
				}
				int port = binding.Port;


				UriBuilder url = new UriBuilder(binding.Schema, ipAddress.ToString(), binding.Port, "api/v1/about/info");
				// The blocking HttpWebRequest runs on the thread pool so the window keeps painting
				// while it waits up to the 5000 ms timeout.
				var responseStr = await Task.Run(() => 
				{
					string responseBody = "";
					var webRequest = (HttpWebRequest)HttpWebRequest.Create(url.Uri);
					webRequest.Timeout = timeout;
					webRequest.AutomaticDecompression = DecompressionMethods.GZip;
					webRequest.ServerCertificateValidationCallback = (obj, certificate, chain, errors) =>
					{
						return true;
					};
					using(var response = (HttpWebResponse)webRequest.GetResponse())
					{
						using(var content = response.GetResponseStream())
						{
							using(var reader = new StreamReader(content))
							{
								responseBody = reader.ReadToEnd();
							}
						}
					}

					return responseBody;
				});
				// The reply must be well-formed XML; XElement.Parse throws otherwise, and that
				// failure is reported as a failed connection.
				var respXml = XElement.Parse(responseStr);
				IPEndPoint remoteEndPoint = new IPEndPoint(ipAddress, port);
				string strinfo = LogServerInfo(respXml, remoteEndPoint.ToString());
				string rmessage = "Connection: OK";
				MBox.ShowDialog(strinfo, rmessage, title, Resources.OK_16, 550, 320, this);
			}
			catch(Exception ex)
			{
				StringBuilder message = new StringBuilder();
				message.AppendLine(ex.Message);
				message.AppendLine("-----------------------------------------------------");
				message.AppendLine(ex.ToString());
				string rmessage = "Connection: Failed";
				MBox.ShowDialog(message.ToString(), rmessage, title, Resources.Error_16, 550, 320, this);
			}
			// Reached after both the success and the error path, because the catch handles every
			// exception.
			this.EndWait();
		}


		/// <summary>
		/// Shows a wait cursor and disables the main panel and the menu so that a second service or
		/// network action cannot start while one is running.
		/// </summary>
		void BeginWait()
		{
			this.Cursor = Cursors.WaitCursor;
			this.tableLayoutPanel1.Enabled = false;
			this.MenuStrip.Enabled = false;
		}
		/// <summary>
		/// Reverses BeginWait. Callers run it before showing their result message, so the window is
		/// usable when the message appears.
		/// </summary>
		void EndWait()
		{
			this.MenuStrip.Enabled = true;
			this.tableLayoutPanel1.Enabled = true;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Turns the info XML into readable text. Under the root it reads Build/Date and
		/// Build/Version, plus the Name, time and counter elements under Server. Any field that is
		/// missing or fails to parse shows as "---".
		/// </summary>
		static string LogServerInfo(XElement element, string addr)
		{
			string buildDate = "---";
			string buildVersion = "---";
			string serverName = "---";
			string systemTime = "---";
			string startTime = "---";
			string uptime = "---";
			string requestReceived = "---";
			string responseSent = "---";
			string errorSent = "---";
			string requestDropped = "---";
			string contentBytesReceived = "---";
			string contentBytesSent = "---";
			string activeTask = "---";

			foreach(var item in element.Elements())
			{
				if(item.Name == "Build")
				{
					// <Build>
					foreach(var child in item.Elements())
					{
						if(child.Name == "Date")
						{
							DateTime bdate;
							// Dates are parsed and reformatted in the current culture; a value
							// that fails to parse keeps its "---" placeholder.
							if(DateTime.TryParse(child.Value, out bdate))
							{
								buildDate = bdate.ToString();
							}

						}
						else if(child.Name == "Version")
						{
							buildVersion = child.Value;
						}
					}
					// </Build>
				}
				else if(item.Name == "Server")
				{
					// <Server>
					foreach(var child in item.Elements())
					{
						if(child.Name == "Name")
						{
							serverName = child.Value;
						}
						else if(child.Name == "InstallationID")
						{
						}
						else if(child.Name == "License")
						{
						}
						else if(child.Name == "SystemTime")
						{
							DateTime time;
							if(DateTime.TryParse(child.Value, out time))
							{
								systemTime = time.ToString();
							}
						}
						else if(child.Name == "StartTime")
						{
							DateTime time;
							if(DateTime.TryParse(child.Value, out time))
							{
								startTime = time.ToString();
							}
						}
						else if(child.Name == "Uptime")
						{
							uptime = child.Value;
						}
						else if(child.Name == "RequestsReceived")
						{
							requestReceived = child.Value;
						}
						else if(child.Name == "ResponsesSent")
						{
							responseSent = child.Value;
						}
						else if(child.Name == "ErrorsSent")
						{
							errorSent = child.Value;
						}
						else if(child.Name == "RequestsDropped")
						{
							requestDropped = child.Value;
						}
						else if(child.Name == "ContentBytesReceived")
						{
							contentBytesReceived = child.Value;
						}
						else if(child.Name == "ContentBytesSent")
						{
							contentBytesSent = child.Value;
						}
						else if(child.Name == "ActiveTaskNumber")
						{
							activeTask = child.Value;
						}
					}
					// </Server>
				}
			}

			string versionInfo = $"{serverName} {buildVersion} ({buildDate})";
			StringBuilder sb = new StringBuilder();
			var defSpace = "".PadLeft(4);
			sb.AppendLine($"{defSpace}Host: {addr}");
			sb.AppendLine($"{defSpace}System Time: {systemTime}");
			sb.AppendLine($"{defSpace}Start Time: {startTime}");

			TimeSpan upTime;
			// If parsing fails, upTime stays TimeSpan.Zero, the seconds value shows as 0, and the
			// per-minute rates below are skipped.
			TimeSpan.TryParse(uptime, out upTime);
			sb.AppendLine($"{defSpace}Uptime: {uptime} ({upTime.TotalSeconds})");

			sb.AppendLine();

			sb.AppendLine($"{defSpace}Requests Received: {requestReceived}");
			sb.AppendLine($"{defSpace}Responses Sent: {responseSent}");
			sb.AppendLine($"{defSpace}Requests Dropped: {requestDropped}");
			sb.AppendLine($"{defSpace}Errors Sent: {errorSent}");
			// The zero check prevents division by zero. For uptime "01:30:00" (90 minutes) and
			// 1800 requests received, the output line reads 20 requests per minute.
			if(upTime != TimeSpan.Zero)
			{
				double uptimeMinutes = upTime.TotalMinutes;
				ulong requestReceivedUInt;
				if(ulong.TryParse(requestReceived, out requestReceivedUInt))
				{
					sb.AppendLine($"{defSpace}Requests Per Minute: {Math.Round(requestReceivedUInt / uptimeMinutes, 2)}");
				}
				ulong responseSentUInt;
				if(ulong.TryParse(responseSent, out responseSentUInt))
				{
					sb.AppendLine($"{defSpace}Responses Per Minute: {Math.Round(responseSentUInt / uptimeMinutes, 2)}");
				}

			}
			long contentBytesReceivedInt;
			// Parsable byte counts are shown both scaled by Utils.SizeSuffix with one decimal and
			// as the raw number; other values are shown as received.
			if(long.TryParse(contentBytesReceived, out contentBytesReceivedInt))
			{
				sb.AppendLine($"{defSpace}Contents Received: {Utils.SizeSuffix(contentBytesReceivedInt, 1)} ({contentBytesReceivedInt})");
			}
			else
			{
				sb.AppendLine($"{defSpace}Contents Received: {contentBytesReceived}");
			}
			long contentBytesSentInt;
			if(long.TryParse(contentBytesSent, out contentBytesSentInt))
			{
				sb.AppendLine($"{defSpace}Contents Sent: {Utils.SizeSuffix(contentBytesSentInt, 1)} ({contentBytesSentInt})");
			}
			else
			{
				sb.AppendLine($"{defSpace}Contents Sent: {contentBytesSent}");
			}
			
			sb.AppendLine($"{defSpace}Active Task Count: {activeTask}");

			// Final layout: a heading, a dash rule, a line with name, version and build date, then
			// the indented detail lines.
			StringBuilder strinfo = new StringBuilder();
			strinfo.AppendLine("Server Information:");
			strinfo.AppendLine("-----------------------------------------------------");
			strinfo.AppendLine(versionInfo);
			strinfo.AppendLine();
			strinfo.AppendLine(sb.ToString());
			strinfo.AppendLine();

			return strinfo.ToString();
		}

		/// <summary>
		/// Used by the Exit button and the File &gt; Exit menu item.
		/// </summary>
		void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}


		/// <summary>
		/// Lets the user pick a JSON file and opens it through TryOpenConfig. If the dialog is
		/// cancelled, the current model is returned instead.
		/// </summary>
		public ConfigModel BrowseConfig()
		{
			ConfigModel config = null;
			OpenFileDialog fbrowser = new OpenFileDialog();
			fbrowser.Filter = "Configuration|*.json|All files (*.*)|*.*";
			if(fbrowser.ShowDialog(this) == DialogResult.OK)
			{
				string configFile = fbrowser.FileName;
				config = TryOpenConfig(configFile);
			}
			else
			{
				config = configModel;
			}

			return config;
		}

		/// <summary>
		/// Keeps trying to open a configuration file until one loads or the user cancels; a cancel
		/// returns null. After each failure it calls BrowseConfig, which calls back into this
		/// method, so every retry adds a level of nesting.
		/// </summary>
		public ConfigModel TryOpenConfig(string configFile)
		{
			ConfigModel config;

			do
			{

				try
				{
					if(!File.Exists(configFile))
					{
						throw new FileNotFoundException(configFile);
					}
					// Sets the manager's global config path before loading, so it points at this
					// file whether or not the load succeeds.
					WorkerConfigurationManager.ConfigPath = configFile;
					WorkerConfiguration cnf = WorkerConfigurationManager.LoadConfiguration();
					if(cnf == null)
						throw new InvalidOperationException("Invalid configuration file format!");

					config = new ConfigModel(cnf);
				}
				catch(Exception exc)
				{
					Trace.TraceError(exc.ToString());
					config = null;
					string message = "Cannot open configuration file";
					if(exc is FileNotFoundException)
					{
						message = "Cannot find configuration file";
					}
					message += "\r\n\r\n" + configFile + "\r\n\r\n";
					message += "Select another file and try again?";

					var res = MessageBox.Show(this, message, "Configuration Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand);

					if(res == DialogResult.Cancel)
					{
						break;// do cancel
					}

					config = BrowseConfig();
				}

			} while(config == null);


			return config;
		}



		/// <summary>
		/// Enables the editing controls only while a configuration model is loaded.
		/// </summary>
		void UpdateControls()
		{
			bool cfgstate = this.configModel != null;

			this.buttonResetToDefault.Enabled = cfgstate;
			this.buttonApply.Enabled = cfgstate;
			this.propertyGrid.Enabled = cfgstate;
		}

		/// <summary>
		/// Maps the service status to a caption and icon on the status label. Stopped and
		/// StopPending show "Disabled" when the start type is Disabled, and states with no branch
		/// of their own, such as Paused, show their enum name.
		/// </summary>
		void UpdateServiceControls()
		{
			string caption = "Unknown";
			Bitmap icon = Resources.Error_16;

			if(this.workerServiceController != null)
			{
				// Reads the cached Status; the polling task calls Refresh before invoking this, so
				// the value is current when the status changes.
				var wrkStatus = this.workerServiceController.Status;
				var cfg = Utils.GetServiceConfig(this.workerServiceController);
				if(wrkStatus == ServiceControllerStatus.Running)
				{
					icon = Resources.OK_16;
					caption = "Running";
				}
				else if(wrkStatus == ServiceControllerStatus.StartPending)
				{
					// Pending states clear the icon instead of showing OK or error.
					icon = null;
					caption = "Starting...";
				}
				else if(wrkStatus == ServiceControllerStatus.Stopped
					|| wrkStatus == ServiceControllerStatus.StopPending)
				{
					if(wrkStatus == ServiceControllerStatus.Stopped)
					{
						caption = "Stopped";
						icon = Resources.Error_16;
					}
					else
					{
						caption = "Stopping...";
						icon = null;
					}

					if(cfg.dwStartType == ServiceBootFlag.Disabled)
					{
						caption = "Disabled";
					}
				}
				else
				{
					caption = wrkStatus.ToString();
				}
			}
			else
			{
				caption = "Non Installed";
			}

			// labelAppVersion serves as the status indicator, so this replaces whatever text it
			// held, including the version text set in the constructor.
			this.labelAppVersion.Image = icon;
			this.labelAppVersion.Text = caption;
		}


		/// <summary>
		/// Searches a property grid for an item whose property name or label equals propertyName
		/// exactly. It starts from the root of the currently selected item and looks at top-level
		/// items and their direct children only. It returns false when nothing is selected or there
		/// is no match, and throws on a null grid or an empty name.
		/// </summary>
		static bool TryFindGridItem(PropertyGrid grid, string propertyName, out GridItem discover)
		{
			Func<GridItem, string, bool> match = (i, name) =>
			{
				return i.PropertyDescriptor.Name.Equals(name, StringComparison.Ordinal) ||
					   i.Label.Equals(name, StringComparison.Ordinal);
			};

			if(grid == null)
			{
				throw new ArgumentNullException("grid");
			}

			if(String.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentException("You need to provide a property name", "propertyName");
			}

			discover = null;

			// Get the root
			var root = grid.SelectedGridItem;
			if(root == null)
				return false;
			while(root.Parent != null)
				root = root.Parent;

			// Traverse
			foreach(GridItem catitem in root.GridItems)
			{
				// Category rows have no PropertyDescriptor, so the type check comes first and
				// keeps match from running on them. Non-category top-level rows appear when the
				// grid is not grouped by category.
				if(catitem.GridItemType != GridItemType.Category && match(catitem, propertyName))
				{
					discover = catitem;
					return true;
				}

				foreach(GridItem item in catitem.GridItems)
				{
					// See if this is the item we are looking for
					if(match(item, propertyName))
					{
						discover = item;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Same action as the log-folder link: opens the worker logs folder in the shell and traces
		/// any failure.
		/// </summary>
		private void toolStripMenuItemLogFolder_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(PathParameters.WorkerLogsPath);
			}
			catch(Exception exc)
			{
				Trace.TraceError(exc.Message);
			}
		}

		/// <summary>
		/// Opens the help page through the shell; failures are only traced.
		/// </summary>
		private void toolStripMenuItemHelp_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("https://support.example/help-center");
			}
			catch(Exception exc)
			{
				Trace.TraceError(exc.Message);
			}
		}

		private void toolStripMenuItemAbout_Click(object sender, EventArgs e)
		{
			var dlg = new WorkerGUI.Dialogs.AboutBox();
			dlg.ShowDialog();
		}

		/// <summary>
		/// Reads the chosen file and copies its values into the current model. Nothing is written
		/// to the service's own configuration until Save, and any error, including a missing model,
		/// is shown in a message box.
		/// </summary>
		void OnImportConfigSettings(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.FileName = "Configuration.json";
			dialog.Filter = "Configuration|*.json|All files (*.*)|*.*";

			if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					var c = WorkerConfigurationManager.LoadConfiguration(dialog.FileName);
					if(c == null)
						throw new InvalidOperationException("Invalid configuration file format!");

					this.configModel.Load(c);
					this.propertyGrid.Refresh();
					MessageBox.Show("Configuration imported...");
				}
				catch(Exception er)
				{
					System.Windows.Forms.MessageBox.Show(er.Message);
				}
			}
		}

		void OnExportConfigSetting(object sender, EventArgs e)
		{
			// The suggested file name carries the current date in day-month-year order.
			var fileName = "WorkerConfiguration-" + DateTime.Now.ToString("dd-MM-yyyy") + ".json";
			System.Windows.Forms.SaveFileDialog dialog = new SaveFileDialog();
			dialog.FileName = fileName;
			dialog.Filter = "Configuration|*.json|All files (*.*)|*.*";
			if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					var configFile = dialog.FileName;
					WorkerConfigurationManager.SaveConfiguration(this.configModel.Config, configFile);
					MessageBox.Show("Configuration exported...");
				}
				catch(Exception er)
				{
					// Export errors show the full exception text, including the stack trace, not
					// just the message.
					System.Windows.Forms.MessageBox.Show(er.ToString());
				}
			}
		}

		private void toolStripMenuItemFirewallRule_Click(object sender, EventArgs e)
		{
			var fwDialog = new FirewallSettingsDialog();
			fwDialog.Text = "Manage Firewall Rule";

			fwDialog.StartPosition = FormStartPosition.CenterParent;
			fwDialog.ShowDialog();
		}

		private void toolStripMenuItemOpenFirewallMMC_Click(object sender, EventArgs e)
		{
			try
			{
				// Launching a .msc file through the shell opens the matching management console
				// snap-in.
				System.Diagnostics.Process.Start("wf.msc");
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}
		private void toolStripMenuItemOpenServicesMMC_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("services.msc");
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		private void toolStripMenuItemCertMan_Click(object sender, EventArgs e)
		{
			try
			{
				// Started by file name only, so the shell must find CertificateManager.exe on its
				// usual search paths; failures are only traced.
				System.Diagnostics.Process.Start("CertificateManager.exe");
			}
			catch(Exception exc)
			{
				Trace.TraceError(exc.Message);
			}
		}

		/// <summary>
		/// Stops the service if it is running or starting, and starts it otherwise.
		/// </summary>
		async private void toolStripMenuItemStartStop_Click(object sender, EventArgs e)
		{
			await SwitchServiceState();
		}

		private async void toolStripMenuItemShowHttpServiceInfo_Click(object sender, EventArgs e)
		{
			try
			{
				var tuple = await this.HttpServiceShowInfo("servicestate");
				string output = tuple.Item2;
				string title = tuple.Item1;

				MBox.ShowDialog(output, title, "Http Service Info", null, 700, 700, this);

			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// Runs "netsh http show &lt;command&gt;" from the system directory with no window and
		/// returns the command line together with its output. For "servicestate" the first item is
		/// the full netsh.exe path followed by "http show servicestate".
		/// </summary>
		private async Task<Tuple<string, string>> HttpServiceShowInfo(string command)
		{
	 		// Console tools such as netsh write in the OEM code page, so standard output is
	 		// decoded with it to keep non-ASCII text intact.
	 		int oemCp = CultureInfo.CurrentCulture.TextInfo.OEMCodePage;
			ProcessStartInfo si = new ProcessStartInfo
			{
				FileName = Path.Combine(Environment.SystemDirectory, "netsh.exe"),
				Arguments = "http show " + command,
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true,
				StandardOutputEncoding = Encoding.GetEncoding(oemCp)
			};
			using(var p = Process.Start(si))
			{
				// ReadToEndAsync completes when netsh closes its output, which happens when it
				// exits.
				var output = await p.StandardOutput.ReadToEndAsync();

				return new Tuple<string, string>($"{si.FileName} {si.Arguments}", output);
			}
		}

		/// <summary>
		/// Stops the service if it is running or starting, waits up to 10 s for Stopped, then
		/// starts it and waits up to 10 s for Running. On a stop timeout it asks whether to kill
		/// the service process, keep waiting, or abort.
		/// </summary>
		async Task RestartWorkerService()
		{
			this.BeginWait();
			string message = "";
			try
			{
				// The lambda changes this value to Running before starting, so after a timeout it
				// tells which phase timed out.
				var desiredServiceStatus = ServiceControllerStatus.Stopped;
				while(true)
				{
					try
					{
						await Task.Run(() =>
						{
							using(var service = new ServiceController(ServiceName))
							{
								// On a retry after a stop timeout, the service is usually already
								// StopPending, so no second Stop is sent and the next pass only
								// waits again.
								if(service.Status == ServiceControllerStatus.Running ||
									service.Status == ServiceControllerStatus.StartPending)
								{
									service.Stop();
								}

								service.WaitForStatus(desiredServiceStatus, TimeSpan.FromSeconds(10));

								desiredServiceStatus = ServiceControllerStatus.Running;
								service.Start();
								service.WaitForStatus(desiredServiceStatus, TimeSpan.FromSeconds(10));

								message = "Quavezo Worker service successfully restarted.";
							}
						});

						break;
					}
					catch(System.ServiceProcess.TimeoutException)
					{
						if(desiredServiceStatus == ServiceControllerStatus.Stopped)
						{
							var mres = MessageBox.Show("Error while stopping Quavezo Worker service, probably the service is busy or frozen.\r\n\r\nClick Retry to force restart, Ignore to continue wait stop, or Abort to cancel operation",
								"Quavezo Worker Configurator", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Asterisk);
							if(mres == DialogResult.Retry)
							{
								try
								{
									// Looks up the process ID the service manager reports for the
									// service and kills that process, so the next loop pass can
									// see it as Stopped and start it again.
									var statusProcess = Utils.GetServiceStatusProcess(ServiceName);
									var procId = statusProcess.dwProcessId;


									if(procId > 0)
									{
										using(var process = Process.GetProcessById(procId))
										{
											process.Kill();
										}
									}
								}
								catch(Exception)
								{
									// If the kill fails, the loop still repeats and the whole
									// restart is tried again.
									continue;// ignore;
								}


							}
							else if(mres == DialogResult.Ignore)
							{
								continue;
							}
							else
							{
								throw new OperationCanceledException();
							}
						}
						else if(desiredServiceStatus == ServiceControllerStatus.Running)
						{
							// A start timeout is not retried; the outer catch turns this into the
							// message shown to the user.
							throw new InvalidOperationException("Service start error, see log file and try start service manualy...");
						}
						else
						{
							break;
						}
					}
				}
			}
			catch(OperationCanceledException)
			{
			}
			catch(Exception er)
			{
				message = er.Message;
			}


			// Every exception is caught above, so the UI is always re-enabled before any result
			// message appears.
			this.EndWait();


			// Abort leaves the message empty, so cancelling shows nothing.
			if(!String.IsNullOrEmpty(message))
			{
				MessageBox.Show(this, message, "Quavezo Worker Configurator");
			}
		}

		void RestartService(string serviceName)
		{
			using(var service = new ServiceController(serviceName))
			{

				if(service.Status == ServiceControllerStatus.Running ||
					service.Status == ServiceControllerStatus.StartPending)
				{
					service.Stop();
				}
				service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
				service.Start();
				service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
			}
		}

		/// <summary>
		/// Toggles the service: a first pass picks stop or start from the current status, and later
		/// passes only wait again. After a stop timeout the user can kill the process, keep
		/// waiting, or abort; a start timeout ends with an error.
		/// </summary>
		async Task SwitchServiceState()
		{
			this.BeginWait();
			string message = "";
			try
			{
				bool retry = false;
				var desiredServiceStatus = ServiceControllerStatus.Stopped;
				do
				{
					try
					{
						await Task.Run(() =>
						{
							ServiceController service = null;
							try
							{
								service = new ServiceController(ServiceName);

								// When retry is set, the direction chosen on the first pass is
								// kept and only the wait is repeated; no Stop or Start command is
								// sent again.
								if(retry == false)
								{
									if(service.Status == ServiceControllerStatus.Running ||
										service.Status == ServiceControllerStatus.StartPending)
									{
										desiredServiceStatus = ServiceControllerStatus.Stopped;
										service.Stop();
									}
									else
									{
										desiredServiceStatus = ServiceControllerStatus.Running;
										service.Start();
									}
								}

								service.WaitForStatus(desiredServiceStatus, TimeSpan.FromSeconds(10));
								// On success the message names the service and the status it
								// reached.
								message = $"{ServiceName} service status '{service.Status}'.";
							}
							finally
							{
								// Resetting retry here means the loop repeats only when the
								// timeout handler sets it again after the task has failed.
								retry = false;
								if(service != null)
								{
									service.Dispose();
								}
							}
						});
					}
					catch(System.ServiceProcess.TimeoutException)
					{
						if(desiredServiceStatus == ServiceControllerStatus.Stopped)
						{
							var mres = MessageBox.Show("Error while stopping Quavezo Worker service, probably the service is busy or frozen.\r\n\r\nClick Retry to force stop, Ignore to continue wait stop, or Abort to cancel operation",
								"Quavezo Worker Configurator", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Asterisk);
							if(mres == DialogResult.Retry)
							{
								try
								{
									var statusProcess = Utils.GetServiceStatusProcess(ServiceName);
									var procId = statusProcess.dwProcessId;

									if(procId > 0)
									{
										using(var process = Process.GetProcessById(procId))
										{
											process.Kill();
										}
									}
								}
								catch(Exception)
								{
								}

								// After a kill attempt (whose failure is ignored), the loop runs
								// another wait for Stopped.
								retry = true;
								continue;
							}
							else if(mres == DialogResult.Ignore)
							{
								retry = true;
								continue;
							}
							else
							{
								throw new OperationCanceledException();
							}
						}
						else if(desiredServiceStatus == ServiceControllerStatus.Running)
						{
							throw new InvalidOperationException("Service start error, see log file and try start service manualy...");
						}
					}
				} while(retry);
			}
			catch(OperationCanceledException)
			{
			}
			catch(Exception er)
			{
				message = er.Message;
			}

			this.EndWait();

			if(!String.IsNullOrEmpty(message))
			{
				MessageBox.Show(this, message, "Quavezo Worker Configurator");
			}
		}

		ServiceControllerStatus SwitchServiceState(string serviceName)
		{
			using(var service = new ServiceController(serviceName))
			{
				if(service.Status == ServiceControllerStatus.Running ||
									service.Status == ServiceControllerStatus.StartPending)
				{
					service.Stop();
					service.WaitForStatus(ServiceControllerStatus.Stopped);
				}
				else
				{
					service.Start();
					service.WaitForStatus(ServiceControllerStatus.Running);
				}

				return service.Status;
			}
		}


		void StartService(string serviceName)
		{
			using(var service = new ServiceController(serviceName))
			{
				service.Start();
				service.WaitForStatus(ServiceControllerStatus.Running);
			}
		}

		/// <summary>
		/// Shows the output of "netsh http show servicestate" in a 700×700 dialog titled with the
		/// command line.
		/// </summary>
		private async void showStateToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var tuple = await HttpServiceShowInfo("servicestate");
				string output = tuple.Item2;
				string title = tuple.Item1;

				MBox.ShowDialog(output, title, "Http Service Info", null, 700, 700, this);
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// Shows the URL reservations reported by "netsh http show urlacl".
		/// </summary>
		private async void showAclToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var tuple = await HttpServiceShowInfo("urlacl");
				string output = tuple.Item2;
				string title = tuple.Item1;

				MBox.ShowDialog(output, title, "Http Service Info", null, 700, 700, this);
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// Shows the SSL certificate bindings reported by "netsh http show sslcert".
		/// </summary>
		private async void showSslCertToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var tuple = await HttpServiceShowInfo("sslcert");
				string output = tuple.Item2;
				string title = tuple.Item1;

				MBox.ShowDialog(output, title, "Http Service Info", null, 700, 700, this);
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}
		/// <summary>
		/// Opens the HTTPERR folder under the system directory, where the Windows HTTP stack writes
		/// its error logs; failures are only traced.
		/// </summary>
		private void logsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var dir = Path.Combine(Environment.SystemDirectory, @"LogFiles\HTTPERR");
				System.Diagnostics.Process.Start(dir);
			}
			catch(Exception exc)
			{
				Trace.TraceError(exc.Message);
			}
		}
	}
}
