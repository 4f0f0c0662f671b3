/// <summary>
/// 预览控件类
/// </summary>

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using YC.Revit.RevitExtension;
using System.Drawing.Drawing2D;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace RENSANOR
{
    /// <summary>
    /// 预览控件类
    /// </summary>
    public class Previewer : PictureBox
    {
        /// <summary>
        /// 0x400 is the Win32 WM_USER base. WM_FICBOX_PAINT is a private message, WM_USER+101, sent
        /// to the parent window on each paint.
        /// </summary>
        public const int USER = 0x400;  //1024
        public const int WM_FICBOX_PAINT = USER + 101;  //FIC=FamInstCtrol

        /// <summary>
        /// This value is sent as wParam with the paint message, so a parent hosting several
        /// previewers can tell which one repainted.
        /// </summary>
        private uint m_MessageFlag = 0;

        private List<CurveInfo> m_Curves = new List<CurveInfo>();
        /// <summary>
        /// These properties are set-only, and null is ignored, so the backing lists are never null.
        /// The assigned list is kept by reference, and OnPaint writes back into m_Curves.
        /// </summary>
        public List<CurveInfo> Curves
        {
            set
            {
                if (value != null)
                {
                    m_Curves = value;
                }
            }
        }

        private List<TextNoteInfo> m_TextNotes = new List<TextNoteInfo>();
        public List<TextNoteInfo> TextNotes
        {
            set
            {
                if (value != null)
                {
                    m_TextNotes = value;
                }
            }
        }

        private List<FillRegion> m_FillRegions = new List<FillRegion>();
        public List<FillRegion> FillRegions
        {
            set
            {
                if (value != null)
                {
                    m_FillRegions = value;
                }
            }
        }

        /// <summary>
        /// Wheel deltas accumulate here, and GetZoom turns the total into a scale. With a width of
        /// 500, one +120 notch gives 1 + 120/500/5 = 1.048.
        /// </summary>
        private float m_ZoomDelta = 0.0f;
        private bool m_MouseDown = false;
        private Point m_PtDown = Point.Empty;
        private Point m_PtUp = Point.Empty;
        /// <summary>
        /// This is the translation part of the paint matrix. It starts at the control's centre and
        /// is moved by panning and by cursor-anchored zooming.
        /// </summary>
        private float m_OriginX = 0;
        private float m_OriginY = 0;

        [DllImport("User32.dll",EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        public Previewer(uint messageFlag) : base()
        {
            this.BackColor = Color.White;
            base.BorderStyle = BorderStyle.Fixed3D;
            base.SizeMode = PictureBoxSizeMode.AutoSize;
            base.TabStop = false;
            m_MessageFlag = messageFlag;
            InitData();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Only a focused control reacts to the wheel. OnMouseEnter gives the control focus, so
            // hovering is enough.
            if (this.Focused)
            {
                float maxZoom = 3;
                float preZoom = this.GetZoom();
                // The zoom stops at 1/3 going out and at 3 going in. The check runs before the
                // step is applied, so one step can overshoot either limit.
                if (YCRGeometry.Geometry.Lessthan_Or_Equal(preZoom, 1 / maxZoom) && e.Delta < 0)
                    return;
                if (YCRGeometry.Geometry.Greaterthan_Or_Equal(preZoom, maxZoom) && e.Delta > 0)
                    return;
                m_ZoomDelta += e.Delta;
                float currZoom = this.GetZoom();
                // The origin is pushed away from the cursor by the relative zoom change, which
                // keeps the point under the cursor fixed. For example, origin 250, mouse 100 and a
                // zoom change from 1 to 1.048 give 250 + 150·0.048 = 257.2, and 257.2 − 150·1.048
                // = 100.
                float zoomDelta = (currZoom - preZoom) / preZoom;
                Point mousePoint = new Point(e.X, e.Y);
                float originDeltaX = m_OriginX - mousePoint.X;
                float originDeltaY = m_OriginY - mousePoint.Y;
                m_OriginX += originDeltaX * zoomDelta;
                m_OriginY += originDeltaY * zoomDelta;
                this.Refresh();
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            m_ZoomDelta = 0.0f;
            m_MouseDown = false;
            m_PtDown = Point.Empty;
            m_PtUp = Point.Empty;

            Size size = this.Size;
            // Integer division happens before the conversion to float. The centre uses the
            // control's size at the moment of the call, so ZoomExtents re-centres after a resize.
            m_OriginX = size.Width / 2;
            m_OriginY = size.Height / 2;
        }

        private float GetZoom()
        {
            Size size = this.Size;
            float delta = m_ZoomDelta / size.Width / 5;
            return 1 + delta;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                // If the base paint throws, all custom drawing is skipped for that frame.
                base.OnPaint(pe);
            }
            catch (Exception ex)
            {
                String sTmp = ex.Message;
                return;
            }


            Size size = this.Size;
            float zoom = this.GetZoom();
            // A model point p is drawn at p·zoom + origin, so zoom and pan apply to everything
            // DrawingPlotter draws.
            pe.Graphics.Transform = new Matrix(zoom, 0, 0, zoom, m_OriginX, m_OriginY);

            //通知主窗口，Previewer已更新
            SendMessage(this.Parent.Handle, WM_FICBOX_PAINT, new IntPtr(m_MessageFlag), new IntPtr());

            //方向控制
            for (int i = 0; i < m_Curves.Count; i++)
            {
                CurveInfo curveInfo = m_Curves[i];
                // Each entry is rebuilt from its own curve, colour and width, so whatever the
                // CurveInfo constructor applies happens before drawing. The result also replaces
                // the items in the list given through Curves.
                m_Curves[i] = new CurveInfo(curveInfo.CurveObj, curveInfo.Color, curveInfo.LineWidth);
            }

            DrawingPlotter plotter = new DrawingPlotter(this, pe.Graphics,
                m_Curves, m_TextNotes, m_FillRegions);
            plotter.Draw();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this.Focus();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Middle-button panning works in three steps. Pressing the button records the start
            // point and captures the mouse, so moves outside the control still arrive. Moving
            // draws a rubber-band line, and releasing the button applies the offset.
            if (e.Button == MouseButtons.Middle)
            {
                m_PtDown = new Point(e.X, e.Y);
                m_MouseDown = true;

                this.Capture = true;
                Cursor.Current = Cursors.SizeAll;
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                this.ZoomExtents();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                // A press and release without any movement leaves m_PtUp empty, so the origin is
                // unchanged.
                if (!m_PtUp.IsEmpty)
                {
                    m_OriginX += m_PtUp.X - m_PtDown.X;
                    m_OriginY += m_PtUp.Y - m_PtDown.Y;
                }

                m_PtUp = Point.Empty;
                m_MouseDown = false;

                this.Capture = false;
                Cursor.Current = Cursors.Default;

                this.Refresh();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_MouseDown)
            {
                Point pointScreenEx = Point.Empty;
                // Drawing the same reversible line a second time restores the screen, which erases
                // the previous rubber-band line before the new one is drawn.
                if (m_PtUp != Point.Empty)
                {
                    pointScreenEx = this.PointToScreen(m_PtUp);
                    ControlPaint.DrawReversibleLine(this.PointToScreen(m_PtDown), pointScreenEx, Color.Black);
                }

                // The drag end point is clipped to the control's border.
                Point ptCurrent = FormatPoint(new Point(e.X, e.Y));

                m_PtUp = ptCurrent;
                pointScreenEx = this.PointToScreen(m_PtUp);
                ControlPaint.DrawReversibleLine(this.PointToScreen(m_PtDown), pointScreenEx, Color.Black);
            }
        }

        private void PictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            InitData();
        }

        private Point FormatPoint(Point ptCurrent)
        {
            // The clip rectangle runs from (-2,-2) to (Width-4, Height-4). The edges are tested
            // top, right, bottom, then left, and the first crossing wins. If no edge is crossed,
            // the point is returned unchanged.
            int border = 2;
            int borderWidth = this.Width - 2 * border;
            int borderHeight = this.Height - 2 * border;
            Point p1 = new Point(-border, -border);
            Point p2 = new Point(borderWidth, -border);
            Point p3 = new Point(borderWidth, borderHeight);
            Point p4 = new Point(-border, borderHeight);

            Point pointInterX = Point.Empty;
            return Intersect2Line(m_PtDown, ptCurrent, p1, p2, ref pointInterX) ? pointInterX :
                Intersect2Line(m_PtDown, ptCurrent, p2, p3, ref pointInterX) ? pointInterX :
                Intersect2Line(m_PtDown, ptCurrent, p3, p4, ref pointInterX) ? pointInterX :
                Intersect2Line(m_PtDown, ptCurrent, p4, p1, ref pointInterX) ? pointInterX : ptCurrent;
        }

        public void ZoomExtents()
        {
            // This resets zoom and origin to their defaults rather than fitting the content.
            this.InitData();
            this.Refresh();
        }

        private bool Intersect2Line(Point ptS1, Point ptE1, Point ptS2, Point ptE2, ref Point ptInter)
        {
            Line line1 = null;
            Line line2 = null;
            try
            {
                line1 = YCLineEx.YCGetBound(new XYZ(ptS1.X, ptS1.Y, 0), new XYZ(ptE1.X, ptE1.Y, 0));
                line2 = YCLineEx.YCGetBound(new XYZ(ptS2.X, ptS2.Y, 0), new XYZ(ptE2.X, ptE2.Y, 0));
            }
            catch (Exception)
            {
                // Pixel points become Revit lines at z=0. If building either line fails, the
                // method reports no intersection.
                return false;
            }

            IntersectionResultArray results;
            SetComparisonResult result = line1.Intersect(line2, out results);
            // Revit reports a crossing of two curves as Overlap. Only the first intersection point
            // is used, and its coordinates are truncated to whole pixels.
            if(result == SetComparisonResult.Overlap)
            {
                if(results.Size > 0)
                {
                    XYZ point = results.get_Item(0).XYZPoint;
                    ptInter = new Point((int)point.X, (int)point.Y);
                    return true;
                }
            }

            return false;
    }
    }
}
