using System;
using System.Drawing;
using System.IO;
using System.Linq;
using FlashGrow20.PrintingForms;
using NewAppFG2;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class PrintingTests
{
    /// <summary>
    /// The form drawn on an A4 page of 10 pixels a millimetre.
    /// </summary>
    static Bitmap Page(Formulario form)
    {
        // 2100 x 2970 pixels at 254 dpi is 254 / 25.4 = 10 pixels a millimetre, so the bitmap
        // covers 210 x 297 mm, and millimetre arguments to Inked are multiplied by 10.
        Bitmap page = new Bitmap(2100, 2970);
        page.SetResolution(254, 254);
        using (Graphics graphics = Graphics.FromImage(page))
        {
            graphics.Clear(Color.White);
            form.Draw(graphics);
        }
        return page;
    }

    /// <summary>
    /// The share of the pixels of a rectangle (in mm) that are not white.
    /// </summary>
    static double Inked(Bitmap page, float x, float y, float width, float height)
    {
        int inked = 0, all = 0;
        // Every second pixel in each direction is sampled, a quarter of the area. A zero width or
        // height leaves all at 0, and 0.0 / 0 gives NaN.
        for (int px = (int)(x * 10); px < (x + width) * 10; px += 2)
            for (int py = (int)(y * 10); py < (y + height) * 10; py += 2, all++)
                if (page.GetPixel(px, py).GetBrightness() < 0.9f)
                    inked++;
        return (double)inked / all;
    }

    [Fact]
    public void TheReportOfAStoredRunDrawsItsPlateItsCountAndItsImage()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        long id = ResultsTests.SavedRun(context, "report-plate", 16);
        string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "CountReport.xml");
        Formulario form = new ctrlViewResults_MV(context).ReportForm(id, template);
        // This reads the private field "objects" by reflection, so renaming that field breaks
        // these tests at run time.
        var objects = (System.Collections.IList)typeof(DrawableComposite).GetField("objects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form.Contents);
        var properties = (DrawableProperties)objects[0];
        Assert.Contains(properties.Properties, p => p.Key == "Plate id" && p.Value == "report-plate");
        Assert.Contains(properties.Properties, p => p.Key == "Count" && p.Value == "16");
        Bitmap page = Page(form);
        Assert.InRange(Inked(page, 15, 15, 100, 10), 0.005, 0.5);   // the title with the plate id
        // The fourth 7 mm row below 30 mm starts at 30 + 3 * 7 = 51 mm.
        Assert.InRange(Inked(page, 65, 30 + 3 * 7, 100, 7), 0.005, 0.5);   // the count's value box
        Assert.InRange(Inked(page, 40, 120, 70, 70), 0.9, 1.0);   // the plate image
        Assert.InRange(Inked(page, 150, 120, 40, 60), 0, 0.001);   // nothing beside it
    }

    [Fact]
    public void AColumnTheTableLacksIsLeftEmptyAndItsKeyStaysInTheText()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        long id = ResultsTests.SavedRun(context, "report-missing", 9);
        string template = Path.Combine(DataFolder.Path, "missing.xml");
        File.WriteAllText(template, "<form><drawable><type>text</type><value>{NoSuchColumn} {Name}</value></drawable>" +
            "<drawable><type>properties</type><propertyHeight>7</propertyHeight><data>Missing:NoSuchColumn;Plate:Name</data></drawable></form>");
        Formulario form = new ctrlViewResults_MV(context).ReportForm(id, template);
        var objects = (System.Collections.IList)typeof(DrawableComposite).GetField("objects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form.Contents);
        // A placeholder naming no column stays in the text as written, while a known one is
        // replaced.
        Assert.Equal("{NoSuchColumn} report-missing", ((DrawableText)objects[0]).StrValue);
        // A key whose column is missing keeps its place with an empty value.
        Assert.Equal(new[] { "Missing=", "Plate=report-missing" }, ((DrawableProperties)objects[1]).Properties.Select(p => p.Key + "=" + p.Value));
    }
}
