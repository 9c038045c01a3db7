using System.Windows.Forms;
using System.Drawing;

namespace ClearTerminal
{
	/// <summary>
	/// This is a normal Label, but it has ellipises ("...") when the text is too
	/// long to fit inside.
	/// </summary>
	internal class CustomTextLabel : System.Windows.Forms.Label
	{
		/// <summary>
		/// Draws the text itself, vertically centred and cut at a character with "...". The base
		/// OnPaint is not called, so the label's own text is not drawn as well.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Brush brush = new SolidBrush(ForeColor);
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.EllipsisCharacter;
			using (brush)
			using (format)
				e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
		}
	}
}
