// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 实体：直线、圆弧、多段线、单行文字、多行文字、块引用、代理实体。
// 取值的方法（position()、location()、startPoint() …）都返回副本；getStartPoint/getEndPoint/getPointAt 填写调用者给的点。
// 文字的大小：单行文字高 height、宽 height × 字符数；多行文字每行同样，行距 1.5 × height。
using System;
using System.Collections.Generic;
using Teigha.Core;

namespace Teigha.TD
{
    /// <summary>
    /// Entities here hold plain fields and derive every size from simple geometry: curves become
    /// sampled point lists (each arc or bulged segment in 32 steps) that feed both extents and
    /// drawing, text boxes are height tall and height × character count wide, and block references
    /// recurse into their definition's entities through blockTransform(). The real SDK computes
    /// exact curve extents and measures text with the style's font.
    /// </summary>
    public class OdDbEntity : OdDbObject
    {
        internal OdDbLayerTableRecord m_layer;
        internal ushort m_colorIndex = 256;
        internal LineWeight m_lineWeight = LineWeight.kLnWtByLayer;
        internal bool m_highlighted;

        internal OdDbEntity()
        {
        }

        public static OdDbEntity cast(OdRxObject obj)
        {
            return obj as OdDbEntity;
        }

        // 实体在自身坐标（模型空间或块定义）下的范围，就地填写 ext
        public OdResult getGeomExtents(OdGeExtents3d ext)
        {
            // An arc or bulged segment is bounded only by its sampled points, so the result can
            // fall slightly inside the true curve, where the real SDK gives exact curve extents.
            // An entity that yields no points, such as an empty polyline, a proxy or a block
            // reference without a definition, gets eInvalidExtents and leaves ext as it was.
            List<OdGePoint3d> points = new List<OdGePoint3d>();
            collectOutline(OdGeMatrix3d.kIdentity, points, 0);
            if (points.Count == 0)
            {
                return OdResult.eInvalidExtents;
            }
            OdGeExtents3d e = new OdGeExtents3d();
            foreach (OdGePoint3d p in points)
            {
                e.addPoint(p);
            }
            ext.set(e);
            return OdResult.eOk;
        }

        public string layer()
        {
            return m_layer != null ? m_layer.m_name : "0";
        }

        public OdDbObjectId layerId()
        {
            return m_layer != null ? m_layer.objectId() : new OdDbObjectId(null);
        }

        public void highlight(bool on)
        {
            m_highlighted = on;
        }

        public void setColorIndex(UInt16 index)
        {
            m_colorIndex = index;
        }

        public void setLineWeight(LineWeight lineWeight)
        {
            m_lineWeight = lineWeight;
        }

        // 其范围由这些点（经 m 变换后）给出
        internal virtual void collectOutline(OdGeMatrix3d m, List<OdGePoint3d> points, int depth)
        {
        }

        // 线状实体的几何：每条折线一组点（圆弧取样成折线）；文字、块引用没有
        internal virtual void collectChains(OdGeMatrix3d m, List<List<OdGePoint3d>> chains)
        {
        }
    }

    public abstract class OdDbCurve : OdDbEntity
    {
        internal OdDbCurve()
        {
        }

        public static new OdDbCurve cast(OdRxObject obj)
        {
            return obj as OdDbCurve;
        }

        public virtual OdResult getStartPoint(OdGePoint3d result)
        {
            return OdResult.eNotApplicable;
        }

        // 曲线上依次的点（新建的副本），供外框和选择用
        internal abstract List<OdGePoint3d> samples();

        internal override void collectOutline(OdGeMatrix3d m, List<OdGePoint3d> points, int depth)
        {
            foreach (OdGePoint3d p in samples())
            {
                points.Add(p.transformBy(m));
            }
        }

        internal override void collectChains(OdGeMatrix3d m, List<List<OdGePoint3d>> chains)
        {
            List<OdGePoint3d> chain = samples();
            foreach (OdGePoint3d p in chain)
            {
                p.transformBy(m);
            }
            chains.Add(chain);
        }

        internal static void fill(OdGePoint3d result, OdGePoint3d p)
        {
            result.x = p.x;
            result.y = p.y;
            result.z = p.z;
        }
    }

