/*
 * Paints the group box itself: it clears to the back colour, draws a one-pixel black frame whose
 * top edge runs through the middle of the caption's height, then blanks a strip behind the caption
 * at x = 6 and draws the text over it, so the frame line is broken by the caption.
 */
using System.Drawing;
using System.Windows.Forms;

namespace YCLIB.Controls
{
    /// <summary>
    /// 黑色边框的分组框
    /// </summary>
    public class YCGroupBoxBlackSide : GroupBox
    {
        /// <summary>
        /// 绘制黑色边框和标题
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Size sizeText = TextRenderer.MeasureText(Text, Font);
            int nTop = sizeText.Height / 2;

            e.Graphics.Clear(BackColor);
            // Subtracting 1 from the width and height keeps the right and bottom frame lines
            // inside the control; the top line starts at half the text height.
            e.Graphics.DrawRectangle(Pens.Black, 0, nTop, Width - 1, Height - nTop - 1);
            if (Text.Length > 0)
            {
                // This fill happens after the frame is drawn, so it erases the part of the top
                // line behind the caption.
                Rectangle rectText = new Rectangle(new Point(6, 0), sizeText);
                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRectangle(brush, rectText);
                }
                TextRenderer.DrawText(e.Graphics, Text, Font, rectText, ForeColor);
            }
        }
    }
}
