namespace WorkerGUI
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A label that draws its image in the left padding and its text after it.
	/// </summary>
	public class ImageLabel : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.Image != null)
			{
				e.Graphics.DrawImage(this.Image, 0, (this.Height - this.Image.Height) / 2, this.Image.Width, this.Image.Height);
			}

			var textBounds = new Rectangle(this.Padding.Left, 0, this.Width - this.Padding.Left, this.Height);
			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, textBounds, this.ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
	}
}
