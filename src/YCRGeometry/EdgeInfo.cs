/*
 * Describes one edge of a planar profile by its two end points and a bulge (0 for a line, signed
 * for an arc). An edge is built from a Revit curve or copied from another edge, and its length
 * comes from those three values through the tolerance and arc-angle helpers in Geometry.
 */
using System;

using Autodesk.Revit.DB;

namespace YCRGeometry
{
    /// <summary>
    /// 以起点、终点和凸度表示的边（直线或圆弧）
    /// </summary>
    public class EdgeInfo
    {
        /// <summary>
        /// 起点
        /// </summary>
        public XYZ StartPoint { get; set; }

        /// <summary>
        /// 终点
        /// </summary>
        public XYZ EndPoint { get; set; }

        /// <summary>
        /// 凸度：tan(圆心角/4)，直线为 0，逆时针圆弧为正，顺时针为负
        /// </summary>
        public double Bulge { get; private set; }

        /// <summary>
        /// 复制构造
        /// </summary>
        public EdgeInfo(EdgeInfo rhs)
        {
            StartPoint = rhs.StartPoint;
            EndPoint = rhs.EndPoint;
            Bulge = rhs.Bulge;
        }

        /// <summary>
        /// 由 Revit 曲线构造：直线凸度为 0，圆弧凸度由圆心角求得，符号随法向
        /// </summary>
        public EdgeInfo(Curve curve)
        {
            StartPoint = curve.GetEndPoint(0);
            EndPoint = curve.GetEndPoint(1);

            Arc arc = curve as Arc;
            if (null == arc)
            {
                // Any curve that is not an Arc keeps the default bulge of 0, so Length later
                // measures it as a straight chord.
                return;
            }

            double dStartAngle;
            double dEndAngle;
            Geometry.GetArcAngles(arc, out dStartAngle, out dEndAngle);
            // GetArcAngles returns an interval with the end angle above the start angle by at most
            // 2π. A quarter arc gives tan(π/8) ≈ 0.414, and a semicircle gives tan(π/4) = 1.
            Bulge = Math.Tan((dEndAngle - dStartAngle) / 4);
            // GetArcAngles has already swapped the angles for a clockwise arc, so the sign is set
            // only here: a normal with negative Z gives a negative bulge.
            if (arc.Normal.Z < 0)
            {
                Bulge = -Bulge;
            }
        }

        /// <summary>
        /// 长度：直线为弦长，圆弧为弧长
        /// </summary>
        public double Length()
        {
            double dChord = StartPoint.DistanceTo(EndPoint);
            // A bulge within 1e-6 of zero counts as a straight edge.
            if (Geometry.IsEqual(Bulge, 0.0))
            {
                return dChord;
            }

            // 圆心角 θ = 4·atan|b|，半径 r = c / (2·sin(θ/2))，弧长 r·θ
            double dSweep = 4 * Math.Atan(Math.Abs(Bulge));
            // Example: bulge 1 and chord 2 give θ = π and r = 2 / (2·sin(π/2)) = 1, so the length
            // is π.
            return dChord / (2 * Math.Sin(dSweep / 2)) * dSweep;
        }
    }
}
