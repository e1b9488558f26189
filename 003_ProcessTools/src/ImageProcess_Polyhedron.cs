/*
 * Builds a convex hull incrementally in a 3-D color space whose points are packed ints: X in the
 * low byte, Y in the next byte and Z at shift sGradDir. AddRgb8 moves the shape through stages:
 * one vertex, a segment, a single planar face, and then a closed hull whose faces that can see a
 * new point are destroyed and re-stitched to the open profile. Vertex, Edge and Face objects
 * reference each other, and each edge records the faces on its right and left. IsConsistent is run
 * after every successful add and throws on a broken structure. Query methods test containment,
 * project points onto the hull, enumerate interior lattice cells and serialize the vertices as a
 * comma string headed by peak.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
namespace ProcessTools
{
	public partial class ImageProcess
	{
		//A classe mais importante do programa. Agrupa pontos do histograma para formar as camadas
		public partial class Polyhedron
		{
			/// <summary>
			/// These bounds only widen as points are added, and Clear does not reset them;
			/// cellClr8List scans the box they describe.
			/// </summary>
			public int maxX = fHull, maxY = fHull, maxZ = fHull;
			public int minX = int.MaxValue, minY = int.MaxValue, minZ = int.MaxValue;
			public List<Vertex> Vertexs = new List<Vertex>();
			public List<Edge> Edges = new List<Edge>();
			public List<Face> Faces = new List<Face>();
			/// <summary>
			/// Written first by GetPolyhedronString and restored by SetFromString; no other code
			/// here reads it.
			/// </summary>
			public int peak = -1;
			public int VertexCount { get {return Vertexs.Count; } }
			
			public Polyhedron() {}
			
			/// <summary>
			/// Re-adds each vertex value, so the copy builds its own Vertex, Edge and Face objects
			/// instead of sharing them.
			/// </summary>
			public Polyhedron(Polyhedron polyhedron) : this()
			{
				foreach (Vertex vtx in polyhedron.Vertexs)
					AddRgb8(vtx.pointRgb8);
			}
			
			public Polyhedron(string polyhedronString) : this()
			{
				SetFromString(polyhedronString);
			}
			
			public void MergePolyhedron(Polyhedron polyhedron)
			{
				foreach (Vertex vtx in polyhedron.Vertexs)
					AddRgb8(vtx.pointRgb8);
			}
	
			/// <summary>
			/// Scans the bounding box in steps of sGradDir on each axis and keeps each packed point
			/// that Contains accepts; the list is rebuilt on every get.
			/// </summary>
			public List<int> cellClr8List
			{
				get
				{
					List<int> pointList = new List<int>();
					for (int Z = minZ; Z <= maxZ; Z += sGradDir)
					{
						for (int Y = minY; Y <= maxY; Y += sGradDir)
						{
							for (int X = minX; X <= maxX; X += sGradDir)
							{
								int coef = XYZToCoef(X, Y, Z);
								if(Contains(coef))
									pointList.Add(coef);
							}
						}
					}
					return pointList;
				}
			}
			
			public void AddRange(params int[] clr8List)
			{
				foreach(int clr in clr8List)
					AddRgb8(clr);
			}
			
			/// <summary>
			/// Appends this hull's vertex values to the caller's list, which is modified, then
			/// builds a new hull from scratch; this hull is unchanged.
			/// </summary>
			public Polyhedron CopyAndAddRange(List<int> addPoints)
			{
				foreach (Vertex vtx in Vertexs)
					addPoints.Add(vtx.rgb8);
				Polyhedron newHedr = new Polyhedron();
				foreach (int clr in addPoints)
					newHedr.AddRgb8(clr);
				return newHedr;
			}
			
			/// <summary>
			/// The remaining centroid is taken over all interior cells, and diff points from it
			/// toward the removed centroid. Example: remaining centroid (0,0,0) and removed
			/// centroid (10,0,0) give diff (10,0,0); removed points at x=8 and x=12 project to 80
			/// and 120, so the threshold is 80. A cell at x=9 (90) is cut and one at x=5 (50)
			/// stays, which amounts to a plane cut through the nearest removed point. A new hull is
			/// returned and this one is not modified.
			/// </summary>
			public Polyhedron CopyAndRemoveRange(List<int> removePoints)
			{
				int sumX = 0, sumY = 0, sumZ = 0;
				int X, Y, Z;

				foreach(int point in removePoints)
				{
					CoefToXYZ(point, out X, out Y, out Z);
					sumX += X;
					sumY += Y;
					sumZ += Z;
				}
				Point3F rmvGravCenter = new Point3F(sumX, sumY, sumZ) / removePoints.Count;
				List<int> remainPoints = cellClr8List;
				sumX = sumY = sumZ = 0;
				foreach(int point in remainPoints)
				{
					CoefToXYZ(point, out X, out Y, out Z);
					sumX += X;
					sumY += Y;
					sumZ += Z;
				}
				Point3F remainGravCenter = new Point3F(sumX, sumY, sumZ) / remainPoints.Count;
				Point3F diff = rmvGravCenter - remainGravCenter;
				float scaliumMM = float.MaxValue;
				foreach (int point in removePoints)
				{
					float scal = (Point3F.FromRgb8(point) - remainGravCenter) * diff;
					if(scal < scaliumMM)  scaliumMM = scal;
				}
				for (int i = 0; i < remainPoints.Count;)
				{
					if((Point3F.FromRgb8(remainPoints[i]) - remainGravCenter) * diff >= scaliumMM)
						remainPoints.RemoveAt(i);
					else
						i++;
				}
				Polyhedron newHedr = new Polyhedron();
				foreach (int clr in remainPoints)
					newHedr.AddRgb8(clr);
				return newHedr;
			}

			public void Clear()
			{
				Vertexs.Clear();
				Edges.Clear();
				Faces.Clear();
			}
			
			public bool AddRgb10(int color10)
			{
				// Takes the bytes found at shifts sEdgelS, sK and 2 as x, y and z.
				return AddRGB8(color10 >> sEdgelS & 0xFF, color10 >> sK & 0xFF, (color10 >> 2) & 0xFF);
			}
			
			public bool AddRGB8(int x, int y, int z)
			{
				// Uses the same packing as XYZToCoef.
				return AddRgb8(z << sGradDir | y << 8 | x);
			}
			
			public bool AddRgb8(int rgb8)
			{
				int x, y, z;
				CoefToXYZ(rgb8, out x, out y, out z);
				// Bounds grow even when the point is later rejected as a duplicate or as interior.
				if(x > maxX) maxX = x;
				if(x < minX) minX = x;
				if(y > maxY) maxY = y;
				if(y < minY) minY = y;
				if(z > maxZ) maxZ = z;
				if(z < minZ) minZ = z;
				Vertex newVertex = new Vertex(this, rgb8);
				if(Vertexs.Count == 0)
				{
					Vertexs.Add(newVertex);
				}
				else if(Edges.Count == 0)
				{
					// Stage with one vertex: a duplicate returns false, and any other point forms
					// the first edge.
					if(Vertexs.Count != 1)
						throw testEx;
					if(Vertexs[0].pointRgb8 == rgb8)
						return false;
					Vertexs.Add(newVertex);
					Edges.Add(new Edge(this, Vertexs[0], Vertexs[1]));
				}
				else if(Faces.Count == 0)
				{
					if(Vertexs.Count != 2  ||  Edges.Count != 1)
						throw testEx;
					Edge.LongPosition longPos;
					bool abovePoint;
					// When abovePoint is set, the segment is either kept (Side, returns false) or
					// one end is replaced by the new vertex with a new edge while the old edge is
					// discarded. Back replaces Vertexs[0] and Front replaces Vertexs[1]. Otherwise
					// the point becomes the third vertex of a triangle face.
					Edges[0].GetPointPosition(rgb8, out longPos, out abovePoint);
					if(abovePoint)
					{
						switch(longPos)
						{
							case Edge.LongPosition.Side:
								return false;
							case Edge.LongPosition.Back:
								Vertexs[0] = newVertex;
								Edges.Add(new Edge(this, Vertexs[0], Vertexs[1]));
								Edges[0].Discard();
								break;
							case Edge.LongPosition.Front:
								Vertexs[1] = newVertex;
								Edges.Add(new Edge(this, Vertexs[0], Vertexs[1]));
								Edges[0].Discard();
								break;
						}
					}
					else
					{
						Vertexs.Add(newVertex);
						Edges.Add(new Edge(this, Vertexs[0], newVertex));
						Edges.Add(new Edge(this, Vertexs[1], newVertex));
						Faces.Add(new Face(this, Edges[0], Edges[1], Edges[2]));
					}
				}
				else if(Faces.Count == 1)
				{
					// With one planar face the edges form a closed polygon, so there are as many
					// edges as vertices.
					if(Edges.Count < 3  ||  Edges.Count != Vertexs.Count)
						throw testEx;
					Face face = Faces[0];
					if(face.IsCoplanar(newVertex))
					{
						if(face.Contains(newVertex))
							return false;
						int leftIdx, rightIdx;
						// GetProfile returns the edge indices bounding the run to replace; a
						// negative leftIdx leaves nothing to replace and the point is rejected.
						face.GetProfile(newVertex, out leftIdx, out rightIdx);
						if(leftIdx < 0)
							return false;
						Vertex leftVertex = face.edgeList[leftIdx].Begin(face);
						Vertex rightVertex = face.edgeList[rightIdx].Begin(face);
						Vertexs.Add(newVertex);
						Edge lftEdg = new Edge(this, leftVertex, newVertex);
						lftEdg.RightFace = face;
						Edge rgtEdg = new Edge(this, rightVertex, newVertex);
						rgtEdg.LeftFace = face;
						Edges.Add(lftEdg);
						Edges.Add(rgtEdg);
						// Removes edges from leftIdx onward, wrapping to 0 at the end. rightIdx is
						// decremented so it keeps naming the same edge, and the loop stops when
						// the two meet. lftEdg is then inserted before rgtEdg in that gap.
						while(leftIdx != rightIdx)
						{
							face.edgeList[leftIdx].Discard();
							face.edgeList.RemoveAt(leftIdx);
							if(rightIdx > leftIdx)
								rightIdx--;
							if(leftIdx == face.edgeList.Count)
								leftIdx = 0;
						}
						face.edgeList.Insert(leftIdx, rgtEdg);
						face.edgeList.Insert(leftIdx, lftEdg);
					}
					else
					{
						// An off-plane point turns the polygon into the base of a pyramid;
						// SetInside orients the face toward it, and the reversed edge order is the
						// profile that BuildVertexFaces fans from.
						face.SetInside(rgb8);
						Vertexs.Add(newVertex);
						List<Edge> profile = new List<Edge>();
						for (int idx = face.edgeList.Count - 1; idx >= 0 ; idx--)
							profile.Add(face.edgeList[idx]);
						BuildVertexFaces(newVertex, profile);
					}
				}
				else//Faces.Count > 1
				{
					bool internPoint = true;
					Face oldFace;
					Edge sideEdge, newBase0, newBase1;
					Vertex newVertex0, newVertex1;
					// idx is not advanced after Destroy, so the loop relies on Destroy taking the
					// face out of Faces; if no face sees the point, it is interior and rejected.
					for (int idx = 0; idx < Faces.Count;)
					{
						oldFace = Faces[idx];
						if(oldFace.GetPointPosition(rgb8) == Face.PointPosition.External)
						{
							oldFace.Destroy();
							internPoint = false;
						}
						else
							idx++;
					}
					if(internPoint)
						return false;
					Vertexs.Add(newVertex);
					// Each profile edge still in Edges has exactly one face. The edge's
					// orientation decides which end is newVertex0 so the new triangle winds
					// consistently. A coplanar old face is stretched to the vertex instead of
					// getting a new triangle, and edges from the new vertex are reused when they
					// already exist.
					List<Edge> profile = GetProfile(rgb8);
					for (int idx = 0 ; idx < profile.Count ; idx++)
					{
						sideEdge = profile[idx];
						if(Edges.Contains(sideEdge))
						{
							if(sideEdge.RightFace == null)
							{
								oldFace = sideEdge.LeftFace;
								newVertex0 = sideEdge.Vertex0;
								newVertex1 = sideEdge.Vertex1;
							}
							else if(sideEdge.LeftFace == null)
							{
								oldFace = sideEdge.RightFace;
								newVertex0 = sideEdge.Vertex1;
								newVertex1 = sideEdge.Vertex0;
							}
							else
								throw testEx;
							if(oldFace.GetPointPosition(rgb8) == Face.PointPosition.Coplanar)
							{
								oldFace.ExtendToVertex(newVertex);
							}
							else
							{
								if((newBase0 = newVertex.EdgeTo(newVertex0)) == null)
								{
									newBase0 = new Edge(this, newVertex0, newVertex);
									Edges.Add(newBase0);
								}
								if((newBase1 = newVertex.EdgeTo(newVertex1)) == null)
								{
									newBase1 = new Edge(this, newVertex1, newVertex);
									Edges.Add(newBase1);
								}
								Faces.Add(new Face(this, sideEdge, newBase1, newBase0));
							}
						}
					}
				}
				// IsConsistent throws on a broken structure instead of returning nonzero, so any
				// failed add aborts by exception.
				if(IsConsistent() != 0)
					throw testEx;
				return true;
			}
			
			/// <summary>
			/// Makes a fan of triangles from newVertex over the profile: one side edge per profile
			/// vertex and one face per profile edge, with the last face closed by sideEdge0. A
			/// 4-edge profile gives 4 side edges and 4 faces. The far end of each profile edge is
			/// chosen by whether its RightFace is set.
			/// </summary>
			private void BuildVertexFaces(Vertex newVertex, List<Edge> profile)
			{
				Edge sideEdge, sideEdge0, sideEdge1;
				Vertex vertex;
				
				vertex = profile[0].Vertex0;
				if(profile[0].RightFace != null)
					vertex = profile[0].Vertex1;
				sideEdge0 = sideEdge1 = new Edge(this, vertex, newVertex);
				Edges.Add(sideEdge0);
				for (int count = 0; count < profile.Count - 1; count++)
				{
					vertex = profile[count].Vertex1;
					if(profile[count].RightFace != null)
						vertex = profile[count].Vertex0;
					sideEdge = new Edge(this, vertex, newVertex);
					Edges.Add(sideEdge);
					Faces.Add(new Face(this, profile[count], sideEdge, sideEdge1));
					sideEdge1 = sideEdge;
				}
				sideEdge = sideEdge0;
				Faces.Add(new Face(this, profile[profile.Count - 1], sideEdge, sideEdge1));
			}
			
			public void TestError()
			{
				AddRGB8(73, 147, 158);
				AddRGB8(79, 161, 177);
				AddRGB8(60, 123, 137);
				AddRGB8(77, 136, 147);
			}
			
			/// <summary>
			/// T1 checks that each face's edges chain end to start, beginning from the last edge so
			/// the cycle closes; an edge missing from Edges also clears the hull before throwing.
			/// </summary>
			public int IsConsistent()
			{
				//T1:  Verifica se há ciclos:
				foreach (Face face in Faces)
				{
					Vertex v0 = face.edgeList[0].Begin(face);
					Edge his = face.edgeList[face.edgeList.Count - 1];
					for (int eIdx = 0 ; eIdx < face.edgeList.Count ; eIdx++)
					{
						Edge curr = face.edgeList[eIdx];
						if(!Edges.Contains(curr))
						{
							Clear();
							throw testEx;
						}
						if(curr.Begin(face) != his.End(face))
							throw testEx;
						his = curr;
					}
				}
				//T2: Verifica se os vértices de cada aresta estão na lista correta, e vice-versa; Se não há arestas duplicadas:
				foreach (Edge edge in Edges)
				{
					if(!Vertexs.Contains(edge.Vertex0)  ||  !Vertexs.Contains(edge.Vertex1))
						throw testEx;
					if(!edge.Vertex0.Edges.Contains(edge) || !edge.Vertex1.Edges.Contains(edge))
						throw testEx;
					// Face pairing is checked only with more than one face, because earlier stages
					// leave edges with one or no face.
					if(Faces.Count > 1)
					{
						if(edge.RightFace == null || edge.LeftFace == null)
							throw testEx;
						if(!Faces.Contains(edge.RightFace) || !Faces.Contains(edge.LeftFace))
							throw testEx;
						if(edge.RightFace == edge.LeftFace)
							throw testEx;
						if(!edge.RightFace.edgeList.Contains(edge) || !edge.LeftFace.edgeList.Contains(edge))
							throw testEx;
					}
				}
				//T3 (fraco): Verifica se as arestas de cada vértice estão na lista correta, e vice-versa:
				foreach (Vertex vertex in Vertexs)
				{
					foreach (Edge edge in vertex.Edges)
					{
						if(!Edges.Contains(edge))
							throw testEx;
						if(edge.Vertex0 != vertex && edge.Vertex1 != vertex)
							throw testEx;
						foreach (Edge edge1 in Edges)
							if(edge1 == edge && Edges.IndexOf(edge1) != Edges.IndexOf(edge))
								throw testEx;
					}
				}
				return 0;
			}
//---------------------------------------------------------------
			public int FarVertex(int point)  //farthest
			{
				int farPoint = -1, dist;
				int maxDist = fHull;
				foreach (Vertex vtx in Vertexs)
				{
					dist = vtx.SqrDistance(point);
					if(dist > maxDist)
					{
						maxDist = dist;
						farPoint = vtx.pointRgb8;
					}
				}
				return farPoint;
			}
			
			/// <summary>
			/// Works in stages: -1 when empty, the point itself when it is inside, then the nearest
			/// vertex, then the nearest point on that vertex's edges, then a projection onto either
			/// face of the best edge when it lands inside that face. Face distances are squared and
			/// truncated to int.
			/// </summary>
			public int NearerPoint(int point)  //projeção do ponto
			{
				if(Vertexs.Count == 0)  return -1;
				if(Contains(point))  return point;
				int nearPoint = -1;
				int ldist, distance = int.MaxValue;
				Vertex nearVertex = null;
				foreach (Vertex vtx in Vertexs)
				{
					ldist = vtx.SqrDistance(point);
					if(ldist < distance)
					{
						distance = ldist;
						nearPoint = vtx.pointRgb8;
						nearVertex = vtx;
					}
				}
				Edge nearEdge = null;
				int pointOnEdgeCoef;
				foreach (Edge edge in nearVertex.Edges)
				{
					pointOnEdgeCoef = edge.NearerPoint(point);
					ldist = CoefSqrDistance(point, pointOnEdgeCoef);
					if(ldist < distance)
					{
						distance = ldist;
						nearEdge = edge;
						nearPoint = pointOnEdgeCoef;
					}
				}
				if(nearEdge != null)
				{
					Face face;
					double fdist;
					if(nearEdge.RightFace != null)
					{
						face = nearEdge.RightFace;
						fdist = face.Distance(point);
						ldist = (int)(fdist * fdist);
						if(ldist < distance  &&  face.ProjectsInside(point, false))
						{
							nearPoint = face.RoundedProjectionPoint(point);
							distance = ldist;
						}
					}
					if(nearEdge.LeftFace != null)
					{
						face = nearEdge.LeftFace;
						fdist = face.Distance(point);
						ldist = (int)(fdist * fdist);
						if(ldist < distance  &&  face.ProjectsInside(point, false))
						{
							nearPoint = face.RoundedProjectionPoint(point);
						}
					}
				}
				return nearPoint;
			}

			public int DistanceSqr(int point)
			{
				return CoefSqrDistance(point, NearerPoint(point));
			}
			
			public void GetNearer(int point, out int nearPoint, out int nearDistance)
			{
				nearPoint = NearerPoint(point);
				nearDistance = CoefSqrDistance(point, nearPoint);
			}
			
			/// <summary>
			/// The right face of edge0 is checked first, and null is returned when the edges share
			/// no face.
			/// </summary>
			private Face CommonFace(Edge edge0, Edge edge1)
			{
				if(edge0.RightFace == edge1.RightFace  ||  edge0.RightFace == edge1.LeftFace)
					return edge0.RightFace;
				if(edge0.LeftFace == edge1.RightFace  ||  edge0.LeftFace == edge1.LeftFace)
					return edge0.LeftFace;
				return null;
			}
			
			/// <summary>
			/// Dispatches by stage: equality with the single vertex, the segment, the single face,
			/// or, for a closed hull, no face visible from the point.
			/// </summary>
			public bool Contains(int point)
			{
				Vertex vertex = new Vertex(this, point);
				if(Vertexs.Count == 0)  return false;

				if(Edges.Count == 0)
					return point == Vertexs[0].pointRgb8;
			
				if(Faces.Count == 0)
					return Edges[0].Contains(vertex);
				
				if(Faces.Count == 1)
					return Faces[0].Contains(vertex);
				
				foreach (Face fce in Faces)
				{
					if(fce.IsVisible(point))
						return false;
				}
				return true;
			}
		
			/// <summary>
			/// Starts at the first edge lacking a face. It steps from its end vertex (Vertex1 when
			/// RightFace is null, otherwise Vertex0) to another face-lacking edge at that vertex,
			/// and repeats until it returns to the start.
			/// </summary>
			public List<Edge> GetProfile(int point)
			{
				List<Edge> profile = new List<Edge>();
				int eIdx;
				for (eIdx = 0; eIdx < Edges.Count; eIdx++)
				{
					if(Edges[eIdx].RightFace == null || Edges[eIdx].LeftFace == null)
						break;
				}
				Edge curr = Edges[eIdx];
				do
				{
					profile.Add(curr);
					Vertex vtx = curr.RightFace == null ? curr.Vertex1 : curr.Vertex0;
					foreach (Edge edge in vtx.Edges)
					{
						if(edge == curr)  continue;
						if(edge.RightFace == null || edge.LeftFace == null)
						{
							curr = edge;
							break;
						}
					}
				} while (curr != profile[0]);
				return profile;
			}
				
			public int[] GetPoints()
			{
				int[] points = new int[Vertexs.Count];
				for (int idx = 0; idx < Vertexs.Count; idx++)
					points[idx] = Vertexs[idx].pointRgb8;
				return points;
			}

			/// <summary>
			/// A null array leaves the hull as it is; otherwise the hull is rebuilt from the given
			/// values.
			/// </summary>
			public void SetPoints(int[] points)
			{
				if(points == null)  return;
				Clear();
				foreach(int point in points)
					AddRgb8(point);
			}

			public Color GetColor()
			{
				// The first vertex stands for the hull's color, and Color.Transparent is returned
				// when there are none.
				if(Vertexs.Count > 0)
					return Vertexs[0].GetColor();
				return Color.Transparent;
			}

			public int GetColorPoint()
			{
				if(Vertexs.Count > 0)
					return Vertexs[0].pointRgb8;
				return -1;
			}

			/// <summary>
			/// Adds the eight corners of a cube of side size; with size 1 all eight calls name one
			/// point, so only the first adds a vertex.
			/// </summary>
			public void AddRgb8CellVertexs(int rgb8, int size)
			{
				int Y, Z, X;
				Rgb8ToRGB8(rgb8, out X, out Y, out Z);
				int sz = size - 1;
				AddRGB8(Z, Y, X);
				AddRGB8(Z, Y, X + sz);
				AddRGB8(Z, Y + sz, X);
				AddRGB8(Z, Y + sz, X + sz);
				AddRGB8(Z + sz, Y, X);
				AddRGB8(Z + sz, Y, X + sz);
				AddRGB8(Z + sz, Y + sz, X);
				AddRGB8(Z + sz, Y + sz, X + sz);
			}

			/// <summary>
			/// Rebuilds the hull from its interior lattice cells minus this vertex's value, so the
			/// new vertices are cells from cellClr8List.
			/// </summary>
			public void RemoveVertex(Vertex vtx)
			{
				int point = vtx.pointRgb8;
				List<int> pointList = cellClr8List;
				Clear();
				foreach(int pt in pointList)
					if(pt != point)
						AddRgb8(pt);
			}
		
			/// <summary>
			/// Picks the face with the largest signed Distance (smallest negated value), or null
			/// when there are no faces.
			/// </summary>
			public Face NearerFaceFromInside(int rgb8)
			{
				Face nearFace = null;
				double dist, nearDist = double.MaxValue;
				foreach (Face face in Faces)
				{
					dist = -face.Distance(rgb8);
					if(dist < nearDist)
					{
						nearDist = dist;
						nearFace = face;
					}
				}
				return nearFace;
			}

			public Vertex GetTiedVertex(int rgb8)
			{
				// Follows the nearest face to its nearest edge and then to that edge's nearer
				// vertex.
				Face face = NearerFaceFromInside(rgb8);
				face.RoundedProjectionPoint(rgb8);
				Edge edge = face.NearerEdge(rgb8);
				Vertex vertex = edge.NearerVertex(rgb8);
				return vertex;
			}

			public static int XYZToCoef(int X, int Y, int Z)
			{
				// Example: X=1, Y=2 gives 0x0201 ORed with Z shifted by sGradDir; CoefToXYZ keeps
				// only the low byte of each channel.
				return X | Y << 8 | Z << sGradDir;
			}
			
			public static void CoefToXYZ(int coef, out int X, out int Y, out int Z)
			{
				X = (byte)coef;
				Y = (byte)(coef >> 0x8);
				Z = (byte)(coef >> sGradDir);
			}
			
			/// <summary>
			/// Example: (0,0,0) and (3,4,0) give 25.
			/// </summary>
			public static int CoefSqrDistance(int coef1, int coef2)
			{
				byte X0 = (byte)coef1, Y0 = (byte)(coef1 >> 0x8), Z0 = (byte)(coef1 >> sGradDir);
				byte X1 = (byte)coef2, Y1 = (byte)(coef2 >> 0x8), Z1 = (byte)(coef2 >> sGradDir);
				int x10 = X1 - X0;
				int y10 = Y1 - Y0;
				int z10 = Z1 - Z0;
				return x10 * x10 + y10 * y10 + z10 * z10;
			}
//-----------------------
			public string GetPolyhedronString()
			{
				// Peak 5 with vertices 10 and 20 gives "5, 10,20"; with no vertices only the space
				// after the comma is trimmed, giving "-1,".
				System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
				strBuilder.Append(peak.ToString() + ", ");
				foreach (Vertex vtx in Vertexs)
					strBuilder.Append(vtx.pointRgb8.ToString() + ",");
				if(strBuilder.Length > 0)
					strBuilder.Remove(strBuilder.Length - 1, 1);
				return strBuilder.ToString();
			}
			
			public void SetFromString(string polyhedronString)
			{
				Clear();
				// The first field becomes peak, or -1 when it does not parse; Int32.TryParse
				// accepts the leading space that GetPolyhedronString writes, and fields that do
				// not parse are skipped.
				string[] clrStrArray0 = polyhedronString.Split(new char[]{','});
				int pt;
				if(Int32.TryParse(clrStrArray0[0], out pt))
					peak = pt;
				else
					peak = -1;
				for (int idx = 1; idx < clrStrArray0.Length; idx++)
					if(Int32.TryParse(clrStrArray0[idx], out pt))
						AddRgb8(pt);
			}
//----------------------------------------------------------------------------------
			public int OvlapCount(SortedList<int,int> binList)
			{
				int count = 0;
				foreach (int binKey in binList.Keys)
				{
					if(Contains(binKey))
						count += binList[binKey];
				}
				return count;
			}
			
			[System.Diagnostics.DebuggerDisplay("Edge {Vertex0.X}.{Vertex0.Y}.{Vertex0.Z}:{Vertex1.X}.{Vertex1.Y}.{Vertex1.Z}")]
			public partial class Edge
			{
				/// <summary>
				/// An edge registers itself with both vertices when it is built and holds at most
				/// one face on each side.
				/// </summary>
				public Vertex Vertex0, Vertex1;
				public Face RightFace, LeftFace;
				public Polyhedron Parent;
				
				/// <summary>
				/// Caches the direction vector, squared length, length and unit vector; for
				/// coincident vertices m is 0 and the unit components become NaN.
				/// </summary>
				public int mx, my, mz;
				public int m2;
				public double ux, uy, uz;
				public double m;
				public string idx { get { return Vertex0.idx.ToString() + ", " + Vertex1.idx.ToString(); } }
				public int x0 { get { return Vertex0.X; } }
				public int y0 { get { return Vertex0.Y; } }
				public int z0 { get { return Vertex0.Z; } }
				public int x1 { get { return Vertex1.X; } }
				public int y1 { get { return Vertex1.Y; } }
				public int z1 { get { return Vertex1.Z; } }
				
				public Edge(Polyhedron parent, Vertex vertex0, Vertex vertex1)
				{
					Parent = parent;
					Vertex0 = vertex0;
					Vertex0.AddEdge(this);
					Vertex1 = vertex1;
					Vertex1.AddEdge(this);
					mx = x1 - x0;
					my = y1 - y0;
					mz = z1 - z0;
					m2 = mx * mx + my * my + mz * mz;
					m = Math.Sqrt(m2);
					ux = mx / m;
					uy = my / m;
					uz = mz / m;
				}
				
				/// <summary>
				/// The face goes on the right when this edge's Vertex1 touches next, which means
				/// the edge runs forward in the face's order, and on the left when Vertex0 touches
				/// next; otherwise it throws.
				/// </summary>
				public void SetFace(Face face, Edge next)
				{
					if(Vertex1 == next.Vertex0 || Vertex1 == next.Vertex1)
					{
						RightFace = face;
					}
					else if(Vertex0 == next.Vertex0 || Vertex0 == next.Vertex1)
					{
						LeftFace = face;
					}
					else
						throw testEx;
				}
	
				/// <summary>
				/// Moves the face to the opposite side and clears the side it left; a face on
				/// neither side becomes RightFace and LeftFace is cleared.
				/// </summary>
				public void ChangeFaceSense(Face face)
				{
					if(face == RightFace)
					{
						RightFace = null;
						LeftFace = face;
					}
					else
					{
						LeftFace = null;
						RightFace = face;
					}
				}
			}
		}
	}
}
