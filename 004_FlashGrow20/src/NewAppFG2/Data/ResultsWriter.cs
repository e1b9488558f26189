/*
 * Saves a finished colony count as one ColonyCountRun row plus one ColonyClassRun row per class
 * result, with all inserts inside a single storage transaction. SaveResult assigns missing ids and
 * stamps local and UTC creation times. It then calls ThereAreFutureResults, so a run saved after
 * records with later UTC stamps gets a warning in its comments. Each INSERT is assembled from two
 * builders, one for the column list and one for the values, which must stay in the same order.
 * Text and image fields go through a parameter dictionary, while numbers and times are written
 * into the SQL text.
 */
using FlashGrow20.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NewAppFG2.Data
{
    public class ResultsWriter
    {
        /// <summary>
        /// Returns True if there are results with UtcCreatedTime equal to or bigger than current took/compared time.
        /// UTC time is used because when count runs are synchronized between FG and PC is the easiest way
        /// to keep track on times
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="UtcNow"></param>
        private static Boolean ThereAreFutureResults(IStorage storage, DateTime UtcNow)
        {
            // The stamp is formatted to milliseconds and compared with >=, so a row saved in the
            // same millisecond counts as a future result.
            string sql = "Select Id from ColonyCountRun Where UtcCreatedTime >='" + UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "';";
            // Any non-blank Id text returned means at least one such row exists; an empty or
            // whitespace result means none.
            return !string.IsNullOrWhiteSpace(storage.getString(sql));
        }

        /// <summary>
        /// Returns the Id of the ColonyCountRun row; if any insert throws, the transaction is
        /// rolled back and the exception is passed on to the caller.
        /// </summary>
        public static int SaveResult(IStorage storage, CountRun countRunRow, List<ColonyClassRun> colonyClassRunRow)
        {
            Dictionary<string, string> blobs = new Dictionary<string, string>();
            // Only negative ids are replaced: Id -1 becomes the next ColonyCountRun id from
            // storage, while 0 or a positive id is written as given. This call runs before the
            // transaction starts.
            if (countRunRow.Id < 0)
                countRunRow.Id = storage.getNextId("ColonyCountRun");
            // Local and UTC stamps come from two separate clock reads; only the UTC one is used
            // for the future-records check.
            countRunRow.CreatedTime = DateTime.Now;
            countRunRow.UtcCreatedTime = DateTime.UtcNow;
            if (ThereAreFutureResults(storage, countRunRow.UtcCreatedTime))
                countRunRow.Comments += "<<Warning, There exists records with timestamp bigger than this!!!>>";
            StringBuilder query = new StringBuilder("INSERT INTO ColonyCountRun \n");
            StringBuilder fields = new StringBuilder("(");
            StringBuilder values = new StringBuilder("VALUES(");
            fields.Append("Id,");
            values.Append(countRunRow.Id.ToString() + ",");
            // Keys in blobs must match the placeholders written into values, because
            // ExecuteNonQuery receives both.
            blobs.Add("@ColonyCountRunName", countRunRow.Name);
            fields.Append("Name,");
            values.Append("@ColonyCountRunName,");
            blobs.Add("@ColonyCountRunComments", countRunRow.Comments);
            fields.Append("Comments,");
            values.Append("@ColonyCountRunComments,");
            fields.Append("CreatedBy,");
            values.Append(countRunRow.CreatedBy.ToString() + ",");
            fields.Append("Environment,");
            values.Append(countRunRow.Environment.ToString() + ",");
            fields.Append("Settings,");
            values.Append(countRunRow.Settings.ToString() + ",");
            fields.Append("ResultsGroup,");
            values.Append(countRunRow.ResultsGroup.ToString() + ",");
            fields.Append("SpiralMode,");
            values.Append(countRunRow.SpiralMode.ToString() + ",");
            fields.Append("InoculatedVolume,");
            // Null values become the SQL keyword NULL. Numbers are written with the invariant culture,
            // so the decimal separator is always a point and cannot break the column list.
            values.Append((countRunRow.InoculatedVolume.HasValue ? Convert.ToString(countRunRow.InoculatedVolume.Value, CultureInfo.InvariantCulture) : "NULL") + ",");
            fields.Append("DilutionFactor,");
            values.Append((countRunRow.DilutionFactor.HasValue ? Convert.ToString(countRunRow.DilutionFactor.Value, CultureInfo.InvariantCulture) : "NULL") + ",");
            fields.Append("ExcludedFraction,");
            values.Append(Convert.ToString(countRunRow.ExcludedFraction, CultureInfo.InvariantCulture) + ",");
            fields.Append("ExcludedFractionFromAutomaticProcess,");
            values.Append(Convert.ToString(countRunRow.ExcludedFractionFromAutomaticProcess, CultureInfo.InvariantCulture) + ",");
            blobs.Add("@ColonyCountRunCapturedImage", countRunRow.CapturedImage);
            fields.Append("CapturedImage,");
            values.Append("@ColonyCountRunCapturedImage,");
            blobs.Add("@ColonyCountRunProcessedImage", countRunRow.ProcessedImage);
            fields.Append("ProcessedImage,");
            values.Append("@ColonyCountRunProcessedImage,");
            blobs.Add("@ColonyCountRunAutoProcessedImage", countRunRow.AutoProcessedImage);
            fields.Append("AutoProcessedImage,");
            values.Append("@ColonyCountRunAutoProcessedImage,");
            fields.Append("ThrToBack,");
            values.Append(Convert.ToString(countRunRow.ThrToBack, CultureInfo.InvariantCulture)).Append(",");
            fields.Append("PlateDiameter,");
            values.Append(Convert.ToString(countRunRow.PlateDiameter, CultureInfo.InvariantCulture)).Append(",");
            fields.Append("CreatedTime,");
            // Times use the same format as ThereAreFutureResults, so later checks compare stamps
            // written in a consistent form.
            values.Append("'" + countRunRow.CreatedTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',");
            // The last column and value carry no trailing comma, which keeps both lists valid
            // before the closing parenthesis.
            fields.Append("UtcCreatedTime");
            values.Append("'" + countRunRow.UtcCreatedTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'");
            fields.Append(") \n");
            values.Append(") \n");
            query.Append(" ");
            query.Append(fields.ToString());
            query.Append(" ");
            query.Append(values.ToString());
            query.Append("; \n");
            //Makes the Insert of the ColonyCountRun that will be the parent of the colony class runs
            storage.StartTransaction();
            try
            {
                storage.ExecuteNonQuery(query.ToString(), blobs, false);
                foreach (ColonyClassRun row in colonyClassRunRow)
                {
                    // Child ids follow the same rule as the parent: only negative ids are
                    // replaced.
                    if (row.Id < 0)
                        row.Id = storage.getNextId("ColonyClassRun", false);
                    query = new StringBuilder("INSERT INTO ColonyClassRun \n");
                    fields = new StringBuilder("(");
                    values = new StringBuilder("VALUES(");
                    fields.Append("Id,");
                    values.Append(row.Id.ToString() + ",");
                    fields.Append("ColonyCountRun,");
                    values.Append(countRunRow.Id.ToString() + ",");
                    fields.Append("ColonyClassSettings,");
                    values.Append(row.ColonyClassSettings.ToString() + ",");
                    fields.Append("CountedVolume,");
                    values.Append((row.CountedVolume.HasValue ? Convert.ToString(row.CountedVolume.Value, CultureInfo.InvariantCulture) : "NULL") + ",");
                    fields.Append("CountedVolumeFromAutomaticProcess,");
                    values.Append((row.CountedVolumeFromAutomaticProcess.HasValue ? Convert.ToString(row.CountedVolumeFromAutomaticProcess.Value, CultureInfo.InvariantCulture) : "NULL") + ",");
                    fields.Append("Count,");
                    values.Append(row.Count.ToString() + ",");
                    fields.Append("CountFromAutomaticProcess,");
                    values.Append(row.CountFromAutomaticProcess.ToString() + ",");
                    fields.Append("ResultsGroup,");
                    values.Append(row.ResultsGroup.ToString() + ",");
                    fields.Append("CFUml,");
                    values.Append((row.CFUml.HasValue ? Convert.ToString(row.CFUml.Value, CultureInfo.InvariantCulture) : "NULL") + ",");
                    fields.Append("MinDiameter,");
                    values.Append(Convert.ToString(row.MinDiameter, CultureInfo.InvariantCulture) + ",");
                    fields.Append("MaxDiameter");
                    values.Append(Convert.ToString(row.MaxDiameter, CultureInfo.InvariantCulture));
                    // The comma comes before this column because MaxDiameter was appended without
                    // one.
                    fields.Append(",CFUmlFromAutomaticProcess");
                    values.Append("," + (row.CFUmlFromAutomaticProcess.HasValue ? Convert.ToString(row.CFUmlFromAutomaticProcess.Value, CultureInfo.InvariantCulture) : "NULL"));
                    fields.Append(") \n");
                    values.Append(") \n");
                    query.Append(" ");
                    query.Append(fields.ToString());
                    query.Append(" ");
                    query.Append(values.ToString());
                    query.Append("; \n");
                    // Child rows have no text fields, so no parameter dictionary is passed.
                    storage.ExecuteNonQuery(query.ToString(), false);
                }
            }
            catch (Exception e)
            {
                // Rollback runs before the rethrow, so the transaction has already ended when the
                // caller sees the exception.
                storage.RollbackTransaction();
                throw (e);
            }
            // Commit is reached only when the parent and every child insert succeeded; an empty
            // list commits just the parent row.
            storage.CommitTransaction();
            return countRunRow.Id;
        }
    }
}
