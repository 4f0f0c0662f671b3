// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 画模型空间的设备：update() 用 GDI+ 画在 WindowHWND 背后的控件上。
// 先画模型空间（直线、多段线、文字、多行文字、块引用；关闭的图层不画；高亮的实体画粗、画虚线），
// 再画 add() 到视图里的图形（用它们的颜色号，1 为红），底色是 setBackgroundColor 给的（0x00BBGGRR）。
// 世界到像素的映射是视图的 worldToDeviceMatrix()（见 Core/Gs.cs 开头）。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Teigha.Core;

namespace Teigha.TD
{
    /// <summary>
    /// Draws model space and then the view's added drawables with GDI+ into an off-screen bitmap,
    /// and copies that bitmap to the window control on each update(), rather than going through a
    /// loaded vectorization module as the real SDK does. Linetypes are not drawn, so every line is
    /// solid unless highlighted.
    /// </summary>
    public class OdGsLayoutHelper : OdGsDevice
    {
        internal readonly OdDbDatabase m_db;

        internal OdGsLayoutHelper(OdGsDevice device, OdDbDatabase db)
        {
            m_properties = device.m_properties;
            m_background = device.m_background;
            m_palette = device.m_palette;
            m_rect = device.m_rect;
            m_db = db;
            Control control = windowControl();
            if (control != null)
            {
                m_rect = new OdGsDCRect(0, control.ClientSize.Width, control.ClientSize.Height, 0);
            }
            OdGsView view = new OdGsView(this);
            m_views.Add(view);
            OdAbstractViewPE.cast(view).zoomExtents(view);
        }

        internal override bool drawingExtents(OdGeExtents3d ext)
        {
            return m_db.m_modelSpace.getGeomExtents(ext) == OdResult.eOk;
        }

