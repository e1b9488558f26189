/*
 * Builds a printable form object (Formulario) from an XML layout and sorts its drawables into
 * header, contents and footer composites. The outer getForm overloads load the XML from a file or
 * a configuration value. The node-level getForm then walks the root's children: settings give the
 * offset and orientation, and each drawable element goes to processDrawableNode, which picks a
 * parser by its type child (text, text box, image, table or properties). Each drawable gets the
 * replacement map, and text drawables have it applied to their printed text at once. Data comes
 * from either a DataTable or an IStorage: filler classes fill tables and properties from it, and
 * with storage, text and image values are looked up by key.
 */
using FlashGrow20.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NewAppFG2.Data;
using NewAppFG2.PrintingForms;

namespace FlashGrow20.PrintingForms {
    /// <summary>
    /// All members are static and the class keeps no state, so each getForm entry point can be
    /// called on its own.
    /// </summary>
    class FormReader {

        /// <summary>
        /// Flattens a settings element into a two-column name/value table, recognising only offset
        /// and orientation children and ignoring the rest. Rows keep document order, so in getForm
        /// a later duplicate setting overrides an earlier one.
        /// </summary>
        private static DataTable GetSettings(XmlNode settingsNode) {
            DataTable dt = new DataTable("settings");
            var cName = new DataColumn("name", typeof(string));
            var cValue = new DataColumn("value", typeof(string));
            dt.Columns.Add(cName);
            dt.Columns.Add(cValue);
            foreach (XmlNode currentNode in settingsNode.ChildNodes) {
                // Element names are lower-cased, so "Offset" or "OFFSET" also match, but the
                // xValue/yValue children below are found by XPath and must match case exactly.
                switch (currentNode.Name.ToLower()) {
                    case "offset":
                        var xValues = currentNode.SelectNodes("xValue");
                        // A row is written only when exactly one xValue child exists; with zero or
                        // several the axis is left out and getForm keeps 0 for it.
                        if (xValues.Count == 1) {
                            DataRow dr = dt.NewRow();
                            // The "offset." prefix keeps these keys distinct from other settings
                            // in the single name column.
                            dr.ItemArray = new string[] { "offset.xValue", xValues[0].InnerText };
                            dt.Rows.Add(dr);
                        }
                        var yValues = currentNode.SelectNodes("yValue");
                        if (yValues.Count == 1) {
                            DataRow dr = dt.NewRow();
                            dr.ItemArray = new string[] { "offset.yValue", yValues[0].InnerText };
                            dt.Rows.Add(dr);
                        }
                        break;
                    case "orientation":
                        var dr1 = dt.NewRow();
                        // The raw text is stored here; getForm lower-cases it when applying it.
                        dr1.ItemArray = new string[] { "orientation", currentNode.InnerText };
                        dt.Rows.Add(dr1);
                        break;
                }
            }
            return dt;
        }

        /// <summary>
        /// Used by processDrawableNode: parses the element, then stores the replacement map on the
        /// bitmap. Unlike the text variants, no substitution happens here.
        /// </summary>
        private static DrawableBitmap getDrawableBitmap(XmlNode node, Dictionary<string, string> replacements) {
            var drawableBitmap = getDrawableBitmap(node);
            drawableBitmap.Replacements = replacements;
            return drawableBitmap;
        }

        /// <summary>
        /// Reads image placement and file location from child elements. Unknown children are
        /// skipped, and any property with no matching child keeps DrawableBitmap's own default.
        /// </summary>
        private static DrawableBitmap getDrawableBitmap(XmlNode node) {
            var output = new DrawableBitmap();

            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name.ToLower()) {
                    case "insertionpoint":
                        // Both xValue and yValue must exist, since SelectSingleNode returns null
                        // for a missing child and InnerText then throws NullReferenceException.
                        // Numbers are parsed with the current culture's number format.
                        float xPoint = float.Parse(currentNode.SelectSingleNode("xValue").InnerText);
                        float yPoint = float.Parse(currentNode.SelectSingleNode("yValue").InnerText);
                        output.InsertPoint = new PointF(xPoint, yPoint);
                        break;
                    case "width":
                        // Width is parsed as a double with the current culture, and no height
                        // element is read for images.
                        output.Width = double.Parse(currentNode.InnerText);
                        break;
                    case "filepath":
                        output.FilePath = currentNode.InnerText;
                        break;
                    case "folder":
                        // A folder containing "{" is kept verbatim. Any other value is taken
                        // relative to the application's startup folder.
                        if (currentNode.InnerText.Contains("{")) {
                            output.Folder = currentNode.InnerText;
                            break;
                        } else {
                            // Path.Combine returns the second part unchanged when it is absolute,
                            // so "C:\img" stays as it is while "img" becomes startupPath\img.
                            output.Folder = Path.Combine(System.Windows.Forms.Application.StartupPath, currentNode.InnerText);
                            break;
                        }
                    case "filename":
                        // The file name is kept as written; the storage overload of
                        // processDrawableNode may later replace it through a lookup.
                        output.FileName = currentNode.InnerText;
                        break;
                }
            }

