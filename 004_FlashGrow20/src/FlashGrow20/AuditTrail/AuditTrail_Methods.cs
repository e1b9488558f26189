/*
 * Builds the audit history of counting methods and their colony classes as one grid table.
 * UpdateHistory runs two queries and caches both results in fields. Each query pairs every
 * count-settings or colony-class row with its previous version (the father) and with any newer
 * version of the same name (the son). RefreshDataGrid loads the caches on first use, then walks
 * each one and turns rows whose timestamps fall inside dtFrom..dtTo into event rows: a creation,
 * one edit row per changed property, or a discard. Edits are found by comparing each row's columns
 * with the matching father columns.
 */
using FlashGrow20.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using NewAppFG2.Properties;

namespace FlashGrow20.AuditTrail
{
    internal class AuditTrail_Methods : AuditTrail_Abstract
    {
        /// <summary>
        /// Cached result of the count-settings history query. It stays null until UpdateHistory
        /// succeeds, and RefreshDataGrid uses that null to decide whether to load.
        /// </summary>
        private DataTable countSettings;
        /// <summary>
        /// Cached result of the colony-class history query, filled in the same UpdateHistory call
        /// right after countSettings.
        /// </summary>
        private DataTable colonyClassSettings;

        /// <summary>
        /// Storage must be set before UpdateHistory runs, because both queries go through it.
        /// </summary>
        public AuditTrail_Methods(IStorage storage)
            : base()
        {
            Storage = storage;
        }
        /// <summary>
        /// Chains to the storage constructor, then sets the start of the reporting window.
        /// </summary>
        public AuditTrail_Methods(IStorage storage, DateTime DateTimeFrom)
            : this(storage)
        {
            dtFrom = DateTimeFrom;
        }
        /// <summary>
        /// Chains through both shorter constructors, so storage and start are set before the end
        /// limit.
        /// </summary>
        public AuditTrail_Methods(IStorage storage, DateTime DateTimeFrom, DateTime DateTimeTo)
            : this(storage, DateTimeFrom)
        {
            dtTo = DateTimeTo;
        }

        /// <summary>
        /// Kept private so no instance can be made from outside without a storage.
        /// </summary>
        private AuditTrail_Methods() { }

