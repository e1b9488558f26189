/*
 * Builds and parses a DataView.RowFilter expression for one column from two operator and value
 * rows joined by AND or OR. The constructor fills the operator lists and loads the column's
 * distinct, sorted values into both value combos. OnLoad then parses the caller's initial filter
 * through the ColumnFilter setter, which splits it at the top-level join word and hands each half
 * to ColumnFilter1 or ColumnFilter2 to select an operator and a value. Reading ColumnFilter
 * rebuilds the expression from the current selections, escaping names with EncloseName and values
 * with EncloseValue or EnclosePattern. Closing with OK is cancelled while the rebuilt expression
 * fails to parse.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace NewAppFG2 {
    // allows filtering a string column by partial values

    /// <summary>
    ///  This Dialog presents two conditions joined by And or Or:
    /// 
    ///  Condition one:   Operator (Begins, Ends, =, Not, Like) Value (Combo)
    ///  Condition two:   Operator (Begins, Ends, =, Not, Like) Value (Combo)
    /// 
    /// Examples: Ends with "0107", Begins with "0107"
    /// </summary>

    public class StringColumnFilterDialog : Form {
        /// <summary>
        /// State captured by the constructor. format and formatProvider only affect how the value
        /// combos display their items; they play no part in the filter text that ColumnFilter
        /// builds.
        /// </summary>
        private DataTable table;
        private string propertyName;
        private Type propertyType;
        private string initialColumnFilter;
        private string format;
        private IFormatProvider formatProvider;

        /// <summary>
        /// table must contain a column named propertyName, because the DataView sort, ToTable and
        /// both combos' DisplayMember look that column up.
        /// </summary>
        public StringColumnFilterDialog (DataTable table, string propertyName, Type propertyType, string initialColumnFilter, string format, IFormatProvider formatProvider) {
            InitializeComponent ();

            this.table = table;
            this.propertyName = propertyName;
            this.propertyType = propertyType;
            this.initialColumnFilter = initialColumnFilter;
            this.format = format;
            this.formatProvider = formatProvider;

            // ToTable(true, ...) keeps one row per distinct value of the column, sorted by that
            // value, so each value appears once in the drop-downs.
            DataTable distinctValues = new DataView (table) { Sort = propertyName }.ToTable (true, new string[] { propertyName });

            // The two operator rows bind the same static array through separate BindingSources, so
            // each row keeps its own current position and selecting in one does not move the
            // other.
            bindingSourceOperator1.DataSource = operators;
            bindingSourceOperator1.Position = 1;    // default to Begins
            bindingSourceValue1.DataSource = distinctValues;
            comboBoxValue1.DisplayMember = propertyName;
            comboBoxValue1.FormatString = format;
            comboBoxValue1.FormatInfo = formatProvider;

            bindingSourceOperator2.DataSource = operators;
            bindingSourceOperator2.Position = 0;    // Blank
            bindingSourceValue2.DataSource = distinctValues;
            comboBoxValue2.DisplayMember = propertyName;
            comboBoxValue2.FormatString = format;
            comboBoxValue2.FormatInfo = formatProvider;

            // Resource strings replace the designer texts set by InitializeComponent, which has
            // already run.
            Text = Properties.Resources.ColumnFilter;
            labelPrompt.Text = Properties.Resources.ViewRowsWhereColumnValue;
            radioButtonAnd.Text = Properties.Resources.And;
            radioButtonOr.Text = Properties.Resources.Or;
            buttonOK.Text = Properties.Resources.OK;
            buttonCancel.Text = Properties.Resources.Cancel;
        }

        /// <summary>
        /// Order matters: the constructor selects entries by position, and the blank first entry is
        /// what ColumnFilter1 and ColumnFilter2 treat as no condition. The Operator1 and Operator2
        /// setters look entries up by value, so text that is not in this array gets -1 from
        /// IndexOf.
        /// </summary>
        private static readonly string[] operators = new string[] {
            "",
            Properties.Resources.Begins,
            Properties.Resources.Ends,
            Properties.Resources.IsEquals,
            Properties.Resources.IsNot,
            Properties.Resources.Like
            };

        private static readonly char[] SpecialChars = "~()#\\/=><+-*%&|^'\"[]".ToCharArray ();

        /// <summary>
        /// Brackets the column name so that spaces or operator characters in it stay part of the
        /// name. Backslash and ] are escaped with a backslash, so A]b becomes [A\]b].
        /// </summary>
        private static string EncloseName (string name) {
            name = "[" + name.Replace ("\\", "\\\\").Replace ("]", "\\]") + "]";
            return name;
        }

        /// <summary>
        /// Replaces special characters in a column filter value with the equivalent representation appropriate for the DataView.RowFilter property.
        /// </summary>
        private static string EncloseValue (string value, string prefix, string sufix, Type type) {
            // For text, single quotes are doubled, then * and % become [*] and [%] so they match
            // literally. Brackets are first swapped for a placeholder and only turned into [[] and
            // []] at the end; otherwise the brackets added around * and % would be escaped a
            // second time. prefix and sufix are added after escaping, so a * passed there stays a
            // wildcard. Example: a*b with sufix * gives 'a[*]b*', and x[1] gives 'x[[]1[]]'.
            if (type == typeof (string)) {
                return "'" + prefix + value.Replace ("'", "''").Replace ("[", @"\\\\\[").Replace ("]", @"\\\\\]").Replace ("*", "[*]").Replace ("%", "[%]").Replace (@"\\\\\[", "[[]").Replace (@"\\\\\]", "[]]") + sufix + "'";
            }
            else if (type == typeof (DateTime)) {
                // Dates use the # delimiters of RowFilter syntax. The value is inserted as typed,
                // with no reformatting.
                return "#" + value + "#";
            }
            else {
                // Other types, such as numbers, go in unquoted, so the typed text must already be
                // a valid literal.
                return value;
            }
        }

        private static string UnencloseValue (string enclosedValue) {
            // Reverses EncloseValue's bracket escapes across a whole condition, name and operator
            // included, so the parsed rows show plain text. For example, [Code] LIKE 'x[[]1[]]'
            // becomes [Code] LIKE 'x[1]'.
            return enclosedValue.Replace (@"[[]", "[").Replace (@"[]]", "]").Replace ("[*]", "*").Replace ("[%]", "%");
        }

        /// <summary>
        /// Quotes a Like pattern for strings, keeping * and % as wildcards; other types go through EncloseValue.
        /// </summary>
        private static string EnclosePattern (string value, Type type) {
            // Only quotes are doubled, so O'Neil* becomes 'O''Neil*' and the user's * and % act as
            // wildcards.
            return type == typeof (string) ? "'" + value.Replace ("'", "''") + "'" : EncloseValue (value, "", "", type);
        }

        /// <summary>
        /// Index of the joining word surrounded by spaces, outside quoted values and bracketed names, or -1.
        /// </summary>
        private static int IndexOfJoin (string value, string word) {
            // The spaces on both sides keep words such as ANDERSON or BRAND from matching.
            string token = " " + word + " ";
            // A doubled quote '' flips inQuote twice and so leaves it unchanged, which means
            // escaped quotes inside a value need no special case.
            bool inQuote = false, inName = false;
            // The returned index points at the word's first letter, one past the leading space. In
            // [C] LIKE 'a AND b' OR [C] LIKE 'c', the AND inside the quotes is skipped, and
            // searching for OR returns 19.
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                if (inName) {
                    // Inside a bracketed name a backslash escapes the next character, matching
                    // EncloseName, so \] does not end the name.
                    if (c == '\\') i++;
                    else if (c == ']') inName = false;
                }
                else if (c == '\'') inQuote = !inQuote;
                else if (!inQuote && c == '[') inName = true;
                else if (!inQuote && string.CompareOrdinal (value, i, token, 0, token.Length) == 0) return i + 1;
            }
            return -1;
        }

        /// <summary>
        /// Gets the DataTable that contains the data being filtered.
        /// </summary>
        public DataTable Table {
            get { return table; }
        }

        /// <summary>
        /// Gets the name of the property (DataColumn.ColumnName) of the property being filtered.
        /// </summary>
        public string PropertyName {
            get { return propertyName; }
        }

        /// <summary>
        /// Gets the type (DataColumn.DataType) of the property being filtered.
        /// </summary>
        public Type PropertyType {
            get { return propertyType; }
        }

        private string Operator1 {
            // as string gives null when there is no current item, and ColumnFilter1 treats null
            // the same as the blank entry.
            get { return bindingSourceOperator1.Current as string; }
            set { bindingSourceOperator1.Position = bindingSourceOperator1.IndexOf (value); }
        }

        private string Value1 {
            // The value combo is editable, so Text is whatever the user typed or picked, not
            // necessarily a value present in the column.
            get { return comboBoxValue1.Text; }
            set { comboBoxValue1.Text = value; }
        }

        private string ColumnFilter1 {
            get {
                // A blank or null operator yields an empty condition.
                if (string.IsNullOrWhiteSpace (Operator1)) {
                    return "";
                }
                else {
                    if (Operator1.Equals (Properties.Resources.Begins)) {
                        // Begins adds a trailing wildcard after escaping, so column Code with
                        // value 0107 gives [Code] LIKE '0107*'. Ends puts the wildcard in front:
                        // [Code] LIKE '*0107'.
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EncloseValue (Value1, "", "*", PropertyType));
                    }
                    else if (Operator1.Equals (Properties.Resources.Ends)) {
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EncloseValue (Value1, "*", "", PropertyType));
                    }

                    else if (Operator1.Equals (Properties.Resources.Contains)) {
                        // Contains wraps the escaped value in stars on both sides, giving
                        // '*0107*'.
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EncloseValue (Value1, "*", "*", PropertyType));
                    }

                    else if (Operator1.Equals (Properties.Resources.Like)) {
                        // Like passes the user's text through EnclosePattern, so typed * and %
                        // stay wildcards.
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EnclosePattern (Value1, PropertyType));
                    }
                    else if (Operator1.Equals (Properties.Resources.IsEquals)) {
                        // Equality on text uses LIKE without wildcards. EncloseValue escapes * and
                        // %, so the pattern matches the whole value only. Numbers and dates, which
                        // LIKE refuses, are compared with =.
                        return string.Join (" ", EncloseName (propertyName), PropertyType == typeof (string) ? "LIKE" : "=", EncloseValue (Value1, "", "", PropertyType));
                    }

                    else if (Operator1.Equals (Properties.Resources.IsNot)) {
                        // IsNot gives [Code] <> '0107' for text, or an unquoted or #-delimited
                        // literal for numbers and dates.
                        return string.Join (" ", EncloseName (propertyName), "<>", EncloseValue (Value1, "", "", PropertyType));
                    }
                    else {
                        // Any other operator text is placed between the name and the value
                        // unchanged.
                        return string.Join (" ", EncloseName (propertyName), Operator1, EncloseValue (Value1, "", "", PropertyType));
                    }
                }
            }
            set {
                // An empty condition clears both controls. The ColumnFilter setter passes "" here
                // when there is no second condition.
                if (value == "") {
                    Operator1 = "";
                    Value1 = "";
                    return;
                }

                // Group 1 takes the name, group 2 the LIKE or <> operator with its spaces, and
                // group 3 everything between the following quote and the last quote. Conditions
                // written with = or other operators, or with unquoted values, do not match.
                Regex regex = new Regex (@"(.*)( LIKE | <> )\s*\'(.*)\'");
                Match match = regex.Match (value);
                // When there is no match the groups are empty strings, so the switch falls to
                // default: Operator1 keeps its current selection and Value1 is cleared.
                switch (match.Groups[2].ToString ().Trim ()) {
                    case "LIKE":
                        Operator1 = Properties.Resources.Like;
                        break;

                    case "<>":
                        Operator1 = Properties.Resources.IsNot;
                        break;

                    default:
                        break;
                }
                // Doubled quotes are undone to recover the text as the user typed it.
                Value1 = match.Groups[3].ToString ().Trim ().Replace ("''", "'");
                // Properties cannot be passed by ref, so the pair is copied to locals, rewritten,
                // and then written back.
                string myOperator = Operator1;
                string myValue = Value1;
                ExpandLikeOperator (ref myOperator, ref myValue);
                Operator1 = myOperator;
                Value1 = myValue;
            }
        }

        /// <summary>
        /// Turns a LIKE pattern into the operator the getter would have produced. 0107* becomes
        /// Begins 0107, *0107 becomes Ends 0107, 0107 becomes IsEquals 0107, and *0107* stays Like
        /// with both stars removed. Any operator other than Like passes through unchanged.
        /// </summary>
        private void ExpandLikeOperator (ref string myOperator, ref string myValue) {
            if (myOperator != Properties.Resources.Like) {
                return;
            }
            string enclosedValue = myValue.Trim ();

            // Length > 1 keeps a lone * out of this branch, because stripping both ends of a
            // single character would fail in Substring.
            if (enclosedValue.Length > 1 & enclosedValue.StartsWith ("*") & enclosedValue.EndsWith ("*")) {
                myValue = enclosedValue.Substring (1, enclosedValue.Length - 2);
                myOperator = Properties.Resources.Like;
                return;
            }
            else if (enclosedValue.StartsWith ("*") & !enclosedValue.EndsWith ("*")) {
                myValue = enclosedValue.Substring (1, enclosedValue.Length - 1);
                myOperator = Properties.Resources.Ends;
                return;
            }
            else if ((!enclosedValue.StartsWith ("*") | enclosedValue.Length == 1) & enclosedValue.EndsWith ("*")) {
                myValue = enclosedValue.Substring (0, enclosedValue.Length - 1);
                myOperator = Properties.Resources.Begins;
                return;
            }
            else if (!enclosedValue.StartsWith ("*") & !enclosedValue.EndsWith ("*")) {
                myValue = enclosedValue;
                myOperator = Properties.Resources.IsEquals;
                return;
            }
        }

        /// <summary>
        /// Returns the RowFilter keyword for the checked radio button, or "" when neither is
        /// checked.
        /// </summary>
        private string Condition {
            get {
                string str = "";
                if (radioButtonAnd.Checked) {
                    str = "AND";
                }
                else if (radioButtonOr.Checked) {
                    str = "OR";
                }
                return str;
            }
            set {
                // The comparison ignores case. Anything else, including "", checks And, so after
                // this setter runs one of the two radio buttons is checked.
                if (string.Compare (value, "AND", true) == 0) {
                    radioButtonAnd.Checked = true;
                }
                else if (string.Compare (value, "OR", true) == 0) {
                    radioButtonOr.Checked = true;
                }
                else {
                    radioButtonAnd.Checked = true;
                }
            }
        }

        /// <summary>
        /// The second row mirrors Operator1, Value1 and ColumnFilter1 against the second set of
        /// controls, so any change to how one row is parsed or built needs the same change here.
        /// </summary>
        private string Operator2 {
            get { return bindingSourceOperator2.Current as string; }
            set { bindingSourceOperator2.Position = bindingSourceOperator2.IndexOf (value); }
        }

        private string Value2 {
            get { return comboBoxValue2.Text; }
            set { comboBoxValue2.Text = value; }
        }

        private string ColumnFilter2 {
            get {
                if (string.IsNullOrWhiteSpace (Operator2)) {
                    return "";
                }
                else {
                    if (Operator2.Equals (Properties.Resources.Begins)) {
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EncloseValue (Value2, "", "*", PropertyType));
                    }
                    else if (Operator2.Equals (Properties.Resources.Ends)) {
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EncloseValue (Value2, "*", "", PropertyType));
                    }

                    else if (Operator2.Equals (Properties.Resources.Contains)) {
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EncloseValue (Value2, "*", "*", PropertyType));
                    }

                    else if (Operator2.Equals (Properties.Resources.Like)) {
                        return string.Join (" ", EncloseName (propertyName), "LIKE", EnclosePattern (Value2, PropertyType));
                    }
                    else if (Operator2.Equals (Properties.Resources.IsEquals)) {
                        return string.Join (" ", EncloseName (propertyName), PropertyType == typeof (string) ? "LIKE" : "=", EncloseValue (Value2, "", "", PropertyType));
                    }

                    else if (Operator2.Equals (Properties.Resources.IsNot)) {
                        return string.Join (" ", EncloseName (propertyName), "<>", EncloseValue (Value2, "", "", PropertyType));
                    }

                    else {
                        return string.Join (" ", EncloseName (propertyName), Operator2, EncloseValue (Value2, "", "", PropertyType));
                    }
                }
            }
            set {
                if (value == "") {
                    Operator2 = "";
                    Value2 = "";
                    return;
                }

                // Same pattern and same no-match behaviour as ColumnFilter1. When there is no
                // match, Operator2 keeps its selection, which the constructor leaves blank.
                Regex regex = new Regex (@"(.*)( LIKE | <> )\s*\'(.*)\'");
                Match match = regex.Match (value);
                switch (match.Groups[2].ToString ().Trim ()) {
                    case "LIKE":
                        Operator2 = Properties.Resources.Like;
                        break;

                    case "<>":
                        Operator2 = Properties.Resources.IsNot;
                        break;

                    default:
                        break;

                    }
                Value2 = match.Groups[3].ToString ().Trim ().Replace ("''", "'");
                string myOperator = Operator2;
                string myValue = Value2;
                ExpandLikeOperator (ref myOperator, ref myValue);
                Operator2 = myOperator;
                Value2 = myValue;
            }
        }


        /// <summary>
        /// Gets the property filter.
        /// </summary>
        public string ColumnFilter {
            get {
                // ColumnFilter2 decides the shape. With no second condition the result is the
                // first condition alone, with no join word.
                if (ColumnFilter2 == "") {
                    return ColumnFilter1;
                }
                else {
                    // Example: [Code] LIKE '01*' OR [Code] LIKE '*07'.
                    return string.Join (" ", this.ColumnFilter1, this.Condition, this.ColumnFilter2);
                }
            }
            set {
                // AND is searched first, so text containing both AND and OR at top level is split
                // at the first AND. IndexOfJoin ignores join words inside quotes and brackets.
                // value must not be null, because IndexOfJoin reads its Length.
                string operatorString = "AND";
                int indexOfOperator = IndexOfJoin (value, operatorString);
                if (indexOfOperator != -1) {
                    int startIndex = 0;
                    // The length stops one short of the index to drop the space before the word.
                    // For [Code] LIKE '01*' AND [Code] LIKE '*07', the index is 18, so the first
                    // half is the first 17 characters, and the second half starts at 18 + 3 + 1 =
                    // 22.
                    int length = indexOfOperator - 1 - startIndex;
                    ColumnFilter1 = UnencloseValue (value.Substring (startIndex, length));
                    Condition = operatorString;
                    startIndex = indexOfOperator + operatorString.Length + 1;
                    length = value.Length - startIndex;
                    ColumnFilter2 = UnencloseValue (value.Substring (startIndex, length));
                }
                else {
                    operatorString = "OR";
                    indexOfOperator = IndexOfJoin (value, operatorString);
                    if (indexOfOperator != -1) {
                        int startIndex = 0;
                        // Same split as the AND branch. With OR, the second half starts at index +
                        // 2 + 1.
                        int length = indexOfOperator - 1 - startIndex;
                        ColumnFilter1 = UnencloseValue (value.Substring (startIndex, length));
                        Condition = operatorString;
                        startIndex = indexOfOperator + operatorString.Length + 1;
                        length = value.Length - startIndex;
                        ColumnFilter2 = UnencloseValue (value.Substring (startIndex, length));
                    }
                    else {
                        // With no join word, the whole text becomes the first condition and the
                        // second row is cleared.
                        int startIndex = 0;
                        int length = value.Length - startIndex;
                        ColumnFilter1 = UnencloseValue (value.Substring (startIndex, length));
                        // ColumnFilter1 reads back empty when the first operator is blank, for
                        // example after an empty filter, and the first row is then pointed at "="
                        // instead of staying blank.
                        if (ColumnFilter1 == "") {
                            Operator1 = "=";
                        }
                        // Passing "" checks And through the Condition setter's fallback.
                        Condition = "";
                        ColumnFilter2 = "";
                    }
                }
            }
        }

        /// <summary>
        /// Assigning to a fresh DataView's RowFilter parses the text and throws on a bad
        /// expression. Any exception counts as invalid.
        /// </summary>
        private static bool IsColumnFilterValid (string columnFilter) {
            try { new DataView ().RowFilter = columnFilter; return true; }
            catch (Exception) { return false; }
        }

        protected override void OnLoad (EventArgs e) {
            base.OnLoad (e);

            // Parsing the caller's filter here, once the form loads, replaces the default
            // selections the constructor made, using the lists it already bound.
            ColumnFilter = initialColumnFilter;
        }

        protected override void OnFormClosing (FormClosingEventArgs e) {
            // Only OK is checked. An invalid expression keeps the dialog open so it can be
            // corrected, while other results close without the check.
            if (DialogResult == DialogResult.OK && !IsColumnFilterValid (ColumnFilter) ) {
                e.Cancel = true;
            }
        }

        protected override void Dispose (bool disposing) {
            // The four BindingSources were created with components as their container, so
            // disposing it disposes them too.
            if (disposing && (components != null)) {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        /// <summary>
        /// Creates the controls, binds each combo to its BindingSource, and positions everything.
        /// The BeginInit/EndInit pairs and SuspendLayout/ResumeLayout defer initialization and
        /// layout until all properties are set.
        /// </summary>
        private void InitializeComponent () {
            components = new System.ComponentModel.Container ();
            labelPrompt = new System.Windows.Forms.Label ();
            comboBoxOperator1 = new System.Windows.Forms.ComboBox ();
            bindingSourceOperator1 = new System.Windows.Forms.BindingSource (components);
            comboBoxValue1 = new System.Windows.Forms.ComboBox ();
            bindingSourceValue1 = new System.Windows.Forms.BindingSource (components);
            radioButtonAnd = new System.Windows.Forms.RadioButton ();
            radioButtonOr = new System.Windows.Forms.RadioButton ();
            comboBoxOperator2 = new System.Windows.Forms.ComboBox ();
            bindingSourceOperator2 = new System.Windows.Forms.BindingSource (components);
            comboBoxValue2 = new System.Windows.Forms.ComboBox ();
            bindingSourceValue2 = new System.Windows.Forms.BindingSource (components);
            buttonOK = new System.Windows.Forms.Button ();
            buttonCancel = new System.Windows.Forms.Button ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceOperator1)).BeginInit ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceValue1)).BeginInit ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceOperator2)).BeginInit ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceValue2)).BeginInit ();
            this.SuspendLayout ();
            // 
            // labelPrompt
            // 
            labelPrompt.AutoSize = true;
            labelPrompt.Location = new System.Drawing.Point (12, 9);
            labelPrompt.Name = "labelPrompt";
            labelPrompt.Size = new System.Drawing.Size (156, 13);
            labelPrompt.TabIndex = 0;
            // Placeholder texts like this are replaced by resource strings in the constructor.
            labelPrompt.Text = "View rows where column value:";
            // 
            // comboBoxOperator1
            // 
            comboBoxOperator1.DataSource = bindingSourceOperator1;
            // DropDownList limits the operator choice to entries of the operators array. The value
            // combos keep the editable default style so partial values can be typed.
            comboBoxOperator1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxOperator1.FormattingEnabled = true;
            comboBoxOperator1.Location = new System.Drawing.Point (12, 31);
            comboBoxOperator1.Name = "comboBoxOperator1";
            comboBoxOperator1.Size = new System.Drawing.Size (150, 21);
            comboBoxOperator1.TabIndex = 1;
            // 
            // comboBoxValue1
            // 
            comboBoxValue1.DataSource = bindingSourceValue1;
            comboBoxValue1.FormattingEnabled = true;
            comboBoxValue1.Location = new System.Drawing.Point (174, 31);
            comboBoxValue1.Name = "comboBoxValue1";
            comboBoxValue1.Size = new System.Drawing.Size (156, 21);
            comboBoxValue1.TabIndex = 2;
            // 
            // radioButtonAnd
            // 
            radioButtonAnd.AutoSize = true;
            // And starts checked, so Condition returns AND unless the user or the ColumnFilter
            // setter changes it.
            radioButtonAnd.Checked = true;
            radioButtonAnd.Location = new System.Drawing.Point (50, 58);
            radioButtonAnd.Name = "radioButtonAnd";
            radioButtonAnd.Size = new System.Drawing.Size (44, 17);
            radioButtonAnd.TabIndex = 3;
            radioButtonAnd.TabStop = true;
            radioButtonAnd.Text = "And";
            radioButtonAnd.UseVisualStyleBackColor = true;
            // 
            // radioButtonOr
            // 
            radioButtonOr.AutoSize = true;
            radioButtonOr.Location = new System.Drawing.Point (100, 58);
            radioButtonOr.Name = "radioButtonOr";
            radioButtonOr.Size = new System.Drawing.Size (36, 17);
            radioButtonOr.TabIndex = 4;
            radioButtonOr.Text = "Or";
            radioButtonOr.UseVisualStyleBackColor = true;
            // 
            // comboBoxOperator2
            // 
            comboBoxOperator2.DataSource = bindingSourceOperator2;
            comboBoxOperator2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxOperator2.FormattingEnabled = true;
            comboBoxOperator2.Location = new System.Drawing.Point (12, 81);
            comboBoxOperator2.Name = "comboBoxOperator2";
            comboBoxOperator2.Size = new System.Drawing.Size (150, 21);
            comboBoxOperator2.TabIndex = 5;
            // 
            // comboBoxValue2
            // 
            comboBoxValue2.DataSource = bindingSourceValue2;
            comboBoxValue2.FormattingEnabled = true;
            comboBoxValue2.Location = new System.Drawing.Point (174, 81);
            comboBoxValue2.Name = "comboBoxValue2";
            comboBoxValue2.Size = new System.Drawing.Size (156, 21);
            comboBoxValue2.TabIndex = 6;
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point (174, 111);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size (75, 23);
            buttonOK.TabIndex = 7;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point (255, 111);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size (75, 23);
            buttonCancel.TabIndex = 8;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // StringColumnFilterDialog
            // 
            AcceptButton = buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size (343, 143);
            this.Controls.Add (buttonCancel);
            this.Controls.Add (buttonOK);
            this.Controls.Add (comboBoxValue2);
            this.Controls.Add (comboBoxOperator2);
            this.Controls.Add (radioButtonOr);
            this.Controls.Add (radioButtonAnd);
            this.Controls.Add (comboBoxValue1);
            this.Controls.Add (comboBoxOperator1);
            this.Controls.Add (labelPrompt);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StringColumnFilterDialog";
            ShowIcon = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Column Filter";
            ((System.ComponentModel.ISupportInitialize)(bindingSourceOperator1)).EndInit ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceValue1)).EndInit ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceOperator2)).EndInit ();
            ((System.ComponentModel.ISupportInitialize)(bindingSourceValue2)).EndInit ();
            this.ResumeLayout (false);
            this.PerformLayout ();

        }

        /// <summary>
        /// Controls and binding sources created in InitializeComponent. Each combo reads its items
        /// through the matching BindingSource field.
        /// </summary>
        private IContainer components;
        private Label labelPrompt;
        private ComboBox comboBoxOperator1;
        private ComboBox comboBoxValue1;
        private RadioButton radioButtonAnd;
        private RadioButton radioButtonOr;
        private ComboBox comboBoxOperator2;
        private ComboBox comboBoxValue2;
        private Button buttonOK;
        private Button buttonCancel;
        private BindingSource bindingSourceOperator1;
        private BindingSource bindingSourceValue1;
        private BindingSource bindingSourceOperator2;
        private BindingSource bindingSourceValue2;
    }
}
