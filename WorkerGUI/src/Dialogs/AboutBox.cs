/*
 * A fixed-size dialog that shows the configurator's name, its product version and its build time,
 * closed by a single OK button.
 */
namespace WorkerGUI.Dialogs
{
	using System.Drawing;
	using System.Windows.Forms;
	using Quavezo.Share;

	/// <summary>
	/// The product name and version.
	/// </summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			this.Text = "About";
			this.ClientSize = new Size(360, 130);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;

			// The label is added before the button, so the button takes the bottom edge and the
			// label fills the rest.
			var label = new Label
			{
				Dock = DockStyle.Fill,
				Padding = new Padding(12),
				Text = $"Quavezo Worker Configurator\r\n\r\nVersion {Application.ProductVersion} ({BuildConsts.BuildDate})"
			};
			var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

			this.Controls.Add(label);
			this.Controls.Add(buttonOk);
			this.AcceptButton = buttonOk;
			// Enter and Escape both close the dialog through OK.
			this.CancelButton = buttonOk;
		}
	}
}
