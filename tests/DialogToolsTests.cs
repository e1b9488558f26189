using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DialogTools;
using Xunit;

public class DialogToolsTests
{
    [Fact]
    public void NumberBoxRaisesValueChangedOnlyForANewValidValue()
    {
        // Values must lie in 0–10 and are shown with one decimal.
        NumberBox box = new NumberBox { MinValue = 0, MaxValue = 10, format = "0.0" };
        int raised = 0;
        box.Event += (s, id, d) => { raised += (NumberBox.EventId)id == NumberBox.EventId.ValueChanged ? 1 : 0; return null; };
        // A value set in code is shown formatted: "5" becomes "5.0".
        box.Value = "5";
        Assert.Equal("5.0", box.Text);
        // The text becomes "5.07". It is validated twice with the same text, and the second round
        // must not raise the event again.
        box.AppendText("7");
        Ui.Call(box, "OnValidating", new CancelEventArgs());
        Ui.Call(box, "OnValidated", EventArgs.Empty);
        Ui.Call(box, "OnValidating", new CancelEventArgs());
        Ui.Call(box, "OnValidated", EventArgs.Empty);
        Assert.Equal(1, raised);
        // Validated text is kept as typed, not reformatted to one decimal.
        Assert.Equal("5.07", box.Text);
        box.Value = "seven";
        // A value that is not a number empties the box.
        Assert.Equal("", box.Text);
    }

    [Fact]
    public void TwinColorBoxMenusReportTheLayerUnderTheMouse()
    {
        TwinColorBox twin = new TwinColorBox();
        var events = new List<Tuple<TwinColorBox.EventId, object>>();
        twin.Event += (s, id, d) => { events.Add(Tuple.Create((TwinColorBox.EventId)id, d)); return null; };
        // '|' separates accept from reject, '/' separates layers and ';' separates entries in a
        // layer. So accept holds "1000" and "2000;3000" (two entries), and reject holds one layer.
        twin.ColorDataString = "1000/2000;3000|4000";
        Assert.Equal(2, twin.acceptColorsBox.layerList.Count);
        Assert.Equal(2, twin.acceptColorsBox.layerList[1].Count);
        Assert.Single(twin.rejectColorsBox.layerList);

        ColorJointBox accept = twin.acceptColorsBox;
        ToolStripItemCollection Menu(ColorJointBox box, int x)
        {
            // The layer under the pointer is taken from x; y = 5 lies inside the box.
            Ui.Call(box, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, 5, 0));
            Ui.Call(box.ContextMenuStrip, "OnOpening", new CancelEventArgs());
            return box.ContextMenuStrip.Items;
        }
        void Click(ToolStripItemCollection items, string text)
        {
            foreach (ToolStripItem item in items)
                if (item.Text == text) { item.PerformClick(); return; }
            Assert.Fail("no menu item " + text);
        }
        // With two accept layers, 3/4 of the width lies over layer 1, and the middle reports pair
        // 0.
        Click(Menu(accept, accept.Width * 3 / 4), "Split Layer");
        Click(Menu(accept, accept.Width / 2), "Merge Pair");
        Click(Menu(accept, accept.Width * 3 / 4), "Merge All");
        Click(Menu(twin.rejectColorsBox, 3), "Accept Layer");
        Assert.Equal(new[] {
            Tuple.Create(TwinColorBox.EventId.SplitAcceptPair, (object)1),
            Tuple.Create(TwinColorBox.EventId.MergeAcceptPair, (object)0),
            Tuple.Create(TwinColorBox.EventId.MergeAcceptAll, (object)null),
            Tuple.Create(TwinColorBox.EventId.AcceptLayer, (object)0) },
            events.FindAll(e => e.Item1 != TwinColorBox.EventId.AcceptSelect && e.Item1 != TwinColorBox.EventId.RejectSelect));
    }
}
