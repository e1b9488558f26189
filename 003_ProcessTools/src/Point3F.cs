using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace ProcessTools {
   public delegate void ObjectHandler(object data);

   [DebuggerDisplay("{X}, {Y}, {Z}")]
   public class Point3F {
      public float X, Y, Z;
      //
      public Point3F(float x, float y, float z) {X = x;Y = y;Z = z;}
      public Point3F(double x, double y, double z) : this((float)x, (float)y, (float)z) {}
      public Point3F(Point3F src) : this(src.X, src.Y, src.Z) {}
      /// <summary>
      /// rgb8 packs 8 bits a channel as 0xRRGGBB; the point is (R, G, B).
      /// </summary>
      public static Point3F FromRgb8(int rgb8) {return new Point3F((rgb8 >> 16) & 0xFF, (rgb8 >> 8) & 0xFF, rgb8 & 0xFF);}
      /// <summary>
      /// The point of the sphere of radius m seen at (x, y); outside the disk it stays on Z = 0.
      /// </summary>
      public static Point3F FromXYM(float x, float y, float m) {
         float z2 = m * m - x * x - y * y;
         return new Point3F(x, y, z2 > 0 ? (float)Math.Sqrt(z2) : 0f);}
      //
      public float   M  => (float)Math.Sqrt(X * X + Y * Y + Z * Z);
      public Point3F U  => this / M;
      public PointF  XY => new PointF(X, Y);
      public float   Xu => X / (float)Math.Sqrt(X * X + Y * Y);
      public float   Yu => Y / (float)Math.Sqrt(X * X + Y * Y);
      //
      public Point3F RotatedX(Angle a) {return new Point3F(X, Y * a.Cos - Z * a.Sin, Y * a.Sin + Z * a.Cos);}
      public Point3F RotatedY(Angle a) {return new Point3F(X * a.Cos + Z * a.Sin, Y, Z * a.Cos - X * a.Sin);}
      public Point3F RotatedZ(Angle a) {return new Point3F(X * a.Cos - Y * a.Sin, X * a.Sin + Y * a.Cos, Z);}
      /// <summary>
      /// Rodrigues' rotation of p around the unit axis u by angle radians.
      /// </summary>
      public static Point3F RotatedAxeAngle(Point3F p, Point3F u, double angle) {
         float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
         return p * cos + (u ^ p) * sin + u * ((u * p) * (1 - cos));}
      //
      public static Point3F operator +(Point3F a, Point3F b) {return new Point3F(a.X + b.X, a.Y + b.Y, a.Z + b.Z);}
      public static Point3F operator -(Point3F a, Point3F b) {return new Point3F(a.X - b.X, a.Y - b.Y, a.Z - b.Z);}
      public static float   operator *(Point3F a, Point3F b) {return a.X * b.X + a.Y * b.Y + a.Z * b.Z;}
      public static Point3F operator ^(Point3F a, Point3F b) {
         return new Point3F(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);}
      public static Point3F operator *(Point3F a, float k) {return new Point3F(a.X * k, a.Y * k, a.Z * k);}
      public static Point3F operator /(Point3F a, float k) {return new Point3F(a.X / k, a.Y / k, a.Z / k);}
      /// <summary>
      /// The base's rows (X, Y, Z) dotted with p: the point in the base's coordinates.
      /// </summary>
      public static Point3F operator *(Base3F m, Point3F p) {return new Point3F(m.X * p, m.Y * p, m.Z * p);}
      //
      public class ZComp : IComparer<Point3F> {
         public int Compare(Point3F a, Point3F b) {return a.Z.CompareTo(b.Z);}
      }
   }

   public class Point2F {
      public float X, Y;
      public Point2F(float x, float y) {X = x;Y = y;}
      public float Xu => X / (float)Math.Sqrt(X * X + Y * Y);
      public float Yu => Y / (float)Math.Sqrt(X * X + Y * Y);
      public static explicit operator Point2F(PointF p) {return new Point2F(p.X, p.Y);}
   }

   public static class F2 {
      public class Point : Point2F {
         public Point(float x, float y) : base(x, y) {}
      }
   }

   public static class Vector {
      public static PointF Unit(PointF v) {return UnitVector(v.X, v.Y);}
      public static PointF UnitVector(float x, float y) {
         float m = (float)Math.Sqrt(x * x + y * y);
         return new PointF(x / m, y / m);}
   }

   public static class Indexing {
      /// <summary>
      /// Positions start..start+count-1 of list whose item is valid, ordered so that an item for
      /// which precedes(item, other) holds comes before other; the sort is stable.
      /// </summary>
      public static int[] SortedIndexArray(Func<object, bool> valid, Func<object, object, bool> precedes,
                                           IList<int> list, int start, int count) {
         IEnumerable<int> pos = Enumerable.Range(start, count).Where(i => valid(list[i]));
         // OrderBy is stable, so items neither of which precedes the other keep their order.
         return pos.OrderBy(i => list[i], Comparer<int>.Create((a, b) =>
            precedes(a, b) ? -1 : precedes(b, a) ? 1 : 0)).ToArray();
      }
      /// <summary>
      /// Indexes of values in ascending order of value; ties keep their order.
      /// </summary>
      public static int[] SortedUpIndex(int[] values) {
         return SortedIndexArray(v => true, (a, b) => (int)a < (int)b, values, 0, values.Length);
      }
   }
}
