namespace WorkerGUI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A button that opens its ContextMenuStrip from a drop-down arrow on its right side, or from
	/// anywhere on it in ComboBoxMode.
	/// </summary>
	public class SplitButton : Button
	{
		const int SplitWidth = 18;
		bool showSplit;
		bool splitPressed;

		public bool ShowSplit
		{
			get { return showSplit; }
			set
			{
				showSplit = value;
				Invalidate();
			}
		}

		public bool ComboBoxMode { get; set; }

		protected override void OnMouseDown(MouseEventArgs e)
		{
			splitPressed = showSplit && this.ContextMenuStrip != null && e.Button == MouseButtons.Left
				&& (ComboBoxMode || e.X >= this.Width - SplitWidth);
			if(splitPressed)
			{
				this.ContextMenuStrip.Show(this, new Point(0, this.Height));
				return;
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			splitPressed = false;
		}

		protected override void OnClick(EventArgs e)
		{
			// A press on the arrow opens the menu instead of clicking the button.
			if(!splitPressed)
			{
				base.OnClick(e);
			}
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			if(!showSplit)
			{
				return;
			}

			int left = this.Width - SplitWidth;
			int middle = this.Height / 2;
			pevent.Graphics.DrawLine(SystemPens.ButtonShadow, left, 4, left, this.Height - 5);
			pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new[]
			{
				new Point(left + 5, middle - 2),
				new Point(left + 12, middle - 2),
				new Point(left + 8, middle + 2)
			});
		}
	}
}
