/*
 * A panel that can be split into a tree of SplitPanels. An unsplit panel holds its content at
 * index 0 followed by captionBar. A split panel holds the fill control at 0, a FractionSplitter at
 * 1, the docked control at 2 and captionBar at 3, and the code tells the two cases apart by
 * control count. The splitter stores the docked side's share as a fraction, which is applied again
 * on every resize, and whole trees can be saved and restored through SplitLayout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ProcessTools;

namespace DialogTools {
	public class SplitPanel : CaptionPanel, IEnumerable {
		/// <summary>
		/// View settings of an unsplit panel, saved into and restored from its SplitLayout.
		/// </summary>
		public float scale;
		public bool debug;

		public double centerX;
		public double centerY;
		public double pixelSize;

		/// <summary>
		/// Saved shape of a panel tree. Leaves carry name, visibility and view settings, while
		/// split nodes carry docking, fraction and two child layouts.
		/// </summary>
		public class SplitLayout {
			public string name;
			public bool visible;
			public DockStyle docking;
			public double fraction;
			public SplitLayout child1;
			public SplitLayout child2;
			public float scale = -1;
			public bool debug;
			public double centerX;
			public double centerY;
			public override bool Equals(object obj) {
				if (obj == null) {
					return false;
				}
				if (!(obj is SplitLayout)) {
					return false;
				}
				SplitLayout l = obj as SplitLayout;
				if (name != l.name) {
					return false;
				}
				if (visible != l.visible) {
					return false;
				}
				if (docking != l.docking) {
					return false;
				}
				// Child layouts are compared by reference, not by content.
				if (child1 != l.child1) {
					return false;
				}
				if (child2 != l.child2) {
					return false;
				}
				if (scale != l.scale) {
					return false;
				}
				if (debug != l.debug) {
					return false;
				}
				if (centerX != l.centerX) {
					return false;
				}
				if (fraction != l.fraction) {
					return false;
				}
				if (centerY != l.centerY) {
					return false;
				}
				return true;
			}
			public override int GetHashCode() {
				return base.GetHashCode();
			}
		}

		private class FractionSplitter : Splitter {
			/// <summary>
			/// Share given to the docked control, out of the parent's size less the splitter's
			/// thickness.
			/// </summary>
			public double fraction = 0.5;

			public FractionSplitter() {
				BackColor = Color.FromArgb(190, 218, 255);
				BorderStyle = BorderStyle.None;
				MinExtra = 50;
				MinSize = 50;
			}

			protected override void OnSplitterMoved(SplitterEventArgs sevent) {
				base.OnSplitterMoved(sevent);
				// The control just after the splitter is the docked one. A 300-pixel control in a
				// 603-wide parent with a 3-pixel splitter gives 0.5. Right docking measures
				// widths, and every other dock measures heights.
				int i = Parent.Controls.GetChildIndex(this);
				Control control = Parent.Controls[i + 1];
				if (Dock == DockStyle.Right) {
					fraction = (double)control.Width / (Parent.Width - Width);
				} else {
					fraction = (double)control.Height / (Parent.Height - Height);
				}
			}
		}

		public SplitPanel() {
		}

		public SplitPanel(CaptionPanel source)
			: base(source) {
		}

		public void SetContents(Control ctrl1) {
			if (ctrl1 == null) {
				return;
			}
			Controls.Clear();
			// captionBar is added after the content so it ends at index 1, the order an unsplit
			// panel is expected to have.
			Controls.Add(ctrl1);
			ctrl1.Dock = DockStyle.Fill;
			Controls.Add(captionBar);
		}

		public void SetContents(Control ctrl1, Control ctrl2, DockStyle dock) {
			SetContents(ctrl1, ctrl2, dock, 0.5);
		}

		public void SetContents(Control ctrl1, Control ctrl2, DockStyle dock, double fraction) {
			FractionSplitter sp = new FractionSplitter();
			ctrl1.Dock = DockStyle.Fill;
			ctrl2.Dock = dock;
			sp.Dock = dock;
			sp.fraction = fraction;
			// The following steps order the children as fill, splitter, docked, caption. WinForms
			// docks from the end of the collection, so captionBar is laid out first, then the
			// docked control, then the splitter, and ctrl1 fills what is left.
			Controls.Add(ctrl2);
			if (ctrl2.Controls.Count == 4 &&  ctrl2.Controls[3] is SplitPanel) {
				ctrl2.Controls.SetChildIndex(ctrl2.Controls[3], 1);
			}
			Controls.SetChildIndex(ctrl2, 0);
			Controls.Add(sp);
			Controls.SetChildIndex(sp, 0);
			Controls.Add(ctrl1);
			Controls.SetChildIndex(ctrl1, 0);
			UpdateSplitPosition();
		}

		public void SetControl2(Control ctrl2, DockStyle dock) {
			// Only an unsplit panel can take a second control, and its content keeps its current
			// Dock.
			if (Controls.Count != 2) {
				return;
			}
			FractionSplitter sp = new FractionSplitter();
			sp.Dock = dock;
			ctrl2.Dock = dock;
			Controls.Add(ctrl2);
			Controls.Add(sp);
			Controls.SetChildIndex(sp, 1);
			Controls.SetChildIndex(ctrl2, 2);
			UpdateSplitPosition();
		}

		/// <summary>
		/// sp2 takes over the current content and caption text, and sp holds newControl. This panel
		/// hides its caption and border and becomes a split, with sp2 filling and sp docked right
		/// when vertical and at the bottom otherwise.
		/// </summary>
		public SplitPanel Split(Control newControl, bool vertical, string newCaption) {
			SplitPanel sp = new SplitPanel(this);
			sp.BorderStyle = BorderStyle.None;
			sp.SetContents(newControl);
			sp.captionBar.LeftText = newCaption;
			sp.captionBar.ForeColor = captionBar.ForeColor;
			sp.captionBar.BackColor = captionBar.BackColor;
			sp.captionBar.GradationColor = captionBar.GradationColor;
			SplitPanel sp2 = new SplitPanel(this);
			sp2.BorderStyle = BorderStyle.None;
			SuspendLayout();
			// Adding Controls[0] to sp2 removes it from this panel, leaving only captionBar here
			// before the split is built.
			sp2.SetContents(Controls[0]);
			sp2.captionBar.LeftText = captionBar.LeftText;
			sp2.captionBar.ForeColor = captionBar.ForeColor;
			sp2.captionBar.BackColor = captionBar.BackColor;
			sp2.captionBar.GradationColor = captionBar.GradationColor;
			CaptionVisible = false;
			BorderStyle = BorderStyle.None;
			if (vertical) {
				SetContents(sp2, sp, DockStyle.Right);
			} else {
				SetContents(sp2, sp, DockStyle.Bottom);
			}
			sp2.Focus();
			ResumeLayout(true);
			return sp;
		}

		/// <summary>
		/// Only an unsplit panel whose parent is a SplitPanel can close; in any other case an
		/// ApplicationException is thrown.
		/// </summary>
		public virtual void OnClosePanel() {
			if (Controls.Count > 2) {
				throw new ApplicationException("Can't close splited panel");
			}
			if (!(Parent is SplitPanel)) {
				throw new ApplicationException("Can't close: Parent isn't SplitPanel");
			}
			(Parent as SplitPanel).ChildControlClose(this);
		}

		public virtual bool CanClosePanel() {
			return Controls.Count == 2 && Parent is SplitPanel && (Parent as SplitPanel).Controls.Count == 4;
		}

		/// <summary>
		/// Replaces this panel with childControl's sibling, which takes this panel's Dock, Size and
		/// child index in the grandparent. This panel is then disposed along with the closed child
		/// still inside it.
		/// </summary>
		public virtual void ChildControlClose(SplitPanel childControl) {
			if (Controls.Count < 4) {
				OnClosePanel();
			}
			SuspendLayout();
			Control c;
			if (Controls.GetChildIndex(childControl) == 0) {
				c = Controls[2];
			} else {
				c = Controls[0];
			}
			Controls.Remove(c);
			c.Dock = Dock;
			c.Size = Size;
			Control parent = Parent;
			int i = parent.Controls.GetChildIndex(this);
			parent.Controls.Remove(this);
			parent.Controls.Add(c);
			parent.Controls.SetChildIndex(c, i);
			Dispose();
			c.Focus();
			ResumeLayout();
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			UpdateSplitPosition();
		}

		private void UpdateSplitPosition() {
			// Applies the fraction with truncation, so width 603, splitter 3 and fraction 0.5 give
			// 300.
			if (Controls.Count <= 2) {
				return;
			}
			FractionSplitter sp = Controls[1] as FractionSplitter;
			Control dc = Controls[2];
			if (dc.Dock == DockStyle.Right || dc.Dock == DockStyle.Left) {
				dc.Width = (int)((Width - sp.Width) * sp.fraction);
			} else {
				dc.Height = (int)((Height - sp.Height) * sp.fraction);
			}
		}

		public void SetVisible(bool visible) {
			// Showing a panel first shows its ancestors and, when it is unsplit, its content.
			// Afterwards the parent recomputes its own visibility.
			if (visible) {
				if (Parent != null) {
					if (Parent is SplitPanel) {
						(Parent as SplitPanel).SetVisible(true);
					} else {
						Parent.Visible = true;
					}
				}
				if (Controls.Count <= 2) {
					Controls[0].Visible = true;
				}
			}
			if (Parent != null && Parent.Controls.Count == 4 && this == Parent.Controls[1]) {
				Visible = visible;
				if (this != Parent.Controls[1]) {
					Parent.Controls.SetChildIndex(this, 1);
				}
			} else {
				Visible = visible;
			}
			if (Parent is SplitPanel) {
				(Parent as SplitPanel).UpdateVisibility();
			}
		}
		/// <summary>
		/// A split panel stays visible while either side is. The splitter shows only when both
		/// sides are, and with one side hidden the docked control is set to fill.
		/// </summary>
		public void UpdateVisibility() {
			if (Controls.Count >= 4) {
				FractionSplitter sp = Controls[1] as FractionSplitter;
				Control c0 = Controls[0];
				Control c2 = Controls[2];
				SetVisible(c0.Visible || c2.Visible);
				sp.Visible = c0.Visible && c2.Visible;
				if (sp.Visible) {
					c2.Dock = sp.Dock;
				} else {
					c2.Dock = DockStyle.Fill;
				}
			} else {
				SetVisible(Controls[0].Visible);
			}
			UpdateSplitPosition();
		}
		/// <summary>
		/// Applies a saved layout to the existing tree, recursing into child SplitPanels, and a
		/// null layout changes nothing. Leaves take their Name and content visibility from the
		/// layout.
		/// </summary>
		public void SetLayout(SplitLayout layout) {
			if (layout == null) {
				return;
			}
			if (Controls.Count == 4) {
				Control c0 = Controls[0];
				if (c0 is SplitPanel) {
					(c0 as SplitPanel).SetLayout(layout.child1);
				}
				FractionSplitter sp = Controls[1] as FractionSplitter;
				Control c2 = Controls[2];
				c2.Dock = layout.docking;
				sp.Dock = layout.docking;
				sp.fraction = layout.fraction;
				if (c2 is SplitPanel) {
					(c2 as SplitPanel).SetLayout(layout.child2);
				}
			} else {
				Name = layout.name;
				Controls[0].Visible = layout.visible;
			}
			UpdateVisibility();
		}
		/// <summary>
		/// Both children of a split panel are expected to be SplitPanels. A leaf stores its Caption
		/// as the name.
		/// </summary>
		public virtual SplitLayout GetSplitLayout() {
			SplitLayout layout = new SplitLayout();
			if (Controls.Count <= 2) {
				layout.visible = Controls.Count > 0 && Controls[0].Visible;
				layout.name = Caption;
				layout.scale = scale;
				layout.debug = debug;
				layout.centerX = centerX;
				layout.centerY = centerY;
			} else {
				layout.docking = Controls[1].Dock;
				layout.fraction = (Controls[1] as FractionSplitter).fraction;
				layout.child1 = (Controls[0] as SplitPanel).GetSplitLayout();
				layout.child2 = (Controls[2] as SplitPanel).GetSplitLayout();
				layout.visible = true;
			}
			return layout;
		}

		/// <summary>
		/// Builds a new tree after clearing the existing children. A layout with child1 gets two
		/// new child panels built recursively, and a leaf layout restores the caption and view
		/// settings.
		/// </summary>
		public virtual void CreateLayout(SplitLayout layout) {
			if (layout == null) {
				return;
			}
			ClearContents();
			if (layout.child1 != null) {
				SplitPanel sp = new SplitPanel(this);
				sp.CreateLayout(layout.child1);
				SplitPanel sp2 = new SplitPanel(this);
				sp2.CreateLayout(layout.child2);
				SetContents(sp, sp2, layout.docking, layout.fraction);
				CaptionVisible = false;
			} else {
				Caption = layout.name;
				scale = layout.scale;
				debug = layout.debug;
				centerX = layout.centerX;
				centerY = layout.centerY;
				CaptionVisible = true;
			}
		}

		/// <summary>
		/// A split panel is cut down to its last child, captionBar, and an unsplit panel is left as
		/// it is.
		/// </summary>
		public void ClearContents() {
			if (Controls.Count > 2) {
				while (Controls.Count > 1) {
					Controls.Remove(Controls[0]);
				}
			}
		}

		public SplitPanel GetFocusedControl() {
			// Returns the first leaf that itself has focus, or null if there is none.
			foreach (SplitPanel sp in this) {
				if (sp.Focused) {
					return sp;
				}
			}
			return null;
		}

		public class SplitEnumerator : IEnumerator {
			private SplitPanel rootPanel;
			private SplitPanel currentPanel;
			public SplitEnumerator(SplitPanel rootPanel) {
				this.rootPanel = rootPanel;
			}
			public void Reset() {
				currentPanel = null;
			}

			public object Current {
				get {
					return currentPanel;
				}
			}

			/// <summary>
			/// The first call descends through Controls[0] from the root to the leftmost leaf.
			/// Later calls climb until a step comes up from an index-0 child, take that parent's
			/// index-2 child and descend again; reaching the root ends the walk.
			/// </summary>
			public bool MoveNext() {
				Control next;
				if (currentPanel == null) {
					next = rootPanel;
				} else {
					next = currentPanel;
					while (true) {
						if (next == rootPanel) {
							break;
						}
						Control parent = next.Parent;
						if (parent == null) {
							break;
						} else if (parent.Controls.GetChildIndex(next) == 0) {
							next = parent.Controls[2];
							break;
						} else {
							next = parent;
						}
					}
					if (next == rootPanel) {
						return false;
					}
				}
				while (next.Controls.Count == 4) {
					next = next.Controls[0];
				}
				currentPanel = next as SplitPanel;
				return true;
			}
		}

		public IEnumerator GetEnumerator() {
			return new SplitEnumerator(this);
		}

		/// <summary>
		/// True when a single control remains, as after ClearContents on a split panel.
		/// </summary>
		public bool IsEmpty => Controls.Count == 1;
	}
}
