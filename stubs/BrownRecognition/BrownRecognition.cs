// Stand-in for the BrownRecognitionAPI / BrownRecognitionCommon shape recogniser (outside code no
// registry serves). Only the members ElnoVo calls: API.RecognizeBrownShape(BrownInputStroke) giving a
// BrownShape (ShapeType, ShapePoints). It recognises lines, circles, ellipses and polygons from the
// drawn points and returns the idealised outline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BrownRecognitionCommon
{
    public enum ShapeType
    {
        None, Line, Circle, Ellipse, Triangle, Rectangle, Square, RoundRectangle,
        Diamond, Parallelogram, Pentagon, Hexagon, Star, Table
    }
}

namespace BrownRecognitionAPI
{
    using BrownRecognitionCommon;

    /// <summary>The points of one pen gesture, as an array and as a list.</summary>
    public class BrownInputStroke
    {
        public Point[] Points { get; private set; }
        public List<Point> PointList { get; private set; }

        public BrownInputStroke(Point[] points, List<Point> pointList)
        {
            Points = points ?? new Point[0];
            PointList = pointList ?? Points.ToList();
        }
    }

    /// <summary>A recognised shape and its idealised outline.</summary>
    public class BrownShape
    {
        public ShapeType ShapeType { get; private set; }
        public Point[] ShapePoints { get; private set; }

        public BrownShape(ShapeType type, Point[] points)
        {
            ShapeType = type;
            ShapePoints = points;
        }
    }

    public static class API
    {
        /// <summary>
        /// Recognises the gesture. An open path that stays near the chord is a Line; a closed path is
        /// fitted as circle/ellipse first, then simplified to a polygon whose corner count and angles
        /// give the type. Anything else is None.
        /// </summary>
        public static BrownShape RecognizeBrownShape(BrownInputStroke input)
        {
            var pts = input.PointList.Count > 0 ? input.PointList : input.Points.ToList();
            if (pts.Count < 2)
                return new BrownShape(ShapeType.None, pts.ToArray());

            double length = 0;
            for (int i = 1; i < pts.Count; i++) length += (pts[i] - pts[i - 1]).Length;
            if (length <= 0)
                return new BrownShape(ShapeType.None, pts.ToArray());

            double minX = pts.Min(p => p.X), maxX = pts.Max(p => p.X);
            double minY = pts.Min(p => p.Y), maxY = pts.Max(p => p.Y);
            double diag = Math.Sqrt((maxX - minX) * (maxX - minX) + (maxY - minY) * (maxY - minY));
            bool closed = (pts[pts.Count - 1] - pts[0]).Length < Math.Max(diag * 0.2, 1e-9);

            if (!closed)
            {
                double chord = (pts[pts.Count - 1] - pts[0]).Length;
                double maxDev = pts.Max(p => DistanceToSegment(p, pts[0], pts[pts.Count - 1]));
                if (chord > 0 && maxDev < chord * 0.1)
                    return new BrownShape(ShapeType.Line, new[] { pts[0], pts[pts.Count - 1] });
                return new BrownShape(ShapeType.None, pts.ToArray());
            }

            double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
            double a = (maxX - minX) / 2, b = (maxY - minY) / 2;
            if (a > 0 && b > 0)
            {
                // mean absolute error of the normalised ellipse equation
                double err = pts.Average(p => Math.Abs(Math.Sqrt(Sq((p.X - cx) / a) + Sq((p.Y - cy) / b)) - 1));
                if (err < 0.06)
                {
                    bool round = Math.Abs(a - b) / Math.Max(a, b) < 0.15;
                    if (round) { a = b = (a + b) / 2; }
                    return new BrownShape(round ? ShapeType.Circle : ShapeType.Ellipse, EllipsePoints(cx, cy, a, b));
                }
            }

            var ring = pts.Take(pts.Count - 1).ToList();
            var corners = Simplify(ring, diag * 0.06);
            switch (corners.Count)
            {
                case 3:
                    return Polygon(ShapeType.Triangle, corners);
                case 4:
                    return Quadrilateral(corners, minX, maxX, minY, maxY);
                case 5:
                    return Polygon(ShapeType.Pentagon, corners);
                case 6:
                    return Polygon(ShapeType.Hexagon, corners);
                case 10:
                    return Polygon(ShapeType.Star, corners);
                default:
                    return new BrownShape(ShapeType.None, pts.ToArray());
            }
        }