            return output;
        }

        /// <summary>
        /// Parses the element, stores the map, then rewrites TextToPrint by replacing each key with
        /// its value in dictionary enumeration order. Example: value "Lot {lot}" with
        /// {"{lot}":"A12"} prints "Lot A12". The passes run one after another, so text inserted by
        /// one pair can be matched by a later key.
        /// </summary>
        private static DrawableTextBox getDrawableTextBox(XmlNode node, Dictionary<string, string> replacements) {
            var drawableTextBox = getDrawableTextBox(node);
            drawableTextBox.Replacements = replacements;
            foreach (KeyValuePair<string, string> pair in drawableTextBox.Replacements) {
                // String.Replace is ordinal and case-sensitive, so the key "{lot}" does not match
                // "{LOT}" in the text.
                drawableTextBox.TextToPrint = drawableTextBox.TextToPrint.Replace(pair.Key, pair.Value);
            }
            return drawableTextBox;
        }

        /// <summary>
        /// Starts from fixed defaults (Verdana at size 2, black on white, 20 by 10, origin point,
        /// default StringFormat). Each default is overwritten only when its child element is
        /// present, and a later duplicate child wins.
        /// </summary>
        private static DrawableTextBox getDrawableTextBox(XmlNode node) {
            var valueText = "default value";
            var fontFamily = "Verdana";
            var fontSize = (float)2.0;
            var fontColor = Color.Black;
            var fillColor = Color.White;
            var width = 20.0;
            var height = 10.0;
            var insertPoint = new PointF();
            // One StringFormat collects both horizontal and vertical alignment. It is passed to
            // the constructor and also assigned to Alignments afterwards.
            var alignments = new StringFormat();

            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name.ToLower()) {
                    case "insertionpoint":
                        // insertPoint is a local PointF struct, so setting X and Y changes that
                        // local value before it reaches the constructor.
                        insertPoint.X = float.Parse(currentNode.SelectSingleNode("xValue").InnerText);
                        insertPoint.Y = float.Parse(currentNode.SelectSingleNode("yValue").InnerText);
                        break;
                    case "width":
                        width = double.Parse(currentNode.InnerText);
                        break;
                    case "height":
                        height = double.Parse(currentNode.InnerText);
                        break;
                    case "value":
                        valueText = currentNode.InnerText;
                        break;
                    case "horizontal":
                        // Codes are upper-cased, so "l" works as well as "L". L maps to Near, R to
                        // Far and M to Center; any other code keeps the StringFormat default.
                        switch (currentNode.InnerText.ToUpper()) {
                            case "L":
                                alignments.Alignment = StringAlignment.Near;
                                break;
                            case "R":
                                alignments.Alignment = StringAlignment.Far;
                                break;
                            case "M":
                                alignments.Alignment = StringAlignment.Center;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "fillcolor":
                        // The hex text is read as a full 32-bit ARGB value with alpha in the top
                        // byte. For example, "FFFF0000" gives opaque red, while six digits such as
                        // "FF0000" leave alpha 0 and so a fully transparent colour. Values above
                        // 7FFFFFFF come out negative, which FromArgb accepts.
                        fillColor = Color.FromArgb(Convert.ToInt32(currentNode.InnerText, 16));
                        break;
                    case "vertical":
                        switch (currentNode.InnerText.ToUpper()) {
                            // Vertical codes: U maps to Near (top), M to Center, and both D and B
                            // to Far (bottom).
                            case "U":
                                alignments.LineAlignment = StringAlignment.Near;
                                break;
                            case "M":
                                alignments.LineAlignment = StringAlignment.Center;
                                break;
                            case "D":
                            case "B":
                                alignments.LineAlignment = StringAlignment.Far;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "font":
                        // A font element must carry family, size and color children together; if
                        // any is missing, a NullReferenceException is thrown.
                        fontFamily = currentNode.SelectSingleNode("family").InnerText;
                        fontSize = float.Parse(currentNode.SelectSingleNode("size").InnerText);
                        // The font colour uses the same 8-digit ARGB hex form as fillColor.
                        fontColor = Color.FromArgb(Convert.ToInt32(currentNode.SelectSingleNode("color").InnerText, 16));
                        break;
                    default:
                        break;
                }
            }

            var output = new DrawableTextBox(valueText, fontFamily, fontSize, width, height, insertPoint, alignments);
            output.Alignments = alignments;

            output.MyFontColor = fontColor;
            // FillColor is set only when the parsed colour differs from the white default, so
            // without a fillColor element the text box keeps its own FillColor.
            if (fillColor != Color.White) {
                output.FillColor = fillColor;
            }
            return output;
        }

        /// <summary>
        /// Follows the same flow as the text-box overload: attach the map, then substitute keys in
        /// TextToPrint one pair at a time.
        /// </summary>
        private static DrawableText getDrawableText(XmlNode node, Dictionary<string, string> replacements) {
            var drawableText = getDrawableText(node);
            drawableText.Replacements = replacements;
            foreach (KeyValuePair<string, string> pair in drawableText.Replacements) {
                drawableText.TextToPrint = drawableText.TextToPrint.Replace(pair.Key, pair.Value);
            }
            return drawableText;
        }

        /// <summary>
        /// Parses like getDrawableTextBox but has no fillColor case, so a fillColor child here
        /// falls to the default branch and is ignored.
        /// </summary>
        private static DrawableText getDrawableText(XmlNode node) {
            var valueText = "default value";
            var fontFamily = "Verdana";
            var fontColor = Color.Black;
            var fontSize = (float)2.0;
            var width = 20.0;
            var height = 10.0;
            var insertPoint = new PointF();
            var alignments = new StringFormat();

            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name.ToLower()) {
                    case "insertionpoint":
                        insertPoint.X = float.Parse(currentNode.SelectSingleNode("xValue").InnerText);
                        insertPoint.Y = float.Parse(currentNode.SelectSingleNode("yValue").InnerText);
                        break;
                    case "width":
                        width = double.Parse(currentNode.InnerText);
                        break;
                    case "height":
                        height = double.Parse(currentNode.InnerText);
                        break;
                    case "value":
                        valueText = currentNode.InnerText;
                        break;
                    case "horizontal":
                        switch (currentNode.InnerText.ToUpper()) {
                            case "L":
                                alignments.Alignment = StringAlignment.Near;
                                break;
                            case "R":
                                alignments.Alignment = StringAlignment.Far;
                                break;
                            case "M":
                                alignments.Alignment = StringAlignment.Center;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "vertical":
                        switch (currentNode.InnerText.ToUpper()) {
                            case "U":
                                alignments.LineAlignment = StringAlignment.Near;
                                break;
                            case "M":
                                alignments.LineAlignment = StringAlignment.Center;
                                break;
                            case "D":
                            case "B":
                                alignments.LineAlignment = StringAlignment.Far;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "font":
                        fontFamily = currentNode.SelectSingleNode("family").InnerText;
                        fontSize = float.Parse(currentNode.SelectSingleNode("size").InnerText);
                        fontColor = Color.FromArgb(Convert.ToInt32(currentNode.SelectSingleNode("color").InnerText, 16));
                        break;
                    default:
                        break;
                }
            }

            // The object initializer assigns Alignments and MyFontColor after the constructor has
            // run.
            return new DrawableText(valueText, fontFamily, fontSize, width, height, insertPoint, alignments) { Alignments = alignments, MyFontColor = fontColor };
        }

        /// <summary>
        /// Unlike the text parsers, element names are matched case-sensitively here, so
        /// "insertionPoint", "headRow" and "contentRow" must be written exactly; "InsertionPoint"
        /// would be skipped.
        /// </summary>
        private static DrawableTable getDrawableTable(XmlNode node) {
            var output = new DrawableTable();
            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name) {
                    case "insertionPoint":
                        output.InsertPoint = new PointF(
                            float.Parse(currentNode.SelectSingleNode("xValue").InnerText),
                            float.Parse(currentNode.SelectSingleNode("yValue").InnerText)
                            );
                        break;
                    case "height":
                        // The height element feeds MaxHeight, and width is parsed as a float with
                        // the current culture.
                        output.MaxHeight = float.Parse(currentNode.InnerText);
                        break;
                    case "width":
                        output.Width = float.Parse(currentNode.InnerText);
                        break;
                    case "headRow":
                        // A new StringFormat is created for each headRow, so a repeated headRow
                        // replaces the earlier alignments.
                        output.HeaderCellsAlignments = new StringFormat();
                        // Codes are not upper-cased here, so only upper-case L/R/M are recognised
                        // and any other code keeps the default. Both horizontal and vertical
                        // children must exist.
                        switch (currentNode.SelectSingleNode("horizontal").InnerText) {
                            case "L":
                                output.HeaderCellsAlignments.Alignment = StringAlignment.Near;
                                break;
                            case "R":
                                output.HeaderCellsAlignments.Alignment = StringAlignment.Far;
                                break;
                            case "M":
                                output.HeaderCellsAlignments.Alignment = StringAlignment.Center;
                                break;
                        } switch (currentNode.SelectSingleNode("vertical").InnerText) {
                            case "U":
                                output.HeaderCellsAlignments.LineAlignment = StringAlignment.Near;
                                break;
                            case "M":
                                output.HeaderCellsAlignments.LineAlignment = StringAlignment.Center;
                                break;
                            case "D":
                            case "B":
                                output.HeaderCellsAlignments.LineAlignment = StringAlignment.Far;
                                break;
                        }
                        // A headRow must contain fillColor, font/color, font/family, font/size and
                        // height; each is read unconditionally, so a missing one throws. Colours
                        // are hex ARGB, e.g. "FF000000" is opaque black.
                        output.HeaderFillColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("fillColor").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.HeaderFontColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("font/color").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.HeaderFontFamily = currentNode.SelectSingleNode("font/family").InnerText;
                        output.HeaderFontSize = float.Parse(
                            currentNode.SelectSingleNode("font/size").InnerText);
                        output.HeaderHeight = float.Parse(currentNode.SelectSingleNode("height").InnerText);
                        break;
                    case "contentRow":
                        // Content rows follow the same schema and rules as headRow but set the
                        // Content* properties.
                        output.ContentCellsAlignments = new StringFormat();
                        switch (currentNode.SelectSingleNode("horizontal").InnerText) {
                            case "L":
                                output.ContentCellsAlignments.Alignment = StringAlignment.Near;
                                break;
                            case "R":
                                output.ContentCellsAlignments.Alignment = StringAlignment.Far;
                                break;
                            case "M":
                                output.ContentCellsAlignments.Alignment = StringAlignment.Center;
                                break;
                        }
                        switch (currentNode.SelectSingleNode("vertical").InnerText) {
                            case "U":
                                output.ContentCellsAlignments.LineAlignment = StringAlignment.Near;
                                break;
                            case "M":
                                output.ContentCellsAlignments.LineAlignment = StringAlignment.Center;
                                break;
                            case "D":
                            case "B":
                                output.ContentCellsAlignments.LineAlignment = StringAlignment.Far;
                                break;
                        }
                        output.ContentFillColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("fillColor").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.ContentFontColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("font/color").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.ContentFontFamily = currentNode.SelectSingleNode("font/family").InnerText;
                        output.ContentFontSize = float.Parse(
                            currentNode.SelectSingleNode("font/size").InnerText);
                        output.ContentHeight = float.Parse(currentNode.SelectSingleNode("height").InnerText);
                        break;
                    case "value":
                        // The value text is stored unchanged as StrValue.
                        output.StrValue = currentNode.InnerText;
                        break;
                    case "specialFormats":
                        // specialFormats becomes a name/type/format table with one row per column
                        // child.
                        output.SpecialFormats = getSpecialFormats(currentNode);
                        break;
                }
            }

            return output;
        }

        /// <summary>
        /// Parses a properties block made of a name part and a value part. As in getDrawableTable,
        /// element names are case-sensitive. Each propertyName or propertyValue child needs
        /// horizontal, vertical, fillColor, font/color, font/family, font/size and width, or
        /// reading it throws.
        /// </summary>
        private static DrawableProperties getDrawableProperties(XmlNode node) {
            var output = new DrawableProperties();
            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name) {
                    case "insertionPoint":
                        output.InsertPoint = new PointF(
                            float.Parse(currentNode.SelectSingleNode("xValue").InnerText),
                            float.Parse(currentNode.SelectSingleNode("yValue").InnerText)
                            );
                        break;
                    case "propertyHeight":
                        // propertyHeight is parsed as a float with the current culture.
                        output.PropertyHeight = float.Parse(currentNode.InnerText);
                        break;
                    case "propertyName":
                        // The name and value parts each get their own StringFormat, so they can be
                        // aligned independently.
                        output.PropertyNameAlignments = new StringFormat();
                        switch (currentNode.SelectSingleNode("horizontal").InnerText) {
                            case "L":
                                output.PropertyNameAlignments.Alignment = StringAlignment.Near;
                                break;
                            case "R":
                                output.PropertyNameAlignments.Alignment = StringAlignment.Far;
                                break;
                            case "M":
                                output.PropertyNameAlignments.Alignment = StringAlignment.Center;
                                break;
                        }
                        switch (currentNode.SelectSingleNode("vertical").InnerText) {
                            case "U":
                                output.PropertyNameAlignments.LineAlignment = StringAlignment.Near;
                                break;
                            case "M":
                                output.PropertyNameAlignments.LineAlignment = StringAlignment.Center;
                                break;
                            case "D":
                            case "B":
                                output.PropertyNameAlignments.LineAlignment = StringAlignment.Far;
                                break;
                        }
                        output.PropertyNameFillColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("fillColor").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.PropertyNameFontColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("font/color").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.PropertyNameFontFamily = currentNode.SelectSingleNode("font/family").InnerText;
                        output.PropertyNameFontSize = float.Parse(
                            currentNode.SelectSingleNode("font/size").InnerText);
                        // The name and value widths are read separately and are not checked
                        // against each other or any total here.
                        output.PropertyNameWidth = float.Parse(currentNode.SelectSingleNode("width").InnerText);
                        break;
                    case "propertyValue":
                        output.PropertyValueAlignments = new StringFormat();
                        switch (currentNode.SelectSingleNode("horizontal").InnerText) {
                            case "L":
                                output.PropertyValueAlignments.Alignment = StringAlignment.Near;
                                break;
                            case "R":
                                output.PropertyValueAlignments.Alignment = StringAlignment.Far;
                                break;
                            case "M":
                                output.PropertyValueAlignments.Alignment = StringAlignment.Center;
                                break;
                        }
                        switch (currentNode.SelectSingleNode("vertical").InnerText) {
                            case "U":
                                output.PropertyValueAlignments.LineAlignment = StringAlignment.Near;
                                break;
                            case "M":
                                output.PropertyValueAlignments.LineAlignment = StringAlignment.Center;
                                break;
                            case "D":
                            case "B":
                                output.PropertyValueAlignments.LineAlignment = StringAlignment.Far;
                                break;
                        }
                        output.PropertyValueFillColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("fillColor").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.PropertyValueFontColor = Color.FromArgb(int.Parse(
                            currentNode.SelectSingleNode("font/color").InnerText,
                            System.Globalization.NumberStyles.HexNumber));
                        output.PropertyValueFontFamily = currentNode.SelectSingleNode("font/family").InnerText;
                        output.PropertyValueFontSize = float.Parse(
                            currentNode.SelectSingleNode("font/size").InnerText);
                        output.PropertyValueWidth = float.Parse(currentNode.SelectSingleNode("width").InnerText);
                        break;
                    case "data":
                        // The data text is stored as read; InnerText includes any surrounding
                        // whitespace.
                        output.Data = currentNode.InnerText;
                        break;
                }
            }

            return output;

        }

        /// <summary>
        /// Builds a three-column string table from column children, skipping other children. Each
        /// column must have name, type and format children or a NullReferenceException is thrown. A
        /// node with no column children yields an empty table that still has its columns defined.
        /// </summary>
        private static DataTable getSpecialFormats(XmlNode node) {
            DataTable dt = new DataTable("SpecialFormats");
            var cName = new DataColumn("name", typeof(string));
            var cType = new DataColumn("type", typeof(string));
            var cFormat = new DataColumn("format", typeof(string));

            dt.Columns.Add(cName);
            dt.Columns.Add(cType);
            dt.Columns.Add(cFormat);
            foreach (XmlNode currentNode in node.ChildNodes) {
                // Matching is case-insensitive here, so "Column" also counts, unlike the
                // case-sensitive names in getDrawableTable.
                if (currentNode.Name.ToLower() == "column") {
                    System.Data.DataRow dr = dt.NewRow();

                    // SetField writes by column name into the new row before the row is added.
                    dr.SetField<string>("name", currentNode.SelectSingleNode("name").InnerText);
                    dr.SetField<string>("type", currentNode.SelectSingleNode("type").InnerText);
                    dr.SetField<string>("format", currentNode.SelectSingleNode("format").InnerText);
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// Wraps the table parser and stores the replacement map; no text is substituted at this
        /// stage.
        /// </summary>
        private static DrawableTable getDrawableTable(XmlNode node, Dictionary<string, string> replacements) {
            var drawableTable = getDrawableTable(node);
            drawableTable.Replacements = replacements;
            return drawableTable;
        }

        /// <summary>
        /// Works like the table wrapper: parse first, then attach the replacements.
        /// </summary>
        private static DrawableProperties getDrawableProperties(XmlNode node, Dictionary<string, string> replacements) {
            var drawableProperties = getDrawableProperties(node);
            drawableProperties.Replacements = replacements;
            return drawableProperties;
        }

        /// <summary>
        /// Turns one drawable element into an IDrawable, using a DataTable as its data. Returns
        /// null when the node is not named drawable (case-insensitive) or its type is unknown, and
        /// getForm drops those nulls. A drawable without a type child throws.
        /// </summary>
        private static IDrawable processDrawableNode(XmlNode node, DataTable table, Dictionary<string, string> replacements) {
            IDrawable output = null;
            if (node.Name.ToLower() == "drawable") {
                // The type text is lower-cased, so "Table" and "table" both match.
                switch (node.SelectSingleNode("type").InnerText.ToLower()) {
                    case "text":
                        output = getDrawableText(node, replacements);
                        break;
                    case "textbox":
                        output = getDrawableTextBox(node, replacements);
                        break;
                    case "image":
                        output = getDrawableBitmap(node, replacements);
                        break;
                    case "table":
                        output = getDrawableTable(node, replacements);
                        // Filling runs after the replacements are attached, so the filler works on
                        // a fully parsed table together with the supplied DataTable.
                        DrawableTableFiller dtf = new DrawableTableFiller((DrawableTable)output, table);
                        dtf.fill();
                        break;
                    case "properties":
                        output = getDrawableProperties(node, replacements);
                        // Properties drawables are filled from the same DataTable right after
                        // parsing.
                        DrawablePropertiesFiller dpf = new DrawablePropertiesFiller((DrawableProperties)output, table);
                        dpf.Fill();
                        break;
                }
            }
            return output;

        }

        /// <summary>
        /// Storage-based twin of the DataTable overload. For text, text box and image, a non-null
        /// storage replaces the content through a key lookup; with null storage these keep their
        /// parsed values. Tables and properties always get a filler, which receives storage as
        /// given, even when it is null.
        /// </summary>
        private static IDrawable processDrawableNode(XmlNode node, IStorage storage, Dictionary<string, string> replacements) {
            IDrawable output = null;
            if (node.Name.ToLower() == "drawable") {
                switch (node.SelectSingleNode("type").InnerText.ToLower()) {
                    case "text":
                        output = getDrawableText(node, replacements);
                        if (storage != null)
                            ((DrawableText)output).TextToPrint = storage.getString(((DrawableText)output).StrValue);
                        break;
                    case "textbox":
                        output = getDrawableTextBox(node, replacements);
                        if (storage != null)
                            ((DrawableTextBox)output).TextToPrint = storage.getString(((DrawableTextBox)output).StrValue);
                        break;
                    case "image":
                        output = getDrawableBitmap(node, replacements);
                        if (storage != null)
                            ((DrawableBitmap)output).FileName = storage.getString(((DrawableBitmap)output).FileName);
                        break;
                    case "table":
                        output = getDrawableTable(node, replacements);
                        DrawableTableFiller dtf = new DrawableTableFiller((DrawableTable)output, storage);
                        dtf.fill();
                        break;
                    case "properties":
                        output = getDrawableProperties(node, replacements);
                        DrawablePropertiesFiller dpf = new DrawablePropertiesFiller((DrawableProperties)output, storage);
                        dpf.Fill();
                        break;
                }
            }
            return output;
        }

        /// <summary>
        /// Builds a Formulario from a layout root, using a DataTable as data. Children are read in
        /// order: settings set offset and orientation; header, foot and contents gather their
        /// drawable children; a bare drawable at root level goes to contents. Other elements are
        /// ignored.
        /// </summary>
        public static Formulario getForm(XmlNode node, DataTable dataTable, Dictionary<string, string> replacements) {
            List<IDrawable> headerDrawables = new List<IDrawable>();
            List<IDrawable> contentDrawables = new List<IDrawable>();
            List<IDrawable> footerDrawables = new List<IDrawable>();
            // currentList is never reassigned, so a top-level drawable always joins
            // contentDrawables.
            var currentList = contentDrawables;
            var output = new Formulario();
            // The offset starts at (0,0), and only a settings value present in the XML changes an
            // axis.
            var offset = new PointF(0, 0);

            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name.ToLower()) {
                    case "settings":
                        var dt = GetSettings(currentNode);
                        foreach (DataRow dr in dt.AsEnumerable()) {
                            // DataRow column lookup falls back to a case-insensitive match, so
                            // "Name" finds the "name" column created in GetSettings.
                            switch (dr.Field<string>("Name")) {
                                case "offset.xValue":
                                    offset.X = float.Parse(dr.Field<string>("value"));
                                    break;
                                case "offset.yValue":
                                    offset.Y = float.Parse(dr.Field<string>("value"));
                                    break;
                                case "orientation":
                                    // Orientation is stored lower-cased, e.g. "Landscape" becomes
                                    // "landscape".
                                    output.Orientation = dr.Field<string>("value").ToLower();
                                    break;
                            }
                        }
                        break;

                    case "header":
                        foreach (XmlNode child in currentNode.ChildNodes) {
                            if (child.Name.ToLower() == "drawable") {
                                // processDrawableNode may return null for an unknown type; the
                                // null stays in the list for now and is skipped when the
                                // composites are built.
                                headerDrawables.Add(processDrawableNode(child, dataTable, replacements));
                            }
                        }
                        break;
                    case "foot":
                        foreach (XmlNode child in currentNode.ChildNodes) {
                            if (child.Name.ToLower() == "drawable") {

                                footerDrawables.Add(processDrawableNode(child, dataTable, replacements));
                            }
                        }
                        break;
                    case "contents":
                        foreach (XmlNode child in currentNode.ChildNodes) {
                            if (child.Name.ToLower() == "drawable") {
                                contentDrawables.Add(processDrawableNode(child, dataTable, replacements));
                            }
                        }
                        break;
                    case "drawable":
                        currentList.Add(processDrawableNode(currentNode, dataTable, replacements));
                        break;
                }
            }
            // The offset is assigned after the loop, so with several settings elements the last
            // value read for each axis wins.
            output.Offset = offset;
            // Each section always gets a composite, empty when it has no drawables, so Header,
            // Contents and Footer are never null on the result.
            var header = new DrawableComposite();
            foreach (IDrawable drawable in headerDrawables) {
                // Null entries are dropped here, and the remaining drawables keep their XML order.
                if (drawable != null) {
                    header.AddObject(drawable);
                }
            }
            var contents = new DrawableComposite();
            foreach (IDrawable drawable in contentDrawables) {
                if (drawable != null) {
                    contents.AddObject(drawable);
                }
            }
            var footer = new DrawableComposite();
            foreach (IDrawable drawable in footerDrawables) {
                if (drawable != null) {
                    footer.AddObject(drawable);
                }
            }

            output.Header = header;
            output.Contents = contents;
            output.Footer = footer;

            return output;
        }

        /// <summary>
        /// Has the same structure as the DataTable overload, but every drawable goes through the
        /// storage-based processDrawableNode. Storage may be null, in which case text, text box and
        /// image keep their XML values.
        /// </summary>
        public static Formulario getForm(XmlNode node, IStorage storage, Dictionary<string, string> replacements) {
            List<IDrawable> headerDrawables = new List<IDrawable>();
            List<IDrawable> contentDrawables = new List<IDrawable>();
            List<IDrawable> footerDrawables = new List<IDrawable>();
            var currentList = contentDrawables;
            var output = new Formulario();
            var offset = new PointF(0, 0);

            foreach (XmlNode currentNode in node.ChildNodes) {
                switch (currentNode.Name.ToLower()) {
                    case "settings":
                        var dt = GetSettings(currentNode);
                        foreach (DataRow dr in dt.AsEnumerable()) {
                            switch (dr.Field<string>("Name")) {
                                case "offset.xValue":
                                    offset.X = float.Parse(dr.Field<string>("value"));
                                    break;
                                case "offset.yValue":
                                    offset.Y = float.Parse(dr.Field<string>("value"));
                                    break;
                                case "orientation":
                                    output.Orientation = dr.Field<string>("value").ToLower();
                                    break;
                            }
                        }
                        break;

                    case "header":
                        foreach (XmlNode child in currentNode.ChildNodes) {
                            if (child.Name.ToLower() == "drawable") {
                                // Header drawables are built in XML order, and a null from an
                                // unknown type is filtered out below.
                                headerDrawables.Add(processDrawableNode(child, storage, replacements));
                            }
                        }
                        break;
                    case "foot":
                        foreach (XmlNode child in currentNode.ChildNodes) {
                            if (child.Name.ToLower() == "drawable") {
                                footerDrawables.Add(processDrawableNode(child, storage, replacements));
                            }
                        }
                        break;
                    case "contents":
                        foreach (XmlNode child in currentNode.ChildNodes) {
                            if (child.Name.ToLower() == "drawable") {
                                contentDrawables.Add(processDrawableNode(child, storage, replacements));
                            }
                        }
                        break;
                    case "drawable":
                        currentList.Add(processDrawableNode(currentNode, storage, replacements));
                        break;
                }
            }
            // As in the DataTable overload, the offset is applied once, after all settings have
            // been read.
            output.Offset = offset;
            var header = new DrawableComposite();
            foreach (IDrawable drawable in headerDrawables) {
                if (drawable != null) {
                    header.AddObject(drawable);
                }
            }
            var contents = new DrawableComposite();
            foreach (IDrawable drawable in contentDrawables) {
                if (drawable != null) {
                    contents.AddObject(drawable);
                }
            }
            var footer = new DrawableComposite();
            foreach (IDrawable drawable in footerDrawables) {
                if (drawable != null) {
                    footer.AddObject(drawable);
                }
            }

            output.Header = header;
            output.Contents = contents;
            output.Footer = footer;

            return output;
        }

        /// <summary>
        /// The configuration value must hold the whole layout XML. The root element of the
        /// parsed document is taken as the form root.
        /// </summary>
        public static Formulario getForm(SimpleConfiguration configuration, string key, IStorage storage, Dictionary<string, string> replacements) {
            // Malformed XML in the configuration value makes Load throw an XmlException before any
            // drawable is built.
            var formDocument = new XmlDocument();
            var reader = new StringReader(configuration.GetValue(key));
            formDocument.Load(reader);
            return getForm(formDocument.DocumentElement, storage, replacements);
        }

        public static Formulario getForm(string path, IStorage storage, Dictionary<string, string> replacements) {
            var formDocument = new XmlDocument();
            // The file is decoded as UTF-8 before parsing. Because Load receives a TextReader, an
            // encoding declaration inside the XML does not change the decoding.
            var reader = new StringReader(File.ReadAllText(path, Encoding.UTF8));
            formDocument.Load(reader);
            return getForm(formDocument.DocumentElement, storage, replacements);
        }
        /// <summary>
        /// DataTable counterpart of the configuration overload: the value under key must hold the
        /// whole layout XML, and its root element becomes the form root.
        /// </summary>
        public static Formulario getForm(SimpleConfiguration configuration, string key, DataTable dt, Dictionary<string, string> replacements) {
            var formDocument = new XmlDocument();
            var reader = new StringReader(configuration.GetValue(key));
            formDocument.Load(reader);
            return getForm(formDocument.DocumentElement, dt, replacements);
        }

        /// <summary>
        /// DataTable counterpart of the file overload: the file is read as UTF-8 text, and its root
        /// element becomes the form root.
        /// </summary>
        public static Formulario getForm(string path, DataTable dt, Dictionary<string, string> replacements) {
            var formDocument = new XmlDocument();
            var reader = new StringReader(File.ReadAllText(path, Encoding.UTF8));
            formDocument.Load(reader);
            return getForm(formDocument.DocumentElement, dt, replacements);
        }
    }
}
