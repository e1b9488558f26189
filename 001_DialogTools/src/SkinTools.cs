/*
 * Colour helpers that lighten or darken by a fixed step and mix two colours by percentage.
 * IntListIndex sorts positions by value through a binary tree of SortNode, and Lighten and Darken
 * use it to order the channels.
 */
using System.Drawing;

namespace DialogTools {
	public static class SkinTools {

		/// <summary>
		/// Each channel is raised by 20 and capped at 255, taken from lowest to highest value, so
		/// (250, 100, 30) gives (255, 120, 50). Alpha is not carried over, so the result is opaque.
		/// </summary>
		public static Color Lighten(Color color) {
			// create int array color index <-> (0,1,2) <=> (R,G,B) order
			int[] col = new int[3] { color.R, color.G, color.B };
			int[] tint = new int[3];
			int[] order = IntListIndex(col);
			// find max value color index
			tint[order[2]] = col[order[2]] + 20;
			if (tint[order[2]] > 255) {
				tint[order[2]] = 255;
			}
			// find second max value color index
			tint[order[1]] = col[order[1]] + 20;
			if (tint[order[1]] > 255) {
				tint[order[1]] = 255;
			}
			// find minim color index
			tint[order[0]] = col[order[0]] + 20;
			if (tint[order[0]] > 255) {
				tint[order[0]] = 255;
			}
			// create color
			return Color.FromArgb(tint[0], tint[1], tint[2]);
		}

		/// <summary>
		/// Works like Lighten in reverse: each channel drops by 20 and stops at 0, so (10, 100,
		/// 250) gives (0, 80, 230).
		/// </summary>
		public static Color Darken(Color color) {
			// create int array color index <-> (0,1,2) <=> (R,G,B) order
			int[] col = new int[3] { color.R, color.G, color.B };
			int[] shade = new int[3];
			int[] order = IntListIndex(col);
			// find max value color index
			shade[order[2]] = col[order[2]] - 20;
			if (shade[order[2]] < 0) {
				shade[order[2]] = 0;
			}
			// find second max value color index
			shade[order[1]] = col[order[1]] - 20;
			if (shade[order[1]] < 0) {
				shade[order[1]] = 0;
			}
			// find minim color index
			shade[order[0]] = col[order[0]] - 20;
			if (shade[order[0]] < 0) {
				shade[order[0]] = 0;
			}
			// create color
			return Color.FromArgb(shade[0], shade[1], shade[2]);
		}

		/// <summary>
		/// percent is the weight of color1. At 0 the result is color0, at 100 it is color1, and the
		/// division truncates. Values outside 0–100 can push a channel outside 0–255, which
		/// Color.FromArgb rejects with an exception.
		/// </summary>
		public static Color ColorMix(Color color0, Color color1, int percent) {
			int r = (color0.R * (100 - percent) + color1.R * percent) / 100;
			int g = (color0.G * (100 - percent) + color1.G * percent) / 100;
			int b = (color0.B * (100 - percent) + color1.B * percent) / 100;
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Returns the positions of list in ascending order of value, so (30, 10, 20) gives (1, 2,
		/// 0). Equal values go to the higher branch, so earlier positions stay first. list must
		/// hold at least one item.
		/// </summary>
		public static int[] IntListIndex(params int[] list) {
			// create tree
			SortNode t = new SortNode(0, list[0], null);
			SortNode j;
			for (int a = 1; a < list.Length; a++) {
				// find parent
				j = t;
				for (; ; ) {
					int val = list[a];
					if (val >= j.value) {
						if (j.higher == null) {
							j.higher = new SortNode(a, val, j);
							break;
						}
						j = j.higher;
					} else {
						if (j.lower == null) {
							j.lower = new SortNode(a, val, j);
							break;
						}
						j = j.lower;
					}
				}
			}
			int[] newlist = new int[list.Length];
			j = t;
			int n = 0;
			while (j.lower != null) {
				j = j.lower;
			}
			// In-order walk without recursion, starting from the leftmost node. Links are cut as
			// the walk climbs out of a subtree, and the loop stops once every position is written,
			// before it could climb above the root.
			for (; ; ) {
				// list index value
				newlist[n++] = j.idx;
				if (n == newlist.Length) {
					break;
				}
				// if there is hight index, take it
				if (j.higher != null) {
					j = j.higher;
					while (j.lower != null) {
						j = j.lower;
					}
					continue;
				}
				while (j == j.parent.higher) {
					j = j.parent;
					j.higher = null;
				}
				j = j.parent;
				j.lower = null;
			}
			return newlist;
		}

		#region tree

		/// <summary>
		/// Search tree node holding a list position and its value. higherCount and lowerCount are
		/// kept up to date by Add and CutOut; IntListIndex links nodes directly, so in its tree
		/// they stay at zero.
		/// </summary>
		private class SortNode {
			public int idx;
			public int value;
			public SortNode parent;
			public SortNode higher;
			public SortNode lower;
			private int hC = 0;
			private int lC = 0;
			public int higherCount {
				get {
					return hC;
				}
				set {
					hC = value;
				}
			}
			public int lowerCount {
				get {
					return lC;
				}
				set {
					lC = value;
				}
			}

			public int count {
				get {
					return higherCount + lowerCount + 1;
				}
			}

			public int trueCount {
				get {
					int co = 1;
					if (lower != null) {
						co += lower.trueCount;
					}
					if (higher != null) {
						co += higher.trueCount;
					}
					return co;
				}
			}

			public SortNode(int idx, int value, SortNode parent) {
				this.value = value;
				this.idx = idx;
				this.parent = parent;
			}

			/// <summary>
			/// Detaches this subtree, zeroes the parent's count on that side, and subtracts this
			/// subtree's count from every ancestor above the parent.
			/// </summary>
			public void CutOut() {
				if (parent == null) {
					return;
				}
				if (this == parent.lower) {
					parent.lower = null;
					parent.lowerCount = 0;
				} else {
					parent.higher = null;
					parent.higherCount = 0;
				}
				SortNode q = parent;
				SortNode p = q.parent;
				int cnt = count;
				while (p != null) {
					if (q == p.lower) {
						p.lowerCount -= cnt;
					} else {
						p.higherCount -= cnt;
					}

					q = p;
					p = q.parent;
				}
			}

			/// <summary>
			/// Strictly greater values go higher and equal ones go lower, and the inserted
			/// subtree's count is added at each level on the way down.
			/// </summary>
			public void Add(SortNode node) {
				if (node.value > value) {
					if (higher == null) {
						node.parent = this;
						higher = node;
					} else {
						higher.Add(node);
					}

					higherCount += node.count;
				} else {
					if (lower == null) {
						node.parent = this;
						lower = node;
					} else {
						lower.Add(node);
					}

					lowerCount += node.count;
				}
			}

			public SortNode FindValue(int val) {
				if (val > value) {
					return higher?.FindValue(val);
				}
				if (val < value) {
					return lower?.FindValue(val);
				}
				return this;
			}

			/// <summary>
			/// Returns the value at in-order position idx using the subtree counts. With lowerCount
			/// 2, positions 0 and 1 come from lower, 2 is this node, and 3 is position 0 of higher.
			/// </summary>
			public int this[int idx] {
				get {
					if (lowerCount > idx) {
						return lower[idx];
					}
					idx -= lowerCount;
					if (idx == 0) {
						return value;
					}
					idx--;
					return higher[idx];
				}
			}
		}
		#endregion tree
	}
}
