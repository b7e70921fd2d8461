/*
 * Shows the worker's inbound firewall rule and adds or removes it by running netsh without a
 * window and capturing its output. The first load and both rule buttons go through RunAndShowRule,
 * which runs one optional command and then shows the current rule, so the text reflects the state
 * after the change. An added rule allows TCP on the ports of the service configuration as it is
 * read at click time.
 */
namespace WorkerGUI.Dialogs
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using Quavezo.Share;
	using Quavezo.Share.Configuration;

	/// <summary>
	/// Shows, adds and removes the inbound firewall rule of the worker through netsh.
	/// </summary>
	public class FirewallSettingsDialog : Form
	{
		/// <summary>
		/// The show, add and delete commands all use this name.
		/// </summary>
		const string RuleName = "Quavezo Worker";
		readonly TextBox textBoxRule;

		public FirewallSettingsDialog()
		{
			this.ClientSize = new Size(600, 360);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;

			textBoxRule = new TextBox
			{
				Dock = DockStyle.Fill,
				Multiline = true,
				ReadOnly = true,
				ScrollBars = ScrollBars.Both,
				WordWrap = false
			};
			var buttonClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, AutoSize = true };
			var buttonRemove = new Button { Text = "Remove Rule", AutoSize = true };
			var buttonAdd = new Button { Text = "Add Rule", AutoSize = true };
			buttonRemove.Click += (s, e) => RunAndShowRule($"advfirewall firewall delete rule name=\"{RuleName}\"");
			buttonAdd.Click += (s, e) => RunAndShowRule($"advfirewall firewall add rule name=\"{RuleName}\" dir=in action=allow protocol=TCP localport={GetRulePorts(WorkerConfigurationManager.LoadServiceConfiguration().Urls)}");

			var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttonPanel.Controls.AddRange(new Control[] { buttonClose, buttonRemove, buttonAdd });

			this.Controls.Add(textBoxRule);
			this.Controls.Add(buttonPanel);
			this.CancelButton = buttonClose;
			// On load, no command is run; only the current rule is shown.
			this.Load += (s, e) => RunAndShowRule(null);
		}

		/// <summary>
		/// The ports of the prefixes, each once, as netsh takes them: 8500,8501.
		/// </summary>
		internal static string GetRulePorts(IEnumerable<string> urls)
		{
			return string.Join(",", urls.Select(url => new HttpBinding(url).Port).Distinct());
		}

		/// <summary>
		/// Runs the netsh command, if any, then shows its output and the rule as it is now.
		/// </summary>
		void RunAndShowRule(string arguments)
		{
			try
			{
				// Without a command the output is empty and only the rule is shown. With a
				// command, its output comes first, followed by a blank line.
				string output = arguments == null ? "" : RunNetsh(arguments) + "\r\n";
				textBoxRule.Text = output + RunNetsh($"advfirewall firewall show rule name=\"{RuleName}\"");
			}
			catch(Exception exc)
			{
				// Any failure, such as netsh not starting, is shown in a message box with the
				// dialog's caption.
				MessageBox.Show(this, exc.Message, this.Text);
			}
		}

		static string RunNetsh(string arguments)
		{
			ProcessStartInfo si = new ProcessStartInfo
			{
				FileName = Path.Combine(Environment.SystemDirectory, "netsh.exe"),
				Arguments = arguments,
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true,
				StandardOutputEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage)
			};
			using(var p = Process.Start(si))
			{
				// Reading to the end before WaitForExit keeps a full output pipe from blocking
				// netsh.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}
	}
}
