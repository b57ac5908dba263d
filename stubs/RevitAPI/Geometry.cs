// The Revit stand-in (see ../shared/revit-stand-in.md): points, planes, curves and transforms.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double k) => new XYZ(a.X * k, a.Y * k, a.Z * k);
        public double DotProduct(XYZ b) => X * b.X + Y * b.Y + Z * b.Z;
        public XYZ CrossProduct(XYZ b) => new XYZ(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => this * (1 / GetLength());
        public bool IsAlmostEqualTo(XYZ b) => (this - b).GetLength() < 1e-9;
        public override string ToString() => "(" + X + ", " + Y + ", " + Z + ")";
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    public class Plane
    {
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
        public XYZ Normal => XVec.CrossProduct(YVec);

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) =>
            new Plane { Origin = origin, XVec = basisX, YVec = basisY };
    }

    public class Reference
    {
        internal Reference(XYZ point)
        {
            GlobalPoint = point;
        }

        public XYZ GlobalPoint { get; }
    }

    public class Edge
    {
        readonly XYZ[] ends;

        public Edge(XYZ start, XYZ end)
        {
            ends = new[] { start, end };
        }

        public Reference GetEndPointReference(int index) => new Reference(ends[index]);
    }

    public class GeometryElement { }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract Curve CreateTransformed(Transform transform);
        public Reference GetEndPointReference(int index) => new Reference(GetEndPoint(index));
    }

    public class Line : Curve
    {
        readonly XYZ[] ends;
        readonly bool bound;

        Line(XYZ start, XYZ end, bool bound)
        {
            ends = new[] { start, end };
            this.bound = bound;
        }

        public static Line CreateBound(XYZ start, XYZ end)
        {
            if (start.IsAlmostEqualTo(end))
                throw new ArgumentException("The end points of a line coincide.");
            return new Line(start, end, true);
        }

        /// <summary>Kept as its origin and a second point one direction away.</summary>
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin + direction, false);

        public override XYZ GetEndPoint(int index)
        {
            if (!bound)
                throw new InvalidOperationException("An unbound line has no end points.");
            return ends[index];
        }

        public override Curve CreateTransformed(Transform transform) =>
            new Line(transform.OfPoint(ends[0]), transform.OfPoint(ends[1]), bound);
    }

    public class Arc : Curve
    {
        readonly XYZ xAxis, yAxis;
        readonly double start, end;

        Arc(XYZ center, double radius, double start, double end, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            this.start = start;
            this.end = end;
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }

        public XYZ Center { get; }
        public double Radius { get; }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (endAngle <= startAngle || radius <= 0)
                throw new ArgumentException("An arc needs a positive radius and an end angle past its start angle.");
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ u = end1 - end0, v = pointOnArc - end0, w = u.CrossProduct(v);
            if (w.GetLength() < 1e-9)
                throw new ArgumentException("The three points of an arc are in one line.");
            XYZ center = end0 + (v.CrossProduct(w) * u.DotProduct(u) + w.CrossProduct(u) * v.DotProduct(v)) * (1 / (2 * w.DotProduct(w)));
            XYZ x = (end0 - center).Normalize(), normal = w.Normalize();
            // Turn about the normal that meets pointOnArc before end1.
            if (Angle(pointOnArc - center, x, normal) > Angle(end1 - center, x, normal))
                normal = normal * -1;
            return Create(center, (end0 - center).GetLength(), 0, Angle(end1 - center, x, normal), x, normal.CrossProduct(x));
        }

        static double Angle(XYZ v, XYZ x, XYZ normal)
        {
            double a = Math.Atan2(normal.CrossProduct(x).DotProduct(v), x.DotProduct(v));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public override XYZ GetEndPoint(int index)
        {
            double a = new[] { start, end }[index];
            return Center + (xAxis * Math.Cos(a) + yAxis * Math.Sin(a)) * Radius;
        }

        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(Center), Radius, start, end, transform.OfVector(xAxis), transform.OfVector(yAxis));
    }

    public class Transform
    {
        static readonly XYZ[] axes = { new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1) };
        readonly XYZ origin;
        readonly XYZ[] basis;

        Transform(XYZ origin, XYZ[] basis)
        {
            this.origin = origin;
            this.basis = basis;
        }

        public XYZ OfPoint(XYZ point) => origin + OfVector(point);
        internal XYZ OfVector(XYZ v) => basis[0] * v.X + basis[1] * v.Y + basis[2] * v.Z;

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, axes);

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, new XYZ(0, 0, 0));

        /// <summary>Turns by the right-hand rule about the axis through the point.</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> turn = v => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Transform(point - turn(point), Array.ConvertAll(axes, a => turn(a)));
        }
    }
}