        public void update()
        {
            Control control = windowControl();
            if (control == null || m_views.Count == 0)
            {
                return;
            }
            int width = control.ClientSize.Width;
            int height = control.ClientSize.Height;
            if (width <= 0 || height <= 0)
            {
                return;
            }
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.Clear(toColor(m_background));
                    foreach (OdGsView view in m_views)
                    {
                        paintView(g, view, width, height);
                    }
                }
                using (Graphics target = control.CreateGraphics())
                {
                    target.DrawImageUnscaled(bitmap, 0, 0);
                }
            }
        }

        private void paintView(Graphics g, OdGsView view, int width, int height)
        {
            OdGeMatrix3d toDevice = view.worldToDeviceMatrix();
            RectangleF clip = new RectangleF(-10, -10, width + 20, height + 20);
            foreach (OdDbEntity e in m_db.m_modelSpace.liveEntities())
            {
                drawEntity(g, e, toDevice, clip, false, 0);
            }
            foreach (OdGiDrawable d in view.m_drawables)
            {
                OdDbEntity e = d as OdDbEntity;
                if (e != null && !e.m_erased)
                {
                    drawEntity(g, e, toDevice, clip, false, 0);
                }
            }
        }

        private void drawEntity(Graphics g, OdDbEntity e, OdGeMatrix3d m, RectangleF clip, bool parentHighlighted, int depth)
        {
            // Only the layer's off flag hides entities here; the real device also hides entities
            // on frozen layers.
            if (depth > 16 || (e.m_layer != null && e.m_layer.m_off))
            {
                return;
            }
            bool highlighted = parentHighlighted || e.m_highlighted;
            Color color = entityColor(e);
            if (e is OdDbBlockReference)
            {
                OdDbBlockReference r = (OdDbBlockReference)e;
                if (r.m_block == null)
                {
                    return;
                }
                OdGeMatrix3d inner = m * r.blockTransform();
                foreach (OdDbEntity child in r.m_block.liveEntities())
                {
                    drawEntity(g, child, inner, clip, highlighted, depth + 1);
                }
            }
            else if (e is OdDbText)
            {
                OdDbText t = (OdDbText)e;
                drawText(g, t.m_position, t.m_rotation, t.m_height, t.m_string, m, clip, color, highlighted);
            }
            else if (e is OdDbMText)
            {
                OdRxObjectPtrArray pieces = new OdRxObjectPtrArray();
                ((OdDbMText)e).explodeGeometry(pieces);
                foreach (OdRxObject piece in pieces)
                {
                    OdDbText t = (OdDbText)piece;
                    drawText(g, t.m_position, t.m_rotation, t.m_height, t.m_string, m, clip, color, highlighted);
                }
            }
            else
            {
                List<List<OdGePoint3d>> chains = new List<List<OdGePoint3d>>();
                e.collectChains(m, chains);
                using (Pen pen = makePen(e, color, highlighted))
                {
                    foreach (List<OdGePoint3d> chain in chains)
                    {
                        for (int i = 0; i + 1 < chain.Count; i++)
                        {
                            drawSegment(g, pen, chain[i], chain[i + 1], clip);
                        }
                    }
                }
            }
        }

        private static Pen makePen(OdDbEntity e, Color color, bool highlighted)
        {
            float width = 1;
            if ((int)e.m_lineWeight > 0)
            {
                width = 1 + (int)e.m_lineWeight / 15f;
            }
            Pen pen = new Pen(color, highlighted ? width + 2 : width);
            if (highlighted)
            {
                pen.DashStyle = DashStyle.Dash;
            }
            return pen;
        }

        // 线段裁到 clip 里再画（Liang–Barsky）
        private static void drawSegment(Graphics g, Pen pen, OdGePoint3d a, OdGePoint3d b, RectangleF clip)
        {
            double x0 = a.x, y0 = a.y, dx = b.x - a.x, dy = b.y - a.y;
            double t0 = 0, t1 = 1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x0 - clip.Left, clip.Right - x0, y0 - clip.Top, clip.Bottom - y0 };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                    {
                        return;
                    }
                    continue;
                }
                double r = q[i] / p[i];
                if (p[i] < 0)
                {
                    t0 = Math.Max(t0, r);
                }
                else
                {
                    t1 = Math.Min(t1, r);
                }
            }
            if (t0 > t1)
            {
                return;
            }
            g.DrawLine(pen, (float)(x0 + t0 * dx), (float)(y0 + t0 * dy), (float)(x0 + t1 * dx), (float)(y0 + t1 * dy));
        }

        private static void drawText(Graphics g, OdGePoint3d position, double rotation, double height, string text, OdGeMatrix3d m, RectangleF clip, Color color, bool highlighted)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            OdGePoint3d p = new OdGePoint3d(position).transformBy(m);
            OdGeVector3d dir = new OdGeVector3d(Math.Cos(rotation), Math.Sin(rotation), 0).transformBy(m);
            OdGeVector3d up = new OdGeVector3d(-Math.Sin(rotation) * height, Math.Cos(rotation) * height, 0).transformBy(m);
            double pixels = Math.Sqrt(up.x * up.x + up.y * up.y);
            double advance = Math.Sqrt(dir.x * dir.x + dir.y * dir.y) * height * text.Length;
            double reach = advance + pixels;
            if (p.x < clip.Left - reach || p.y < clip.Top - reach || p.x > clip.Right + reach || p.y > clip.Bottom + reach)
            {
                return;
            }
            float angle = (float)(Math.Atan2(dir.y, dir.x) * 180 / Math.PI);
            GraphicsState state = g.Save();
            try
            {
                g.TranslateTransform((float)p.x, (float)p.y);
                g.RotateTransform(angle);
                if (pixels < 3)
                {
                    // 太小的字画成一条线
                    using (Pen pen = new Pen(color, 1))
                    {
                        g.DrawLine(pen, 0f, (float)(-pixels / 2), (float)advance, (float)(-pixels / 2));
                    }
                }
                else if (pixels < 2000)
                {
                    // Text is drawn in a generic sans-serif font sized to the transformed height,
                    // not in the text style's font that the real renderer uses.
                    using (Font font = new Font(FontFamily.GenericSansSerif, (float)pixels, highlighted ? FontStyle.Bold | FontStyle.Underline : FontStyle.Regular, GraphicsUnit.Pixel))
                    using (Brush brush = new SolidBrush(color))
                    {
                        g.DrawString(text, font, brush, 0f, (float)(-pixels * 1.1), StringFormat.GenericTypographic);
                    }
                }
            }
            catch (Exception)
            {
                // 没有可用字体时不画文字
            }
            finally
            {
                g.Restore(state);
            }
        }

        private Color entityColor(OdDbEntity e)
        {
            int index = e.m_colorIndex;
            // ByBlock (0) and ByLayer (256) fall back to color 7 here, whereas the real SDK gives
            // such entities the inserting block reference's color or their layer's color.
            if (index <= 0 || index >= 256)
            {
                index = 7;
            }
            if (index == 7)
            {
                // 7 号色与底色相反：浅底黑、深底白
                Color back = toColor(m_background);
                return back.GetBrightness() > 0.5f ? Color.Black : Color.White;
            }
            return toColor(m_palette[index]);
        }

        private static Color toColor(uint c)
        {
            return Color.FromArgb((int)(c & 0xFF), (int)((c >> 8) & 0xFF), (int)((c >> 16) & 0xFF));
        }
    }
}
