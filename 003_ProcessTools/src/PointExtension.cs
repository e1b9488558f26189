using System;
using System.Drawing;

namespace ProcessTools {
   /// <summary>
   /// Vector arithmetic on points: Point keeps integer results, PointF float ones.
   /// </summary>
   public static class PointExtension {
      public static Point  Sub(this Point a, Point b)        {return new Point(a.X - b.X, a.Y - b.Y);}
      public static Point  Sum(this Point a, Point b)        {return new Point(a.X + b.X, a.Y + b.Y);}
      public static Point  Sum(this Point a, int x, int y)   {return new Point(a.X + x, a.Y + y);}
      public static Point  Mult(this Point a, int k)         {return new Point(a.X * k, a.Y * k);}
      public static PointF Mult(this Point a, float k)       {return new PointF(a.X * k, a.Y * k);}
      public static Point  Div(this Point a, int k)          {return new Point(a.X / k, a.Y / k);}
      public static PointF Div(this Point a, float k)        {return new PointF(a.X / k, a.Y / k);}
      /// <summary>
      /// Divides rounding to the nearest integer, halves away from zero.
      /// </summary>
      public static Point  RoundDiv(this Point a, int k)     {return new Point(RoundDiv(a.X, k), RoundDiv(a.Y, k));}
      private static int   RoundDiv(int n, int k)            {return (int)Math.Round((double)n / k, MidpointRounding.AwayFromZero);}
      public static int    DotProd(this Point a, Point b)    {return a.X * b.X + a.Y * b.Y;}
      public static int    CrossProd(this Point a, Point b)  {return a.X * b.Y - a.Y * b.X;}
      public static int    Dist(this Point a, Point b)       {return a.Sub(b).Module();}
      public static int    DistSqr(this Point a, Point b)    {return a.Sub(b).ModuleSqr();}
      public static int    Module(this Point a)              {return (int)Math.Sqrt(a.ModuleSqr());}
      public static int    ModuleSqr(this Point a)           {return a.X * a.X + a.Y * a.Y;}
      /// <summary>
      /// The inverse of new Point(int): X in the low 16 bits, Y in the high 16 bits.
      /// </summary>
      public static int    ToInt(this Point a)               {return (a.Y << 16) | (a.X & 0xFFFF);}
      /// <summary>
      /// Squared distance from the point to the line through p0 and p1; a point p0 == p1 gives
      /// the squared distance to it.
      /// </summary>
      public static int    ToLineDistSqr(this Point a, Point p0, Point p1) {
         Point v = p1.Sub(p0);
         long  len = v.ModuleSqr();
         if (len == 0) return a.DistSqr(p0);
         long  cross = v.CrossProd(a.Sub(p0));
         return (int)(cross * cross / len);}
      //
      public static PointF Sub(this PointF a, PointF b)      {return new PointF(a.X - b.X, a.Y - b.Y);}
      public static PointF Sub(this PointF a, float x, float y) {return new PointF(a.X - x, a.Y - y);}
      public static PointF Sum(this PointF a, PointF b)      {return new PointF(a.X + b.X, a.Y + b.Y);}
      public static PointF Mult(this PointF a, float k)      {return new PointF(a.X * k, a.Y * k);}
      public static PointF Div(this PointF a, float k)       {return new PointF(a.X / k, a.Y / k);}
      public static float  DotProd(this PointF a, PointF b)  {return a.X * b.X + a.Y * b.Y;}
      public static float  CrossProd(this PointF a, PointF b) {return a.X * b.Y - a.Y * b.X;}
      public static float  Dist(this PointF a, PointF b)     {return a.Sub(b).Module();}
      public static float  DistSqr(this PointF a, PointF b)  {return a.Sub(b).ModuleSqr();}
      public static float  Module(this PointF a)             {return (float)Math.Sqrt(a.ModuleSqr());}
      public static float  ModuleSqr(this PointF a)          {return a.X * a.X + a.Y * a.Y;}
      /// <summary>
      /// The vector turned a quarter counter-clockwise.
      /// </summary>
      public static PointF Ortogonal(this PointF a)          {return new PointF(-a.Y, a.X);}
   }
}