        static BrownShape Quadrilateral(List<Point> c, double minX, double maxX, double minY, double maxY)
        {
            double w = maxX - minX, h = maxY - minY;
            bool right = Enumerable.Range(0, 4).All(i =>
            {
                Vector u = c[(i + 1) % 4] - c[i], v = c[(i + 3) % 4] - c[i];
                return Math.Abs(Vector.AngleBetween(u, v)) > 75 && Math.Abs(Vector.AngleBetween(u, v)) < 105;
            });
            if (right)
            {
                bool square = Math.Abs(w - h) / Math.Max(w, h) < 0.15;
                var box = new[] { new Point(minX, minY), new Point(maxX, minY), new Point(maxX, maxY), new Point(minX, maxY), new Point(minX, minY) };
                return new BrownShape(square ? ShapeType.Square : ShapeType.Rectangle, box);
            }
            // corners near the middles of the bounding box sides make a diamond
            double tol = Math.Max(w, h) * 0.15;
            var mids = new[] { new Point((minX + maxX) / 2, minY), new Point(maxX, (minY + maxY) / 2), new Point((minX + maxX) / 2, maxY), new Point(minX, (minY + maxY) / 2) };
            if (mids.All(m => c.Any(p => (p - m).Length < tol)))
                return new BrownShape(ShapeType.Diamond, mids.Concat(new[] { mids[0] }).ToArray());
            return Polygon(ShapeType.Parallelogram, c);
        }

        static BrownShape Polygon(ShapeType type, List<Point> corners)
        {
            return new BrownShape(type, corners.Concat(new[] { corners[0] }).ToArray());
        }

        static Point[] EllipsePoints(double cx, double cy, double a, double b)
        {
            const int n = 36;
            var result = new Point[n + 1];
            for (int i = 0; i <= n; i++)
            {
                double t = 2 * Math.PI * i / n;
                result[i] = new Point(cx + a * Math.Cos(t), cy + b * Math.Sin(t));
            }
            return result;
        }

        /// <summary>Corners of a closed ring: Douglas-Peucker from the point farthest from the first.</summary>
        static List<Point> Simplify(List<Point> ring, double epsilon)
        {
            int far = 0;
            for (int i = 1; i < ring.Count; i++)
                if ((ring[i] - ring[0]).Length > (ring[far] - ring[0]).Length) far = i;
            var first = DouglasPeucker(ring.GetRange(0, far + 1), epsilon);
            var second = DouglasPeucker(ring.GetRange(far, ring.Count - far).Concat(new[] { ring[0] }).ToList(), epsilon);
            var corners = first.Take(first.Count - 1).Concat(second.Take(second.Count - 1)).ToList();
            // drop corners whose turn is nearly straight
            bool changed = true;
            while (changed && corners.Count > 3)
            {
                changed = false;
                for (int i = 0; i < corners.Count; i++)
                {
                    Point prev = corners[(i + corners.Count - 1) % corners.Count], next = corners[(i + 1) % corners.Count];
                    if (DistanceToSegment(corners[i], prev, next) < epsilon)
                    {
                        corners.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
            }
            return corners;
        }

        static List<Point> DouglasPeucker(List<Point> pts, double epsilon)
        {
            if (pts.Count < 3) return new List<Point>(pts);
            int index = 0;
            double max = 0;
            for (int i = 1; i < pts.Count - 1; i++)
            {
                double d = DistanceToSegment(pts[i], pts[0], pts[pts.Count - 1]);
                if (d > max) { max = d; index = i; }
            }
            if (max <= epsilon) return new List<Point> { pts[0], pts[pts.Count - 1] };
            var left = DouglasPeucker(pts.GetRange(0, index + 1), epsilon);
            var right = DouglasPeucker(pts.GetRange(index, pts.Count - index), epsilon);
            return left.Take(left.Count - 1).Concat(right).ToList();
        }

        static double DistanceToSegment(Point p, Point a, Point b)
        {
            Vector ab = b - a;
            double len2 = ab.LengthSquared;
            if (len2 == 0) return (p - a).Length;
            double t = Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / len2));
            return (p - (a + t * ab)).Length;
        }

        static double Sq(double v) { return v * v; }
    }
}