    public class OdDbLine : OdDbCurve
    {
        internal OdGePoint3d m_start = new OdGePoint3d();
        internal OdGePoint3d m_end = new OdGePoint3d();

        internal OdDbLine()
        {
        }

        public static OdDbLine createObject()
        {
            return new OdDbLine();
        }

        public static new OdDbLine cast(OdRxObject obj)
        {
            return obj as OdDbLine;
        }

        public OdGePoint3d startPoint()
        {
            return new OdGePoint3d(m_start);
        }

        public OdGePoint3d endPoint()
        {
            return new OdGePoint3d(m_end);
        }

        public void setStartPoint(OdGePoint3d p)
        {
            m_start = new OdGePoint3d(p);
        }

        public void setEndPoint(OdGePoint3d p)
        {
            m_end = new OdGePoint3d(p);
        }

        public override OdResult getStartPoint(OdGePoint3d result)
        {
            fill(result, m_start);
            return OdResult.eOk;
        }

        public OdResult getEndPoint(OdGePoint3d result)
        {
            fill(result, m_end);
            return OdResult.eOk;
        }

        public OdResult transformBy(OdGeMatrix3d m)
        {
            m_start.transformBy(m);
            m_end.transformBy(m);
            return OdResult.eOk;
        }

        internal override void copyOwnData()
        {
            m_start = new OdGePoint3d(m_start);
            m_end = new OdGePoint3d(m_end);
        }

        internal override List<OdGePoint3d> samples()
        {
            return new List<OdGePoint3d> { new OdGePoint3d(m_start), new OdGePoint3d(m_end) };
        }
    }

    // 圆弧（多段线带凸度的一段炸开得到它）；逆时针从 startAngle 到 endAngle
    public class OdDbArc : OdDbCurve
    {
        internal OdGePoint3d m_center = new OdGePoint3d();
        internal double m_radius;
        internal double m_startAngle;
        internal double m_endAngle;

        internal OdDbArc()
        {
        }

        private double sweep()
        {
            double s = m_endAngle - m_startAngle;
            while (s <= 0)
            {
                s += 2 * Math.PI;
            }
            return s;
        }

        private OdGePoint3d pointAtAngle(double a)
        {
            return new OdGePoint3d(m_center.x + m_radius * Math.Cos(a), m_center.y + m_radius * Math.Sin(a), m_center.z);
        }

        public override OdResult getStartPoint(OdGePoint3d result)
        {
            fill(result, pointAtAngle(m_startAngle));
            return OdResult.eOk;
        }

        internal override void copyOwnData()
        {
            m_center = new OdGePoint3d(m_center);
        }

        internal override List<OdGePoint3d> samples()
        {
            List<OdGePoint3d> list = new List<OdGePoint3d>();
            double s = sweep();
            for (int i = 0; i <= 32; i++)
            {
                list.Add(pointAtAngle(m_startAngle + s * i / 32));
            }
            return list;
        }
    }

    // 轻量多段线：顶点与每个顶点起始那一段的凸度（0 直线段；tan(圆心角/4)，正为逆时针）
    public class OdDbPolyline : OdDbCurve
    {
        public enum SegType
        {
            kLine = 0,
            kArc = 1,
            kCoincident = 2,
            kPoint = 3,
            kEmpty = 4
        }

        internal List<OdGePoint3d> m_points = new List<OdGePoint3d>();
        internal List<double> m_bulges = new List<double>();
        internal bool m_closed;

        internal OdDbPolyline()
        {
        }

        public static new OdDbPolyline cast(OdRxObject obj)
        {
            return obj as OdDbPolyline;
        }

        public bool isClosed()
        {
            return m_closed;
        }

        public uint numVerts()
        {
            return (uint)m_points.Count;
        }

        private int segmentCount()
        {
            int n = m_points.Count;
            if (n < 2)
            {
                return 0;
            }
            return m_closed ? n : n - 1;
        }

