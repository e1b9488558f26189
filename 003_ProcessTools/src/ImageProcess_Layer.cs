/*
 * Groups colours into layers, and layers into a joint that belongs to a filter. A joint is built
 * from text: layers are separated by '/', colours inside a layer by ',', and the layers are sorted
 * by average colour. Every Layer adds itself to a static list, and that list's count becomes its
 * id. A layer compares colours with LxyDistSqr and its filter's chromaWeight. From its sorted
 * pairwise distances, Split and GetConnectionPairs merge clusters from nearest to farthest: Split
 * returns the last two clusters, and GetConnectionPairs returns every merging pair. BuildBlobs
 * walks the global region list and groups this layer's regions into blobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Diagnostics;

namespace ProcessTools
{
public partial class ImageProcess
{
	public partial class LayerJoint : List<Layer>
	{
		public ColorFilter	filter;
		public string		name;

		/// <summary>
		/// A joint counts as accepted when its filter uses it as either the accept joint or the
		/// default joint.
		/// </summary>
		public bool			isAccept
		{
			get
			{
				return filter.acceptJoint == this || filter.defaultJoint == this;
			}
		}
		public		LayerJoint(ColorFilter filter,string name,string jointString)
		{
			this.filter = filter;
			this.name = name;
			SetFromString(jointString);
		}
		/// <summary>
		/// A null or empty string leaves the joint empty. Otherwise each '/' part becomes a layer,
		/// and the layers are ordered by increasing lxyAvg.
		/// </summary>
		public void	SetFromString(string jointString)
		{
			Clear();
			if(jointString == null || jointString == string.Empty)
				return;
			string[] layerStrings = jointString.Split('/');
			foreach(string ls in layerStrings) {
				Layer l = new Layer(this,ls);
				if(l.colorList.Count == 0) throw testEx;
				Add(l);
			}
			Sort(Layer.IncreasingLuma);
		}
	}
	[DebuggerDisplay("Layer {id}, lxyAvg {lxyAvg}")]
	public class Layer
	{
		/// <summary>
		/// Every constructor chains to Layer(joint), so each layer created, including those made by
		/// Split, is appended here, and its id is its position.
		/// </summary>
		static public	List<Layer>	list = new List<Layer>();

		public List<Blob>			blobList {get;set;}

		public List<Int32>			colorList;
		public int					id;
		public LayerJoint			joint;
		public ColorFilter			filter => joint.filter;
		public bool					isAccepted => joint.isAccept;
		public bool					merged;
		public int					idx => joint.IndexOf(this);

		private int					jointIdx => joint.IndexOf(this);

		static public int			IncreasingLuma(Layer layer0, Layer layer1)
			=> layer0.lxyAvg - layer1.lxyAvg;

		/// <summary>
		/// The colours are unpacked, averaged per component and repacked. An empty colorList makes
		/// the integer division throw.
		/// </summary>
		public int					lxyAvg
		{
			get
			{
				int r,g,b;
				int avgR = 0;
				int avgG = 0;
				int avgB = 0;
				foreach(int clr in colorList) {
					LxyToLXY(clr,out r,out g,out b);
					avgR += r;
					avgG += g;
					avgB += b;
				}
				return LXYToLxy(avgR / colorList.Count,avgG / colorList.Count, avgB / colorList.Count);
			}
		}
		public int					rgb8Avg => LxyToRgb8(lxyAvg);
		public int					lumaAvg
		{
			get
			{
				int averageLuma = 0;
				foreach(int clr in colorList) {
					// Only the field at sEdgelE and above is averaged, and colorList must not be
					// empty.
					averageLuma += clr >> sEdgelE;
				}
				return averageLuma / colorList.Count;
			}
		}
		public			Layer(LayerJoint joint)
		{
			id = list.Count;
			list.Add(this);
			this.joint = joint;
			blobList = new List<ImageProcess.Blob>();
			colorList = new List<Int32>();
		}
		public			Layer(LayerJoint joint,Int32 lxy)
			: this(joint)
		{
			colorList.Add(lxy);
		}
		public			Layer(LayerJoint joint,List<Int32> colorList)
			: this(joint)
		{
			// The chained constructor registers the layer. The list passed in is kept by
			// reference, not copied.
			this.joint = joint;
			blobList = new List<ImageProcess.Blob>();
			this.colorList = colorList;
		}
		public			Layer(LayerJoint joint,string layerString)
			: this(joint)
		{
			// Int32.Parse throws on any part that is not a number. The colours are kept sorted,
			// and GetLayerString writes them back in the same comma form.
			string[] colorStrings = layerString.Split(',');
			foreach(string s in colorStrings) {
				colorList.Add(Int32.Parse(s));
			}
			colorList.Sort();
		}
		public void					Merge(Layer layer)
		{
			// The other layer's colours are appended and the combined list is sorted again. The
			// other layer itself is not changed.
			colorList.AddRange(layer.colorList);
			colorList.Sort();
		}
		public string				GetLayerString()
		{
			StringBuilder sb = new StringBuilder();
			foreach(Int32 li in colorList) {
				sb.Append(li.ToString() + ",");
			}
			if(sb.Length > 0) {
				sb.Remove(sb.Length - 1,1);
			}
			return sb.ToString();
		}
		public int					MinDistSqr(int lxyColor,out int colorIdx)
		{
			colorIdx = -1;
			int d;
			// With no colours, the result is int.MaxValue and colorIdx stays −1.
			int min = int.MaxValue;
			for(int col = 0;col < colorList.Count;col++) {
				d = LxyDistSqr(colorList[col],lxyColor,filter.chromaWeight);
				if(d < min) {
					min = d;
					colorIdx = col;
				}
			}
			return min;
		}
		public int					MaxDistSqr(int lxyColor,out int colorIdx)
		{
			colorIdx = -1;
			int d;
			// The search starts at fHull, so only distances above it are reported. If none are, it
			// returns fHull and colorIdx stays −1.
			int max = fHull;
			for(int col = 0;col < colorList.Count;col++) {
				d = LxyDistSqr(colorList[col],lxyColor,filter.chromaWeight);
				if(d > max) {
					max = d;
					colorIdx = col;
				}
			}
			return max;
		}
		public void					BuildBlobs(int smooth)
		{
			blobList.Clear();
			// The loop starts at index 1, so Region.list[0] is skipped. Each region is judged by
			// its first edge.
			for(int r = 1;r < Region.list.Count;r++) {
				Region rg = Region.list[r];
				Edge f = rg.firstRegEdge;
				// The edge has this layer on its right and another layer on its left, so a new
				// blob starts from that edge's contour unless the region already has one.
				if(f.rightReg.layer == this && f.leftReg.layer != this) {
					if(rg.blob == null) {
						Blob newBlb = new Blob(this);
						newBlb.SetContour(f,smooth,false);
						blobList.Add(newBlb);
					}
				} else if(f.leftReg.layer == this && f.rightReg.layer != this) {
					// This walk goes leftward until it finds a region with a blob. It throws
					// testEx if it leaves this layer, so the region to the left must already have
					// been given a blob.
					Region pr = f.leftReg;
					while(pr.blob == null) {
						pr = pr.firstRegEdge.leftReg;
						if(pr.layer != this) {
							throw testEx;
						}
					}
					Blob blb = pr.blob;
					// The edge is inverted and added to that blob as a further contour, but only
					// if the region's top pixel is not already one of its contour nodes.
					if(!blb.IsContourNode(rg.topPxl)) {
						f.Invert();
						blb.SetContour(f,smooth,true);
					}
				} else if(rg.layer == this && rg.blob == null) {
					// An interior region of this layer takes the blob of the nearest blob-owning
					// region to its left.
					Region pr = f.leftReg;
					while(pr.blob == null) {
						pr = pr.firstRegEdge.leftReg;
						if(pr.layer != this) {
							throw testEx;
						}
					}
					rg.blob = pr.blob;
				}
			}
		}
		public string				idString
		{
			get {
				if(isAccepted) {
					return "Accept " + jointIdx.ToString();
				} else {
					return "Reject " + jointIdx.ToString();
				}
			}
		}
		public void					Split(out Layer layer0,out Layer layer1)
		{
			layer0 = layer1 = null;
			int d;
			List<int> treeList = new List<int>();
			List<List<int>> ptsList = new List<List<int>>();
			int l0 = 0;
			int l1 = 0;
			// d2p buckets every colour pair by distance, in ascending order. treeList is a parent
			// array for union-find, and ptsList holds the colour values gathered at each root.
			SortedList<int,List<Point>> d2p = new SortedList<int,List<Point>>();
			for(int c1 = 0;c1 < colorList.Count;c1++) {
				int c0 = colorList[c1];
				List<int> pl = new List<int>();
				pl.Add(c0);
				ptsList.Add(pl);
				treeList.Add(c1);
				for(int c2 = c1 + 1;c2 < colorList.Count;c2++) {
					d = LxyDistSqr(colorList[c1],colorList[c2],filter.chromaWeight);
					if(!d2p.ContainsKey(d))
						d2p.Add(d,new List<Point>());
					d2p[d].Add(new Point(c1,c2));
				}
			}
			for(int md = 0;md < d2p.Count;md++) {
				d = d2p.Keys[md];
				List<Point> lsPts = d2p[d];
				for(int ld = 0;ld < lsPts.Count;ld++) {
					Point lpt = lsPts[ld];
					l0 = lpt.X;
					while(treeList[l0] != l0) l0 = treeList[l0];
					l1 = lpt.Y;
					while(treeList[l1] != l1) l1 = treeList[l1];
					if(l0 != l1) {
						List<int> pts0 = ptsList[l0];
						List<int> pts1 = ptsList[l1];
						// When a merge would join all colours, its two sides become the new layers
						// and nothing more is merged. For example, with A, B, C where d(A,B)=1,
						// d(B,C)=5 and d(A,C)=9, A and B merge first, then the edge of 5 returns
						// {B,A} and {C}. Fewer than two colours leaves both outputs null.
						if(pts0.Count + pts1.Count == colorList.Count) {
							layer0 = new Layer(joint,pts0);
							layer1 = new Layer(joint,pts1);
							return;
						}
						// The smaller cluster is folded into the larger one, and ties go into the
						// second root.
						if(pts0.Count > pts1.Count) {
							pts0.AddRange(pts1);
							treeList[l1] = l0;
						} else {
							pts1.AddRange(pts0);
							treeList[l0] = l1;
						}
					}
				}
			}
		}
		/// <summary>
		/// This runs the same nearest-first merge as Split but never stops early. It records the
		/// colour values of each pair that joins two clusters, so n colours give n − 1 pairs, and
		/// fewer than two give an empty list.
		/// </summary>
		public List<Point>			GetConnectionPairs()
		{
			List<Point> pairsList = new List<Point>();
			int d;
			List<int> treeList = new List<int>();
			List<List<int>> ptsList = new List<List<int>>();
			int l0 = 0;
			int l1 = 0;
			Point pt = Point.Empty;
			SortedList<int,List<Point>> d2p = new SortedList<int,List<Point>>();
			for(int c1 = 0;c1 < colorList.Count;c1++) {
				int c0 = colorList[c1];
				List<int> pl = new List<int>();
				pl.Add(c0);
				ptsList.Add(pl);
				treeList.Add(c1);
				for(int c2 = c1 + 1;c2 < colorList.Count;c2++) {
					d = LxyDistSqr(colorList[c1],colorList[c2],filter.chromaWeight);
					if(!d2p.ContainsKey(d))
						d2p.Add(d,new List<Point>());
					d2p[d].Add(new Point(c1,c2));
				}
			}
			for(int md = 0;md < d2p.Count;md++) {
				d = d2p.Keys[md];
				List<Point> lsPts = d2p[d];
				for(int ld = 0;ld < lsPts.Count;ld++) {
					pt = lsPts[ld];
					l0 = pt.X;
					while(treeList[l0] != l0) l0 = treeList[l0];
					l1 = pt.Y;
					while(treeList[l1] != l1) l1 = treeList[l1];
					if(l0 != l1) {
						// Here the Point carries colour values, not coordinates.
						pairsList.Add(new Point(colorList[pt.X],colorList[pt.Y]));
						List<int> pts0 = ptsList[l0];
						List<int> pts1 = ptsList[l1];
						if(pts0.Count > pts1.Count) {
							pts0.AddRange(pts1);
							treeList[l1] = l0;
						} else {
							pts1.AddRange(pts0);
							treeList[l0] = l1;
						}
					}
				}
			}
			return pairsList;
		}
	}
}
}
