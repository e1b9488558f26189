/*
 * Provides the bindable view model behind the colony count settings control: each binding reads or
 * writes the current method or colony class held by the injected ProcessContext and its
 * MethodContext. Change events from both contexts, and observer callbacks from the current method,
 * come back through the handlers below and are re-raised under this class's own property names.
 * The button methods run counting, save, add or delete colony classes and delete or restore whole
 * methods. The shared static PlateOperation.ip filter state is touched both here and in
 * RefreshColorFilterList, so the constructor and the colony class actions depend on its edit
 * index.
 */
using DialogTools;
using FlashGrow20;
using FlashGrow20.CommonTools;
using FlashGrow20.Data;
using NewAppFG2.Data;
using NewAppFG2.Properties;
using ProcessTools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// Holds no state of its own beyond Context; every value is read live from the contexts, so a
    /// binding is only as fresh as the last change notification raised for it.
    /// </summary>
    class ctrlColonyCountSettings_MV : ModelView, FlashGrow20.CommonTools.IObserver<Method>
    {

        /// <summary>
        /// Called by the current method it observes, after the constructor registered this
        /// instance, and only refreshes the method name binding.
        /// </summary>
        void FlashGrow20.CommonTools.IObserver<Method>.Notify(Method item)
        {
            NotifyPropertyChanged("MethodName");
        }       
       


        /// <summary>
        /// The two event subscriptions must happen before the method is re-selected, so that the
        /// change events that re-selection raises already reach the handlers below.
        /// </summary>
        public ctrlColonyCountSettings_MV(ProcessContext context)
        {
            Context = context;

            Context.PropertyChanged += ProcessContext_PropertyChanged;
            Context.MethodContext.PropertyChanged += MethodContext_PropertyChanged;

            // Re-selects the method that is already current, by its own id; CloseAction does the
            // same through RestoreMethod.
            Context.MethodContext.SetCurrentMethodById(Context.MethodContext.CurrentMethod.Id);
            context.MethodContext.CurrentMethod.RegisterObserver(this);
            // RefreshColorFilterList leaves the edit index at -1, so a new view model moves it
            // back to the first filter before anything uses it.
            if (PlateOperation.ip.editFilterIdx < 0) { PlateOperation.ip.editFilterIdx = 0; }
        }

        #region Bindings

        /// <summary>
        /// Raised again whenever the context reports a State change, so the add and remove buttons
        /// follow the process state.
        /// </summary>
        public bool EnableAddRemoveColonyClasses
        {
            get { return Context.State == ProcessContext.ProcessState.CountSettings; }
        }

        public bool Rejecting
        {
            get { return Context.Rejecting; }
        }


        public List<CountResult> CountResults
        {
            get { return Context.CountResults; }
        }


        public float ExcludedFraction
        {
            get { return Context.ExcludedFraction; }
        }


        public string MethodName
        {
            get { return Context.MethodContext.CurrentMethod.name; }
            set
            {  
                Context.MethodContext.CurrentMethod.name = value;
                NotifyPropertyChanged("MethodName");
            }
        }

        public string BlobColors
        {
            get { return Context.MethodContext.CurrentColony.BlobColors; }
            set
            {
                Context.MethodContext.CurrentColony.BlobColors = value;
                NotifyPropertyChanged("BlobColors");
            }
        }


        /// <summary>
        /// The setter raises no change event; the binding is refreshed only when the method context
        /// reports CurrentMethodName.
        /// </summary>
        public string MethodDescription
        {
            get { return Context.MethodContext.CurrentMethod.description; }
            set
            {
                Context.MethodContext.CurrentMethod.description = value;
            }
        }

        public int SelectedColonyClassId
        {
            get { return Context.MethodContext.ColonyClassId; }
            set
            {
                Context.MethodContext.ColonyClassId = value;
            }
        }

        public List<Colony> ExistingMethodColonies
        {
            get
            {
                return Context.MethodContext.CurrentMethod.colonyClassSettings.Colonies;
            }
        }

        /// <summary>
        /// The equality check keeps a rebind of the same name from regenerating the count results
        /// and raising the event in a loop.
        /// </summary>
        public string CurrentColonyClassName
        {
            get { return Context.MethodContext.ColonyClassName; }
            set
            {
                if (Context.MethodContext.ColonyClassName != value)
                {
                    Context.MethodContext.ColonyClassName = value;
                    // The results list shows the class names of the count results.
                    Context.GenerateCountResults();
                    NotifyPropertyChanged("CurrentColonyClassName");
                }
            }
        }

        public int CurrentColonyClassMarkColor
        {
            get { return Context.MethodContext.ColonyClassMarkColor; }
            set
            {
                if (Context.MethodContext.ColonyClassMarkColor != value)
                {
                    Context.MethodContext.ColonyClassMarkColor = value;
                    NotifyPropertyChanged("CurrentColonyClassMarkColor");
                }
            }
        }


        /// <summary>
        /// Builds a fresh copy on every read, so callers can remove rows, as
        /// SetTwinColorBoxDataSource does, without touching the table held by the method context.
        /// Two stored names get friendlier aliases and every other row keeps its Name, e.g. Name
        /// "Same Colors" gets Alias "Filtered by diameter". AcceptChanges marks the filled rows as
        /// unchanged.
        /// </summary>
        public DataTable ExistingCountModes
        {
            get
            {
                Dictionary<string, string> aliases = new Dictionary<string, string>();
                aliases.Add("Color Filtered", "Filtered by color");
                aliases.Add("Same Colors", "Filtered by diameter");
                DataTable res = Context.MethodContext.ExistingCountModes.Copy();
                res.Columns.Add(new DataColumn("Alias", "".GetType()));
                foreach (DataRow dr in res.Rows)
                {
                    if (aliases.Keys.Contains(dr["Name"].ToString()))
                        dr["Alias"] = aliases[dr["Name"].ToString()];
                    else
                        dr["Alias"] = dr["Name"];
                }
                res.AcceptChanges();
                return res;
            }
        }



        /// <summary>
        /// Stored as an int on the colony and cast to and from the enum; unlike the other setters
        /// there is no equality check, so every assignment raises the event.
        /// </summary>
        public ProcessTools.ImageProcess.CountMode SelectedCountMode
        {
            get { return (ProcessTools.ImageProcess.CountMode)Context.MethodContext.CurrentColony.CountMode; }
            set
            {
                Context.MethodContext.CurrentColony.CountMode = (int)value;

                NotifyPropertyChanged("SelectedCountMode");
            }
        }

        /// <summary>
        /// Inside the setter GetCurrentMethod returns the accessor, so "set_MinDiameter" becomes
        /// "MinDiameter"; the same pattern names the event in the setters that follow.
        /// </summary>
        public double MinDiameter
        {
            get { return Context.MethodContext.CurrentColony.minDiameter; }
            set
            {
                if (Context.MethodContext.CurrentColony.minDiameter != value)
                {
                    Context.MethodContext.CurrentColony.minDiameter = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", ""));
                }
            }
        }

        public double MaxDiameter
        {
            get { return Context.MethodContext.CurrentColony.maxDiameter; }
            set
            {
                if (Context.MethodContext.CurrentColony.maxDiameter != value)
                {
                    Context.MethodContext.CurrentColony.maxDiameter = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", ""));
                }
            }
        }




        /// <summary>
        /// Nullable comparison treats a change from null to a value, or back, as a change. The
        /// count results list is notified too, because these limits take part in how results are
        /// shown.
        /// </summary>
        public Int64? ColonyClassLowerLimit
        {
            get { return Context.MethodContext.CurrentColony.LowerLimit; }
            set
            {
                if(Context.MethodContext.CurrentColony.LowerLimit!=value)
                {
                    Context.MethodContext.CurrentColony.LowerLimit = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", ""));
                    NotifyPropertyChanged("CountResults");
                }
            }
        }

        public Int64? ColonyClassUpperLimit
        {
            get { return Context.MethodContext.CurrentColony.UpperLimit; }
            set
            {
                if (Context.MethodContext.CurrentColony.UpperLimit != value)
                {
                    Context.MethodContext.CurrentColony.UpperLimit = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", ""));
                    NotifyPropertyChanged("CountResults");
                }
            }
        }

        public double? ColonyClassCFUWarning
        {
            get { return Context.MethodContext.CurrentColony.CFUWarning; }
            set
            {
                if (Context.MethodContext.CurrentColony.CFUWarning != value)
                {
                    Context.MethodContext.CurrentColony.CFUWarning = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", ""));
                    NotifyPropertyChanged("CountResults");
                }
            }
        }

        public double? ColonyClassCFUAlarm
        {
            get { return Context.MethodContext.CurrentColony.CFUAlarm; }
            set
            {
                if (Context.MethodContext.CurrentColony.CFUAlarm != value)
                {
                    Context.MethodContext.CurrentColony.CFUAlarm = value;
                    NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", ""));
                    NotifyPropertyChanged("CountResults");
                }
            }
        }


        #endregion

        /// <summary>
        /// A protected method is never deleted: the user gets a message naming it and the call
        /// returns before any database work.
        /// </summary>
        public void ButtonDeleteMethod()
        {
            if (checkIfProtectedMethod(Context.MethodContext.CurrentMethod.name))
            {
                MessageBox.Show(Resources.NewMethodIsNotAllowedToChange + " " + Context.MethodContext.CurrentMethod.name, "SphereFlash®", MessageBoxButtons.OK);
                return;
            }

            DeleteCurrentMethod();
        }

        public void ButtonPlay()
        {
            Context.RunCountOperation();
        }

        

        /// <summary>
        /// The new class copies the count mode, shape style and both diameter limits of the
        /// currently selected class, so it starts from the same settings.
        /// </summary>
        public void ButtonAddColonyClass()
        {
            Colony newColonyClass = new Colony();
            newColonyClass.name = "Class 1";
            newColonyClass.CountMode = Context.MethodContext.CurrentColony.CountMode;
            newColonyClass.BlobColors = "";
            newColonyClass.KeptBlobColors = "";
            newColonyClass.shapeStyleName = Context.MethodContext.CurrentColony.shapeStyleName;
            newColonyClass.minDiameter = Context.MethodContext.CurrentColony.minDiameter;
            newColonyClass.maxDiameter = Context.MethodContext.CurrentColony.maxDiameter;

            // New classes take negative ids. The loop body runs once: a single pass over the
            // colonies in list order lowers the id on each match, e.g. existing ids -1 then -2
            // give -3.
            newColonyClass.id = -1;
            bool finished = false;
            while (!finished)
            {
                foreach (Colony colony in Context.MethodContext.CurrentMethodColonies)
                {
                    if (colony.id == newColonyClass.id)
                        newColonyClass.id--; 
                }
                finished = true;
            }

            newColonyClass.MarkColor = System.Drawing.Color.Green.ToArgb();

            // Joins all existing names as "#a#b#". The test looks for the bare name anywhere in
            // that text, so a name is also rejected when it is part of a longer one, e.g. "Class
            // 1" inside "#Class 10#".
            StringBuilder names = new StringBuilder("#");
            foreach (Colony mc in Context.MethodContext.CurrentMethodColonies)
            {
                names.Append(mc.name + "#");
            }

            while (names.ToString().Contains(newColonyClass.name))
            {
                newColonyClass.name = FileTools.SufixIncrement(newColonyClass.name);
            }

            // The new class becomes current before the filter list is rebuilt, so the rebuild
            // works on the new class.
            Context.MethodContext.AddColony(newColonyClass);
            Context.MethodContext.CurrentColony = newColonyClass;

            RefreshColorFilterList();
        }


        /// <summary>
        /// Keeps at least one colony class per method; SetTwinColorBoxDataSource relies on the
        /// first entry existing.
        /// </summary>
        public void ButtonDeleteColonyClass()
        {
            if(Context.MethodContext.CurrentMethodColonies.Count > 1)
                Context.MethodContext.DeleteCurrentColonyClass();
            else
                MessageBox.Show(Resources.EverySingleMethodMustHaveOneColony);
        }

        public bool ButtonSave()
        {
            return Context.SaveCountSettings();
        }

        /// <summary>
        /// Sends one script, the storage's discard query wrapped in Begin Transaction and Commit,
        /// through a single ExecuteNonQuery. Storage must really be a SQLiteStorage_Settings, or
        /// the casts throw. Afterwards the default method is selected, so the view never stays on
        /// the discarded one.
        /// </summary>
        public void DeleteCurrentMethod()
        {
            string discardingMethodId = Context.MethodContext.CurrentMethod.Id.ToString();

            StringBuilder discardingMethodQuery = new StringBuilder();

            discardingMethodQuery.Append("Begin Transaction;\n");
            
            discardingMethodQuery.Append(((SQLiteStorage_Settings)Context.MethodContext.Storage).getDiscardedMethodQuery(discardingMethodId, Context.UserID));
            discardingMethodQuery.Append("\n");
            discardingMethodQuery.Append("\nCommit;");

            using (var _command = ((SQLiteStorage_Settings)Context.MethodContext.Storage).getCommand())
            {
                _command.CommandText = discardingMethodQuery.ToString();
                _command.ExecuteNonQuery();
            }

            Context.MethodContext.SetCurrentMethodByName(Context.MethodContext.DefaultMethodName);
        }

        public void ButtonRestore()
        {
            RestoreMethod();
        }

        

        /// <summary>
        /// Assigning through the property keeps its equality check and change event, rather than
        /// writing the colour straight into the method context.
        /// </summary>
        public void ButtonOpenSelectMarkColor()
        {
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.AllowFullOpen = true;
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                CurrentColonyClassMarkColor = colorDialog.Color.ToArgb();
            }
            colorDialog.Dispose();
        }

        /// <summary>
        /// Saves only when the method context reports pending changes. A failed save returns false
        /// without clearing the operation or restoring the method, so the caller can keep the
        /// control open and nothing is lost.
        /// </summary>
        public bool CloseAction()
        {
            bool result = true;
            if (Context.MethodContext.ThereAreActiveChanges)
            {
                result = ButtonSave();
            }

            if (result)
            {
                Context.ClearOperation();

                RestoreMethod();
            }
            return result;
        }

        /// <summary>
        /// Selecting the current method again by its id, the same call the constructor makes, is
        /// what restores it.
        /// </summary>
        private void RestoreMethod()
        {
            Context.MethodContext.SetCurrentMethodById(Context.MethodContext.CurrentMethod.Id);
        }

        /// <summary>
        /// Only these three context properties have bindings here; State is surfaced as the enable
        /// flag for adding and removing classes.
        /// </summary>
        private void ProcessContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CountResults":
                    NotifyPropertyChanged("CountResults");
                    break;
                case "ExcludedFraction":
                    NotifyPropertyChanged("ExcludedFraction");
                    break;
                case "State":
                    NotifyPropertyChanged("EnableAddRemoveColonyClasses");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps MethodContext property names to this class's binding names. Some names differ:
        /// LevelThreshold goes to ColorDifThr, GradThreshold to GradientThr. A change of class name
        /// also refreshes the mark colour, both diameter limits and the count and CFU/ml limits,
        /// because they belong to the newly selected class.
        /// </summary>
        private void MethodContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CountMode":
                    NotifyPropertyChanged("SelectedCountMode");
                    break;
                case "ExistingCountModes":
                    NotifyPropertyChanged("ExistingCountModes");
                    break;
                // A method switch also refreshes the description, since its own setter raises no
                // event.
                case "CurrentMethodName":
                    NotifyPropertyChanged("MethodName");
                    NotifyPropertyChanged("MethodDescription");
                    break;
                case "BlobColors":
                    NotifyPropertyChanged("BlobColors");
                    break;
                case "CurrentMethodColonies":
                    NotifyPropertyChanged("ExistingMethodColonies");
                    break;
                // A different class means every per-class binding below must be read again.
                case "CurrentColonyName":
                    NotifyPropertyChanged("CurrentColonyClassName");
                    NotifyPropertyChanged("CurrentColonyClassMarkColor");
                    NotifyPropertyChanged("MinDiameter");
                    NotifyPropertyChanged("MaxDiameter");
                    NotifyPropertyChanged("ColonyClassLowerLimit");
                    NotifyPropertyChanged("ColonyClassUpperLimit");
                    NotifyPropertyChanged("ColonyClassCFUWarning");
                    NotifyPropertyChanged("ColonyClassCFUAlarm");
                    break;  
                case "ColonyClassMarkColor":
                    NotifyPropertyChanged("CurrentColonyClassMarkColor");
                    break;
                case "Smoothing":
                    NotifyPropertyChanged("Smoothing");
                    break;
                case "FlatDiff":
                    NotifyPropertyChanged("FlatDiff");
                    break;
                case "FlatGradient":
                    NotifyPropertyChanged("FlatGradient");
                    break;

                case "LevelThreshold":
                    NotifyPropertyChanged("ColorDifThr");
                    break;
                case "GradThreshold":
                    NotifyPropertyChanged("GradientThr");
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Thin wrapper so the delete button can ask the method context about the current method's
        /// name.
        /// </summary>
        private bool checkIfProtectedMethod(string name)
        {
            return Context.MethodContext.checkIfProtectedMethod(name);
        }

      
        /// <summary>
        /// Empties the shared static colour filter list and leaves no filter selected (index -1),
        /// then reruns processing from the BuildBlobs step so blobs are built again for the current
        /// class.
        /// </summary>
        public void RefreshColorFilterList()
        {

            PlateOperation.ip.colorFilterList.Clear();
            PlateOperation.ip.editFilterIdx = -1;

            Context.RefreshOperation(PlateOperation.PrcStep.BuildBlobs);
        }

        /// <summary>
        /// Fills the count mode combo with a filtered copy of the count mode table and selects the
        /// mode of the current colony class.
        /// </summary>
        public void SetTwinColorBoxDataSource(DialogTools.TwinColorBox twinColorBox)
        {
            twinColorBox.countModeCombo.DisplayMember = "Alias";
            twinColorBox.countModeCombo.ValueMember = "Mode";

            DataTable countModeTable = ExistingCountModes;

            string typeFilter = "diameter";

            // The first colony class of the method decides the filter type, not the selected one;
            // the delete button keeps at least one class, so index 0 exists.
            if (Context.MethodContext.CurrentMethodColonies[0].CountMode == (int)ProcessTools.ImageProcess.CountMode.Filter)
            {
                typeFilter = "color";
            }
            else
                typeFilter = "diameter";

            // When the current class's IdxCountResult is 0, only the row with Id 5 is dropped;
            // otherwise the table is cut down to Ids 4 and 5 for a colour filtered method, or to
            // Id 5 alone for any other mode.
            if (Context.MethodContext.CurrentColony.IdxCountResult == 0)
            {
                // Select returns an array, so removing its rows from the table cannot disturb the
                // lookup or the loops below.
                DataRow[] row = countModeTable.Select("Id = 5");

                if (row.Count() > 0)
                {
                    countModeTable.Rows.Remove(row[0]);
                    countModeTable.AcceptChanges();
                }
            }
            else if (typeFilter == "color")
            {
                foreach (DataRow row in countModeTable.Select("Id <> 4 and Id <> 5"))
                {
                    countModeTable.Rows.Remove(row);
                }

                countModeTable.AcceptChanges();


            }
            else
            {
                foreach (DataRow row in countModeTable.Select("Id <> 5"))
                {
                    countModeTable.Rows.Remove(row);
                }

                countModeTable.AcceptChanges();
            }

            twinColorBox.countModeCombo.DataSource = countModeTable;
            twinColorBox.countModeCombo.DisplayMember = "Alias";
            twinColorBox.countModeCombo.ValueMember = "Mode";
            // Picks the combo row whose Mode equals the current count mode; if none is left after
            // filtering, SelectedValue is not set here.
            foreach (DataRow drCountMode in ((DataTable)twinColorBox.countModeCombo.DataSource).Rows)
            {
                if (int.Parse(drCountMode["Mode"].ToString()) == (int)SelectedCountMode)
                {
                    twinColorBox.countModeCombo.SelectedValue = drCountMode["Mode"];
                    break;
                }
            }
           
        }
    }
}
