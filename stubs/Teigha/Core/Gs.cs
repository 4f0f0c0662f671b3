// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 图形系统：模块、设备、视图。视图保存目标点、相机位置、上方向、视野宽高；设备保存设备矩形（像素，y 向下）。
//
// 视图的矩阵（都是二维仿射映射，z 原样保留）：
//   viewingMatrix()      世界 → 眼坐标：原点在目标点，x 轴 = 视线 × 上方向，y 轴 = 上方向（俯视时就是平移 −target）
//   projectionMatrix()   眼坐标 → 规范化坐标 [-1, 1]：x·2s/|设备宽|，y·2s/|设备高|，
//                        s = min(|设备宽| / 视野宽, |设备高| / 视野高)（每个世界单位多少像素，两个方向相同，视野整个可见）
//   screenMatrix()       规范化坐标 → 设备像素：x_dev = 中心x + x·(xmax − xmin)/2，y_dev = 中心y + y·(ymax − ymin)/2
//                        （设备矩形由 (Left, Right, Bottom, Top) 给出，ymax − ymin < 0，所以世界的上方在屏幕上方，像素 y 向下）
//   worldToDeviceMatrix() = screenMatrix · projectionMatrix · viewingMatrix
//   OdAbstractViewPE.eyeToWorld() = viewingMatrix 的逆
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teigha.Core
{
    public class OdGsDCPoint
    {
        internal readonly int x;
        internal readonly int y;

        public OdGsDCPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class OdGsDCRect
    {
        internal readonly int xmin;
        internal readonly int xmax;
        internal readonly int ymin;
        internal readonly int ymax;

        public OdGsDCRect(int xmin, int xmax, int ymin, int ymax)
        {
            this.xmin = xmin;
            this.xmax = xmax;
            this.ymin = ymin;
            this.ymax = ymax;
        }

        public OdGsDCRect(OdGsDCPoint min, OdGsDCPoint max)
            : this(min.x, max.x, min.y, max.y)
        {
        }
    }

    public class OdGsModule : OdRxModule
    {
        public OdGsDevice createDevice()
        {
            return new OdGsDevice();
        }
    }

    public class OdGsModel : OdRxObject
    {
    }

    // 图形设备。本身不画东西；TD_Db.setupActiveLayoutViews 给出的 OdGsLayoutHelper 画数据库。
    public class OdGsDevice : OdRxObject
    {
        internal OdRxDictionary m_properties = new OdRxDictionary("WindowHWND");
        internal readonly List<OdGsView> m_views = new List<OdGsView>();
        internal OdGsDCRect m_rect = new OdGsDCRect(0, 1, 1, 0);
        internal uint m_background = 0x00FFFFFF;
        internal uint[] m_palette = AllPalettes.getLightPalette();
        internal bool m_disposed;

        internal OdGsDevice()
        {
        }

        public OdRxDictionary properties()
        {
            return m_properties;
        }

        public int numViews()
        {
            return m_views.Count;
        }

        public OdGsView viewAt(int index)
        {
            if (index < 0 || index >= m_views.Count)
            {
                throw new OdError(OdResult.eInvalidIndex, "no view " + index);
            }
            return m_views[index];
        }

        public OdGsModel createModel()
        {
            return new OdGsModel();
        }

        // 让窗口重画（重画时控件调用 update）
        public void invalidate()
        {
            Control control = windowControl();
            if (control != null)
            {
                control.Invalidate();
            }
        }

        public void onSize(OdGsDCRect rect)
        {
            m_rect = rect;
        }

        public void setBackgroundColor(uint color)
        {
            m_background = color;
        }

        public void setLogicalPalette(uint[] palette, int count)
        {
            uint[] p = AllPalettes.getLightPalette();
            for (int i = 0; i < count && i < palette.Length && i < 256; i++)
            {
                p[i] = palette[i];
            }
            m_palette = p;
        }

        public void eraseAllViews()
        {
            m_views.Clear();
        }

        public override void Dispose()
        {
            m_disposed = true;
        }

        // 画面的世界范围（OdAbstractViewPE.zoomExtents 用），无图形时返回 false
        internal virtual bool drawingExtents(OdGeExtents3d ext)
        {
            return false;
        }

        // WindowHWND 对应的控件
        internal Control windowControl()
        {
            if (m_disposed)
            {
                return null;
            }
            OdRxVariantValue hwnd = m_properties.getAt("WindowHWND") as OdRxVariantValue;
            if (hwnd == null || !(hwnd.m_value is int))
            {
                return null;
            }
            try
            {
                Control control = Control.FromHandle(new IntPtr((int)hwnd.m_value));
                if (control == null || control.IsDisposed)
                {
                    return null;
                }
                return control;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class OdGsView : OdRxObject
    {
        public enum Projection
        {
            kParallel,
            kPerspective
        }

        internal readonly OdGsDevice m_device;
        internal OdGePoint3d m_position = new OdGePoint3d(0, 0, 1);
        internal OdGePoint3d m_target = new OdGePoint3d(0, 0, 0);
        internal OdGeVector3d m_upVector = OdGeVector3d.kYAxis;
        internal double m_fieldWidth = 1;
        internal double m_fieldHeight = 1;
        internal Projection m_projection = Projection.kParallel;
        internal bool m_borderVisible;
        internal uint m_borderColor;
        internal int m_borderWidth = 1;
        // add() 进来的图形（画在模型空间之上）
        internal readonly List<OdGiDrawable> m_drawables = new List<OdGiDrawable>();

        internal OdGsView(OdGsDevice device)
        {
            m_device = device;
        }

        public OdGePoint3d position()
        {
            return new OdGePoint3d(m_position);
        }

        public OdGePoint3d target()
        {
            return new OdGePoint3d(m_target);
        }

        public OdGeVector3d upVector()
        {
            return new OdGeVector3d(m_upVector.x, m_upVector.y, m_upVector.z);
        }

        public double fieldWidth()
        {
            return m_fieldWidth;
        }

        public double fieldHeight()
        {
            return m_fieldHeight;
        }

        public bool isPerspective()
        {
            return m_projection == Projection.kPerspective;
        }

        public void setView(OdGePoint3d position, OdGePoint3d target, OdGeVector3d upVector, double fieldWidth, double fieldHeight, Projection projection = Projection.kParallel)
        {
            m_position = new OdGePoint3d(position);
            m_target = new OdGePoint3d(target);
            if (m_position.distanceTo(m_target) == 0)
            {
                m_position = m_target + OdGeVector3d.kZAxis;
            }
            OdGeVector3d up = upVector.normal();
            if (up.isZeroLength(new OdGeTol()))
            {
                up = OdGeVector3d.kYAxis;
            }
            m_upVector = up;
            if (fieldWidth > 0)
            {
                m_fieldWidth = fieldWidth;
            }
            if (fieldHeight > 0)
            {
                m_fieldHeight = fieldHeight;
            }
            m_projection = projection;
            m_device.invalidate();
        }

        // factor > 1 放大（视野变小）
        public void zoom(double factor)
        {
            if (factor <= 0)
            {
                return;
            }
            m_fieldWidth /= factor;
            m_fieldHeight /= factor;
            m_device.invalidate();
        }

        // 按眼坐标（x 右、y 上、z 朝观察者）移动相机与目标点
        public void dolly(OdGeVector3d v)
        {
            OdGeVector3d xAxis, yAxis, zAxis;
            eyeAxes(out xAxis, out yAxis, out zAxis);
            OdGeVector3d d = new OdGeVector3d(
                v.x * xAxis.x + v.y * yAxis.x + v.z * zAxis.x,
                v.x * xAxis.y + v.y * yAxis.y + v.z * zAxis.y,
                v.x * xAxis.z + v.y * yAxis.z + v.z * zAxis.z);
            m_position = m_position + d;
            m_target = m_target + d;
            m_device.invalidate();
        }

        public void setViewportBorderVisibility(bool visible)
        {
            m_borderVisible = visible;
        }

        public void setViewportBorderProperties(uint color, int width)
        {
            m_borderColor = color;
            m_borderWidth = width;
        }

        public bool add(OdGiDrawable drawable, OdGsModel model)
        {
            if (drawable == null)
            {
                return false;
            }
            if (!m_drawables.Contains(drawable))
            {
                m_drawables.Add(drawable);
            }
            m_device.invalidate();
            return true;
        }

        public bool erase(OdGiDrawable drawable)
        {
            bool removed = m_drawables.Remove(drawable);
            if (removed)
            {
                m_device.invalidate();
            }
            return removed;
        }

        // 视图由设备持有，using 结束时不释放任何东西
        public override void Dispose()
        {
        }

        internal void eyeAxes(out OdGeVector3d xAxis, out OdGeVector3d yAxis, out OdGeVector3d zAxis)
        {
            OdGeTol tol = new OdGeTol();
            zAxis = (m_position - m_target).normal();
            if (zAxis.isZeroLength(tol))
            {
                zAxis = OdGeVector3d.kZAxis;
            }
            xAxis = m_upVector.crossProduct(zAxis).normal();
            if (xAxis.isZeroLength(tol))
            {
                xAxis = OdGeVector3d.kXAxis;
            }
            yAxis = zAxis.crossProduct(xAxis).normal();
        }

        public OdGeMatrix3d viewingMatrix()
        {
            OdGeVector3d xAxis, yAxis, zAxis;
            eyeAxes(out xAxis, out yAxis, out zAxis);
            OdGeVector3d t = new OdGeVector3d(m_target.x, m_target.y, m_target.z);
            return OdGeMatrix3d.fromRows(new double[]
            {
                xAxis.x, xAxis.y, xAxis.z, -xAxis.dotProduct(t),
                yAxis.x, yAxis.y, yAxis.z, -yAxis.dotProduct(t),
                zAxis.x, zAxis.y, zAxis.z, -zAxis.dotProduct(t),
                0, 0, 0, 1
            });
        }

        // 设备矩形的宽、高（带符号，不为 0）
        private void deviceSize(out double w, out double h)
        {
            w = m_device.m_rect.xmax - m_device.m_rect.xmin;
            h = m_device.m_rect.ymax - m_device.m_rect.ymin;
            if (w == 0)
            {
                w = 1;
            }
            if (h == 0)
            {
                h = -1;
            }
        }

        // 每个世界单位的像素数
        internal double pixelsPerUnit()
        {
            double w, h;
            deviceSize(out w, out h);
            return Math.Min(Math.Abs(w) / m_fieldWidth, Math.Abs(h) / m_fieldHeight);
        }

        /// <summary>
        /// The matrix ignores the projection mode, so a view set to kPerspective still maps as a
        /// parallel projection here. Teigha applies a true perspective projection to such a view.
        /// </summary>
        public OdGeMatrix3d projectionMatrix()
        {
            double w, h;
            deviceSize(out w, out h);
            double s = pixelsPerUnit();
            return OdGeMatrix3d.fromRows(new double[]
            {
                2 * s / Math.Abs(w), 0, 0, 0,
                0, 2 * s / Math.Abs(h), 0, 0,
                0, 0, 1, 0,
                0, 0, 0, 1
            });
        }

        public OdGeMatrix3d screenMatrix()
        {
            double w, h;
            deviceSize(out w, out h);
            OdGsDCRect r = m_device.m_rect;
            return OdGeMatrix3d.fromRows(new double[]
            {
                w / 2, 0, 0, (r.xmin + r.xmax) / 2.0,
                0, h / 2, 0, (r.ymin + r.ymax) / 2.0,
                0, 0, 1, 0,
                0, 0, 0, 1
            });
        }

        public OdGeMatrix3d worldToDeviceMatrix()
        {
            return screenMatrix() * projectionMatrix() * viewingMatrix();
        }

        internal OdGeMatrix3d eyeToWorldMatrix()
        {
            return viewingMatrix().inverse();
        }
    }

    public class OdAbstractViewPE : OdRxObject
    {
        private OdAbstractViewPE()
        {
        }

        /// <summary>
        /// Only an OdGsView gives a result here. Teigha also supplies this extension for database
        /// viewports and view records.
        /// </summary>
        public static OdAbstractViewPE cast(OdRxObject obj)
        {
            if (!(obj is OdGsView))
            {
                return null;
            }
            return new OdAbstractViewPE();
        }

        // 让整个图形可见：目标点放在图形中心，视野取图形的宽高（留 2% 边）
        public bool zoomExtents(OdGsView view)
        {
            // Only the x and y range of the extents is used, and the target lands at z = 0. The
            // fit therefore matches the drawing only when the view looks straight along the z
            // axis. Teigha fits the extents as seen along the current view direction.
            OdGeExtents3d ext = new OdGeExtents3d();
            if (!view.m_device.drawingExtents(ext) || !ext.isValid())
            {
                return false;
            }
            OdGePoint3d center = new OdGePoint3d((ext.m_min.x + ext.m_max.x) / 2, (ext.m_min.y + ext.m_max.y) / 2, 0);
            double w = (ext.m_max.x - ext.m_min.x) * 1.02;
            double h = (ext.m_max.y - ext.m_min.y) * 1.02;
            if (w <= 0 && h <= 0)
            {
                w = 1;
                h = 1;
            }
            else if (w <= 0)
            {
                w = h;
            }
            else if (h <= 0)
            {
                h = w;
            }
            OdGeVector3d toEye = (view.m_position - view.m_target).normal();
            if (toEye.isZeroLength(new OdGeTol()))
            {
                toEye = OdGeVector3d.kZAxis;
            }
            view.setView(center + toEye, center, view.m_upVector, w, h, view.m_projection);
            return true;
        }

        public OdGeMatrix3d eyeToWorld(OdGsView view)
        {
            return view.eyeToWorldMatrix();
        }
    }
}
