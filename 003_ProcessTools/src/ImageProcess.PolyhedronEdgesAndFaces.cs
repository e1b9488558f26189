/*
 * Models a convex polyhedron over integer 8-bit-per-channel colour coordinates, with the edge,
 * face and vertex queries and updates used to grow and test it. Packed colour ints are unpacked
 * with CoefToXYZ and repacked with XYZToCoef. Each edge links two vertices and up to two faces,
 * and each face keeps an ordered loop of edges whose direction it reads through Begin and End.
 * Removal cascades: Face.Destroy unlinks its edges, an edge left with no face discards itself from
 * both vertices, and a vertex left with no edge removes itself from the parent. Vector10 is a
 * separate signed three-component integer vector that packs into 32 bits with a scale shift.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace ProcessTools {
  public partial class ImageProcess {
    public partial class Polyhedron {
      public partial class Edge {
        /// <summary>
        /// Where a point's projection on the edge direction falls: before the start point, past the
        /// bound m2, or in between.
        /// </summary>
        public enum LongPosition {
          Back,
          Side,
          Front
        };
        /// <summary>
        /// Projects the offset from Vertex0 onto the edge vector (mx,my,mz) to pick longPos, and
        /// checks that the cross product of offset and edge vector is zero for lined. Example: with
        /// Vertex0 at (0,0,0) and m=(2,0,0), point (1,0,0) gives pj=2, which is Side when m2 is at
        /// least 2, and every cross term is zero, so lined is true.
        /// </summary>
        public void GetPointPosition (int point, out LongPosition longPos, out bool lined) {
          int x, y, z;
          CoefToXYZ (point, out x, out y, out z);
          int dx = x - Vertex0.X;
          int dy = y - Vertex0.Y;
          int dz = z - Vertex0.Z;
          int pj = dx * mx + dy * my + dz * mz;
          if (pj < 0)
            longPos = LongPosition.Back;
          else if (pj > m2)
            longPos = LongPosition.Front;
          else
            longPos = LongPosition.Side;
          // All three cross-product components must vanish, so lined is true only for points
          // exactly on the edge's line; integer arithmetic makes this test exact.
          lined = ((dx * my == dy * mx) && (dy * mz == dz * my) && (dz * mx == dx * mz));
        }

        /// <summary>
        /// Same test in floats, where lined needs the products to match exactly, so points off the
        /// line by rounding error give false.
        /// </summary>
        public void GetPointPosition (Point3F point, out LongPosition longPos, out bool lined) {
          float dx = point.X - Vertex0.X;
          float dy = point.Y - Vertex0.Y;
          float dz = point.Z - Vertex0.Z;
          float pj = dx * mx + dy * my + dz * mz;
          if (pj < 0f)
            longPos = LongPosition.Back;
          else if (pj > m2)
            longPos = LongPosition.Front;
          else
            longPos = LongPosition.Side;
          lined = ((dx * my == dy * mx) && (dy * mz == dz * my) && (dz * mx == dx * mz));
        }

        /// <summary>
        /// True only for points on the edge's line whose projection lies between 0 and m2
        /// inclusive, so both bounds count as on the edge.
        /// </summary>
        public bool Contains (Vertex v) {
          GetPointPosition (v.pointRgb8, out LongPosition longPos, out bool lined);
          return lined && longPos == LongPosition.Side;
        }

        public bool Contains (Point3F p) {
          GetPointPosition (p, out LongPosition longPos, out bool lined);
          return lined && longPos == LongPosition.Side;
        }
        /// <summary>
        /// Takes the cross product of the edge vector with the offset from (x0,y0,z0) and dots it
        /// with RightFace's normal; only a strictly positive result counts, so points on the edge
        /// line give false. Throws if RightFace is null.
        /// </summary>
        public bool IsRightSide (Vertex v) {
          if (RightFace == null) {
            throw testEx;
          }
          int dx1 = my * (v.Z - z0) - mz * (v.Y - y0);
          int dy1 = mz * (v.X - x0) - mx * (v.Z - z0);
          int dz1 = mx * (v.Y - y0) - my * (v.X - x0);
          return RightFace.nx * dx1 + RightFace.ny * dy1 + RightFace.nz * dz1 > 0;
        }

        /// <summary>
        /// Same side test from a packed point, but a zero result, meaning the point lies on the
        /// edge's line, returns inclusive.
        /// </summary>
        public bool IsRightSide (int point, bool inclusive) {
          int x, y, z;
          CoefToXYZ (point, out x, out y, out z);
          if (RightFace == null) {
            throw testEx;
          }
          int dx1 = my * (z - z0) - mz * (y - y0);
          int dy1 = mz * (x - x0) - mx * (z - z0);
          int dz1 = mx * (y - y0) - my * (x - x0);
          int scalar = RightFace.nx * dx1 + RightFace.ny * dy1 + RightFace.nz * dz1;
          if (scalar > 0) {
            return true;
          }
          if (scalar < 0) {
            return false;
          }
          return inclusive;
        }

        /// <summary>
        /// Float version of the inclusive right-side test; exact zero is rare with floats, so
        /// inclusive mostly matters for points built exactly on the line.
        /// </summary>
        public bool IsRightSide (Point3F point, bool inclusive) {
          if (RightFace == null) {
            throw testEx;
          }
          float dx1 = my * (point.Z - z0) - mz * (point.Y - y0);
          float dy1 = mz * (point.X - x0) - mx * (point.Z - z0);
          float dz1 = mx * (point.Y - y0) - my * (point.X - x0);
          float scalar = RightFace.nx * dx1 + RightFace.ny * dy1 + RightFace.nz * dz1;
          if (scalar > 0) {
            return true;
          }
          if (scalar < 0) {
            return false;
          }
          return inclusive;
        }

        /// <summary>
        /// Mirror of IsRightSide against LeftFace's normal with the sign reversed: strictly
        /// negative counts as inside, so a point on the edge line gives false.
        /// </summary>
        public bool IsLeftSide (Vertex v) {
          if (LeftFace == null) {
            throw testEx;
          }
          int dx1 = my * (v.Z - z0) - mz * (v.Y - y0);
          int dy1 = mz * (v.X - x0) - mx * (v.Z - z0);
          int dz1 = mx * (v.Y - y0) - my * (v.X - x0);
          return LeftFace.nx * dx1 + LeftFace.ny * dy1 + LeftFace.nz * dz1 < 0;
        }

        /// <summary>
        /// Packed-point version with no inclusive option, so points on the edge line always return
        /// false.
        /// </summary>
        public bool IsLeftSide (int point) {
          int x, y, z;
          ImageProcess.Polyhedron.CoefToXYZ (point, out x, out y, out z);
          if (LeftFace == null) {
            throw testEx;
          }
          int dx1 = my * (z - z0) - mz * (y - y0);
          int dy1 = mz * (x - x0) - mx * (z - z0);
          int dz1 = mx * (y - y0) - my * (x - x0);
          return LeftFace.nx * dx1 + LeftFace.ny * dy1 + LeftFace.nz * dz1 < 0;
        }

        /// <summary>
        /// Float left-side test; zero returns inclusive.
        /// </summary>
        public bool IsLeftSide (Point3F point, bool inclusive) {
          if (LeftFace == null) {
            throw testEx;
          }
          float dx1 = my * (point.Z - z0) - mz * (point.Y - y0);
          float dy1 = mz * (point.X - x0) - mx * (point.Z - z0);
          float dz1 = mx * (point.Y - y0) - my * (point.X - x0);
          float scalar = LeftFace.nx * dx1 + LeftFace.ny * dy1 + LeftFace.nz * dz1;
          if (scalar < 0) {
            return true;
          }
          if (scalar > 0) {
            return false;
          }
          return inclusive;
        }

        /// <summary>
        /// Start vertex of the edge as walked by the given face: Vertex0 for its right face,
        /// Vertex1 for any other face. Face.VertexCollection and the face's edge loop rely on this
        /// orientation.
        /// </summary>
        public ImageProcess.Polyhedron.Vertex Begin (ImageProcess.Polyhedron.Face face) {
          if (RightFace == face)
            return Vertex0;
          return Vertex1;
        }

        public ImageProcess.Polyhedron.Vertex End (ImageProcess.Polyhedron.Face face) {
          if (RightFace == face)
            return Vertex1;
          return Vertex0;
        }
        /// <summary>
        /// First half is the view point's position against RightFace, second half against LeftFace:
        /// In is Internal, Out is External, Lim is Coplanar.
        /// </summary>
        public enum RelPos {
          InIn,
          InLim,
          LimIn,
          OutIn,
          InOut,
          LimLim,
          OutLim,
          LimOut,
          OutOut
        }

        /// <summary>
        /// Clears whichever side holds the face; once both sides are null the edge removes itself,
        /// which can in turn destroy a vertex left with no edges.
        /// </summary>
        public void RemoveFace (ImageProcess.Polyhedron.Face face) {
          if (RightFace == face) {
            RightFace = null;
          }
          else if (LeftFace == face) {
            LeftFace = null;
          }
          if (LeftFace == null && RightFace == null) {
            Discard ();
          }
        }

        /// <summary>
        /// Unlinks the edge from both endpoints and from the parent's edge list; each RemoveEdge
        /// call may remove its vertex from the polyhedron.
        /// </summary>
        public void Discard () {
          Vertex0.RemoveEdge (this);
          Vertex1.RemoveEdge (this);
          Parent.Edges.Remove (this);
          return;
        }

        /// <summary>
        /// True when the projection of (x,y,z) on the edge vector, measured from (x0,y0,z0), is
        /// strictly positive.
        /// </summary>
        public bool ProjectsInside0 (int x, int y, int z) {
          int projection = mx * (x - x0) + my * (y - y0) + mz * (z - z0);
          return projection > 0;
        }

        /// <summary>
        /// Same projection measured from (x1,y1,z1) must be strictly negative; together with
        /// ProjectsInside0 this brackets the point strictly between the two ends.
        /// </summary>
        public bool ProjectsInside1 (int x, int y, int z) {
          int projection = mx * (x - x1) + my * (y - y1) + mz * (z - z1);
          return projection < 0;
        }

        /// <summary>
        /// Foot of the perpendicular from (x,y,z) onto the edge's line along the direction
        /// (ux,uy,uz), not clamped to the segment; each coordinate is truncated by the int cast.
        /// Example: (x0,y0,z0)=(10,10,10), u=(1,0,0), point (15,20,30) gives dpr=5 and result
        /// (15,10,10).
        /// </summary>
        public int ProjectionPoint (int x, int y, int z) {
          double dpr = ux * (x - x0) + uy * (y - y0) + uz * (z - z0);
          int projPoint = ImageProcess.Polyhedron.XYZToCoef (x0 + (int)(ux * dpr), y0 + (int)(uy * dpr), z0 + (int)(uz * dpr));
          return projPoint;
        }
        public int ProjectionPoint (int point) {
          int x, y, z;
          ImageProcess.Polyhedron.CoefToXYZ (point, out x, out y, out z);
          double dpr = ux * (x - x0) + uy * (y - y0) + uz * (z - z0);
          int projPoint = ImageProcess.Polyhedron.XYZToCoef (x0 + (int)(ux * dpr), y0 + (int)(uy * dpr), z0 + (int)(uz * dpr));
          return projPoint;
        }

        // retorna o vértice mais próximo da cor, dentro do contexto
        public Vertex NearerVertex (int rgb8) {
          int dist0 = ImageProcess.Color8DistanceSqr (rgb8, Vertex0.pointRgb8);
          int dist1 = ImageProcess.Color8DistanceSqr (rgb8, Vertex1.pointRgb8);
          if (dist1 > dist0)
            return Vertex0;
          return Vertex1;
        }

        // retorna o ponto mais próximo
        public int NearerPoint (int point) {
          int x, y, z;
          ImageProcess.Polyhedron.CoefToXYZ (point, out x, out y, out z);
          double dpr = ux * (x - x0) + uy * (y - y0) + uz * (z - z0);
          if (dpr < 0)
            return Vertex0.pointRgb8;
          if (dpr > m)
            return Vertex1.pointRgb8;
          return ImageProcess.Polyhedron.XYZToCoef (x0 + (int)(ux * dpr), y0 + (int)(uy * dpr), z0 + (int)(uz * dpr));
        }

        /// <summary>
        /// Unpacked form of ProjectionPoint, returning the truncated coordinates instead of a
        /// packed colour.
        /// </summary>
        public void ProjectionPoint (int x, int y, int z, out int px, out int py, out int pz) {
          double dpr = ux * (x - x0) + uy * (y - y0) + uz * (z - z0);
          px = x0 + (int)(ux * dpr);
          py = y0 + (int)(uy * dpr);
          pz = z0 + (int)(uz * dpr);
        }

        /// <summary>
        /// Only the four mixed cases with exactly one face Internal are handled: Internal on the
        /// left gives Vertex1, on the right gives Vertex0. InIn, OutOut, LimLim, LimOut and OutLim
        /// throw.
        /// </summary>
        public Vertex ClockwiseEndVertex (int viewPoint) {
          ImageProcess.Polyhedron.Edge.RelPos relPos = GetRelPos (viewPoint);
          switch(relPos) {
            case RelPos.LimIn:
            case RelPos.OutIn:
              return Vertex1;
            case RelPos.InLim:
            case RelPos.InOut:
              return Vertex0;
            default:
              throw testEx;
          }
        }

        /// <summary>
        /// Chooses the end by whether RightFace is visible from the view point; RightFace must be
        /// set.
        /// </summary>
        public Vertex ProfileDownVertex (int viewPoint) {
          if (RightFace.IsVisible (viewPoint)) {
            return Vertex0;
          }
          return Vertex1;
        }

        /// <summary>
        /// Only edges whose two faces both see the view point as Internal, or both as External, are
        /// interior; any coplanar or mixed case counts as profile.
        /// </summary>
        public bool IsProfile (int viewPoint) { // se a aresta não é uma aresta de perfil, diz-se que é uma aresta interior
          RelPos relPos = GetRelPos (viewPoint);
          if (relPos == RelPos.InIn || relPos == RelPos.OutOut)
            return false;
          return true;
        }

        /// <summary>
        /// Classifies the view point against both faces; both RightFace and LeftFace must be set,
        /// and any unexpected PointPosition throws.
        /// </summary>
        public RelPos GetRelPos (int viewPoint) {
          ImageProcess.Polyhedron.Face.PointPosition rightResult = RightFace.GetPointPosition (viewPoint);
          switch(rightResult) {
            case ImageProcess.Polyhedron.Face.PointPosition.Internal: {
                ImageProcess.Polyhedron.Face.PointPosition leftResult = LeftFace.GetPointPosition (viewPoint);
                switch(leftResult) {
                  case ImageProcess.Polyhedron.Face.PointPosition.Internal: return ImageProcess.Polyhedron.Edge.RelPos.InIn;
                  case ImageProcess.Polyhedron.Face.PointPosition.External: return ImageProcess.Polyhedron.Edge.RelPos.InOut;
                  case ImageProcess.Polyhedron.Face.PointPosition.Coplanar: return ImageProcess.Polyhedron.Edge.RelPos.InLim;
                  default: throw testEx;
                }
              }
            case ImageProcess.Polyhedron.Face.PointPosition.External: {
                ImageProcess.Polyhedron.Face.PointPosition leftResult = LeftFace.GetPointPosition (viewPoint);
                switch(leftResult) {
                  case ImageProcess.Polyhedron.Face.PointPosition.Internal: return ImageProcess.Polyhedron.Edge.RelPos.OutIn;
                  case ImageProcess.Polyhedron.Face.PointPosition.External: return ImageProcess.Polyhedron.Edge.RelPos.OutOut;
                  case ImageProcess.Polyhedron.Face.PointPosition.Coplanar: return ImageProcess.Polyhedron.Edge.RelPos.OutLim;
                  default: throw testEx;
                }
              }
            case ImageProcess.Polyhedron.Face.PointPosition.Coplanar: {
                ImageProcess.Polyhedron.Face.PointPosition leftResult = LeftFace.GetPointPosition (viewPoint);
                switch(leftResult) {
                  case ImageProcess.Polyhedron.Face.PointPosition.Internal: return ImageProcess.Polyhedron.Edge.RelPos.LimIn;
                  case ImageProcess.Polyhedron.Face.PointPosition.External: return ImageProcess.Polyhedron.Edge.RelPos.LimOut;
                  case ImageProcess.Polyhedron.Face.PointPosition.Coplanar: return ImageProcess.Polyhedron.Edge.RelPos.LimLim;
                  default: throw testEx;
                }
              }
            default: throw testEx;
          }
        }
      }


      /// <summary>
      /// A planar face bounded by a loop of edges; it starts as a triangle and ExtendToVertex can
      /// lengthen the loop.
      /// </summary>
      [DebuggerDisplay ("Face {vertexList[0].X}.{vertexList.[0].Y}.{vertexList[0].Z}:{vertexList[1].X}.{vertexList[1].Y}.{vertexList[1].Z}:{vertexList[2].X}.{vertexList[2].Y}.{vertexList[2].Z}")]
      public class Face {
        public enum PointPosition {
          Internal,
          External,
          Coplanar
        }
        /// <summary>
        /// Ordered loop of edges; reading Begin(this) on each in turn gives the face's vertices in
        /// order.
        /// </summary>
        public List<Edge> edgeList = new List<Edge> ();
        /// <summary>
        /// vertices of the face
        /// </summary>
        public VertexCollection vertexList;

        /// <summary>
        /// A live view with no storage: vertex i is Begin(face) of edge i, so it follows any change
        /// to edgeList.
        /// </summary>
        public class VertexCollection {
          readonly Face face;

          internal VertexCollection (Face f) {
            this.face = f;
          }
          public Vertex this[int index]
            => face.edgeList[index].Begin (face);
        }

        /// <summary>
        /// Integer normal, the unnormalised cross product from the constructor; its sign sets which
        /// side is External.
        /// </summary>
        public int nx, ny, nz; // normal vector
        public double ux, uy, uz; // unit normal vector
        /// <summary>
        /// Reference point on the face plane, taken from Vertex0 of the first edge, so it moves if
        /// edgeList[0] changes.
        /// </summary>
        public int tx => edgeList[0].Vertex0.X;
        public int ty => edgeList[0].Vertex0.Y;
        public int tz => edgeList[0].Vertex0.Z;
        public Polyhedron Parent;

        /// <summary>
        /// Links the three edges into a loop, then sets the normal to (v1-v0)×(v2-v1). Example:
        /// v0=(0,0,0), v1=(1,0,0), v2=(1,1,0) gives (0,0,1). Collinear vertices give a zero normal
        /// and the unit components become NaN.
        /// </summary>
        public Face (Polyhedron parent, Edge edge0, Edge edge1, Edge edge2) {
          this.Parent = parent;
          edgeList.Add (edge0);
          edgeList.Add (edge1);
          edgeList.Add (edge2);

          edge0.SetFace (this, edge1);
          edge1.SetFace (this, edge2);
          edge2.SetFace (this, edge0);
          // vertexList reads through edgeList and Begin, so it is built only after the edges are
          // added and linked to this face.
          vertexList = new ImageProcess.Polyhedron.Face.VertexCollection (this);
          nx = (vertexList[1].Y - vertexList[0].Y) * (vertexList[2].Z - vertexList[1].Z) - (vertexList[1].Z - vertexList[0].Z) * (vertexList[2].Y - vertexList[1].Y);
          ny = (vertexList[1].Z - vertexList[0].Z) * (vertexList[2].X - vertexList[1].X) - (vertexList[1].X - vertexList[0].X) * (vertexList[2].Z - vertexList[1].Z);
          nz = (vertexList[1].X - vertexList[0].X) * (vertexList[2].Y - vertexList[1].Y) - (vertexList[1].Y - vertexList[0].Y) * (vertexList[2].X - vertexList[1].X);
          double module = Math.Sqrt (nx * nx + ny * ny + nz * nz);
          ux = (double)nx / module;
          uy = (double)ny / module;
          uz = (double)nz / module;

          // Each edge vector must be perpendicular to the normal, checked exactly in integers; any
          // nonzero dot product throws.
          int scalar0 = nx * (edge0.x1 - edge0.x0) + ny * (edge0.y1 - edge0.y0) + nz * (edge0.z1 - edge0.z0);
          int scalar1 = nx * (edge1.x1 - edge1.x0) + ny * (edge1.y1 - edge1.y0) + nz * (edge1.z1 - edge1.z0);
          int scalar2 = nx * (edge2.x1 - edge2.x0) + ny * (edge2.y1 - edge2.y0) + nz * (edge2.z1 - edge2.z0);
          if (scalar0 != 0)
            throw testEx;
          if (scalar1 != 0)
            throw testEx;
          if (scalar2 != 0)
            throw testEx;
        }

        /// <summary>
        /// idx0 becomes the first edge whose inner side does not hold vtx, and idx1 the next edge
        /// after it whose inner side does. When the outer run starts at 0, a later outer edge moves
        /// idx0 there so a run that wraps past the end starts correctly. Example with flags
        /// out,in,in,out: idx0=0, idx1=1, then idx0=3. idx1 falls back to 0, and idx0 stays -1 if
        /// no edge sees vtx outside.
        /// </summary>
        public void GetProfile (Vertex vtx, out int idx0, out int idx1) { // com o vétice vtx na visão, calcula quais são as arestas do perímetro visíveis
          idx0 = idx1 = -1;
          for (int i = 0; i < edgeList.Count; i++) {
            Edge edge = edgeList[i];
            if (edge.RightFace == this) {
              if (!edge.IsRightSide (vtx)) {
                if (idx0 < 0)
                  idx0 = i;
                else if (idx0 == 0 && idx1 >= 0)
                  idx0 = i;
              }
              else if (idx0 >= 0 && idx1 < 0) {
                idx1 = i;
              }
            }
            else if (edge.LeftFace == this) {
              if (!edge.IsLeftSide (vtx)) {
                if (idx0 < 0)
                  idx0 = i;
                if (idx0 == 0 && idx1 >= 0)
                  idx0 = i;
              }
              else if (idx0 >= 0 && idx1 < 0) {
                idx1 = i;
              }
            }
            else
              throw testEx;
          }
          if (idx1 < 0)
            idx1 = 0;
        }

        /// <summary>
        /// Deletes the edges from idx0 up to idx1 around the loop, the stretch facing vtx, and
        /// closes the gap with two edges vtx0→vtx and vtx→vtx1. Returns the second new edge. Edges
        /// still in Parent.Edges are discarded, which can remove vertices.
        /// </summary>
        public ImageProcess.Polyhedron.Edge ExtendToVertex (Vertex vtx) {
          GetProfile (vtx, out int idx0, out int idx1);
          ImageProcess.Polyhedron.Vertex vtx0 = edgeList[idx0].Begin (this);
          ImageProcess.Polyhedron.Vertex vtx1 = edgeList[idx1].Begin (this);
          // resetar as arestas da face
          while (idx0 != idx1) {
            // Removing at idx0 shifts later indexes down, so idx1 is corrected, and idx0 wraps to
            // 0 at the end. Example with four edges, idx0=3 and idx1=1: removing 3 wraps idx0 to
            // 0, and removing 0 makes idx1 0, which stops the loop.
            ImageProcess.Polyhedron.Edge remEdge = edgeList[idx0];
            if (Parent.Edges.Contains (remEdge))
              remEdge.Discard ();
            edgeList.RemoveAt (idx0);
            if (idx1 > idx0)
              idx1--;
            if (idx0 == edgeList.Count)
              idx0 = 0;
          }
          Edge edge0;
          // Reuses an existing edge between the two vertices. A new edge is built from vtx0 to vtx
          // with this face on its right, so Begin(this) yields vtx0.
          if ((edge0 = vtx.EdgeTo (vtx0)) == null) {
            edge0 = new ImageProcess.Polyhedron.Edge (Parent, vtx0, vtx);
            Parent.Edges.Add (edge0);
          }
          edge0.RightFace = this;
          Edge edge1;
          // This edge runs vtx1→vtx with this face on its left, so Begin(this) yields vtx and the
          // loop continues vtx0→vtx→vtx1.
          if ((edge1 = vtx.EdgeTo (vtx1)) == null) {
            edge1 = new ImageProcess.Polyhedron.Edge (Parent, vtx1, vtx);
            Parent.Edges.Add (edge1);
          }
          edge1.LeftFace = this;
          // Both edges are inserted at the same index, so the second insert puts edge0 ahead of
          // edge1.
          edgeList.Insert (idx0, edge1);
          edgeList.Insert (idx0, edge0);
          return edge1;
        }

        /// <summary>
        /// RemoveFace may discard an edge from the parent, but edgeList itself is not changed, so
        /// the loop stays valid.
        /// </summary>
        public void RemoveLinks () {
          foreach (Edge edge in edgeList) {
            edge.RemoveFace (this);
          }
        }


        /// <summary>
        /// testa se a face é visível a partir do ponto de vista
        /// </summary>
        public bool IsVisible (int viewPoint) {
          ImageProcess.Polyhedron.CoefToXYZ (viewPoint, out int viewX, out int viewY, out int viewZ);
          int pj = (tx - viewX) * nx + (ty - viewY) * ny + (tz - viewZ) * nz;
          return pj > 0;
        }
        
        /// <summary>
        /// A direction sees the face when it runs against the normal; perpendicular directions do
        /// not.
        /// </summary>
        public bool IsVisibleFromDir (Point3F dir) {
          float pj = dir.X * nx + dir.Y * ny + dir.Z * nz;
          return pj < 0;
        }

        /// <summary>
        /// determina a posição relativa do ponto à face plana (coplanar, interna ou externa)
        /// </summary>
        public ImageProcess.Polyhedron.Face.PointPosition GetPointPosition (int point) {
          ImageProcess.Polyhedron.CoefToXYZ (point, out int viewX, out int viewY, out int viewZ);
          int pj = (tx - viewX) * nx + (ty - viewY) * ny + (tz - viewZ) * nz;
          if (pj > 0)
            return ImageProcess.Polyhedron.Face.PointPosition.External;
          if (pj < 0)
            return ImageProcess.Polyhedron.Face.PointPosition.Internal;
          return ImageProcess.Polyhedron.Face.PointPosition.Coplanar;
        }

        /// <summary>
        /// medida da distância (ref.=8 bits) entre o ponto desejado e o plano contendo a face
        /// </summary>
        public double Distance (int viewPoint) {
          ImageProcess.Polyhedron.CoefToXYZ (viewPoint, out int viewX, out int viewY, out int viewZ);
          return (tx - viewX) * ux + (ty - viewY) * uy + (tz - viewZ) * uz;
        }

        /// <summary>
        /// Testa se o vértice é coplanar à face
        /// </summary>
        public bool IsCoplanar (ImageProcess.Polyhedron.Vertex vertex) {
          int pj = (vertex.X - tx) * nx + (vertex.Y - ty) * ny + (vertex.Z - tz) * nz;
          return pj == 0;
        }

        /// <summary>
        /// Requires exact coplanarity, accepts any point on one of the first three edges, then
        /// requires the point on the inner side of each of those edges for the side this face
        /// holds. Only edgeList[0..2] are checked.
        /// </summary>
        public bool Contains (Vertex v) {
          if ((v.X - tx) * nx + (v.Y - ty) * ny + (v.Z - tz) * nz != 0)
            return false; // não é coplanar
          if (edgeList[0].Contains (v) ||edgeList[1].Contains (v) ||edgeList[2].Contains (v))
            return true;
          if ((edgeList[0].RightFace == this && !edgeList[0].IsRightSide (v) ||
              (edgeList[0].LeftFace == this) && !edgeList[0].IsLeftSide (v)))
            return false;
          if ((edgeList[1].RightFace == this && !edgeList[1].IsRightSide (v) ||
              (edgeList[1].LeftFace == this) && !edgeList[1].IsLeftSide (v)))
            return false;
          if ((edgeList[2].RightFace == this && !edgeList[2].IsRightSide (v) ||
              (edgeList[2].LeftFace == this) && !edgeList[2].IsLeftSide (v)))
            return false;
          return true;
        }

        /// <summary>
        /// No coplanarity test here. A point on any edge returns inclusive at once, otherwise it
        /// must be strictly inside every edge, since zero counts as outside.
        /// </summary>
        public bool Contains (Point3F p, bool inclusive) {
          foreach (Edge edge in edgeList) {
            if (edge.Contains (p)) 
              return inclusive;
            if ((edge.RightFace == this && !edge.IsRightSide (p, false) ||
                (edge.LeftFace == this) && !edge.IsLeftSide (p, false)))
              return false;
          }
          return true;
        }
        
        /// <summary>
        /// If point sees the face as External, the edge loop is reversed and the normals negated so
        /// point becomes Internal. Returns whether the flip happened. The array copy is needed
        /// because edgeList is overwritten in place while being read backwards.
        /// </summary>
        public bool SetInside (int point) {
          if (!IsVisible (point)) {
            return false;
          }
          Edge[] edges = edgeList.ToArray ();
          for (int i = 0, j = edgeList.Count - 1; i < edgeList.Count; i++, j--) {
            edgeList[i] = edges[j];
            edgeList[i].ChangeFaceSense (this);
          }
          nx = -nx;
          ny = -ny;
          nz = -nz;
          ux = -ux;
          uy = -uy;
          uz = -uz;
          return true;
        }
       
        /// <summary>
        /// Removes the normal component of the offset from (tx,ty,tz); the int casts truncate each
        /// coordinate toward zero, so the packed result can sit a unit off the plane.
        /// </summary>
        public int ProjectionPoint (int x, int y, int z) { // projeta o ponto x,y,z sobre o plano da face
          double dpr = ux * (x - tx) + uy * (y - ty) + uz * (z - tz);
          int idx = XYZToCoef (x - (int)(ux * dpr), y - (int)(uy * dpr), z - (int)(uz * dpr));
          return idx;
        }
        /// <summary>
        /// Same truncating projection as above, taking a packed point.
        /// </summary>
        public int RoundedProjectionPoint (int point) { // projeta o ponto a que point corresponde sobre a face
          ImageProcess.Polyhedron.CoefToXYZ (point, out int x, out int y, out int z);
          double dpr = ux * (x - tx) + uy * (y - ty) + uz * (z - tz);
          int idx = XYZToCoef (x - (int)(ux * dpr), y - (int)(uy * dpr), z - (int)(uz * dpr));
          return idx;
        }
        /// <summary>
        /// Projection without truncation, returned as float coordinates.
        /// </summary>
        public Point3F ProjectionPoint (int point) { // projeta o ponto a que point corresponde sobre a face
          ImageProcess.Polyhedron.CoefToXYZ (point, out int x, out int y, out int z);
          double dpr = ux * (x - tx) + uy * (y - ty) + uz * (z - tz);
          Point3F p = new Point3F (x - ux * dpr, y - uy * dpr, z - uz * dpr);
          return p;
        }
        /// <summary>
        /// Every edge must have this face on its right and hold the projected point on its right
        /// side; an edge where this face is on the left makes the result false wherever the point
        /// is.
        /// </summary>
        public bool ProjectsInside (int rgb8, bool inclusive) { // a projeção do ponto `point` está dentro desta face
          int projection = RoundedProjectionPoint (rgb8);
          foreach (Edge edge in edgeList) {
            if (edge.RightFace != this || !edge.IsRightSide (projection, inclusive))
              return false;
          }
          return true;
        }

        /// <summary>
        /// Wraps from the last edge to the first; an edge not in the list gets IndexOf -1 and so
        /// returns edgeList[0].
        /// </summary>
        public Edge NextEdge (Edge edge) { // retorna a próxima aresta da seqüência das arestas da face
          int idx = edgeList.IndexOf (edge) + 1;
          if (idx == edgeList.Count)
            idx = 0;
          return edgeList[idx];
        }

        public void Destroy () { // destroi a face, removendo a face das referências das arestas
          RemoveLinks ();
          Parent.Faces.Remove (this);
        }

        // retorna a aresta mais próxima da projeção do ponto rgb8, dentro da face
        public Edge NearerEdge (int rgb8) {
          Edge nEdge = null;
          int minDist = int.MaxValue;
          foreach (Edge edge in edgeList) {
            int point = edge.ProjectionPoint (rgb8);
            int dist = ImageProcess.Color8DistanceSqr (rgb8, point);
            if (dist < minDist) {
              nEdge = edge;
              minDist = dist;
            }
          }
          return nEdge;
        }

        public float Weight (Point3F point) {
          Point3F mid = new Point3F (0f, 0f, 0f);
          float totalWeight = 0f;
          foreach (Edge edge in edgeList) {
            Vertex vtx = edge.Begin (this);
            mid += vtx.point3F;
            totalWeight += vtx.weight;
          }
          mid /= edgeList.Count;
          return 9;
        }
      }

      /// <summary>
      /// A polyhedron corner storing its packed colour, the unpacked coordinates and the edges that
      /// meet at it.
      /// </summary>
      [DebuggerDisplay ("Vertex {X}.{Y}.{Z}")]
      public class Vertex {
        public int X, Y, Z;
        public int weight;
        public Point3F point3F => Point3F.FromRgb8 (pointRgb8);

        /// <summary>
        /// Linear search in the parent's list each time; -1 once the vertex has been removed.
        /// </summary>
        public int idx {
          get {
            return Parent.Vertexs.IndexOf (this);
          }
        }

        /// <summary>
        /// X, Y and Z are decoded from this once in the constructor, so later changes to one are
        /// not reflected in the other.
        /// </summary>
        public int pointRgb8;
        public Polyhedron Parent;
        public List<Edge> Edges = new List<Edge> ();

        public Vertex (Polyhedron parent, int point) {
          this.Parent = parent;
          pointRgb8 = point;
          CoefToXYZ (point, out X, out Y, out Z);
        }

        public void AddEdge (Edge edge) {
          Edges.Add (edge);
        }

        /// <summary>
        /// For Vertex0 the edge ends here in its left face, and for Vertex1 in its right face, as
        /// Begin defines; taking that face's next edge gives the edge leaving this vertex, which
        /// steps around the vertex.
        /// </summary>
        public Edge NextEdge (Edge edge) { // usada no escaneamento de vértices
          if (edge.Vertex0 == this)
            return edge.LeftFace.NextEdge (edge);
          return edge.RightFace.NextEdge (edge);
        }

        public int SqrDistance (int x, int y, int z) {
          return (X - x) * (X - x) + (Y - y) * (Y - y) + (Z - z) * (Z - z);
        }
        /// <summary>
        /// Unpacks the low byte as x, the next byte as y and the byte at shift sGradDir as z, the
        /// same layout the rgb8 property rebuilds.
        /// </summary>
        public int SqrDistance (int point) {
          int x = point & 255;
          int y = (point >> 8) & 255;
          int z = (point >> sGradDir) & 255;
          return (X - x) * (X - x) + (Y - y) * (Y - y) + (Z - z) * (Z - z);
        }

        /// <summary>
        /// Ignores edges it does not hold; when the last edge goes the vertex removes itself from
        /// the parent.
        /// </summary>
        public void RemoveEdge (Edge edge) {
          if (!Edges.Contains (edge))
            return;
          Edges.Remove (edge);
          if (Edges.Count == 0)
            Destroy ();
        }

        public void Destroy () {
          Parent.Vertexs.Remove (this);
        }

        /// <summary>
        /// Z is used as red, Y as green and X as blue.
        /// </summary>
        public Color GetColor () {
          return Color.FromArgb (Z, Y, X);
        }

        /// <summary>
        /// Repacks the current coordinates; this can differ from pointRgb8 if X, Y or Z were
        /// changed.
        /// </summary>
        public int rgb8 => (Z << ImageProcess.sGradDir | Y << 8 | X);

        /// <summary>
        /// First edge with vtx at either end, or null when the two vertices are not joined.
        /// </summary>
        public Edge EdgeTo (Vertex vtx) {
          foreach (Edge edge in Edges) {
            if (edge.Vertex0 == vtx || edge.Vertex1 == vtx)
              return edge;
          }
          return null;
        }
      }
    }

    [DebuggerDisplay ("SkeletonNode {id}")]
    public partial class SkeletonNode {
      // esqueleto pelas arestas da região
      public int id; // posição no vetor Nodes
      public PointF p0; // primeiro vértice
      public PointF p1; // segundo vértice
      public PointF angle; // vetor de direção da aresta
      public Single minRad;
      public SkeletonNode circle;
    }

    /// <summary>
    /// Signed integer three-component vector with dot (*), cross (^) and packing into one 32-bit
    /// int.
    /// </summary>
    [DebuggerDisplay ("{dR}.{dG}.{dB}")]
    public struct Vector10 {
      public int dR, dG, dB;
      public int pack32 { get => Pack32 (dR, dG, dB); }
      public int Module { get => intSqrt (dR * dR + dG * dG + dB * dB); }
      public int ModuleSqr { get => dR * dR + dG * dG + dB * dB; }
      public Vector10 (int dR, int dG, int dB) {
        this.dR = dR;
        this.dG = dG;
        this.dB = dB;
      }
      public void Invert () {
        dR = -dR;
        dG = -dG;
        dB = -dB;
      }

      public static Vector10 FromColor10 (Color10 color) {
        return new Vector10 (color.R10, color.G10, color.B10);
      }

      /// <summary>
      /// Reads three unsigned 10-bit fields, R at shift sEdgelE, G at 10 and B at 0; components are
      /// never negative here.
      /// </summary>
      public static Vector10 FromRgb10 (int rgb10) {
        return new Vector10 ((rgb10 >> sEdgelE) & 0x3FF, (rgb10 >> 10) & 0x3FF, (rgb10 >> 0) & 0x3FF);
      }

      /// <summary>
      /// Each 10-bit field is made negative by subtracting fRidgeW when its flag bit is set. The
      /// top two bits hold the shift count from Pack32, and shifting back restores the scale with
      /// the dropped low bits as zero.
      /// </summary>
      public static Vector10 FromPack32 (int pack32) {
        Vector10 v = new Vector10 ();
        v.dR = ((pack32 & fEnter) == 0) ? (pack32 >> sEdgelE) & 0x3FF : ((pack32 >> sEdgelE) & 0x3FF) - fRidgeW;
        v.dG = ((pack32 & fHasUpper) == 0) ? (pack32 >> 10) & 0x3FF : ((pack32 >> 10) & 0x3FF) - fRidgeW;
        v.dB = ((pack32 & fRidgeS) == 0) ? (pack32 >> 0) & 0x3FF : ((pack32 >> 0) & 0x3FF) - fRidgeW;
        if ((pack32 & 0xC0000000) != 0) { // ajusta os campos para os 10 bits originais do vetor
          int dif = (pack32 >> 30) & 3;
          v.dR <<= dif;
          v.dG <<= dif;
          v.dB <<= dif;
        }
        return v;
      }

      /// <summary>
      /// Halves all three components until the largest magnitude is at most 511, so each fits a
      /// 10-bit field, and stores the halving count in the top two bits; more than 3 halvings
      /// throws. Example: (1500,-40,7) halves twice to (375,-10,1), which unpacks to (1500,-40,4).
      /// </summary>
      public static int Pack32 (int dR, int dG, int dB) {
        int shifts = 0;
        int max = MaxAbs (dR, dG, dB);
        while (max > 511) {
          max >>= 1;
          dR >>= 1;
          dG >>= 1;
          dB >>= 1;
          shifts++;
        }
        if (shifts > 3)
          throw testEx;
        return (shifts << 30) | ((dR & 0x3FF) << sEdgelE) | ((dG & 0x3FF) << 10) | ((dB & 0x3FF) << 0);
      }

      public static Vector10 operator + (Vector10 p1, Vector10 p2) {
        return new Vector10 (p1.dR + p2.dR, p1.dG + p2.dG, p1.dB + p2.dB);
      }
      public static Vector10 operator - (Vector10 p1) {
        return new Vector10 (-p1.dR, -p1.dG, -p1.dB);
      }
      public static Vector10 operator - (Vector10 p1, Vector10 p2) {
        return new Vector10 (p1.dR - p2.dR, p1.dG - p2.dG, p1.dB - p2.dB);
      }
      public static Vector10 operator * (Vector10 p, int k) {
        return new Vector10 (k * p.dR, k * p.dG, k * p.dB);
      }
      public static Vector10 operator * (int k, Vector10 p) {
        return new Vector10 (k * p.dR, k * p.dG, k * p.dB);
      }
      /// <summary>
      /// Integer division truncates each component toward zero; k must be nonzero.
      /// </summary>
      public static Vector10 operator / (Vector10 p, int k) {
        return new Vector10 (p.dR / k, p.dG / k, p.dB / k);
      }
      /// <summary>
      /// Dot product, not component-wise; it can overflow for large components.
      /// </summary>
      public static int operator * (Vector10 p1, Vector10 p2) {
        return p1.dR * p2.dR + p1.dG * p2.dG + p1.dB * p2.dB;
      }
      /// <summary>
      /// Cross product in the order p1 × p2.
      /// </summary>
      public static Vector10 operator ^ (Vector10 p1, Vector10 p2) {
        return new Vector10 (p1.dG * p2.dB - p1.dB * p2.dG, p1.dB * p2.dR - p1.dR * p2.dB, p1.dR * p2.dG - p1.dG * p2.dR);
      }
    }
  }
}