        /// <summary>
        /// Reloads both caches from the database. Call it again to pick up new changes, because
        /// RefreshDataGrid only loads when countSettings is null. Any failure is shown in a message
        /// box and leaves the fields as they were.
        /// </summary>
        public override void UpdateHistory()
        {
            try
            {
                // Each countSettings row (alias countSettings_0) is returned with its father's
                // values under a Father suffix, so the edit comparison can read current and
                // previous values from one row. Names of lookup ids (resolution, lighting mode,
                // results group, users) are resolved by subqueries.
                System.Text.StringBuilder strbSQL = new System.Text.StringBuilder("Select countSettings_0.*, countSettingsFather.Name as countSettingsFatherName, ");
                strbSQL.Append(@"(Select Name from ImageResolution where id=countSettings_0.ImageResolution) as ImageResolutionName, ");
                strbSQL.Append(@"(Select Name from ImageResolution where id=countSettingsFather.ImageResolution) as ImageResolutionNameFather, ");
                strbSQL.Append(@"countSettingsFather.ExposureTime as ExposureTimeFather, ");
                strbSQL.Append(@"(Select Name from LightingMode where LightingMode.ID=countSettings_0.LightingMode) as LightingModeName, ");
                strbSQL.Append(@"(Select Name from LightingMode where LightingMode.ID=countSettingsFather.LightingMode) as LightingModeNameFather, ");
                strbSQL.Append(@"countSettingsFather.PlateDiameter as PlateDiameterFather, ");
                strbSQL.Append(@"countSettingsFather.ImageDiameter as ImageDiameterFather, ");
                strbSQL.Append(@"countSettingsFather.OffsetX as OffsetXFather, ");
                strbSQL.Append(@"countSettingsFather.OffsetY as OffsetYFather, ");
                strbSQL.Append(@"countSettingsFather.Smoothing as SmoothingFather, ");
                strbSQL.Append(@"countSettingsFather.FlatGradient as FlatGradientFather, ");
                strbSQL.Append(@"countSettingsFather.CrestConnection as CrestConnectionFather, ");
                strbSQL.Append(@"countSettingsFather.FlatDiff as FlatDiffFather, ");
                strbSQL.Append(@"countSettingsFather.CtrGradient as CtrGradientFather, ");
                strbSQL.Append(@"countSettingsFather.CtrAccutance as CtrAccutanceFather, ");
                strbSQL.Append(@"countSettingsFather.ThrToBack as ThrToBackFather, ");
                strbSQL.Append(@"countSettingsFather.ColorThreshold as ColorThresholdFather, ");
                strbSQL.Append(@"countSettingsFather.ChromaWeight as ChromaWeightFather, ");
                strbSQL.Append(@"countSettingsFather.Latitude as LatitudeFather, ");
                strbSQL.Append(@"countSettingsFather.RidgeAngle as RidgeAngleFather, ");
                strbSQL.Append(@"countSettingsFather.ShapeMode as ShapeModeFather, ");
                strbSQL.Append(@"countSettingsFather.ShapeMinDistance as ShapeMinDistanceFather, ");
                strbSQL.Append(@"countSettingsFather.ShapeMaxOverlap as ShapeMaxOverlapFather, ");
                strbSQL.Append(@"(Select Name FROM ResultsGroup Where Id=countSettings_0.ResultsGroup) as ResultsGroupName, ");
                strbSQL.Append(@"(Select Name FROM ResultsGroup Where Id=countSettingsFather.ResultsGroup) as ResultsGroupNameFather, ");
                strbSQL.Append(@"countSettingsFather.InoculatedVolume as InoculatedVolumeFather, ");
                strbSQL.Append(@"countSettingsFather.DilutionFactor as DilutionFactorFather, ");
                strbSQL.Append(@"countSettingsFather.InputValues as InputValuesFather, ");
                strbSQL.Append(@"(Select Name from User U1 where U1.id = countSettings_0.CreatedBy) as ModifiedBy, ");
                strbSQL.Append("countSettingsSon.ID as countSettingsSonId , ");
                strbSQL.Append("countSettingsFather.ReasonForChange as ReasonForChangeFather , ");
                strbSQL.Append(@"(Select Name from User U2 where U2.id = countSettings_0.DiscardedBy) as DiscardedByName ");
                strbSQL.Append(@"FROM countSettings as countSettings_0 ");
                // A row with no PreviousVersion, or whose PreviousVersion matches no row, gets
                // nulls in every Father column.
                strbSQL.Append(@"left join countSettings as countSettingsFather on (countSettings_0.PreviousVersion=countSettingsFather.Id)");
                strbSQL.Append(@"left join lightingMode on (lightingMode.id=countSettings_0.lightingMode)");
                strbSQL.Append(@"left join lightingMode as lightingModeFather on (lightingModeFather.id=countSettingsFather.lightingMode)");
                // The son is a later version with the same name that points back at this row.
                // countSettingsSonId is non-null only when such a row exists, and
                // FillCountSettingsEvents uses it to skip discard events for superseded versions.
                strbSQL.Append(@"left join countSettings as countSettingsSon on (countSettings_0.name == countSettingsSon.name AND countSettings_0.id=countSettingsSon.previousVersion);");

                this.countSettings = Storage.getDataTable(strbSQL.ToString());
                // The builder is reused for the second query, so it must be cleared first.
                strbSQL.Clear();
                strbSQL.Append(@"Select colonyClassSettings_0.*, ");
                // MethodName is the name of the count-settings row that the colony class belongs
                // to.
                strbSQL.Append(@"(SELECT name FROM countSettings where countsettings.id=colonyclassSettings_0.CountSettings) as MethodName, ");

                strbSQL.Append(@"(Select Name from User U1 where U1.id = colonyClassSettings_0.CreatedBy) as ModifiedBy, ");

                strbSQL.Append(@"(Select Name from User U2 where U2.id = colonyClassSettings_0.DiscardedBy) as DiscardedByName, ");

                strbSQL.Append(@" ColonyClassSettingsFather.Name as ColonyClassNameFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.BlobColors as BlobColorsFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.MinDiameter as MinDiameterFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.MaxDiameter as MaxDiameterFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.LowerLimit as LowerLimitFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.UpperLimit as UpperLimitFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.CFUWarning as CFUWarningFather, ");
                strbSQL.Append(@" ColonyClassSettingsFather.CFUAlarm as CFUAlarmFather, ");
                // The colony-class reason for change is taken from the joined count-settings row,
                // not from the colony-class row itself.
                strbSQL.Append("countSettings.ReasonForChange as ReasonForChange , ");
                strbSQL.Append(" ColonyClassSettingsSon.ID as ColonyClassSonId ");

                strbSQL.Append(@" From ColonyClassSettings as colonyClassSettings_0 ");
                strbSQL.Append(@" left join CountSettings as CountSettings on (ColonyClassSettings_0.CountSettings=CountSettings.Id)");
                strbSQL.Append(@" left join ColonyClassSettings as ColonyClassSettingsFather on (ColonyClassSettings_0.PreviousVersion=ColonyClassSettingsFather.Id)");
                // Same son rule as for count settings: same name, with previousVersion pointing
                // back at this row.
                strbSQL.Append(@" left join ColonyClassSettings as ColonyClassSettingsSon on (ColonyClassSettings_0.name == ColonyClassSettingsSon.name AND ColonyClassSettings_0.id=ColonyClassSettingsSon.previousVersion);");

                this.colonyClassSettings = Storage.getDataTable(strbSQL.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("AuditTrail_Environment.updateHistory Error:\n" + ex.Message);
            }
        }


        #region Refresh grid
        /// <summary>
        /// Creates the empty output table. Column names must match the keys the Fill methods write,
        /// and the captions come from localized resources for the grid headers.
        /// </summary>
        private DataTable NewMethodsEventsTable()
        {
            DataTable methodsEvents = new DataTable("MethodsEvents");
            methodsEvents.Columns.Add("Event", System.Type.GetType("System.String"));
            methodsEvents.Columns["Event"].Caption = Resources.Event;
            methodsEvents.Columns.Add("MethodName", System.Type.GetType("System.String"));
            methodsEvents.Columns["MethodName"].Caption = Resources.MethodName;
            methodsEvents.Columns.Add("ColonyClassName", System.Type.GetType("System.String"));
            methodsEvents.Columns["ColonyClassName"].Caption = Resources.ColonyClassName;
            methodsEvents.Columns.Add("TimeStamp", System.Type.GetType("System.DateTime"));
            methodsEvents.Columns["TimeStamp"].Caption = Resources.Timestamp;
            methodsEvents.Columns.Add("UTCTimeStamp", System.Type.GetType("System.DateTime"));
            methodsEvents.Columns["UTCTimeStamp"].Caption = Resources.UTCTimestamp;
            methodsEvents.Columns.Add("ModifiedBy", System.Type.GetType("System.String"));
            methodsEvents.Columns["ModifiedBy"].Caption = Resources.Performer;
            methodsEvents.Columns.Add("ChangedProperty", System.Type.GetType("System.String"));
            methodsEvents.Columns["ChangedProperty"].Caption = Resources.ChangedProperty;
            methodsEvents.Columns.Add("PreviousValue", System.Type.GetType("System.String"));
            methodsEvents.Columns["PreviousValue"].Caption = Resources.PreviousValue;
            methodsEvents.Columns.Add("NewValue", System.Type.GetType("System.String"));
            methodsEvents.Columns["NewValue"].Caption = Resources.NewValue;
            methodsEvents.Columns.Add("ReasonForChange", System.Type.GetType("System.String"));
            methodsEvents.Columns["ReasonForChange"].Caption = Resources.ReasonForChange;

            return methodsEvents;
        }


        /// <summary>
        /// A creation carries no per-property values, so both value columns are null and
        /// ColonyClassName is left unset for method events.
        /// </summary>
        private void FillNewCountSettingsEvent(ref DataRow newEvent, DataRow row)
        {
            newEvent["Event"] = "New CountSettings";
            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["MethodName"] = row["Name"];
            newEvent["ChangedProperty"] = "New record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// Writes one changed property. The differences argument is one row from the GetDifferences
        /// or ExpandInputValuesDifferences result, read through its Property, PreviousValue and
        /// CurrentValue columns.
        /// </summary>
        private void FillCountSettingsEditedEvent(ref DataRow newEvent, DataRow row, DataRow differences)
        {
            newEvent["Event"] = "Method Edited";
            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["MethodName"] = row["Name"];
            newEvent["ChangedProperty"] = differences["Property"];
            newEvent["PreviousValue"] = differences["PreviousValue"];
            newEvent["NewValue"] = differences["CurrentValue"];
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// Uses the discard time and the discarding user's name instead of the creation time and
        /// the creator.
        /// </summary>
        private void FillDiscardedCountSettingsEvent(ref DataRow newEvent, DataRow row)
        {
            newEvent["Event"] = "Discarded Method";
            newEvent["TimeStamp"] = row["DiscardedTime"];
            newEvent["UTCTimeStamp"] = row["UTCDiscardedTime"];
            newEvent["ModifiedBy"] = row["DiscardedByName"];
            newEvent["MethodName"] = row["Name"];
            newEvent["ChangedProperty"] = "Discarded record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// Like the count-settings creation event, but also fills ColonyClassName and takes
        /// MethodName from the owning method.
        /// </summary>
        private void FillNewColonyClassEvent(ref DataRow newEvent, DataRow row)
        {
            newEvent["Event"] = "New ColonyClass";
            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["MethodName"] = row["MethodName"];
            newEvent["ColonyClassName"] = row["Name"];
            newEvent["ChangedProperty"] = "New record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        private void FillColonyClassEditedEvent(ref DataRow newEvent, DataRow row, DataRow differences)
        {
            newEvent["Event"] = "ColonyClass Edited";
            newEvent["TimeStamp"] = row["CreatedTime"];
            newEvent["UTCTimeStamp"] = row["UTCCreatedTime"];
            newEvent["ModifiedBy"] = row["ModifiedBy"];
            newEvent["MethodName"] = row["MethodName"];
            newEvent["ColonyClassName"] = row["Name"];
            newEvent["ChangedProperty"] = differences["Property"];
            newEvent["PreviousValue"] = differences["PreviousValue"];
            newEvent["NewValue"] = differences["CurrentValue"];
            // For any property whose name contains color in any letter case, such as BlobColors,
            // the raw values are replaced: the previous value becomes null and the new value
            // becomes a fixed message.
            if (((string)differences["Property"]).ToLower().Contains("color"))
            {
                newEvent["PreviousValue"] = DBNull.Value;
                newEvent["NewValue"] = "Color has changed.";
            }

            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// Same as the count-settings discard event, plus the colony-class name and the owning
        /// method's name.
        /// </summary>
        private void FillDiscardedColonyClassEvent(ref DataRow newEvent, DataRow row)
        {
            newEvent["Event"] = "Discarded ColonyClass";
            newEvent["TimeStamp"] = row["DiscardedTime"];
            newEvent["UTCTimeStamp"] = row["UTCDiscardedTime"];
            newEvent["ModifiedBy"] = row["DiscardedByName"];
            newEvent["MethodName"] = row["MethodName"];
            newEvent["ColonyClassName"] = row["Name"];
            newEvent["ChangedProperty"] = "Discarded record";
            newEvent["PreviousValue"] = DBNull.Value;
            newEvent["NewValue"] = DBNull.Value;
            newEvent["ReasonForChange"] = row["ReasonForChange"];
        }

        /// <summary>
        /// Replaces an InputValues difference with up to four rows, one per bit flag, and copies
        /// every other difference row unchanged. Example: previous 5 and current 4 give flags
        /// true,false,true,false and false,false,true,false, so only the first flag, Enable Results
        /// Group, differs. A side that is DBNull keeps null flags, whose ToString is an empty
        /// string. Values that are not integers make int.Parse throw, and the exception reaches the
        /// catch in RefreshDataGrid.
        /// </summary>
        private DataTable ExpandInputValuesDifferences(DataTable differences)
        {
            // Clone copies the column layout without the rows, so copied ItemArrays line up.
            DataTable expanded = differences.Clone();
            foreach (DataRow diffRow in differences.Rows)
            {
                if (diffRow.Field<string>("Property").ToLower() == "inputvalues")
                {
                    // Nullable so that a missing side stays distinct from a flag that is off.
                    bool?[] values1 = { null, null, null, null };
                    bool?[] values2 = { null, null, null, null };
                    if (diffRow["PreviousValue"] != DBNull.Value)
                    {
                        if ((int.Parse(diffRow.Field<string>("PreviousValue")) & 0x1) != 0) { values1[0] = true; } else { values1[0] = false; }
                        if ((int.Parse(diffRow.Field<string>("PreviousValue")) & 0x2) != 0) { values1[1] = true; } else { values1[1] = false; }
                        // The third flag is tested with mask 0x4 and the fourth with mask 0x8.
                        if ((int.Parse(diffRow.Field<string>("PreviousValue")) & 0x4) != 0) { values1[2] = true; } else { values1[2] = false; }
                        if ((int.Parse(diffRow.Field<string>("PreviousValue")) & 0x8) != 0) { values1[3] = true; } else { values1[3] = false; }
                    }

                    if (diffRow["CurrentValue"] != DBNull.Value)
                    {
                        if ((int.Parse(diffRow.Field<string>("CurrentValue")) & 0x1) != 0) { values2[0] = true; } else { values2[0] = false; }
                        if ((int.Parse(diffRow.Field<string>("CurrentValue")) & 0x2) != 0) { values2[1] = true; } else { values2[1] = false; }
                        if ((int.Parse(diffRow.Field<string>("CurrentValue")) & 0x4) != 0) { values2[2] = true; } else { values2[2] = false; }
                        if ((int.Parse(diffRow.Field<string>("CurrentValue")) & 0x8) != 0) { values2[3] = true; } else { values2[3] = false; }
                    }

                    // Index i corresponds to bit 1<<i, so the labels below must stay in the same
                    // order as the masks above.
                    for (int i = 0; i < 4; i++)
                    {
                        DataRow newRow = expanded.NewRow();
                        switch (i)
                        {
                            case 0: { newRow["Property"] = "Enable Results Group"; break; }
                            case 1: { newRow["Property"] = "Enable Spiral Mode "; break; }
                            case 2: { newRow["Property"] = "Enable Inoculated Mode "; break; }
                            case 3: { newRow["Property"] = "Enable Dilution Factor "; break; }
                        }
                        newRow["PreviousValue"] = values1[i].ToString();
                        newRow["CurrentValue"] = values2[i].ToString();

                        if (newRow["PreviousValue"] != newRow["CurrentValue"]) { expanded.Rows.Add(newRow); }
                    }

                }
                else
                {
                    // Non-InputValues differences pass through with all their columns copied.
                    DataRow newRow = expanded.NewRow();
                    newRow.ItemArray = diffRow.ItemArray;
                    expanded.Rows.Add(newRow);
                }
            }

            return expanded;
        }

        /// <summary>
        /// Emits events for every cached count-settings row. Creation and discard are tested
        /// separately, so one row can produce a creation or edit event and also a discard event.
        /// </summary>
        private void FillCountSettingsEvents(ref DataTable MethodsEvents)
        {
            foreach (DataRow row in countSettings.Rows)
            {
                // Field<DateTime> throws if CreatedTime is null, which ends the whole refresh
                // through the catch in RefreshDataGrid.
                DateTime dt = row.Field<DateTime>("CreatedTime");
                // Adding 23:59:59.999 to dtTo makes the end inclusive for the whole end day. For
                // example, a dtTo at the midnight that starts a day admits anything created up to
                // the last millisecond of that day.
                if (this.dtFrom <= dt && this.dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= dt)
                {
                    DataRow newEvent = MethodsEvents.NewRow();
                    // First version of a method, reported as a creation.
                    if (row["PreviousVersion"] == DBNull.Value)
                    {
                        FillNewCountSettingsEvent(ref newEvent, row);
                        MethodsEvents.Rows.Add(newEvent);
                    }
                    else if ((string)row["Name"] != (string)row["countSettingsFatherName"])
                    {
                        // A version whose name differs from its father's is reported as the
                        // creation of a new method, not as an edit.
                        FillNewCountSettingsEvent(ref newEvent, row);
                        MethodsEvents.Rows.Add(newEvent);
                    }
                    else
                    {
                        //countSettings Editing
                        //---------------------
                        Dictionary<string, string> props = new Dictionary<string, string>();
                        // Maps each current column to its Father column from the query. A property
                        // missing here is never compared, so a new settings column needs both an
                        // entry here and a Father alias in UpdateHistory.
                        props.Add("ExposureTime", "ExposureTimeFather");
                        props.Add("LightingModeName", "LightingModeNameFather");
                        props.Add("ImageResolutionName", "ImageResolutionNameFather");
                        props.Add("PlateDiameter", "PlateDiameterFather");
                        props.Add("ImageDiameter", "ImageDiameterFather");
                        props.Add("OffsetX", "OffsetXFather");
                        props.Add("OffsetY", "OffsetYFather");
                        props.Add("Smoothing", "SmoothingFather");
                        props.Add("ResultsGroupName", "ResultsGroupNameFather");
                        props.Add("InoculatedVolume", "InoculatedVolumeFather");
                        props.Add("DilutionFactor", "DilutionFactorFather");
                        props.Add("InputValues", "InputValuesFather");
                        props.Add("FlatGradient", "FlatGradientFather");
                        props.Add("CrestConnection", "CrestConnectionFather");
                        props.Add("FlatDiff", "FlatDiffFather");
                        props.Add("CtrGradient", "CtrGradientFather");
                        props.Add("CtrAccutance", "CtrAccutanceFather");
                        props.Add("ThrToBack", "ThrToBackFather");
                        props.Add("ColorThreshold", "ColorThresholdFather");
                        props.Add("ChromaWeight", "ChromaWeightFather");
                        props.Add("Latitude", "LatitudeFather");
                        props.Add("RidgeAngle", "RidgeAngleFather");
                        props.Add("ShapeMode", "ShapeModeFather");
                        props.Add("ShapeMinDistance", "ShapeMinDistanceFather");
                        props.Add("ShapeMaxOverlap", "ShapeMaxOverlapFather");
                        // The differences found are read as rows of Property, PreviousValue and
                        // CurrentValue; InputValues is then split into its flags.
                        DataTable diffTable = GetDifferences(row, props);
                        diffTable = ExpandInputValuesDifferences(diffTable);
                        foreach (DataRow diffRow in diffTable.Rows)
                        {
                            FillCountSettingsEditedEvent(ref newEvent, row, diffRow);
                            MethodsEvents.Rows.Add(newEvent);

                            // A row that has already been added can't be added again, so each
                            // difference needs a fresh row.
                            newEvent = MethodsEvents.NewRow();
                        }
                    }

                }

                //count settings Discarded
                //------------------------
                if (row["DiscardedTime"] != DBNull.Value && (DateTime)row["DiscardedTime"] >= dtFrom && (DateTime)row["DiscardedTime"] <= dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) && row["countSettingsSonId"] == DBNull.Value)
                {
                    // Reported only when DiscardedTime falls inside the same inclusive window and
                    // no son exists, so versions replaced by a newer one are not shown as
                    // discarded.
                    DataRow newEvent = MethodsEvents.NewRow();
                    FillDiscardedCountSettingsEvent(ref newEvent, row);
                    MethodsEvents.Rows.Add(newEvent);
                }
            }
        }

        /// <summary>
        /// Same flow as FillCountSettingsEvents, applied to colony classes, with a shorter property
        /// list and no InputValues expansion.
        /// </summary>
        private void FillColonyClassSettingsEvents(ref DataTable MethodsEvents)
        {
            foreach (DataRow row in colonyClassSettings.Rows)
            {
                DateTime dt = row.Field<DateTime>("CreatedTime");
                if (dtFrom <= dt && dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) >= dt)
                {
                    DataRow newEvent = MethodsEvents.NewRow();

                    // A missing father row is also treated as a creation, so the name cast below
                    // never sees DBNull.
                    if (row["PreviousVersion"] == DBNull.Value || row["ColonyClassNameFather"] == DBNull.Value)
                    {
                        FillNewColonyClassEvent(ref newEvent, row);
                        MethodsEvents.Rows.Add(newEvent);
                    }
                    else if ((string)row["Name"] != (string)row["ColonyClassNameFather"])
                    {
                        // A rename produces a creation event, as it does for methods.
                        FillNewColonyClassEvent(ref newEvent, row);
                        MethodsEvents.Rows.Add(newEvent);
                    }
                    else
                    {
                        //ColonyClass Editing
                        //---------------------

                        Dictionary<string, string> props = new Dictionary<string, string>();
                        // BlobColors differences are masked by FillColonyClassEditedEvent, because
                        // the name contains color.
                        props.Add("BlobColors", "BlobColorsFather");
                        props.Add("MinDiameter", "MinDiameterFather");
                        props.Add("MaxDiameter", "MaxDiameterFather");
                        props.Add("LowerLimit", "LowerLimitFather");
                        props.Add("UpperLimit", "UpperLimitFather");
                        props.Add("CFUWarning", "CFUWarningFather");
                        props.Add("CFUAlarm", "CFUAlarmFather");
                        DataTable diffTable = GetDifferences(row, props);
                        foreach (DataRow diffRow in diffTable.Rows)
                        {
                            FillColonyClassEditedEvent(ref newEvent, row, diffRow);
                            MethodsEvents.Rows.Add(newEvent);

                            newEvent = MethodsEvents.NewRow();
                        }
                    }

                }

                //ColonyClass Discarded
                //------------------------
                if (row["DiscardedTime"] != DBNull.Value && (DateTime)row["DiscardedTime"] >= dtFrom && (DateTime)row["DiscardedTime"] <= dtTo.Add(new TimeSpan(0, 23, 59, 59, 999)) && row["ColonyClassSonId"] == DBNull.Value)
                {
                    // Discarded only when no later version with the same name exists.
                    DataRow newEvent = MethodsEvents.NewRow();
                    FillDiscardedColonyClassEvent(ref newEvent, row);
                    MethodsEvents.Rows.Add(newEvent);
                }
            }
        }

        /// <summary>
        /// Loads the caches on the first call only. After that it rebuilds the event table from
        /// cached data using the current dtFrom and dtTo, so changing the window needs no new
        /// query. On any exception it shows a message and returns null, so callers must handle
        /// null.
        /// </summary>
        public override DataTable RefreshDataGrid()
        {
            if (this.countSettings == null)
            {
                UpdateHistory();
            }

            DataTable MethodsEvents = NewMethodsEventsTable();

            try
            {
                // All method events are added before the colony-class events; the table is not
                // sorted by time here.
                FillCountSettingsEvents(ref MethodsEvents);
                FillColonyClassSettingsEvents(ref MethodsEvents);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("AuditTrail_Methods.RefreshDataGrid Error:\n" + ex.Message);
                return null;
            }
            return MethodsEvents;
        }

        #endregion
    }
}
