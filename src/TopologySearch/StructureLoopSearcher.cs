/*
 * Finds the outer outlines of closed nets of 2D segments. Each pole becomes a two-point line with
 * Z dropped, and touching segments are grouped through a union-find array. Each group is split at
 * crossings by a union, closed faces are formed by polygonizing, and the faces are merged. The
 * outer ring of every merged polygon then becomes a counter-clockwise list of Revit lines. The
 * geometry factory is the only state kept between calls.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Operation.Union;

namespace TopologySearch
{
    /// <summary>
    /// 由杆件线网搜索闭合的外轮廓
    /// </summary>
    public class StructureLoopSearcher
    {
        /// <summary>
        /// 线网计算用的几何工厂
        /// </summary>
        private readonly GeometryFactory m_factory = new GeometryFactory();

        /// <summary>
        /// 构造（搜索只用到杆件的几何，不需读取文档）
        /// </summary>
        public StructureLoopSearcher(ExternalCommandData cmdData)
        {
        }

        /// <summary>
        /// 搜索各连通线网的外轮廓：线段在相交、搭接处打断，各连通部分围成的面合并后取外边界；
        /// 轮廓为首尾相接的直线，共线的相邻段合并为一段，逆时针，从左下角的点开始；不闭合的线网没有轮廓
        /// </summary>
        /// <param name="lstPoles">杆件</param>
        /// <param name="loops">外轮廓</param>
        /// <returns>是否找到轮廓</returns>
        public bool GetFullFloorEdgeLoops(List<Pole2D> lstPoles, out List<List<Curve>> loops)
        {
            loops = new List<List<Curve>>();

            // Only X and Y are kept, so poles at different heights that meet in plan count as
            // connected.
            List<LineString> lstSegments = lstPoles.Select(pole => m_factory.CreateLineString(new Coordinate[]
            {
                new Coordinate(pole.StartPoint.X, pole.StartPoint.Y),
                new Coordinate(pole.EndPoint.X, pole.EndPoint.Y)
            })).ToList();

            // Groups are processed on their own, so separate nets give separate loops.
            foreach (List<LineString> lstGroup in GroupConnectedSegments(lstSegments))
            {
                // 线段在交点、搭接点处打断（重叠部分合一），再求围成的面
                NetTopologySuite.Geometries.Geometry nodedLines = m_factory.BuildGeometry(lstGroup).Union();
                Polygonizer polygonizer = new Polygonizer();
                polygonizer.Add(nodedLines);
                ICollection<NetTopologySuite.Geometries.Geometry> lstFaces = polygonizer.GetPolygons();
                // A group with no closed cycle, such as an L of two segments, yields no faces and
                // adds no loop.
                if (lstFaces.Count == 0)
                {
                    continue;
                }

                // 各面合并后的外边界即线网的外轮廓，悬挂的线段不在其中
                NetTopologySuite.Geometries.Geometry region = UnaryUnionOp.Union(lstFaces);
                for (int i = 0; i < region.NumGeometries; i++)
                {
                    Polygon polygon = (Polygon)region.GetGeometryN(i);
                    loops.Add(RingToLines(polygon.ExteriorRing.Coordinates));
                }
            }

            // Returns false when no group closed a face, with loops left empty.
            return loops.Count > 0;
        }

        /// <summary>
        /// 按相交（含端点搭接）关系把线段分为连通的组
        /// </summary>
        private List<List<LineString>> GroupConnectedSegments(List<LineString> lstSegments)
        {
            // 并查集
            int[] arrRoot = Enumerable.Range(0, lstSegments.Count).ToArray();
            // Every pair is tested, so the cost grows with the square of the segment count;
            // Intersects is also true when segments only share an endpoint.
            for (int i = 0; i < lstSegments.Count; i++)
            {
                for (int j = i + 1; j < lstSegments.Count; j++)
                {
                    if (!lstSegments[i].Intersects(lstSegments[j]))
                    {
                        continue;
                    }

                    // Joins the two groups by pointing i's root at j's root.
                    arrRoot[FindRoot(arrRoot, i)] = FindRoot(arrRoot, j);
                }
            }

            // GroupBy keeps groups in the order of their first member index.
            return Enumerable.Range(0, lstSegments.Count)
                .GroupBy(n => FindRoot(arrRoot, n))
                .Select(group => group.Select(n => lstSegments[n]).ToList())
                .ToList();
        }

        /// <summary>
        /// 并查集中元素所在组的根
        /// </summary>
        private int FindRoot(int[] arrRoot, int n)
        {
            while (arrRoot[n] != n)
            {
                // Path halving points each visited entry at its grandparent, so later lookups are
                // shorter; this changes the array passed in.
                arrRoot[n] = arrRoot[arrRoot[n]];
                n = arrRoot[n];
            }
            return n;
        }

        /// <summary>
        /// 闭合环转为首尾相接的直线：去掉共线的中间点，统一为逆时针，从最左下的点开始
        /// </summary>
        private List<Curve> RingToLines(Coordinate[] arrRing)
        {
            // A closed coordinate array repeats its first point at the end, and that copy is
            // dropped.
            List<Coordinate> lstPoints = arrRing.Take(arrRing.Length - 1).ToList();
            if (!Orientation.IsCCW(arrRing))
            {
                lstPoints.Reverse();
            }

            // 去掉重合点和共线的中间点，直到不再变化
            bool bRemoved = true;
            // The loop restarts after each removal because indices shift, and it stops at three
            // points so a triangle is left whole; e.g. for (0,0),(1,0),(2,0),(2,2),(0,2) the point
            // (1,0) is removed.
            while (bRemoved && lstPoints.Count > 3)
            {
                bRemoved = false;
                for (int i = 0; i < lstPoints.Count; i++)
                {
                    Coordinate ptPrev = lstPoints[(i + lstPoints.Count - 1) % lstPoints.Count];
                    Coordinate ptCur = lstPoints[i];
                    Coordinate ptNext = lstPoints[(i + 1) % lstPoints.Count];
                    if (ptCur.Equals2D(ptPrev) || YCRGeometry.Geometry.IsParallel(new XYZ(ptCur.X - ptPrev.X, ptCur.Y - ptPrev.Y, 0), new XYZ(ptNext.X - ptCur.X, ptNext.Y - ptCur.Y, 0)))
                    {
                        lstPoints.RemoveAt(i);
                        bRemoved = true;
                        break;
                    }
                }
            }

            int nStart = 0;
            for (int i = 1; i < lstPoints.Count; i++)
            {
                // Picks the smallest X, breaking ties by the smallest Y, e.g. from
                // (0,2),(0,0),(2,0) it picks (0,0).
                if (lstPoints[i].X < lstPoints[nStart].X || (lstPoints[i].X == lstPoints[nStart].X && lstPoints[i].Y < lstPoints[nStart].Y))
                {
                    nStart = i;
                }
            }

            List<Curve> lstLines = new List<Curve>();
            for (int i = 0; i < lstPoints.Count; i++)
            {
                Coordinate ptStart = lstPoints[(nStart + i) % lstPoints.Count];
                // The modulo makes the last line run back to the start point, which closes the
                // loop.
                Coordinate ptEnd = lstPoints[(nStart + i + 1) % lstPoints.Count];
                lstLines.Add(Line.CreateBound(new XYZ(ptStart.X, ptStart.Y, 0), new XYZ(ptEnd.X, ptEnd.Y, 0)));
            }
            return lstLines;
        }
    }
}
