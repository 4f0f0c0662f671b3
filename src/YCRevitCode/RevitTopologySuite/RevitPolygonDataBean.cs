/*
 * Holds an XY polygon for NetTopologySuite together with its area. It is built from a Revit
 * CurveLoop or from an overlay result. The area is computed once when the object is built; only
 * RevitPolygonBooleanOperater, in the same assembly, reaches the inner Polygon.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using NetTopologySuite.Geometries;

namespace YCRevitCode.RevitTopologySuite
{
    /// <summary>
    /// Revit 轮廓对应的平面多边形（XY 平面）
    /// </summary>
    public class RevitPolygonDataBean
    {
        /// <summary>
        /// 构造多边形用的几何工厂
        /// </summary>
        private static readonly GeometryFactory m_factory = new GeometryFactory();

        /// <summary>
        /// 多边形的面积
        /// </summary>
        public double? Area { get; }

        /// <summary>
        /// 拓扑运算用的多边形
        /// </summary>
        internal Polygon Polygon { get; }

        /// <summary>
        /// 由闭合的曲线环构造，环上各段依次取起点（图框轮廓均为直线）
        /// </summary>
        public RevitPolygonDataBean(CurveLoop curveLoop)
        {
            List<Coordinate> lstCoords = new List<Coordinate>();
            foreach (Curve curve in curveLoop)
            {
                XYZ ptStart = curve.GetEndPoint(0);
                // Only each curve's start point is kept, so an arc becomes its chord and Z is
                // dropped.
                lstCoords.Add(new Coordinate(ptStart.X, ptStart.Y));
            }
            // NetTopologySuite rings must end on their first coordinate, and a copy keeps the two
            // coordinates separate objects. The loop must contain at least three curves to give
            // the four coordinates a ring needs.
            lstCoords.Add(lstCoords[0].Copy());

            Polygon = m_factory.CreatePolygon(lstCoords.ToArray());
            // NetTopologySuite returns a non-negative area whichever way the loop runs.
            Area = Polygon.Area;
        }

        /// <summary>
        /// 由拓扑运算的结果构造
        /// </summary>
        internal RevitPolygonDataBean(Polygon polygon)
        {
            Polygon = polygon;
            // The polygon is kept as given, so its coordinates come straight from the overlay.
            Area = polygon.Area;
        }
    }
}
