/*
 * Walks the boundaries between marked basins on a grid whose nodes each have four surrounding
 * pixels, using the shared buffers of the ip instance and Basin.list indexed by the marks in
 * ip.pMark. An Edgel is one unit step from a node in one of four directions, and it reads the
 * marks, basins and areas of the pixels beside, ahead of and behind it. Edge follows edgels with
 * NextEdgel up to its end node, and nextCoEdge picks the edge that carries the boundary on past a
 * junction. EdgeJoint chains co-edges from its stored start to its end and combines their
 * measures, such as gradient flux and colour difference. Both classes write edgel types into
 * ip.pFlag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace ProcessTools
{
	public partial class ImageProcess
	{
		#region DebuggerInfo

		public partial class Edge
		{
			/// <summary>
			/// Picks the edge that continues past this edge's end node by comparing the areas of
			/// the four pixels around the last edgel, and returns null when the areas leave no
			/// single continuation. The new edge always starts at lastEdgel.disp1, and its
			/// direction is the last edgel's dir0, either straight or turned one step, wrapped with
			/// &amp; 3.
			/// </summary>
			public unsafe Edge nextCoEdge
			{
				get
				{
					Edgel lastEdgel = this.lastEdgel;
					Area rightArea = lastEdgel.rightArea;
					Area frontRightArea = lastEdgel.frontRightArea;
					Area leftArea = lastEdgel.leftArea;
					Area frontLeftArea = lastEdgel.frontLeftArea;
					Edge e = null;
					if (rightArea == frontLeftArea)
					{
						// When the diagonal pairs share areas (right with front left, left with
						// front right), areas alone can't choose a turn, so the gradient-down
						// directions of the four pixels break the tie.
						if (leftArea == frontRightArea)
						{
							int dir0 = (ip.pFlag[lastEdgel.rightPxl] & mGradDownDir) >> 4;
							int dir1 = (ip.pFlag[lastEdgel.leftPxl] & mGradDownDir) >> 4;
							int dir2 = (ip.pFlag[lastEdgel.frontRightPxl] & mGradDownDir) >> 4;
							int dir3 = (ip.pFlag[lastEdgel.frontLeftPxl] & mGradDownDir) >> 4;
							// edir puts this edge's dir1 on the eight-step scale, and ldir and
							// rdir are its two neighbours, wrapped with & 7; for example, dir1 = 0
							// gives edir 0, ldir 7 and rdir 1.
							int edir = this.dir1 << 1;
							int ldir = edir - 1 & 7;
							int rdir = edir + 1 & 7;
							// The turn to dir0 - 1 wins if the right pixel descends along ldir or
							// the front-left pixel descends the opposite way (ldir + 4); otherwise
							// the mirror test picks dir0 + 1, and if neither test holds, e stays
							// null.
							if (dir0 == ldir || dir3 == (ldir + 4 & 7))
								e = new Edge(lastEdgel.disp1, lastEdgel.dir0 - 1 & 3);
							else if (dir1 == rdir || dir2 == (rdir + 4 & 7))
								e = new Edge(lastEdgel.disp1, lastEdgel.dir0 + 1 & 3);
						}
						else if (frontRightArea == rightArea)
							e = new Edge(lastEdgel.disp1, lastEdgel.dir0 - 1 & 3);
					}
					else if (frontLeftArea == leftArea)
					{
						// The left side is unchanged here: go straight if the right side is
						// unchanged too, or turn to dir0 + 1 when both front pixels share one
						// area.
						if (frontRightArea == rightArea)
							e = new Edge(lastEdgel.disp1, lastEdgel.dir0);
						else if (frontRightArea == frontLeftArea)
							e = new Edge(lastEdgel.disp1, lastEdgel.dir0 + 1 & 3);
					}
					return e;
				}
			}

			/// <summary>
			/// Reverses the edge in place by swapping its end nodes and turning each direction half
			/// round with + 2 &amp; 3; for example, dir0 = 0 and dir1 = 1 become dir0 = 3 and dir1
			/// = 2.
			/// </summary>
			public void Invert()
			{
				int t = disp0;
				disp0 = disp1;
				disp1 = t;
				t = dir0;
				dir0 = dir1 + 2 & 3;
				dir1 = t + 2 & 3;
			}

			/// <summary>
			/// Steps to the next edgel by basin marks and returns null at the edge's end node, or
			/// when the marks ahead don't leave exactly one boundary to follow. The next edgel
			/// starts at edgel.disp1 and goes straight, or turns one step when the mark changes on
			/// one side only.
			/// </summary>
			public Edgel NextEdgel(Edgel edgel)
			{
				if (edgel.disp1 == disp1)
					return null;
				// The right side changes ahead, which is only valid if both front pixels and the
				// left pixel carry one mark; in that case the boundary turns to dir0 + 1.
				if (edgel.frontRightMark != edgel.rightMark)
				{
					if (edgel.frontLeftMark != edgel.frontRightMark || edgel.frontLeftMark != edgel.leftMark)
						return null;
					else
						return new Edgel(edgel.disp1, edgel.dir0 + 1 & 3);
				}
				else if (edgel.frontLeftMark != edgel.leftMark)
				{
					if (edgel.frontLeftMark != edgel.frontRightMark)
						return null;
					else
						return new Edgel(edgel.disp1, edgel.dir0 - 1 & 3);
				}
				else
					return new Edgel(edgel.disp1, edgel.dir0);
			}

			/// <summary>
			/// Mirrors NextEdgel backwards using the back marks. The new start node is disp0 -
			/// dir4Inc[newDir], so the returned edgel's disp1 lands back on edgel.disp0. Returns
			/// null at the edge's start node or where the back marks are ambiguous.
			/// </summary>
			public Edgel PreEdgel(Edgel edgel)
			{
				if (edgel.disp0 == disp0)
					return null;
				if (edgel.backRightMark != edgel.rightMark)
				{
					if (edgel.backLeftMark != edgel.backRightMark || edgel.backLeftMark != edgel.leftMark)
						return null;
					else
						return new Edgel(edgel.disp0 - ip.dir4Inc[edgel.dir0 - 1 & 3], edgel.dir0 - 1 & 3);
				}
				else if (edgel.backLeftMark != edgel.leftMark)
				{
					if (edgel.backLeftMark != edgel.backRightMark)
						return null;
					else
						return new Edgel(edgel.disp0 - ip.dir4Inc[edgel.dir0 + 1 & 3], edgel.dir0 + 1 & 3);
				}
				else
					return new Edgel(edgel.disp0 - ip.dir4Inc[edgel.dir0], edgel.dir0);
			}

			/// <summary>
			/// Walks every edgel after the first, each paired with the one before it. Sums the
			/// signed gradient at each edgel's start node, weighted by SinS of the angle between
			/// the gradient direction and the local path direction. count receives the number of
			/// edgels that fell inside the angle windows; the first edgel itself is never sampled.
			/// </summary>
			public unsafe int GradFluxSum(out int count)
			{
				int sum = 0;
				count = 0;
				Edgel preEdgel = firstEdgel;
				for (Edgel edgel = NextEdgel(preEdgel); edgel != null; edgel = NextEdgel(edgel))
				{
					int grad = (ip.pGradXY[edgel.disp0] & mGradDir) >> sGradDir;
					// The turn is wrapped into -2..1: going from 3 to 0 gives -3, which becomes 1,
					// and going from 0 to 2 gives 2, which becomes -2.
					int dirSlopeDy0 = edgel.dir0 - preEdgel.dir0;
					if (dirSlopeDy0 < -2)
						dirSlopeDy0 += 4;
					if (dirSlopeDy0 >= 2)
						dirSlopeDy0 -= 4;
					// dirSlope is the previous direction on the eight-step scale plus the turn,
					// and rad measures the gradient direction from it at 32 per step. For example,
					// preEdgel.dir0 = 1 with no turn gives dirSlope 2, so a grad of 100 yields rad
					// 36, which passes the window test.
					int dirSlope = (preEdgel.dir0 << 1) + dirSlopeDy0;
					int rad = grad - dirSlope * 32;
					// A negative difference is raised by fRidgeE before the window test.
					if (rad < 0)
						rad += fRidgeE;
					// Only rad strictly inside 32..96 or 160..224 contributes; edgels outside
					// these windows are neither summed nor counted.
					if (rad > 32 && rad < 96 ||
						rad > 160 && rad < 224)
					{
						// The (short) cast keeps the low 16 bits of pGradXY as a signed magnitude.
						sum += (short)ip.pGradXY[edgel.disp0] * SinS[rad];
						++count;
					}
					preEdgel = edgel;
				}
				// The shift divides the weighted sum by 256, rounding toward negative infinity for
				// negative sums; callers divide by count themselves.
				return sum >> 8;
			}

			/// <summary>
			/// Mean flux per counted edgel; returns zero when no edgel fell in the windows, so
			/// there is no division by zero.
			/// </summary>
			public int gradFlux
			{
				get
				{
					int count;
					int sum = GradFluxSum(out count);
					if (count <= 0)
						return 0;
					return sum / count;
				}
			}

			public int absGradFlux
			{
				get
				{
					return Math.Abs(gradFlux);
				}

			}

			/// <summary>
			/// If the first edgel already has its path bit set, the edge is left untouched and
			/// false is returned; otherwise every edgel up to the end node is typed Primary.
			/// </summary>
			public bool MarkPrimary()
			{
				Edgel edgel = firstEdgel;
				if (edgel.isPath)
					return false;
				for (; edgel != null; edgel = NextEdgel(edgel))
					edgel.type = Edgel.Type.Primary;
				return true;
			}

			/// <summary>
			/// Does the same as MarkPrimary, and also sets fFixed on both nodes of every edgel,
			/// which flags the edge's whole chain of nodes.
			/// </summary>
			public unsafe bool MarkLimit()
			{
				Edgel edgel = firstEdgel;
				if (edgel.isPath)
					return false;
				for (; edgel != null; edgel = NextEdgel(edgel))
				{
					edgel.type = Edgel.Type.Primary;
					ip.pFlag[edgel.disp0] |= fFixed;
					ip.pFlag[edgel.disp1] |= fFixed;
				}
				return true;
			}

			public bool MarkSecondary()
			{
				Edgel edgel = firstEdgel;
				if (edgel.isPath)
					return false;
				for (; edgel != null; edgel = NextEdgel(edgel))
					edgel.type = Edgel.Type.Secondary;
				return true;
			}

			/// <summary>
			/// Unlike the other Mark methods, this skips the isPath check and always retypes every
			/// edgel.
			/// </summary>
			public void MarkDone()
			{
				for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
					edgel.type = Edgel.Type.Done;
			}

			/// <summary>
			/// On the basin to the right of the lowest-gradient edgel, stores that edgel's left
			/// pixel as the bridge.
			/// </summary>
			public void SetBridge()
			{
				int minGrad;
				Edgel edgel = MinGradEdgel(out minGrad);
				edgel.rightBasin.bridge = edgel.leftPxl;
			}
			
			/// <summary>
			/// Maps each pixel beside the middle edgel through ip.GradDownFlatPxl, then returns
			/// Color10DistanceSqr of the two pClr10 colours and passes both pixels out. The
			/// gradDownFlatDifSqr property below computes the same value without the out
			/// parameters.
			/// </summary>
			public unsafe int GradDownFlatDifSqr(out int rightFlatPxl, out int leftFlatPxl)
			{
				Edgel col = middleEdgel;
				rightFlatPxl = ip.GradDownFlatPxl(col.rightPxl);
				leftFlatPxl = ip.GradDownFlatPxl(col.leftPxl);
				return Color10DistanceSqr(ip.pClr10[rightFlatPxl], ip.pClr10[leftFlatPxl]);
			}

			public unsafe int gradDownFlatDifSqr
			{

				get
				{
					Edgel col = middleEdgel;
					int rightFlatPxl = ip.GradDownFlatPxl(col.rightPxl);
					int leftFlatPxl = ip.GradDownFlatPxl(col.leftPxl);
					return Color10DistanceSqr(ip.pClr10[rightFlatPxl], ip.pClr10[leftFlatPxl]);
				}
			}

			/// <summary>
			/// Uses the same pixel pair but Color10SignedDist, with the right pixel's colour passed
			/// first; GradDownSignedDist below also hands the pixels back.
			/// </summary>
			public unsafe int gradDownSignedDist
			{
				get
				{
					Edgel col = middleEdgel;
					int rightFlatPxl = ip.GradDownFlatPxl(col.rightPxl);
					int leftFlatPxl = ip.GradDownFlatPxl(col.leftPxl);
					return Color10SignedDist(ip.pClr10[rightFlatPxl], ip.pClr10[leftFlatPxl]);
				}
			}

			public unsafe int GradDownSignedDist(out int rightFlatPxl, out int leftFlatPxl)
			{
				Edgel col = middleEdgel;
				rightFlatPxl = ip.GradDownFlatPxl(col.rightPxl);
				leftFlatPxl = ip.GradDownFlatPxl(col.leftPxl);
				return Color10SignedDist(ip.pClr10[rightFlatPxl], ip.pClr10[leftFlatPxl]);
			}

			/// <summary>
			/// One halfPoint per edgel, in walking order from first to last.
			/// </summary>
			public List<PointF> pointList
			{
				get
				{
					List<PointF> pList = new List<PointF>();
					for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
						pList.Add(edgel.halfPoint);
					return pList;
				}
			}

			/// <summary>
			/// Lists the start node of each edgel, so the edge's final node disp1 is not included.
			/// </summary>
			public List<int> nodeList
			{
				get
				{
					List<int> nList = new List<int>();
					for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
						nList.Add(edgel.disp0);
					return nList;
				}
			}

			/// <summary>
			/// debug
			/// </summary>
			/// <returns></returns>
			public List<string> DebugInfoList()
			{
				List<string> infoList = new List<string>();
				// The list goes to _DebugInfoList as its state object through
				// ip.PointerEnabledRun, and is returned after that call.
				ip.PointerEnabledRun(new ObjectHandler(_DebugInfoList), infoList);
				return infoList;
			}
			public void _DebugInfoList(object infoList)
			{
				List<string> list = infoList as List<string>;
				list.Add("(" + disp0.ToString() + "." + dir0.ToString() + ":" + disp1.ToString() + "." + dir1.ToString() + ")");
				list.Add("minGrad " + minGrad.ToString());
				list.Add("gradFlux " + gradFlux.ToString());
				// intSqrt turns the squared colour distance back to the colour scale.
				int flatDif = intSqrt(gradDownFlatDifSqr);
				list.Add("flatDif " + flatDif.ToString());
				Edgel edgel = middleEdgel;
				float minSlope, maxSlope;
				// maxSlope is the first out argument, so "SlopeDif" shows minSlope and "SlopeDist"
				// shows maxSlope.
				ip.EdgelSlope(edgel.disp0, edgel.dir0, out maxSlope, out minSlope);
				list.Add("SlopeDif " + minSlope.ToString());
				list.Add("SlopeDist " + maxSlope.ToString());
				list.Add("isMergedBasin " + isMergedBasin.ToString());
			}

		}

		#endregion

		#region work with EdgeJoint


		/// <summary>
		/// A chain of co-edges joined end to end, with its start (disp0, dir0) and end (disp1,
		/// dir1) packed into flags0 and flags1. The chain measures loop via nextCoEdge until the
		/// chain ends or wraps back to the start.
		/// </summary>
		[DebuggerDisplay("Edge {disp0}.{dir0}:{disp1}.{dir1}")]
		public class EdgeJoint
		{
			/// <summary>
			/// Returns an Edge, not a joint, for the edgel at disp/dir only when its two sides
			/// carry different marks, and null inside a single mark.
			/// </summary>
			public static Edge TryNew(int disp, int dir)
			{
				Edgel edgel = new Edgel(disp, dir);
				if (edgel.rightMark != edgel.leftMark)
					return new Edge(edgel);
				else
					return null;
			}


			/// <summary>
			/// Holds the node index in the low 24 bits (mDisp) and the direction in bits 24 and 25
			/// (mDir, sDir); for example, disp0 = 1000 and dir0 = 2 pack to 33555432.
			/// </summary>
			public int flags0 = 0;
			public Int32 disp0
			{
				get { return flags0 & mDisp; }
				// The value is ORed in without masking, so it must fit in 24 bits or it lands in
				// the direction bits; likewise, directions must stay within 0..3.
				set
				{
					flags0 &= ~mDisp;
					flags0 |= value;
				}
			}
			public Int32 dir0
			{
				get { return (flags0 & mDir) >> sDir; }
				set
				{
					flags0 &= ~mDir;
					flags0 |= value << sDir;
				}
			}
			public int flags1 = 0;
			public Int32 disp1
			{
				get { return flags1 & mDisp; }
				set
				{
					flags1 &= ~mDisp;
					flags1 |= value;
				}
			}
			public Int32 dir1
			{
				get { return (flags1 & mDir) >> sDir; }
				set
				{
					flags1 &= ~mDir;
					flags1 |= value << sDir;
				}
			}

			/// <summary>
			/// Both read from the start node, giving the same marks as firstEdgel.rightMark and
			/// firstEdgel.leftMark.
			/// </summary>
			public unsafe int mark0
			{
				get { return (ip.pMark + disp0)[ip.nodeToRightPxl[dir0]]; }
			}
			public unsafe int mark1
			{
				get { return (ip.pMark + disp0)[ip.nodeToLeftPxl[dir0]]; }
			}

			public const int mDisp = (1 << 24) - 1;
			/// <summary>
			/// Shift binds looser than minus, so this is 3 &lt;&lt; 24.
			/// </summary>
			public const int mDir = (1 << 2) - 1 << 24;
			public const int sDir = 24;

			/// <summary>
			/// debug
			/// </summary>
			public Edge firstEdge { get { return new Edge(disp0, dir0); } }

			/// <summary>
			/// Builds a fresh Edgel on each access; the walks compare positions by disp/dir, never
			/// by reference.
			/// </summary>
			public Edgel firstEdgel { get { return new Edgel(disp0, dir0); } }
			public Area leftArea { get { return firstEdgel.leftArea; } }
			public Area rightArea { get { return firstEdgel.rightArea; } }

			/// <summary>
			/// Counts edgels from the first until NextEdgel returns null.
			/// </summary>
			public int count
			{
				get
				{
					int cnt = 0;
					for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
						++cnt;
					return cnt;
				}
			}

			public EdgeJoint(Edgel edgel)
				: this(edgel.disp0, edgel.dir0)
			{
			}

			/// <summary>
			/// Inverts the edge at disp/dir and follows nextCoEdge from it until there is none or
			/// the walk would return to the inverted start; inverting the last edge found gives the
			/// joint's start. A forward walk from that start, with the same stop rules, finds the
			/// last edge, whose end becomes disp1/dir1.
			/// </summary>
			public EdgeJoint(int disp, int dir)
			{
				Edge outEdge = new Edge(disp, dir);
				outEdge.Invert();
				Edge firstEdge, inEdge;
				int disp00 = outEdge.disp0;
				int dir00 = outEdge.dir0;
				int cnt = 0;
				while ((firstEdge = outEdge.nextCoEdge) != null)
				{
					if (firstEdge.disp0 == disp00 && firstEdge.dir0 == dir00)
						break;
					outEdge = firstEdge;
					// Each walk throws testEx once it passes 301 steps.
					if (cnt++ > 300)
						throw testEx;
				}
				outEdge.Invert();
				this.disp0 = outEdge.disp0;
				this.dir0 = outEdge.dir0;
				outEdge = new Edge(this.disp0, this.dir0);
				cnt = 0;
				while ((inEdge = outEdge.nextCoEdge) != null)
				{
					if (inEdge.disp0 == this.disp0 && inEdge.dir0 == this.dir0)
						break;
					outEdge = inEdge;
					if (cnt++ > 300)
						throw testEx;
				}
				// The end comes from outEdge, the last edge reached before the walk stopped.
				this.disp1 = outEdge.disp1;
				this.dir1 = outEdge.dir1;
			}

			/// <summary>
			/// Works like nextCoEdge, but returns null once the chain wraps back to this joint's
			/// start, so loops over a closed chain terminate.
			/// </summary>
			public Edge NextCoEdge(Edge edge)
			{
				Edge nextCoEdge = edge.nextCoEdge;
				if (nextCoEdge == null || (nextCoEdge.disp0 == this.disp0 && nextCoEdge.dir0 == this.dir0))
					return null;
				return nextCoEdge;
			}

			/// <summary>
			/// Takes the minimum, over the chain's edges, of the measure chosen by pathMode; edges
			/// scoring 12, 7 and 9 give 7. Any other mode throws testEx, and MaxFlatDif compares
			/// squared distances.
			/// </summary>
			public int PathLvl(CtrMode pathMode)
			{
				int minPathLvl = int.MaxValue;
				int pathGrad;
				Edge edge = firstEdge;
				do
				{
					switch (pathMode)
					{
						case CtrMode.MaxMinGrad:
							pathGrad = edge.minGrad;
							break;
						case CtrMode.MaxGradFlux:
							pathGrad = edge.gradFlux;
							break;
						case CtrMode.MaxFlatDif:
							pathGrad = edge.gradDownFlatDifSqr;
							break;
						default:
							throw testEx;
					}
					if (pathGrad < minPathLvl)
						minPathLvl = pathGrad;
					edge = edge.nextCoEdge;
				}
				while (edge != null && (edge.disp0 != disp0 || edge.dir0 != dir0));
				return minPathLvl;
			}

			public int angle
			{
				get
				{
					int angle = 0;
					Edge coEdge = firstEdge;
					do
					{
						angle += coEdge.angle;
						coEdge = coEdge.nextCoEdge;
					}
					while (coEdge != null && (coEdge.disp0 != disp0 || coEdge.dir0 != dir0));
					return angle;
				}
			}

			public void Invert()
			{
				int t = disp0;
				disp0 = disp1;
				disp1 = t;
				t = dir0;
				dir0 = dir1 + 2 & 3;
				dir1 = t + 2 & 3;
			}

			/// <summary>
			/// Finds the edgel with the lowest sum of its two node gradients and returns half that
			/// sum as minGrad; for example, 10 + 15 = 25 gives minGrad 12. firstEdgel is never
			/// null, so at least one edgel is tested and the result is non-null.
			/// </summary>
			public Edgel MinGradEdgel(out int minGrad)
			{
				Edgel minGradEdgel = null;
				minGrad = int.MaxValue;
				for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
				{
					int edgelGrad = edgel.grad0 + edgel.grad1;
					if (edgelGrad < minGrad)
					{
						minGrad = edgelGrad;
						minGradEdgel = edgel;
					}
				}
				minGrad = minGrad >> 1;
				return minGradEdgel;
			}

			/// <summary>
			/// Steps like Edge.NextEdgel but compares areas instead of marks, so mark changes
			/// inside one area don't stop the walk; it ends when the edgel reaches disp1 heading
			/// along dir1.
			/// </summary>
			public Edgel NextEdgel(Edgel edgel)
			{
				if (edgel.disp1 == disp1 && edgel.dir0 == dir1)
					return null;
				if (edgel.frontRightArea != edgel.rightArea)
				{
					if (edgel.frontLeftArea != edgel.frontRightArea || edgel.frontLeftArea != edgel.leftArea)
						return null;
					else
						return new Edgel(edgel.disp1, edgel.dir0 + 1 & 3);
				}
				else if (edgel.frontLeftArea != edgel.leftArea)
				{
					if (edgel.frontLeftArea != edgel.frontRightArea)
						return null;
					else
						return new Edgel(edgel.disp1, edgel.dir0 - 1 & 3);
				}
				else
					return new Edgel(edgel.disp1, edgel.dir0);
			}

			public Edgel PreEdgel(Edgel edgel)
			{
				if (edgel.disp0 == disp0)
					return null;
				if (edgel.backRightMark != edgel.rightMark)
				{
					if (edgel.backLeftMark != edgel.backRightMark || edgel.backLeftMark != edgel.leftMark)
						return null;
					else
						return new Edgel(edgel.disp0 - ip.dir4Inc[edgel.dir0 - 1 & 3], edgel.dir0 - 1 & 3);
				}
				else if (edgel.backLeftMark != edgel.leftMark)
				{
					if (edgel.backLeftMark != edgel.backRightMark)
						return null;
					else
						return new Edgel(edgel.disp0 - ip.dir4Inc[edgel.dir0 + 1 & 3], edgel.dir0 + 1 & 3);
				}
				else
					return new Edgel(edgel.disp0 - ip.dir4Inc[edgel.dir0], edgel.dir0);
			}

			/// <summary>
			/// Adds each edge's weighted sum and counted edgels, so gradFlux below is the mean over
			/// all counted edgels in the chain rather than a mean of the edge means.
			/// </summary>
			public int GradFluxSum(out int count)
			{
				int gradFluxSum = 0;
				count = 0;
				Edge edge = firstEdge;
				int edgeCount;
				do
				{
					gradFluxSum += edge.GradFluxSum(out edgeCount);
					count += edgeCount;
					edge = edge.nextCoEdge;
				}
				while (edge != null && (edge.disp0 != this.disp0 || edge.dir0 != this.dir0));
				return gradFluxSum;
			}

			public int gradFlux
			{
				get
				{
					int count;
					int sum = GradFluxSum(out count);
					if (count <= 0)
						return 0;
					return sum / count;
				}
			}

			public int absGradFlux
			{
				get
				{
					return Math.Abs(gradFlux);
				}

			}

			/// <summary>
			/// Weights each edge's squared colour difference by its edgel count; for example,
			/// counts 3 and 1 with values 100 and 20 give a sum of 320 over a count of 4.
			/// </summary>
			public int GradDownFlatDifSqrSum(out int count)
			{
				int sum = 0;
				count = 0;
				Edge edge = firstEdge;
				do
				{
					int edgeCount = edge.count;
					sum += edge.gradDownFlatDifSqr * edgeCount;
					count += edgeCount;
					edge = edge.nextCoEdge;
				}
				while (edge != null && (edge.disp0 != this.disp0 || edge.dir0 != this.dir0));
				return sum;
			}

			public int gradDownFlatDifSqr
			{
				get
				{
					int count;
					// Divides the weighted sum by the chain's total edgel count, giving 80 in the
					// example above.
					return GradDownFlatDifSqrSum(out count) / count;
				}
			}

			/// <summary>
			/// Uses the same edge-count weighting as GradDownFlatDifSqrSum, applied to the signed
			/// colour distance.
			/// </summary>
			public int GradDownSignedDistSum(out int count)
			{
				int sum = 0;
				count = 0;
				Edge edge = firstEdge;
				do
				{
					int edgeCount = edge.count;
					sum += edge.gradDownSignedDist * edgeCount;
					count += edgeCount;
					edge = edge.nextCoEdge;
				}
				while (edge != null && (edge.disp0 != this.disp0 || edge.dir0 != this.dir0));
				return sum;
			}

			public int gradDownSignedDist
			{
				get
				{
					int count;
					return GradDownSignedDistSum(out count) / count;
				}
			}

			public List<PointF> pointList
			{
				get
				{
					List<PointF> pList = new List<PointF>();
					for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
						pList.Add(edgel.halfPoint);
					return pList;
				}
			}

			public List<int> nodeList
			{
				get
				{
					List<int> nList = new List<int>();
					for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
					{
						// Every listed node must sit between two different marks; an edgel with
						// the same mark on both sides throws testEx.
						if (edgel.rightMark == edgel.leftMark)
							throw testEx;
						nList.Add(edgel.disp0);
					}
					return nList;
				}
			}

			/// <summary>
			/// Stops at the first edge whose first edgel is already a path and returns false; edges
			/// before that one stay marked.
			/// </summary>
			public bool MarkPrimary()
			{
				Edge e = firstEdge;
				do
				{
					if (!e.MarkPrimary())
						return false;
					e = e.nextCoEdge;
				} while (e != null && (e.disp0 != this.disp0 || e.dir0 != dir0));
				return true;
			}

			public bool MarkSecondary()
			{
				Edge e = firstEdge;
				do
				{
					if (!e.MarkSecondary())
						return false;
					e = e.nextCoEdge;
				} while (e != null && (e.disp0 != this.disp0 || e.dir0 != dir0));
				return true;
			}

			public void MarkDone()
			{
				Edge e = firstEdge;
				do
				{
					e.MarkDone();
					e = e.nextCoEdge;
				} while (e != null && (e.disp0 != this.disp0 || e.dir0 != dir0));
			}

			public override bool Equals(object obj)
			{
				// Joints are equal when their start node and start direction match; the end is not
				// compared.
				if (obj is EdgeJoint glement && glement.disp0 == disp0 && glement.dir0 == dir0)
					return true;
				return false;
			}

			public override int GetHashCode()
			{
				return disp0.GetHashCode() + disp1.GetHashCode();
			}

			/// <summary>
			/// debug
			/// </summary>
			/// <returns></returns>
			public List<string> DebugInfoList()
			{
				List<string> infoList = new List<string>();
				ip.PointerEnabledRun(new ObjectHandler(_DebugInfoList), infoList);
				return infoList;
			}
			public void _DebugInfoList(object infoList)
			{
				List<string> list = infoList as List<string>;
				list.Add("EdgeJoint(" + disp0.ToString() + "." + dir0.ToString() + ":" + disp1.ToString() + "." + dir1.ToString() + ")");
				list.Add("gradFlux " + gradFlux.ToString());
				int flatDif = intSqrt(gradDownFlatDifSqr);
				list.Add("flatDif " + flatDif.ToString());
				list.Add("signDist " + gradDownSignedDist.ToString());
			}
		}

		#endregion

		#region Edgel

		[DebuggerDisplay("Edgel {disp0}.{dir0}")]
		public partial class Edgel
		{
			/// <summary>
			/// disp0 is the start node index, and dir0, in 0..3, indexes the per-direction offset
			/// tables.
			/// </summary>
			public int disp0;
			public int dir0;

			/// <summary>
			/// Returns the signed turn from dir0 to dir1, wrapped into -2..2; for example, Angle(3,
			/// 0) gives -3 + 4 = 1, and a half turn stays at 2 or -2 depending on the order.
			/// </summary>
			public static int Angle(int dir0, int dir1)
			{
				int angle = dir1 - dir0;
				if (angle > 2)
					return angle - 4;
				else if (angle < -2)
					return angle + 4;
				else
					return angle;
			}

			public Edgel(int eDisp, int eDir)
			{
				disp0 = eDisp;
				dir0 = eDir;
			}
			/// <summary>
			/// A node index plus a per-direction offset gives a pixel index, because nodes and
			/// pixels share one index space in ip's buffers.
			/// </summary>
			public int rightPxl
			{
				get
				{
					return disp0 + ip.nodeToRightPxl[dir0];
				}
			}
			public int leftPxl
			{
				get
				{
					return disp0 + ip.nodeToLeftPxl[dir0];
				}
			}

			public int frontRightPxl
			{
				get
				{
					return disp0 + ip.nodeToFrontRightPxl[dir0];
				}
			}
			public int frontLeftPxl
			{
				get
				{
					return disp0 + ip.nodeToFrontLeftPxl[dir0];
				}
			}
			public int backRightPxl
			{
				get
				{
					return disp0 + ip.nodeToBackRightPxl[dir0];
				}
			}
			public int backLeftPxl
			{
				get
				{
					return disp0 + ip.nodeToBackLeftPxl[dir0];
				}
			}

			/// <summary>
			/// The getter reads the type bits for dir0 at disp0. The setter also writes the bits
			/// for dir1 at disp1, so the same edgel reads the same type from its other node.
			/// </summary>
			public unsafe Type type
			{
				get { return (Type)((ip.pFlag[disp0] & mEdgelType[dir0]) >> sEdgelType[dir0]); }
				set
				{
					ip.pFlag[disp0] &= ~mEdgelType[dir0];
					ip.pFlag[disp0] |= (int)value << sEdgelType[dir0];
					ip.pFlag[disp1] &= ~mEdgelType[dir1];
					ip.pFlag[disp1] |= (int)value << sEdgelType[dir1];
				}
			}
			/// <summary>
			/// Only the bit on the disp0 side is read.
			/// </summary>
			public unsafe bool isPath
			{
				get { return (ip.pFlag[disp0] & mEdgelIsPath[dir0]) != 0; }
			}
			/// <summary>
			/// Each mark reads pMark at the same pixel index that the matching Pxl property
			/// computes.
			/// </summary>
			public unsafe int rightMark
			{
				get { return (ip.pMark + disp0)[ip.nodeToRightPxl[dir0]]; }
			}
			public unsafe int leftMark
			{
				get { return (ip.pMark + disp0)[ip.nodeToLeftPxl[dir0]]; }
			}
			public unsafe int frontRightMark
			{
				get { return (ip.pMark + disp0)[ip.nodeToFrontRightPxl[dir0]]; }
			}
			public unsafe int frontLeftMark
			{
				get { return (ip.pMark + disp0)[ip.nodeToFrontLeftPxl[dir0]]; }
			}
			public unsafe int backRightMark
			{
				get { return (ip.pMark + disp0)[ip.nodeToBackRightPxl[dir0]]; }
			}
			public unsafe int backLeftMark
			{
				get { return (ip.pMark + disp0)[ip.nodeToBackLeftPxl[dir0]]; }
			}

			/// <summary>
			/// Basins are looked up in Basin.list by mark, so every mark must be a valid index into
			/// it.
			/// </summary>
			public Basin rightBasin
			{
				get { return Basin.list[rightMark]; }
			}
			public Basin leftBasin
			{
				get { return Basin.list[leftMark]; }
			}
			public Basin frontRightBasin
			{
				get { return Basin.list[frontRightMark]; }
			}
			public Basin frontLeftBasin
			{
				get { return Basin.list[frontLeftMark]; }
			}
			public Basin backRightBasin
			{
				get { return Basin.list[backRightMark]; }
			}
			public Basin backLeftBasin
			{
				get { return Basin.list[backLeftMark]; }
			}

			public Basin rightMergedBasin
			{
				get { return Basin.list[rightMark].mergeBasin; }
			}
			public Basin leftMergedBasin
			{
				get { return Basin.list[leftMark].mergeBasin; }
			}
			public Basin frontRightMergedBasin
			{
				get { return Basin.list[frontRightMark].mergeBasin; }
			}
			public Basin frontLeftMergedBasin
			{
				get { return Basin.list[frontLeftMark].mergeBasin; }
			}
			public Basin backRightMergedBasin
			{
				get { return Basin.list[backRightMark].mergeBasin; }
			}
			public Basin backLeftMergedBasin
			{
				get { return Basin.list[backLeftMark].mergeBasin; }
			}

			public Area rightArea
			{
				get { return Basin.list[rightMark].area; }
			}
			public Area leftArea
			{
				get { return Basin.list[leftMark].area; }
			}
			public Area frontRightArea
			{
				get { return Basin.list[frontRightMark].area; }
			}
			public Area frontLeftArea
			{
				get { return Basin.list[frontLeftMark].area; }
			}
			public Area backRightArea
			{
				get { return Basin.list[backRightMark].area; }
			}
			public Area backLeftArea
			{
				get { return Basin.list[backLeftMark].area; }
			}

			public Region rightRegion
			{
				get { return Basin.list[rightMark].region; }
			}
			public Region leftRegion
			{
				get { return Basin.list[leftMark].region; }
			}
			public Region frontRightRegion
			{
				get { return Basin.list[frontRightMark].region; }
			}
			public Region frontLeftRegion
			{
				get { return Basin.list[frontLeftMark].region; }
			}
			public Region backRightRegion
			{
				get { return Basin.list[backRightMark].region; }
			}
			public Region backLeftRegion
			{
				get { return Basin.list[backLeftMark].region; }
			}

			public Layer rightLayer
			{
				get { return Basin.list[rightMark].region.layer; }
			}
			public Layer leftLayer
			{
				get { return Basin.list[leftMark].region.layer; }
			}
			public Layer frontRightLayer
			{
				get { return Basin.list[frontRightMark].region.layer; }
			}
			public Layer frontLeftLayer
			{
				get { return Basin.list[frontLeftMark].region.layer; }
			}
			public Layer backRightLayer
			{
				get { return Basin.list[backRightMark].region.layer; }
			}
			public Layer backLeftLayer
			{
				get { return Basin.list[backLeftMark].region.layer; }
			}

			public PointF nodePoint
			{
				get { return ip.NodeToPointF(disp0); }
			}

			/// <summary>
			/// The node one step along dir0, via dir4Inc; dir1 is the reverse direction, so dir0 =
			/// 1 gives dir1 = 3.
			/// </summary>
			public Int32 disp1
			{
				get
				{ return disp0 + ip.dir4Inc[dir0]; }
			}

			public Int32 dir1
			{
				get { return dir0 + 2 & 3; }
			}

			public bool isMergedRegion
			{
				get
				{
					return rightRegion == leftRegion;
				}
			}


			/// <summary>
			/// True when both sides resolve to the same mergeBasin, even if their own basins
			/// differ.
			/// </summary>
			public bool isMergedBasin
			{
				get
				{
					return this.rightBasin.mergeBasin == this.leftBasin.mergeBasin;
				}
			}

			/// <summary>
			/// The low 16 bits of pGradXY read as signed; GradFluxSum takes the gradient direction
			/// from higher bits of the same word.
			/// </summary>
			public unsafe int grad0
			{
				get
				{
					return (short)ip.pGradXY[disp0];
				}
			}

			public unsafe int grad1
			{
				get
				{
					return (short)ip.pGradXY[disp1];
				}
			}

			/// <summary>
			/// Picks a direction from which of the four pixels around node (NW, SW, SE, NE) have
			/// nonzero marks. For example, NW and SW set with SE zero gives 1, NW set with SW zero
			/// gives 2, and all four zero gives 0.
			/// </summary>
			public static unsafe Edgel LimitEdgel(int node)
			{
				if ((ip.pMark + node)[ip.nodeToPxlNW] != 0)
					if ((ip.pMark + node)[ip.nodeToPxlSW] != 0)
						if ((ip.pMark + node)[ip.nodeToPxlSE] != 0)
							return new Edgel(node, 0);
						else
							return new Edgel(node, 1);
					else
						return new Edgel(node, 2);
				else
					if ((ip.pMark + node)[ip.nodeToPxlSW] != 0)
					if ((ip.pMark + node)[ip.nodeToPxlSE] != 0)
						if ((ip.pMark + node)[ip.nodeToPxlNE] != 0)
							return new Edgel(node, 3);
						else
							return new Edgel(node, 0);
					else
						return new Edgel(node, 1);
				else
					if ((ip.pMark + node)[ip.nodeToPxlSE] != 0)
					if ((ip.pMark + node)[ip.nodeToPxlNE] != 0)
						return new Edgel(node, 3);
					else
						return new Edgel(node, 0);
				else
					return new Edgel(node, 0);
			}
		}

		#endregion

	}
}
