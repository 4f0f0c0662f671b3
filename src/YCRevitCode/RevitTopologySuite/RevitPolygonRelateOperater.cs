/*
 * Works out how one polygon stands to another by computing their NetTopologySuite intersection
 * matrix once and testing it against a fixed sequence of predicates. The first predicate that
 * holds decides the relation kind.
 */
using YCCodeBase.TopologySuite;

namespace YCRevitCode.RevitTopologySuite
{
    /// <summary>
    /// 判断两个多边形的拓扑关系
    /// </summary>
    public class RevitPolygonRelateOperater
    {
        /// <summary>
        /// 求第一个多边形相对第二个的拓扑关系
        /// </summary>
        /// <param name="polygonA">第一个多边形</param>
        /// <param name="polygonB">第二个多边形</param>
        /// <param name="relateKind">相同、包含、在内、重叠、接触或相离</param>
        public bool TryGetPolygonRelate(RevitPolygonDataBean polygonA, RevitPolygonDataBean polygonB, out TopologyRelateKindEnum relateKind)
        {
            NetTopologySuite.Geometries.IntersectionMatrix matrix = polygonA.Polygon.Relate(polygonB.Polygon);
            // Equal polygons also pass the contains and within tests, so equality has to be tested
            // first or such pairs would come out as CONTAIN.
            if (matrix.IsEquals(polygonA.Polygon.Dimension, polygonB.Polygon.Dimension))
            {
                relateKind = TopologyRelateKindEnum.EQUAL;
            }
            else if (matrix.IsContains())
            {
                relateKind = TopologyRelateKindEnum.CONTAIN;
            }
            else if (matrix.IsWithin())
            {
                relateKind = TopologyRelateKindEnum.WITHIN;
            }
            else if (matrix.IsOverlaps(polygonA.Polygon.Dimension, polygonB.Polygon.Dimension))
            {
                relateKind = TopologyRelateKindEnum.OVERLAP;
            }
            else if (matrix.IsTouches(polygonA.Polygon.Dimension, polygonB.Polygon.Dimension))
            {
                relateKind = TopologyRelateKindEnum.TOUCH;
            }
            else
            {
                // Any pair that passes none of the five tests above is reported as DISJOINT.
                relateKind = TopologyRelateKindEnum.DISJOINT;
            }

            // The method always returns true, so a caller never sees a failed classification.
            return true;
        }
    }
}
