// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 按多边形选择模型空间里的实体（在 XY 平面上判断）：
//   kWPoly 选整个落在多边形里的，kCPoly 选在多边形里或与它边界相交的；
//   直线、多段线（含圆弧段）按几何判断，文字、多行文字、块引用按范围（包围盒）判断。
using System;
using System.Collections.Generic;
using Teigha.Core;

namespace Teigha.TD
{
    public class OdDbSelectionSet
    {
        private readonly OdDbObjectIdArray m_ids = new OdDbObjectIdArray();

        private OdDbSelectionSet()
        {
        }

        public static OdDbSelectionSet select(OdDbObjectId viewportId, OdGePoint3d[] polygon, OdDbVisualSelection.Mode mode)
        {
            OdDbObject viewport = viewportId == null ? null : viewportId.openObject();
            if (viewport == null || viewport.m_db == null)
            {
                throw new OdError(OdResult.eInvalidInput, "select needs the viewport of a database");
            }
            if (polygon == null || polygon.Length < 3)
            {
                throw new OdError(OdResult.eInvalidInput, "select needs a polygon of at least 3 points");
            }
            OdDbSelectionSet set = new OdDbSelectionSet();
            foreach (OdDbEntity e in viewport.m_db.m_modelSpace.liveEntities())
            {
                // Any mode other than kWPoly, including fence or point modes, gets the
                // crossing-polygon test here, whereas the ODA SDK selects by each mode's own rule.
                if (PolygonTest.selects(e, polygon, mode == OdDbVisualSelection.Mode.kWPoly))
                {
                    set.m_ids.Add(e.objectId());
                }
            }
            return set;
        }

        // 每次给一个新的数组
        public OdDbObjectIdArray objectIdArray()
        {
            OdDbObjectIdArray copy = new OdDbObjectIdArray();
            copy.AddRange(m_ids);
            return copy;
        }

        public uint numEntities()
        {
            return (uint)m_ids.Count;
        }

        public void clear()
        {
            m_ids.Clear();
        }
    }

    internal static class PolygonTest
    {
        internal static bool selects(OdDbEntity e, OdGePoint3d[] polygon, bool wholly)
        {
            List<List<OdGePoint3d>> chains = new List<List<OdGePoint3d>>();
            if (e is OdDbLine || e is OdDbPolyline || e is OdDbArc)
            {
                e.collectChains(OdGeMatrix3d.kIdentity, chains);
            }
            else
            {
                OdGeExtents3d ext = new OdGeExtents3d();
                if (e.getGeomExtents(ext) != OdResult.eOk)
                {
                    return false;
                }
                OdGePoint3d a = ext.m_min;
                OdGePoint3d b = ext.m_max;
                chains.Add(new List<OdGePoint3d>
                {
                    new OdGePoint3d(a.x, a.y, 0), new OdGePoint3d(b.x, a.y, 0), new OdGePoint3d(b.x, b.y, 0),
                    new OdGePoint3d(a.x, b.y, 0), new OdGePoint3d(a.x, a.y, 0)
                });
                if (!wholly && inside(polygon[0], chains[0].ToArray()))
                {
                    // 多边形整个落在包围盒里
                    return true;
                }
            }
            if (chains.Count == 0)
            {
                return false;
            }
            if (wholly)
            {
                foreach (List<OdGePoint3d> chain in chains)
                {
                    foreach (OdGePoint3d p in chain)
                    {
                        if (!inside(p, polygon))
                        {
                            return false;
                        }
                    }
                    for (int i = 0; i + 1 < chain.Count; i++)
                    {
                        if (meetsBoundary(chain[i], chain[i + 1], polygon, false))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            foreach (List<OdGePoint3d> chain in chains)
            {
                foreach (OdGePoint3d p in chain)
                {
                    if (inside(p, polygon))
                    {
                        return true;
                    }
                }
                for (int i = 0; i + 1 < chain.Count; i++)
                {
                    if (meetsBoundary(chain[i], chain[i + 1], polygon, true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // 点在多边形里（射线法；边界上的点算在里面）
        internal static bool inside(OdGePoint3d p, OdGePoint3d[] polygon)
        {
            int n = polygon.Length;
            bool result = false;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                OdGePoint3d a = polygon[i];
                OdGePoint3d b = polygon[j];
                if (onSegment(p, a, b))
                {
                    return true;
                }
                if ((a.y > p.y) != (b.y > p.y))
                {
                    double x = a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y);
                    if (p.x < x)
                    {
                        result = !result;
                    }
                }
            }
            return result;
        }

        private static double cross(OdGePoint3d o, OdGePoint3d a, OdGePoint3d b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }

        private static bool onSegment(OdGePoint3d p, OdGePoint3d a, OdGePoint3d b)
        {
            double len = Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
            double eps = 1.0e-9 * Math.Max(1, len);
            if (Math.Abs(cross(a, b, p)) > eps * Math.Max(1, len))
            {
                return false;
            }
            return p.x >= Math.Min(a.x, b.x) - eps && p.x <= Math.Max(a.x, b.x) + eps
                && p.y >= Math.Min(a.y, b.y) - eps && p.y <= Math.Max(a.y, b.y) + eps;
        }

        // 线段与多边形的某条边真正交叉（各自穿过对方）；touch 时相接也算
        private static bool meetsBoundary(OdGePoint3d p, OdGePoint3d q, OdGePoint3d[] polygon, bool touch)
        {
            int n = polygon.Length;
            for (int i = 0; i < n; i++)
            {
                OdGePoint3d a = polygon[i];
                OdGePoint3d b = polygon[(i + 1) % n];
                double d1 = cross(p, q, a);
                double d2 = cross(p, q, b);
                double d3 = cross(a, b, p);
                double d4 = cross(a, b, q);
                if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
                {
                    return true;
                }
                if (touch && (onSegment(a, p, q) || onSegment(b, p, q) || onSegment(p, a, b) || onSegment(q, a, b)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