        public SegType segType(uint index)
        {
            int n = m_points.Count;
            if (index >= n)
            {
                throw new OdError(OdResult.eInvalidIndex, "no vertex " + index);
            }
            if (n == 1)
            {
                return SegType.kPoint;
            }
            if (index >= segmentCount())
            {
                return SegType.kEmpty;
            }
            OdGePoint3d a = m_points[(int)index];
            OdGePoint3d b = m_points[((int)index + 1) % n];
            if (a.distanceTo(b) < 1.0e-10)
            {
                return SegType.kCoincident;
            }
            return m_bulges[(int)index] != 0 ? SegType.kArc : SegType.kLine;
        }

        public OdResult getPointAt(uint index, OdGePoint3d result)
        {
            if (index >= m_points.Count)
            {
                return OdResult.eInvalidIndex;
            }
            fill(result, m_points[(int)index]);
            return OdResult.eOk;
        }

        public override OdResult getStartPoint(OdGePoint3d result)
        {
            if (m_points.Count == 0)
            {
                return OdResult.eNotApplicable;
            }
            fill(result, m_points[0]);
            return OdResult.eOk;
        }

        // 各段：直线段给 OdDbLine，带凸度的段给 OdDbArc；图层随多段线
        public OdResult subExplode(OdRxObjectPtrArray entitySet)
        {
            // Each piece carries over only layer, color index and lineweight, the only entity
            // properties this stub keeps; the real explode also passes on linetype and the
            // polyline's other common entity properties.
            int n = m_points.Count;
            for (int i = 0; i < segmentCount(); i++)
            {
                OdGePoint3d a = m_points[i];
                OdGePoint3d b = m_points[(i + 1) % n];
                OdDbCurve piece;
                if (m_bulges[i] == 0)
                {
                    OdDbLine line = new OdDbLine();
                    line.m_start = new OdGePoint3d(a);
                    line.m_end = new OdGePoint3d(b);
                    piece = line;
                }
                else
                {
                    piece = makeArc(a, b, m_bulges[i]);
                }
                piece.m_layer = m_layer;
                piece.m_colorIndex = m_colorIndex;
                piece.m_lineWeight = m_lineWeight;
                entitySet.Add(piece);
            }
            return OdResult.eOk;
        }

        internal static OdDbArc makeArc(OdGePoint3d a, OdGePoint3d b, double bulge)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            double chord = Math.Sqrt(dx * dx + dy * dy);
            double sweep = 4 * Math.Atan(bulge);
            double offset = chord * (1 - bulge * bulge) / (4 * bulge);
            OdDbArc arc = new OdDbArc();
            arc.m_center = new OdGePoint3d((a.x + b.x) / 2 - dy / chord * offset, (a.y + b.y) / 2 + dx / chord * offset, a.z);
            arc.m_radius = Math.Abs(chord / (2 * Math.Sin(sweep / 2)));
            double startAngle = Math.Atan2(a.y - arc.m_center.y, a.x - arc.m_center.x);
            double endAngle = Math.Atan2(b.y - arc.m_center.y, b.x - arc.m_center.x);
            if (sweep > 0)
            {
                arc.m_startAngle = startAngle;
                arc.m_endAngle = endAngle;
            }
            else
            {
                arc.m_startAngle = endAngle;
                arc.m_endAngle = startAngle;
            }
            return arc;
        }

        // 整条多段线取样成一组点（圆弧每段 32 份）
        internal override List<OdGePoint3d> samples()
        {
            List<OdGePoint3d> list = new List<OdGePoint3d>();
            int n = m_points.Count;
            if (n == 0)
            {
                return list;
            }
            list.Add(new OdGePoint3d(m_points[0]));
            for (int i = 0; i < segmentCount(); i++)
            {
                OdGePoint3d a = m_points[i];
                OdGePoint3d b = m_points[(i + 1) % n];
                double bulge = m_bulges[i];
                if (bulge == 0 || a.distanceTo(b) < 1.0e-10)
                {
                    list.Add(new OdGePoint3d(b));
                    continue;
                }
                OdDbArc arc = makeArc(a, b, bulge);
                double sweep = 4 * Math.Atan(bulge);
                double a0 = Math.Atan2(a.y - arc.m_center.y, a.x - arc.m_center.x);
                for (int k = 1; k < 32; k++)
                {
                    double t = a0 + sweep * k / 32;
                    list.Add(new OdGePoint3d(arc.m_center.x + arc.m_radius * Math.Cos(t), arc.m_center.y + arc.m_radius * Math.Sin(t), a.z));
                }
                list.Add(new OdGePoint3d(b));
            }
            return list;
        }

