// Stand-in for Autodesk Revit's API (geometry part), written for this project from the calls its code makes; not Autodesk's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A point or vector in feet; immutable.
    /// </summary>
    public class XYZ
    {
        public XYZ()
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double GetLength()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// The unit vector of this direction; the zero vector stays zero.
        /// </summary>
        public XYZ Normalize()
        {
            double dLength = GetLength();
            if (dLength == 0)
            {
                return new XYZ();
            }
            return this / dLength;
        }

        public double DotProduct(XYZ source)
        {
            return X * source.X + Y * source.Y + Z * source.Z;
        }

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        /// <summary>
        /// The unsigned angle between the two vectors, in [0, π].
        /// </summary>
        public double AngleTo(XYZ source)
        {
            double dLengths = GetLength() * source.GetLength();
            if (dLengths == 0)
            {
                return 0;
            }
            double dCos = DotProduct(source) / dLengths;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, dCos)));
        }

        public double DistanceTo(XYZ source)
        {
            return (this - source).GetLength();
        }

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return DistanceTo(source) <= tolerance;
        }

        public bool IsAlmostEqualTo(XYZ source)
        {
            return IsAlmostEqualTo(source, 1.0e-9);
        }

        public static XYZ operator +(XYZ left, XYZ right)
        {
            return new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static XYZ operator -(XYZ left, XYZ right)
        {
            return new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static XYZ operator -(XYZ source)
        {
            return new XYZ(-source.X, -source.Y, -source.Z);
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return new XYZ(left.X * value, left.Y * value, left.Z * value);
        }

        public static XYZ operator *(double value, XYZ right)
        {
            return right * value;
        }

        public static XYZ operator /(XYZ left, double value)
        {
            return new XYZ(left.X / value, left.Y / value, left.Z / value);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }

    public class UV
    {
        public UV()
        {
        }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV()
        {
            Min = new UV();
            Max = new UV();
        }

        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    /// <summary>
    /// Revit's SetComparisonResult also has Subset, Superset, Equal and the empty cases. This stub
    /// has only these two, so every pair of curves that does not give a single crossing point comes
    /// back as Disjoint.
    /// </summary>
    public enum SetComparisonResult
    {
        Disjoint,
        Overlap
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point)
        {
            XYZPoint = point;
        }

        public XYZ XYZPoint { get; }
    }

    public class IntersectionResultArray
    {
        private readonly List<IntersectionResult> m_lstResult = new List<IntersectionResult>();

        internal IntersectionResultArray()
        {
        }

        internal void Append(IntersectionResult result)
        {
            m_lstResult.Add(result);
        }

        public int Size => m_lstResult.Count;

        public IntersectionResult get_Item(int index)
        {
            return m_lstResult[index];
        }
    }

    /// <summary>
    /// A bounded curve: a Line or an Arc.
    /// </summary>
    public abstract class Curve
    {
        /// <summary>
        /// Revit refuses curves shorter than this (feet).
        /// </summary>
        internal const double ShortCurveTolerance = 1.0 / 256.0;

        internal Curve()
        {
        }

        /// <summary>
        /// The start (0) or end (1) point.
        /// </summary>
        public abstract XYZ GetEndPoint(int index);

        /// <summary>
        /// The shortest distance from the point to the curve.
        /// </summary>
        public abstract double Distance(XYZ point);

        /// <summary>
        /// Two bounded lines that cross or touch give Overlap and the one point; anything else Disjoint.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            Line line1 = this as Line;
            Line line2 = curve as Line;
            // Revit intersects any pair of curves, arcs included. This stub throws
            // NotSupportedException unless both curves are lines.
            if (line1 == null || line2 == null)
            {
                throw new NotSupportedException("Only line-line intersection is supported by this stand-in.");
            }
            XYZ p0 = line1.GetEndPoint(0);
            XYZ d1 = line1.GetEndPoint(1) - p0;
            XYZ q0 = line2.GetEndPoint(0);
            XYZ d2 = line2.GetEndPoint(1) - q0;
            XYZ r = p0 - q0;
            double a = d1.DotProduct(d1);
            double b = d1.DotProduct(d2);
            double c = d1.DotProduct(r);
            double e = d2.DotProduct(d2);
            double f = d2.DotProduct(r);
            double dDenom = a * e - b * b;
            // Parallel and collinear lines stop here as Disjoint, even when they share a whole
            // segment. Revit does not report shared segments as Disjoint.
            if (Math.Abs(dDenom) <= 1.0e-12 * a * e)
            {
                return SetComparisonResult.Disjoint;
            }
            double s = (b * f - c * e) / dDenom;
            double t = (a * f - b * c) / dDenom;
            const double dParamTol = 1.0e-9;
            if (s < -dParamTol || s > 1 + dParamTol || t < -dParamTol || t > 1 + dParamTol)
            {
                return SetComparisonResult.Disjoint;
            }
            XYZ pt1 = p0 + d1 * s;
            XYZ pt2 = q0 + d2 * t;
            if (pt1.DistanceTo(pt2) > 1.0e-6)
            {
                return SetComparisonResult.Disjoint;
            }
            resultArray.Append(new IntersectionResult(pt1));
            return SetComparisonResult.Overlap;
        }
    }

    public class Line : Curve
    {
        private readonly XYZ m_start;
        private readonly XYZ m_end;

        private Line(XYZ start, XYZ end)
        {
            m_start = start;
            m_end = end;
        }

        /// <summary>
        /// A bounded line; throws for a line shorter than Revit's short-curve tolerance (1/256 ft).
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.DistanceTo(endpoint2) < ShortCurveTolerance)
            {
                throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            }
            return new Line(endpoint1, endpoint2);
        }

        public override XYZ GetEndPoint(int index)
        {
            switch (index)
            {
                case 0:
                    return m_start;
                case 1:
                    return m_end;
                default:
                    throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public override double Distance(XYZ point)
        {
            XYZ dir = m_end - m_start;
            double t = (point - m_start).DotProduct(dir) / dir.DotProduct(dir);
            t = Math.Max(0.0, Math.Min(1.0, t));
            return point.DistanceTo(m_start + dir * t);
        }
    }

    public class Arc : Curve
    {
        private readonly XYZ m_xAxis;
        private readonly XYZ m_yAxis;
        private readonly double m_dStartAngle;
        private readonly double m_dEndAngle;

        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            m_dStartAngle = startAngle;
            m_dEndAngle = endAngle;
            m_xAxis = xAxis.Normalize();
            m_yAxis = yAxis.Normalize();
            Normal = m_xAxis.CrossProduct(m_yAxis).Normalize();
        }

        /// <summary>
        /// An arc about center from startAngle to endAngle (radians, counter-clockwise about xAxis × yAxis).
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            // Revit rejects axes that are not unit length or not perpendicular. This stub checks
            // only the arc length (radius times the angle span) and normalizes the axes instead.
            if (radius * (endAngle - startAngle) < ShortCurveTolerance)
            {
                throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            }
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ Normal { get; }

        private XYZ PointAt(double angle)
        {
            return Center + m_xAxis * (Radius * Math.Cos(angle)) + m_yAxis * (Radius * Math.Sin(angle));
        }

        public override XYZ GetEndPoint(int index)
        {
            switch (index)
            {
                case 0:
                    return PointAt(m_dStartAngle);
                case 1:
                    return PointAt(m_dEndAngle);
                default:
                    throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public override double Distance(XYZ point)
        {
            XYZ v = point - Center;
            double dHeight = v.DotProduct(Normal);
            double dx = v.DotProduct(m_xAxis);
            double dy = v.DotProduct(m_yAxis);
            double dAngle = Math.Atan2(dy, dx);
            while (dAngle < m_dStartAngle)
            {
                dAngle += 2 * Math.PI;
            }
            if (dAngle <= m_dEndAngle)
            {
                double dInPlane = Math.Sqrt(dx * dx + dy * dy) - Radius;
                return Math.Sqrt(dInPlane * dInPlane + dHeight * dHeight);
            }
            return Math.Min(point.DistanceTo(GetEndPoint(0)), point.DistanceTo(GetEndPoint(1)));
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> m_lstCurve;

        private CurveLoop(IList<Curve> curves)
        {
            m_lstCurve = new List<Curve>(curves);
        }

        /// <summary>
        /// Revit's CurveLoop.Create throws when the curves are not contiguous. This stub copies the
        /// list without any check.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves)
        {
            return new CurveLoop(curves);
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return m_lstCurve.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An affine transform: a point p maps to Origin + p.X·BasisX + p.Y·BasisY + p.Z·BasisZ.
    /// </summary>
    public class Transform
    {
        private Transform()
        {
            Origin = XYZ.Zero;
            BasisX = XYZ.BasisX;
            BasisY = XYZ.BasisY;
            BasisZ = XYZ.BasisZ;
        }

        /// <summary>
        /// A new identity transform on every call.
        /// </summary>
        public static Transform Identity => new Transform();

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform { Origin = vector };
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        /// <summary>
        /// The scale of the basis (its X vector's length).
        /// </summary>
        public double Scale => BasisX.GetLength();

        public XYZ OfPoint(XYZ point)
        {
            return Origin + OfVector(point);
        }

        public XYZ OfVector(XYZ vec)
        {
            return BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;
        }

        /// <summary>
        /// The transform with each basis vector scaled; the origin is kept.
        /// </summary>
        public Transform ScaleBasis(double scale)
        {
            return new Transform { Origin = Origin, BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale };
        }

        /// <summary>
        /// this × right: applies right first, then this.
        /// </summary>
        public Transform Multiply(Transform right)
        {
            return new Transform
            {
                Origin = OfPoint(right.Origin),
                BasisX = OfVector(right.BasisX),
                BasisY = OfVector(right.BasisY),
                BasisZ = OfVector(right.BasisZ)
            };
        }

        public Transform Inverse
        {
            get
            {
                XYZ a = BasisX;
                XYZ b = BasisY;
                XYZ c = BasisZ;
                double dDet = a.DotProduct(b.CrossProduct(c));
                if (dDet == 0)
                {
                    throw new InvalidOperationException("The transform is not invertible.");
                }
                // the rows of the inverse matrix
                XYZ row0 = b.CrossProduct(c) / dDet;
                XYZ row1 = c.CrossProduct(a) / dDet;
                XYZ row2 = a.CrossProduct(b) / dDet;
                Transform inverse = new Transform
                {
                    BasisX = new XYZ(row0.X, row1.X, row2.X),
                    BasisY = new XYZ(row0.Y, row1.Y, row2.Y),
                    BasisZ = new XYZ(row0.Z, row1.Z, row2.Z)
                };
                inverse.Origin = -inverse.OfVector(Origin);
                return inverse;
            }
        }
    }
}
