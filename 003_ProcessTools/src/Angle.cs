/*
 * Represents a planar direction as an (x, y) pair that need not have unit length, and does angle
 * arithmetic by treating pairs as complex numbers. Magnitude, sine, cosine, tangent, radians and
 * degrees are computed on first read and cached in nullable fields. The caches stay valid because
 * x and y are assigned only inside the factory methods, and each of those returns a new instance.
 * Static helpers do the same arithmetic on PointF pairs, while Between and the half-plane
 * predicates classify a direction by the signs of coordinates and cross products.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace ProcessTools {
   [DebuggerDisplay("{Deg}")]
   public class Angle {
      /// <summary>
      /// Raw coordinates: scaling both keeps the direction but changes M, and == compares them
      /// exactly.
      /// </summary>
      private      float          x, y      ;
      /// <summary>
      /// These are lazy caches, where null means the value is not yet computed.
      /// </summary>
      private      float?         m2, m     ;
      private      float?         sin, cos  ,  tan;
      /// <summary>
      /// PI is the -x direction, so Rad is π and Deg is 180.
      /// </summary>
      public static readonly Angle PI   = Angle.FromXY(-1   ,  0);
      /// <summary>
      /// PI2 points along +y, giving Rad π/2 and Deg 90.
      /// </summary>
      public static readonly Angle PI2  = Angle.FromXY( 0   ,  1);
      /// <summary>
      /// Built from magnitude 1 and x 0.5, giving y = sqrt(0.75), so this is a 60 degree angle.
      /// </summary>
      public static readonly Angle PI3  = Angle.FromMX( 1   ,0.5f);
      /// <summary>
      /// (1, 1) gives Deg 45, and its magnitude is √2, not 1.
      /// </summary>
      public static readonly Angle PI4  = Angle.FromXY( 1   ,  1);
      private      float?         rad  ;
      private      float?         deg  ; 
      //
      public static PointF From3P(PointF p0, PointF p1, PointF p2) {
        // Returns the angle at vertex p1 between the rays toward p0 and p2, as the pair (dot,
        // cross) of the two direction vectors from p1.
        PointF  v0 = Vector.Unit(p0.Sub(p1));
        PointF  v1 = Vector.Unit(p2.Sub(p1));
        return new PointF(v0.DotProd(v1), v0.CrossProd(v1));
      }
      /// <summary>
      /// Numbers the quadrants 0-3 counterclockwise, and each axis goes to the quadrant it opens:
      /// +x, +y and (0, 0) go to 0, -x to 1 and -y to 3. For example, (-1, 0) gives 1.
      /// </summary>
      public static int Quad(PointF angle){
         if(angle.Y >= 0) {
            if(angle.X >= 0) {
               return 0;
            } else {
               return 1;
            }
         } else {
            if(angle.X < 0) {
               return 2;
            } else {
               return 3;
            }
         }
      }
      /// <summary>
      /// This is a complex product, so angles add and magnitudes multiply. For example, (0,1) with
      /// (0,1) gives (-1,0), since 90° + 90° = 180°.
      /// </summary>
      public static PointF Sum(PointF angle0, PointF angle1){
         float y   = angle0.Y*angle1.X + angle0.X*angle1.Y;
         float x   = angle0.X*angle1.X - angle0.Y*angle1.Y;
         return new PointF(x, y);
      }
      /// <summary>
      /// Multiplies angle0 by the conjugate of angle1, so the result is angle0 minus angle1. For
      /// example, (0,1) and (1,0) give (0,1).
      /// </summary>
      public static PointF Dif(PointF angle0, PointF angle1){
         float y   = angle0.Y*angle1.X - angle0.X*angle1.Y;
         float x   = angle0.X*angle1.X + angle0.Y*angle1.Y;
         return new PointF(x, y);
      }
      /// <summary>
      /// Tells whether angle1's Rad is at least angle0's. A later quadrant returns true and an
      /// earlier one false. Within one quadrant Y decides, since for equal lengths Y rises with the
      /// angle in quadrants 0 and 3 and falls in 1 and 2; ties return true.
      /// </summary>
      public static bool Increasing(PointF angle0, PointF angle1){
         int q0 = Quad(angle0);
         switch(q0) {
         case 0:
            if(Quad(angle1) != 0) return true;
            return angle1.Y >= angle0.Y;
         case 1: 
            switch(Quad(angle1)) {
            case 0:                return false;
            case 1:                return angle1.Y <= angle0.Y;
            default:               return true;
            }
         case 2: 
            switch(Quad(angle1)) {
            case 2:                return angle1.Y <= angle0.Y;
            case 3:                return true;
            default:               return false;
            }
         default:    //Case 3
            int q1 = Quad(angle1);
            if(q1 == 3) {
               if(angle1.Y >= angle0.Y) return true;
            }
            return false;
         }
      }       
      //
      private float M2 {get{if(m2   == null) m2 = x*x + y * y;    return (float)m2;}}
      /// <summary>
      /// FromMX and FromMY preset m and m2, so M there is the m they were given.
      /// </summary>
      private float  M {get{if(m    == null) m  = (float)Math.Sqrt(M2);  return (float) m;}}
      /// <summary>
      /// Sin and Cos divide by M, so they are unit-circle values at any length; the zero vector
      /// gives NaN.
      /// </summary>
      public  float Sin{get{if(sin  == null) sin = y/M;     return (float)sin;}}
      public  float Cos{get{if(cos  == null) cos = x/M;     return (float)cos;}}
      /// <summary>
      /// Tan gives ±infinity or NaN when x is 0.
      /// </summary>
      public  float Tan{get{if(tan  == null) tan = y/x;     return (float)tan;}}
      /// <summary>
      /// Atan2 returns values in (-π, π], and negatives are shifted up by 2π. For example, (0, -1)
      /// gives -π/2 + 2π = 3π/2, so Deg is 270.
      /// </summary>
      public  float Rad{get{if(rad  == null){rad = (float)Math.Atan2(y, x); if(rad < 0) rad = rad + (float)(2*Math.PI);}
                            return (float)rad;}}
      public  float Deg{get{if(deg  == null) deg = Rad*180/(float)Math.PI;    return (float)deg;}}
      /// <summary>
      /// LTPi holds for the upper half-plane plus the +x ray, LTEPi for y &gt;= 0, and GTEPi for
      /// the lower half-plane plus the -x ray. The zero vector passes only LTEPi.
      /// </summary>
      public  bool LTPi   => y > 0 || (y == 0 && x >  0);
      public  bool LTEPi  => y >= 0;
      public  bool GTPi   => y <  0;
      public  bool GTEPi  =>(y <  0 || (y == 0 && x <  0));
      public  bool EPi    =>(y == 0 && x <  0);
      public  bool EZero  =>(y == 0 && x >  0);
      //
      public static  Angle   FromRad(double val){
         // Yields a unit vector, so M is 1 up to rounding.
         return new Angle{x = (float)Math.Cos(val), y = (float)Math.Sin(val)};}
      public static  Angle   FromDeg(double val){
         return FromRad(val*Math.PI/180);}
      public static  Angle   FromXY (float x, float y){
         return new Angle() {x = x, y = y};}
      /// <summary>
      /// y is the nonnegative root of m² - x², which puts the result in the upper half-plane; |x|
      /// &gt; m makes y NaN.
      /// </summary>
      public static Angle FromMX (float m, float x){
         Angle  angle  = new Angle();
         angle.m      = m;
         angle.x      = x;
         angle.m2     = m * m;
         angle.y      = (float)Math.Sqrt(angle.M2 - angle.x * angle.x);
         return angle; }
      /// <summary>
      /// Here x is the nonnegative root instead, which places the result on or right of the y axis.
      /// </summary>
      public static Angle FromMY (float m, float y){
         Angle angle = new Angle();
         angle.m      = m;
         angle.y      = y;
         angle.m2     = m * m;
         angle.x      = (float)Math.Sqrt(angle.M2 - angle.y * angle.y);
         return angle; }                      //      Constructors

                                              //      Operadors
      public static Angle operator -(Angle a) { return Angle.FromXY(a.x, -a.y); }
      /// <summary>
      /// This is the same complex product as Sum. Binary - matches Dif, and unary - negates the
      /// angle by mirroring it across the x axis.
      /// </summary>
      public static Angle operator +(Angle a1, Angle a2){
         float     ax   = a1.x*a2.x - a1.y*a2.y;
         float     ay   = a1.x*a2.y + a1.y*a2.x;  return Angle.FromXY(ax, ay); }
      public static Angle operator -(Angle a1, Angle a2){     
         float    ax = a1.x*a2.x + a1.y*a2.y;
         float    ay = -a1.x*a2.y + a1.y*a2.x; return Angle.FromXY(ax, ay); }
      /// <summary>
      /// A positive k changes only the length; a negative k turns the direction by π, and k = 0
      /// gives the zero vector.
      /// </summary>
      public static Angle operator *(Angle a, float k){           
                                                     return Angle.FromXY(k*a.x, k*a.y); }
      public static Angle operator *(float k, Angle a){           
                                                      return Angle.FromXY(k*a.x, k*a.y); }
      /// <summary>
      /// Because coordinates are compared exactly, (1,1) and (2,2) point the same way yet are
      /// unequal. Two nulls are equal.
      /// </summary>
      public static bool operator == (Angle a1, Angle a2)      { return ReferenceEquals(a1, a2) || (!ReferenceEquals(a1, null) && !ReferenceEquals(a2, null) && a1.x == a2.x && a1.y == a2.y); }
      public static bool operator != (Angle a1, Angle a2)      { return !(a1 == a2); }
      public override bool Equals(object obj)                  { return obj is Angle && this == (Angle)obj; }
      public override string ToString()                        { return String.Format("{0} rad", Rad); }
      /// <summary>
      /// Hashes the coordinates compared by ==, so equal angles hash alike.
      /// </summary>
      public override int GetHashCode()                        { return (x == 0 ? 0f : x).GetHashCode() * 31 + (y == 0 ? 0f : y).GetHashCode(); }
      //
      public PointF UnitVector(){return new PointF(Cos, Sin);}
      /// <summary>
      /// Converting from float and back normalizes the value, so -1 becomes 2π - 1 ≈ 5.283.
      /// </summary>
      public static implicit operator Angle (float rad)        { return FromRad(rad);}
      public static implicit operator float(Angle a)           { return (float) a.Rad;}
      //
      public bool Between(Angle begin, Angle end) {
         float crossBE;
         // crossBE is the cross product of begin and end, and it is positive when end lies less
         // than π counterclockwise from begin.
         crossBE = begin.x * end.y - begin.y * end.x;
         // For a narrow sector, this must be at or counterclockwise of begin and strictly
         // clockwise of end. For example, begin (1,0), end (0,1) and this (1,1) give 1 >= 0 and 1
         // > 0, so the result is true.
         if(crossBE > 0) return (begin.x * y >= begin.y * x && x * end.y > y * end.x);
         // For a sector wider than π, the test accepts directions clockwise of end or
         // at/counterclockwise of begin.
         if(crossBE < 0) return (end.x * y < end.y * x || x * begin.y <= y * begin.x);
         // When begin and end are collinear, a direction off their line passes if end is
         // counterclockwise of it. On the line, only directions pointing like begin pass.
         float crossBA = x * end.y - y * end.x;
         if(crossBA != 0) return crossBA > 0;
         return x * begin.x + y * begin.y > 0;
      }    
   }             
}