        internal override void copyOwnData()
        {
            List<OdGePoint3d> points = new List<OdGePoint3d>();
            foreach (OdGePoint3d p in m_points)
            {
                points.Add(new OdGePoint3d(p));
            }
            m_points = points;
            m_bulges = new List<double>(m_bulges);
        }
    }

    // 单行文字：position 是基线左端，左对齐
    public class OdDbText : OdDbEntity
    {
        internal OdGePoint3d m_position = new OdGePoint3d();
        internal double m_height = 1;
        internal double m_rotation;
        internal OdDbTextStyleTableRecord m_style;
        internal string m_string = string.Empty;

        internal OdDbText()
        {
        }

        public static new OdDbText cast(OdRxObject obj)
        {
            return obj as OdDbText;
        }

        public string textString()
        {
            return m_string;
        }

        public double rotation()
        {
            return m_rotation;
        }

        public OdGePoint3d position()
        {
            return new OdGePoint3d(m_position);
        }

        public OdDbObjectId textStyle()
        {
            return m_style != null ? m_style.objectId() : new OdDbObjectId(null);
        }

        /// <summary>
        /// Width is height × character count with no font involved, so height 2.5 and "ABCD" give
        /// 10; the real text box follows the style's font glyphs and width factor, so widths here
        /// are only approximate.
        /// </summary>
        internal double width()
        {
            return m_height * m_string.Length;
        }

        // 四个角：[0] 左上 [1] 右上 [2] 左下 [3] 右下（世界坐标，未经块变换）
        public void getBoundingPoints(OdGePoint3dArray result)
        {
            result.AddRange(corners());
        }

        internal List<OdGePoint3d> corners()
        {
            double c = Math.Cos(m_rotation);
            double s = Math.Sin(m_rotation);
            double w = width();
            double h = m_height;
            OdGePoint3d p = m_position;
            return new List<OdGePoint3d>
            {
                new OdGePoint3d(p.x - h * s, p.y + h * c, p.z),
                new OdGePoint3d(p.x + w * c - h * s, p.y + w * s + h * c, p.z),
                new OdGePoint3d(p.x, p.y, p.z),
                new OdGePoint3d(p.x + w * c, p.y + w * s, p.z)
            };
        }

        internal override void copyOwnData()
        {
            m_position = new OdGePoint3d(m_position);
        }

        internal override void collectOutline(OdGeMatrix3d m, List<OdGePoint3d> points, int depth)
        {
            foreach (OdGePoint3d p in corners())
            {
                points.Add(p.transformBy(m));
            }
        }
    }

    // 多行文字：location 是左上角，"\P" 换行；每行高 height、宽 height × 字符数，行距 1.5 × height
    public class OdDbMText : OdDbEntity
    {
        internal OdGePoint3d m_location = new OdGePoint3d();
        internal double m_height = 1;
        internal double m_width;
        internal double m_rotation;
        internal OdDbTextStyleTableRecord m_style;
        internal string m_contents = string.Empty;

        internal OdDbMText()
        {
        }

        public static new OdDbMText cast(OdRxObject obj)
        {
            return obj as OdDbMText;
        }

        internal string[] lines()
        {
            // Only \P counts as a line break, and any other MText format code is counted as
            // ordinary characters; the real class parses format codes and wraps text at the
            // defined width, while m_width is not read anywhere here.
            return m_contents.Split(new string[] { "\\P" }, StringSplitOptions.None);
        }

        public OdGePoint3d location()
        {
            return new OdGePoint3d(m_location);
        }

        public double actualHeight()
        {
            return m_height * (1 + 1.5 * (lines().Length - 1));
        }

        public double actualWidth()
        {
            int longest = 0;
            foreach (string line in lines())
            {
                longest = Math.Max(longest, line.Length);
            }
            return m_height * longest;
        }

        public double rotation()
        {
            return m_rotation;
        }

        public OdDbObjectId textStyle()
        {
            return m_style != null ? m_style.objectId() : new OdDbObjectId(null);
        }

        // 每行一个 OdDbText（不在数据库里），基线依次向下
        public void explodeGeometry(OdRxObjectPtrArray entitySet)
        {
            double c = Math.Cos(m_rotation);
            double s = Math.Sin(m_rotation);
            string[] all = lines();
            for (int i = 0; i < all.Length; i++)
            {
                double down = m_height + i * 1.5 * m_height;
                OdDbText text = new OdDbText();
                text.m_position = new OdGePoint3d(m_location.x + down * s, m_location.y - down * c, m_location.z);
                text.m_height = m_height;
                text.m_rotation = m_rotation;
                text.m_style = m_style;
                text.m_string = all[i];
                text.m_layer = m_layer;
                text.m_colorIndex = m_colorIndex;
                entitySet.Add(text);
            }
        }

        internal List<OdGePoint3d> corners()
        {
            double c = Math.Cos(m_rotation);
            double s = Math.Sin(m_rotation);
            double w = actualWidth();
            double h = actualHeight();
            OdGePoint3d p = m_location;
            return new List<OdGePoint3d>
            {
                new OdGePoint3d(p.x, p.y, p.z),
                new OdGePoint3d(p.x + w * c, p.y + w * s, p.z),
                new OdGePoint3d(p.x + h * s, p.y - h * c, p.z),
                new OdGePoint3d(p.x + w * c + h * s, p.y + w * s - h * c, p.z)
            };
        }

        internal override void copyOwnData()
        {
            m_location = new OdGePoint3d(m_location);
        }

        internal override void collectOutline(OdGeMatrix3d m, List<OdGePoint3d> points, int depth)
        {
            foreach (OdGePoint3d p in corners())
            {
                points.Add(p.transformBy(m));
            }
        }
    }

    // 块引用：块定义的基点放到 position，先缩放再旋转
    public class OdDbBlockReference : OdDbEntity
    {
        internal OdDbBlockTableRecord m_block;
        internal OdGePoint3d m_position = new OdGePoint3d();
        internal double m_scaleX = 1;
        internal double m_scaleY = 1;
        internal double m_rotation;

        internal OdDbBlockReference()
        {
        }

        public static new OdDbBlockReference cast(OdRxObject obj)
        {
            return obj as OdDbBlockReference;
        }

        public OdDbObjectId blockTableRecord()
        {
            return m_block != null ? m_block.objectId() : new OdDbObjectId(null);
        }

        // 块坐标 → 引用所在坐标，每次新的矩阵
        public OdGeMatrix3d blockTransform()
        {
            // The Z scale is fixed at 1 and there is no extrusion normal, whereas a real block
            // reference has X, Y and Z scale factors and an OCS normal.
            OdGePoint3d origin = m_block != null ? m_block.m_origin : new OdGePoint3d();
            return OdGeMatrix3d.translation(m_position.x, m_position.y, m_position.z)
                * OdGeMatrix3d.rotation(m_rotation, OdGeVector3d.kZAxis, new OdGePoint3d())
                * OdGeMatrix3d.scaling(m_scaleX, m_scaleY, 1)
                * OdGeMatrix3d.translation(-origin.x, -origin.y, -origin.z);
        }

        internal override void copyOwnData()
        {
            m_position = new OdGePoint3d(m_position);
        }

        internal override void collectOutline(OdGeMatrix3d m, List<OdGePoint3d> points, int depth)
        {
            if (m_block == null || depth > 16)
            {
                return;
            }
            OdGeMatrix3d inner = m * blockTransform();
            foreach (OdDbEntity e in m_block.liveEntities())
            {
                e.collectOutline(inner, points, depth + 1);
            }
        }
    }

    // 代理实体（本格式的图纸里不会出现）
    public class OdDbProxyEntity : OdDbEntity
    {
        /// <summary>
        /// Both flags start true and nothing here changes them; a real proxy entity takes them from
        /// the proxy flags stored with it in the drawing.
        /// </summary>
        internal bool m_cloningAllowed = true;
        internal bool m_eraseAllowed = true;

        internal OdDbProxyEntity()
        {
        }

        public bool cloningAllowed()
        {
            return m_cloningAllowed;
        }

        public bool eraseAllowed()
        {
            return m_eraseAllowed;
        }
    }
}
