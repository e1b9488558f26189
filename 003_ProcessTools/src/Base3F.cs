/*
 * Holds three 3D vectors U, V and W as a basis or 3x3 matrix, and builds rotations from them. X, Y
 * and Z gather the matching components of the three vectors, giving the transposed view that
 * Inverse returns and the product operator reads. The rotation factories turn an axis and angle,
 * or a chord between two points, into the images of the unit axes.
 */
using System;
using System.Diagnostics;

namespace ProcessTools {
   [DebuggerDisplay("{U.X}, {U.Y}, {U.Z}, {V.X}, {V.Y}, {V.Z}, {W.X}, {W.Y}, {W.Z}")] 
   public class Base3F {
      public Point3F U, V, W;
      public Point3F X => new Point3F(U.X, V.X, W.X);
      public Point3F Y => new Point3F(U.Y, V.Y, W.Y);
      public Point3F Z => new Point3F(U.Z, V.Z, W.Z);
      //
      public Base3F() {U = new Point3F(1, 0, 0);V = new Point3F(0, 1, 0);W = new Point3F(0, 0, 1);}
      public Base3F(Base3F src) : this(new Point3F(src.U), new Point3F(src.V), new Point3F(src.W)) {}
      public Base3F(Point3F u, Point3F v, Point3F w) {U = new Point3F(u);V = new Point3F(v);W = new Point3F(w);}
      //
      public Base3F RotatedX(Angle a) {return new Base3F(U.RotatedX(a), V.RotatedX(a), W.RotatedX(a));}
      public Base3F RotatedY(Angle a) {return new Base3F(U.RotatedY(a), V.RotatedY(a), W.RotatedY(a));}
      public Base3F RotatedZ(Angle a) {return new Base3F(U.RotatedZ(a), V.RotatedZ(a), W.RotatedZ(a));}
      public static Base3F FromPointToPoint(Point3F P0, Point3F P1){
		  // This converts a chord to an angle: points at radius r separated by chord c are
		  // 2·asin(c/2r) apart. For example, (1,0,0) to (0,1,0) gives c = √2, asin(0.707) = π/4,
		  // and an angle of π/2. A ratio above 1 gives NaN.
		  double    angle  = 2*System.Math.Asin((P1 - P0).M / (2 * P0.M));
         return  AxeAngleRotation(P0 ^ P1, Math.Abs(angle));}
      //
      public static Base3F TraceRotation(F2.Point m0, F2.Point m1, float r){
         // Lifts both 2D points with radius r before doing the same chord computation.
         Point3F p0   = Point3F.FromXYM(m0.X, m0.Y, r);
         Point3F p1   = Point3F.FromXYM(m1.X, m1.Y, r);
         double   angle  = 2*Math.Asin((p1-p0).M/(2*r));
         return  Base3F.AxeAngleRotation(p0^p1, Math.Abs(angle));
      }
      public static Base3F AxeAngleRotation(Point3F axe, double angle){
         double     a=angle;
         // The result's U, V and W are the x, y and z unit axes rotated by angle about axe.U.
         Point3F u = Point3F.RotatedAxeAngle(new Point3F(1, 0, 0), axe.U, a); 
         Point3F v = Point3F.RotatedAxeAngle(new Point3F(0, 1, 0), axe.U, a); 
         Point3F w = Point3F.RotatedAxeAngle(new Point3F(0, 0, 1), axe.U, a);
         return new Base3F(u, v, w);
      }
      //
      public static Base3F operator *(Base3F m, float k) { return new Base3F(m.U * k, m.V * k, m.W * k); }
      public static Base3F operator *(Base3F m, double k) {return m * (float)k;}
      public static Base3F operator /(Base3F m, float k) { return new Base3F(m.U / k, m.V / k, m.W / k); }
      public static Base3F operator /(Base3F m, double k) {return m / (float)k;}
      //
      public static Base3F operator *(Base3F m1, Base3F m2) {
         // Each result vector combines m1's X, Y and Z with one of m2's vectors through Point3F's
         // * operator, so m2.U yields the result's U.
         Point3F c0 = new Point3F(m1.X * m2.U, m1.Y * m2.U, m1.Z * m2.U);
         Point3F c1 = new Point3F(m1.X * m2.V, m1.Y * m2.V, m1.Z * m2.V);
         Point3F c2 = new Point3F(m1.X * m2.W, m1.Y * m2.W, m1.Z * m2.W);
         return new Base3F(c0, c1, c2); }

      public static Base3F FromColumns(Point3F u, Point3F v, Point3F w) {
         return new Base3F(
             new Point3F(u.X, u.Y, u.Z), 
             new Point3F(v.X, v.Y, v.Z), 
             new Point3F(w.X, w.Y, w.Z));}
      //
      public Base3F Inverse => new Base3F(X, Y, Z);
      public override bool Equals(object obj) {
         if(!(obj is Base3F m)) return false;
         return m.U == U && m.V == V && m.W == W;
      }

      /// <summary>
      /// Summing the hashes ignores order, so swapping U and V hashes alike, though Equals still
      /// tells the two apart.
      /// </summary>
      public override int GetHashCode() { return U.GetHashCode() + V.GetHashCode() + W.GetHashCode(); }
   }
}
