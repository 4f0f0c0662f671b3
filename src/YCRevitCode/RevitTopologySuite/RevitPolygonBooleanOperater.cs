/*
 * Wraps a NetTopologySuite overlay of two polygons and converts every polygon in the result back
 * into RevitPolygonDataBean. Lines and points produced where the outlines only touch are dropped,
 * and a topology failure is reported as false rather than thrown.
 */
using System.Collections.Generic;

using NetTopologySuite.Geometries;
using YCCodeBase.TopologySuite;

namespace YCRevitCode.RevitTopologySuite
{
    /// <summary>
    /// 两个多边形的布尔运算
    /// </summary>
    public class RevitPolygonBooleanOperater
    {
        /// <summary>
        /// 求两个多边形布尔运算的结果多边形（结果中的线、点舍去）
        /// </summary>
        /// <param name="polygonA">第一个多边形</param>
        /// <param name="polygonB">第二个多边形</param>
        /// <param name="operatorKind">运算种类</param>
        /// <param name="lstResults">结果多边形，无重叠时为空</param>
        /// <returns>运算失败（拓扑异常）时为 false</returns>
        public bool TryGetBooleanResult(RevitPolygonDataBean polygonA, RevitPolygonDataBean polygonB, BooleanOperatorKindEnum operatorKind, out List<RevitPolygonDataBean> lstResults)
        {
            lstResults = new List<RevitPolygonDataBean>();

            // 目前只有求交一种运算
            NetTopologySuite.Geometries.Geometry result;
            try
            {
                // A TopologyException here usually comes from invalid or nearly degenerate input
                // outlines.
                result = polygonA.Polygon.Intersection(polygonB.Polygon);
            }
            catch (TopologyException)
            {
                // On failure the out list is already set, so callers get an empty list, not null.
                return false;
            }

            // A single Polygon reports one geometry, and a collection reports each part, so both
            // shapes of result go through the same loop.
            for (int i = 0; i < result.NumGeometries; i++)
            {
                Polygon polygon = result.GetGeometryN(i) as Polygon;
                // The cast to Polygon drops LineString and Point parts, and the check drops empty
                // polygons.
                if (null != polygon && !polygon.IsEmpty)
                {
                    lstResults.Add(new RevitPolygonDataBean(polygon));
                }
            }

            // True with an empty list means the polygons do not overlap in area.
            return true;
        }
    }
}
