/*
 * Gathers tolerance-based number comparisons, vector helpers, XY bounding boxes and arc maths for
 * Revit points. Arcs appear either as Revit Arc objects or as start point, end point and bulge.
 * GetArcInfoWithBulge turns a bulge into a centre, a radius and angles. GetArcAngles, which both
 * the arc bounding box and the bulge conversion use, always returns a counter-clockwise interval
 * with the start angle in [0, 2π) and the end angle above it by at most 2π. GetFittingPolyline
 * builds on GetArcInfoWithBulge to turn a closed bulged outline into points.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace YCRGeometry
{
    /// <summary>
    /// 二维、三维几何计算的常用方法
    /// </summary>
    public static class Geometry
    {
        /// <summary>
        /// 未指定容差时使用的默认容差
        /// </summary>
        private const double m_dDefaultEps = 1.0e-6;

        #region 带容差的数值比较

        /// <summary>
        /// a 小于 b（差值超过容差）
        /// </summary>
        public static bool LessThan(double a, double b, double dEps = m_dDefaultEps)
        {
            // Strict by more than the tolerance: with the default 1e-6, LessThan(1.0, 1.0000005)
            // is false.
            return a < b - dEps;
        }

        /// <summary>
        /// a 大于 b（差值超过容差）
        /// </summary>
        public static bool GreaterThan(double a, double b, double dEps = m_dDefaultEps)
        {
            return a > b + dEps;
        }

        /// <summary>
        /// a 与 b 在容差内相等
        /// </summary>
        public static bool IsEqual(double a, double b, double dEps = m_dDefaultEps)
        {
            // True when |a - b| ≤ dEps, e.g. 1.0 and 1.0000005 are equal under the default
            // tolerance.
            return !LessThan(a, b, dEps) && !GreaterThan(a, b, dEps);
        }

        /// <summary>
        /// a 小于或等于 b（即 a 不大于 b），可作扩展方法调用
        /// </summary>
        public static bool Lessthan_Or_Equal(this double a, double b, double dEps = m_dDefaultEps)
        {
            // Because this is "not greater", it also holds when a is slightly above b but within
            // the tolerance.
            return !GreaterThan(a, b, dEps);
        }

        /// <summary>
        /// a 大于或等于 b（即 a 不小于 b），可作扩展方法调用
        /// </summary>
        public static bool Greaterthan_Or_Equal(this double a, double b, double dEps = m_dDefaultEps)
        {
            // Likewise true when a is below b by no more than the tolerance.
            return !LessThan(a, b, dEps);
        }

        #endregion

        #region 点与向量

        /// <summary>
        /// 两向量是否平行（同向或反向）
        /// </summary>
        public static bool IsParallel(XYZ vecA, XYZ vecB)
        {
            // 两单位向量叉积的模为夹角的正弦
            double dSin = vecA.Normalize().CrossProduct(vecB.Normalize()).GetLength();
            // The sine is compared with zero, so vectors pointing the same way and vectors
            // pointing opposite ways both count as parallel.
            return IsEqual(dSin, 0.0);
        }

        /// <summary>
        /// 将向量绕过原点的轴逆时针旋转指定角度（弧度）
        /// </summary>
        public static XYZ RotateTo(XYZ vec, double dAngle, XYZ axis)
        {
            // 罗德里格斯旋转公式：v' = v·cosθ + (k×v)·sinθ + k·(k·v)·(1 - cosθ)
            XYZ k = axis.Normalize();
            double dCos = Math.Cos(dAngle);
            double dSin = Math.Sin(dAngle);
            // Direction follows the right-hand rule about the axis: rotating (1,0,0) by π/2 about
            // +Z gives cos = 0, k×v = (0,1,0) and k·v = 0, so the result is (0,1,0).
            return vec * dCos + k.CrossProduct(vec) * dSin + k * (k.DotProduct(vec) * (1 - dCos));
        }

        /// <summary>
        /// 用变换矩阵变换点（含平移）
        /// </summary>
        public static XYZ TransformPoint(XYZ point, Transform transform)
        {
            // OfPoint applies the transform's origin as well as its rotation, unlike OfVector.
            return transform.OfPoint(point);
        }

        /// <summary>
        /// 两点的中点
        /// </summary>
        public static XYZ CalculatMidPoint(XYZ ptA, XYZ ptB)
        {
            // Averages all three coordinates, Z included.
            return (ptA + ptB) / 2.0;
        }

        #endregion

        #region 二维包围盒

        /// <summary>
        /// 线段在 XY 平面上的包围盒
        /// </summary>
        public static BoundingBoxUV CalculateBoundingBox2D(XYZ ptStart, XYZ ptEnd)
        {
            // Only X and Y are used, so Z is ignored.
            return new BoundingBoxUV(Math.Min(ptStart.X, ptEnd.X), Math.Min(ptStart.Y, ptEnd.Y),
                Math.Max(ptStart.X, ptEnd.X), Math.Max(ptStart.Y, ptEnd.Y));
        }

        /// <summary>
        /// 圆弧在 XY 平面上的包围盒：起点、终点以及圆弧经过的象限点
        /// </summary>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <param name="ptCenter">圆心</param>
        /// <param name="normal">法向，Z 为负时圆弧由起点顺时针到终点</param>
        /// <param name="dRadius">半径</param>
        public static BoundingBoxUV CalculateBoundingBox2D(XYZ ptStart, XYZ ptEnd, XYZ ptCenter, XYZ normal, double dRadius)
        {
            double dStartAngle;
            double dEndAngle;
            // The interval is counter-clockwise whatever the normal, so the loop below needs only
            // one direction.
            GetArcAngles(ptStart, ptEnd, ptCenter, normal, out dStartAngle, out dEndAngle);

            // The end points always lie on the arc, so they seed the box; only the extreme points
            // at multiples of 90° can push it further out.
            double dMinU = Math.Min(ptStart.X, ptEnd.X);
            double dMinV = Math.Min(ptStart.Y, ptEnd.Y);
            double dMaxU = Math.Max(ptStart.X, ptEnd.X);
            double dMaxV = Math.Max(ptStart.Y, ptEnd.Y);

            // 起始角在 [0, 2π) 内、终止角小于起始角加 2π，故只需检查 0 到 7 个四分之一圆
            for (int n = 0; n < 8; n++)
            {
                double dQuadrant = n * Math.PI / 2;
                // Example: a counter-clockwise arc from (0,-1) to (0,1) about the origin has
                // angles 3π/2 to 5π/2. Only n = 3, 4 and 5 fall inside that range, and n = 4 adds
                // (1,0), which widens the box to X = 1.
                if (dQuadrant < dStartAngle || dQuadrant > dEndAngle)
                {
                    continue;
                }

                double dX = ptCenter.X + dRadius * Math.Cos(dQuadrant);
                double dY = ptCenter.Y + dRadius * Math.Sin(dQuadrant);
                dMinU = Math.Min(dMinU, dX);
                dMinV = Math.Min(dMinV, dY);
                dMaxU = Math.Max(dMaxU, dX);
                dMaxV = Math.Max(dMaxV, dY);
            }

            return new BoundingBoxUV(dMinU, dMinV, dMaxU, dMaxV);
        }

        /// <summary>
        /// 直线在 XY 平面上的包围盒
        /// </summary>
        public static BoundingBoxUV CalculateBoundingBox2D(Line line)
        {
            // Delegates to the point overload, so a Line's Z is likewise ignored.
            return CalculateBoundingBox2D(line.GetEndPoint(0), line.GetEndPoint(1));
        }

        /// <summary>
        /// 合并两个包围盒
        /// </summary>
        public static BoundingBoxUV BoundingBoxesMerge(BoundingBoxUV boxA, BoundingBoxUV boxB)
        {
            // Takes the smaller minimum and the larger maximum on each axis, so the result holds
            // both boxes even when they do not touch.
            return new BoundingBoxUV(Math.Min(boxA.Min.U, boxB.Min.U), Math.Min(boxA.Min.V, boxB.Min.V),
                Math.Max(boxA.Max.U, boxB.Max.U), Math.Max(boxA.Max.V, boxB.Max.V));
        }

        #endregion

        #region 圆弧与凸度

        /// <summary>
        /// 由起点、终点和凸度求圆弧的圆心、半径和起止角
        /// </summary>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <param name="dBulge">凸度，tan(圆心角/4)，正为逆时针</param>
        /// <param name="ptCenter">圆心</param>
        /// <param name="dRadius">半径</param>
        /// <param name="dStartAngle">起始角（自 +X 逆时针，顺时针圆弧时为终点的角）</param>
        /// <param name="dEndAngle">终止角，大于起始角</param>
        public static void GetArcInfoWithBulge(XYZ ptStart, XYZ ptEnd, double dBulge, out XYZ ptCenter, out double dRadius, out double dStartAngle, out double dEndAngle)
        {
            // The sweep is signed: a positive bulge gives a counter-clockwise sweep, and a bulge
            // of 1 gives 4·atan(1) = π.
            double dSweep = 4 * Math.Atan(dBulge);
            double dDx = ptEnd.X - ptStart.X;
            double dDy = ptEnd.Y - ptStart.Y;
            double dChord = Math.Sqrt(dDx * dDx + dDy * dDy);

            // 圆心在弦中点的法线上：逆时针小弧在弦的左侧，顺时针小弧在右侧，带符号的距离为 (c/2)/tan(θ/2)
            double dOffset = dChord / 2 / Math.Tan(dSweep / 2);
            XYZ ptMid = CalculatMidPoint(ptStart, ptEnd);
            // (-dy, dx)/c is the unit left-hand normal of the chord. The centre keeps the
            // midpoint's Z.
            ptCenter = new XYZ(ptMid.X - dDy / dChord * dOffset, ptMid.Y + dDx / dChord * dOffset, ptMid.Z);
            // Example: start (0,0), end (2,0), bulge 1 give an offset of about 0, a centre near
            // (1,0) and a radius of 1; GetArcAngles then returns π and 2π.
            dRadius = Math.Abs(dChord / 2 / Math.Sin(dSweep / 2));

            // Only the sign of the bulge picks the normal; this matches the Revit Arc convention
            // used by GetArcAngles(Arc, ...).
            XYZ normal = dBulge < 0 ? -XYZ.BasisZ : XYZ.BasisZ;
            GetArcAngles(ptStart, ptEnd, ptCenter, normal, out dStartAngle, out dEndAngle);
        }

        /// <summary>
        /// 圆弧起点、终点相对圆心的极角（自 +X 逆时针）；法向 Z 为负时交换，保证起始角小于终止角
        /// </summary>
        public static void GetArcAngles(Arc arc, out double dStartAngle, out double dEndAngle)
        {
            // Uses the arc's own normal, so a clockwise arc (normal Z below zero) comes back with
            // its end point's angle as the start angle.
            GetArcAngles(arc.GetEndPoint(0), arc.GetEndPoint(1), arc.Center, arc.Normal, out dStartAngle, out dEndAngle);
        }

        /// <summary>
        /// 闭合的带凸度多段线离散为点，弦高误差不超过给定值；结果不重复首点
        /// </summary>
        /// <param name="lstPoints">各段起点</param>
        /// <param name="lstBulges">各段凸度</param>
        /// <param name="lstFitted">离散后的点</param>
        /// <param name="dMaxError">最大弦高误差</param>
        public static bool GetFittingPolyline(List<XYZ> lstPoints, List<double> lstBulges, out List<XYZ> lstFitted, double dMaxError)
        {
            lstFitted = new List<XYZ>();
            for (int i = 0; i < lstPoints.Count; i++)
            {
                XYZ ptStart = lstPoints[i];
                // The modulo closes the outline: the last segment runs from the last point back to
                // the first, and lstBulges must have an entry for every point.
                XYZ ptEnd = lstPoints[(i + 1) % lstPoints.Count];
                double dBulge = lstBulges[i];
                // Each segment adds only its start point; its end point is added as the start of
                // the next segment, so the first point is not repeated at the end.
                lstFitted.Add(ptStart);
                if (IsEqual(dBulge, 0.0))
                {
                    continue;
                }

                XYZ ptCenter;
                double dRadius;
                double dStartAngle;
                double dEndAngle;
                GetArcInfoWithBulge(ptStart, ptEnd, dBulge, out ptCenter, out dRadius, out dStartAngle, out dEndAngle);

                // 弦高 r·(1 - cos(α/2)) 不超过最大误差时的每步角度
                double dSweep = 4 * Math.Atan(dBulge);
                // Example: radius 10 and maximum error 0.1 give 2·acos(0.99) ≈ 0.283 rad per step.
                // When the allowed error reaches the radius, a step of π/2 is used instead.
                double dStep = dMaxError < dRadius ? 2 * Math.Acos(1 - dMaxError / dRadius) : Math.PI / 2;
                // A semicircle with the step above needs ceil(π / 0.283) = 12 steps, and the loop
                // below adds the 11 inner points.
                int nCount = (int)Math.Ceiling(Math.Abs(dSweep) / dStep);
                double dAngle0 = Math.Atan2(ptStart.Y - ptCenter.Y, ptStart.X - ptCenter.X);
                for (int n = 1; n < nCount; n++)
                {
                    // dSweep is signed, so the angles step clockwise for a negative bulge and
                    // start from the actual start point's angle, not from the normalised angles.
                    double dAngle = dAngle0 + dSweep * n / nCount;
                    // All fitted points use the segment start point's Z.
                    lstFitted.Add(new XYZ(ptCenter.X + dRadius * Math.Cos(dAngle), ptCenter.Y + dRadius * Math.Sin(dAngle), ptStart.Z));
                }
            }

            // The list is filled in place, and this is the only return.
            return true;
        }

        /// <summary>
        /// 起点、终点相对圆心的极角，取值见 GetArcAngles(Arc, ...)
        /// </summary>
        private static void GetArcAngles(XYZ ptStart, XYZ ptEnd, XYZ ptCenter, XYZ normal, out double dStartAngle, out double dEndAngle)
        {
            // Both angles are measured about the centre from +X and brought into [0, 2π).
            dStartAngle = NormalizeAngle(Math.Atan2(ptStart.Y - ptCenter.Y, ptStart.X - ptCenter.X));
            dEndAngle = NormalizeAngle(Math.Atan2(ptEnd.Y - ptCenter.Y, ptEnd.X - ptCenter.X));
            // Swapping turns a clockwise arc into the same arc traced counter-clockwise from the
            // end point.
            if (normal.Z < 0)
            {
                double dTemp = dStartAngle;
                dStartAngle = dEndAngle;
                dEndAngle = dTemp;
            }

            // Ensures the end angle is above the start angle: start 3π/2 and end π/2 become 3π/2
            // and 5π/2. Equal angles give a sweep of 2π.
            if (dEndAngle <= dStartAngle)
            {
                dEndAngle += 2 * Math.PI;
            }
        }

        /// <summary>
        /// 角度化到 [0, 2π)
        /// </summary>
        private static double NormalizeAngle(double dAngle)
        {
            // Atan2 returns values in [-π, π], so adding 2π once is enough to bring any negative
            // angle into range.
            return dAngle < 0 ? dAngle + 2 * Math.PI : dAngle;
        }

        #endregion
    }
}
