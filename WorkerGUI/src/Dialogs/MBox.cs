namespace WorkerGUI.Dialogs
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A message box for long text: the icon and message on top, the text in a read-only
	/// scrolling box, an OK button.
	/// </summary>
	public class MBox : Form
	{
		MBox(string text, string message, string title, Bitmap icon, int width, int height)
		{
			this.Text = title;
			this.ClientSize = new Size(width, height);
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;

			var textBox = new TextBox
			{
				Dock = DockStyle.Fill,
				Multiline = true,
				ReadOnly = true,
				ScrollBars = ScrollBars.Both,
				WordWrap = false,
				Text = text
			};
			var messageLabel = new ImageLabel
			{
				Dock = DockStyle.Top,
				Height = 32,
				Image = icon,
				Padding = new Padding(icon == null ? 0 : icon.Width + 6, 0, 0, 0),
				Text = message
			};
			var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
			var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
			buttonPanel.Controls.Add(buttonOk);

			// Docking is laid out from the last control added, so the filling box comes first.
			this.Controls.Add(textBox);
			this.Controls.Add(messageLabel);
			this.Controls.Add(buttonPanel);
			this.AcceptButton = buttonOk;
			this.CancelButton = buttonOk;
			this.ActiveControl = buttonOk;
		}

		public static DialogResult ShowDialog(string text, string message, string title, Bitmap icon, int width, int height, IWin32Window owner)
		{
			using(var box = new MBox(text, message, title, icon, width, height))
			{
				return box.ShowDialog(owner);
			}
		}
	}
}
