/*
 * Builds and migrates the SQLite tables that describe grid views. The Views table holds, per row,
 * a name and a SQL DataSource query. The Columns table says which fields of that query are shown,
 * with header, type, format, visibility and position. createDataTablesViews drops and recreates
 * both tables and seeds four views (ids 0 to 3) in one batch. The migration steps then extend the
 * calibration view and record each version reached in a Versions table. updateVersion reads the
 * newest recorded version and enters a chain of steps, each calling the next, so a database at
 * version 0, 1 or 2 is carried to version 3.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace FlashGrow20.Data
{
    /// <summary>
    /// Storage for view definitions; filePath, conn, _isEmpty and the connect, disconnect and query
    /// helpers are inherited from SQLiteStorage.
    /// </summary>
    class SQLiteStorage_Views : SQLiteStorage
    {
        #region Constructors

        /// <summary>
        /// Resolves the file name to the database path through the inherited getPathFromFilename;
        /// no connection is opened until a method needs one.
        /// </summary>
        public SQLiteStorage_Views(string filename)
        {
            filePath = getPathFromFilename(filename);
        }

        /// <summary>
        /// Kept private so that code outside the class can only build an instance with a file name.
        /// </summary>
        private SQLiteStorage_Views()
        {
        }

        #endregion

        #region Metodos
        public override bool Archive(DateTime archiveDate, int i, bool onlyImages)
        {
            throw new NotImplementedException(); 
        }        

        /// <summary>
        /// Runs the migration step that starts at the stored version when the requested version is
        /// higher. The steps chain, so one call covers every later step. Example: stored 1 and
        /// currentVersion "3" runs changesFromVersion1to2, which records 2 and calls
        /// changesFromVersion2to3, which records 3. A stored version equal to or above the
        /// requested one, or above 2, runs nothing. currentVersion must be an integer string,
        /// because its int.Parse sits outside the try.
        /// </summary>
        public override void updateVersion(string currentVersion)
        {
            int bdVersion = 0;
            try
            {
                // VersionNumber is stored as text and parsed here; ordering by Id descending puts
                // the most recently inserted BD row first.
                bdVersion = int.Parse(getString(@"SELECT VersionNumber FROM Versions WHERE Type='BD' ORDER BY Id DESC;"));
            }
            catch
            {
                // Any failure of the lookup or the parse lands here, so the database is treated as
                // version 0 and gets the whole chain of steps.
                bdVersion = 0;
            }
            if (int.Parse(currentVersion) > bdVersion)
            {
              switch (bdVersion)
                {
                    case 0:
                        changesFromVersion0to1();
                        break;
                    case 1:
                        changesFromVersion1to2();
                        break;
                    case 2:
                        changesFromVersion2to3();
                        break;
                    default:
                        break;
                }

            }

        }


        /// <summary>
        /// First step: creates Versions if needed and appends OffsetX, OffsetY and OffsetZ to view
        /// 3 at positions 5 to 7, after the five seeded calibration columns at positions 0 to 4.
        /// The inserts give no Id, so SQLite assigns one above the largest existing rowid. Right
        /// after createDataTablesViews the largest is 306, so the offsets become 307, 308 and 309.
        /// </summary>
        private void changesFromVersion0to1()
        {
            StringBuilder StrQry = new StringBuilder();
            // The leading -- line is an SQL comment. The \r\n ending it is needed, because without
            // a line break the comment would swallow every statement appended after it.
            StrQry.Append("--Add Versions table and add offsets to calibration view.\r\n");
            // IF NOT EXISTS lets this step run again, as clear does, on a database whose Versions
            // table already exists. That table is never dropped, so its history rows are kept.
            StrQry.Append("create table if not exists Versions (Id INTEGER PRIMARY KEY , Type TEXT NOT NULL, VersionNumber TEXT, UpdatedTime  DATETIME DEFAULT current_timestamp, UTCUpdatedTime  DATETIME DEFAULT NULL);\r\n");
            StrQry.Append("Insert into Columns (View,Width,HeaderText,FieldOnSource,Type,Format,Visible,Position,IdResources)VALUES(3,160,'OffsetX','OffsetX','REAL','F3','YES',5,null); Insert into Columns (View,Width,HeaderText,FieldOnSource,Type,Format,Visible,Position,IdResources) VALUES(3,160,'OffsetY','OffsetY','REAL','F3','YES',6,null); Insert into Columns (View,Width,HeaderText,FieldOnSource,Type,Format,Visible,Position,IdResources) VALUES(3,160,'OffsetZ','OffsetZ','REAL','F3','YES',7,null);\r\n");


            // All statements of the batch run in this one ExecuteNonQuery call on the inherited
            // connection.
            dataConnect();
            SQLiteCommand command = new SQLiteCommand(StrQry.ToString(), conn);
            command.ExecuteNonQuery();
            dataDisconnect();
            // The version is recorded only after the batch has run. The next step is then chained,
            // so a database starting at 0 ends at the latest version.
            setVersion("1");
            changesFromVersion1to2();
        }
        /// <summary>
        /// Last step: fills IdResources for the calibration columns added by the first two steps
        /// and for Comments, matching rows by view 3 and header text. Rows whose header text
        /// differs are left untouched. It records version 3 and, as the last step, calls nothing
        /// further.
        /// </summary>
        private void changesFromVersion2to3()
        {
            StringBuilder StrQry = new StringBuilder();
            StrQry.Append("--Add IdResources to some registers.\r\n");
            StrQry.Append("Update Columns set IdResources = 'ht_OffsetX' where view=3 and headertext = 'OffsetX';\r\n");
            StrQry.Append("Update Columns set IdResources = 'ht_OffsetY' where view=3 and headertext = 'OffsetY';\r\n");
            StrQry.Append("Update Columns set IdResources = 'ht_OffsetZ' where view=3 and headertext = 'OffsetZ';\r\n");
            StrQry.Append("Update Columns set IdResources = 'ht_Comments' where view=3 and headertext = 'Comments';\r\n");            
            dataConnect();
            SQLiteCommand command = new SQLiteCommand(StrQry.ToString(), conn);
            command.ExecuteNonQuery();
            dataDisconnect();
            setVersion("3");
        }
        /// <summary>
        /// Second step: appends a Comments column to view 3 at position 8, after the offsets at 5
        /// to 7, with IdResources left null until the third step. SQLite assigns its Id as in the
        /// first step, 310 right after a fresh build. It records version 2 and then runs the third
        /// step.
        /// </summary>
        private void changesFromVersion1to2()
        {
            StringBuilder StrQry = new StringBuilder();
            StrQry.Append("--Add Comments to Calibration View.\r\n");
            StrQry.Append("Insert into Columns (View,Width,HeaderText,FieldOnSource,Type,Format,Visible,Position,IdResources)VALUES(3,160,'Comments','Comments','STRING','G','YES',8,null);\r\n");


            dataConnect();
            SQLiteCommand command = new SQLiteCommand(StrQry.ToString(), conn);
            command.ExecuteNonQuery();
            dataDisconnect();
            setVersion("2");
            changesFromVersion2to3();
        }
        /// <summary>
        /// Appends a BD row to Versions rather than updating one, so the table keeps one row per
        /// step reached and updateVersion reads the newest by Id. Local and UTC times are both
        /// written as year-first text with milliseconds, which replaces the UpdatedTime default.
        /// </summary>
        private void setVersion(string version)
        {
            StringBuilder StrQry = new StringBuilder();
            StrQry.Append("--Set version to database\r\n");
            StrQry.Append("INSERT INTO Versions (\"Type\",VersionNumber,UpdatedTime,UTCUpdatedTime) VALUES('BD','" + version + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "','" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "');");


            dataConnect();
            SQLiteCommand command = new SQLiteCommand(StrQry.ToString(), conn);
            command.ExecuteNonQuery();
            dataDisconnect();
        }
        public override void save(DataSet ds)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rebuilds the view tables from scratch, then replays every migration step from version 0.
        /// The calibration view regains its offset and comment columns, and Versions gains three
        /// new rows: 1, 2 and 3.
        /// </summary>
        public override void clear()
        {
            createDataTables();
            changesFromVersion0to1();
        }


        /// <summary>
        /// Entry point used by the factory when the database holds no data yet; it only delegates
        /// to the private builder.
        /// </summary>
        public void createDataTables()
        {
            createDataTablesViews();
        }

        /// <summary>
        /// Builds one SQL batch that drops and recreates Views and Columns, seeds views 0 to 3 with
        /// their columns, and runs it on a single connection. Column ids are grouped by view: 1 to
        /// 23 for view 0, 101 to 111 for view 1, 201 to 206 for view 2, and 301 to 306 for view 3.
        /// Because both tables are dropped first, any custom views are erased.
        /// </summary>
        private void createDataTablesViews()
        {
            StringBuilder StrQry = new StringBuilder();
            StrQry.Append("--Create DataTables Views SQLite\r\n");
            StrQry.Append("PRAGMA foreign_keys = ON;"); StrQry.Append("\r\n");
                        
            // Columns is dropped first since its rows reference Views. The second DROP of Columns
            // further down then finds no table.
            StrQry.Append("DROP TABLE IF EXISTS Columns;\n");
            StrQry.Append("DROP TABLE IF EXISTS Views;\n");
            StrQry.Append("CREATE TABLE IF NOT EXISTS Views(");
            StrQry.Append("Id INTEGER PRIMARY KEY NOT NULL,");
            StrQry.Append("Name TEXT NOT NULL,");
            StrQry.Append("Description TEXT NOT NULL,");
            StrQry.Append("DataSource TEXT NOT NULL);\n");
           
            StrQry.Append("\r\n");
            StrQry.Append("DROP TABLE IF EXISTS Columns;\n");
            StrQry.Append("CREATE TABLE IF NOT EXISTS Columns(");
            StrQry.Append("Id INTEGER PRIMARY KEY NOT NULL,");
            StrQry.Append("View INTEGER NOT NULL,");
            // Width is the only column with a default; every seeded insert omits it, so each
            // seeded column gets 160.
            StrQry.Append("Width INTEGER DEFAULT 160 NOT NULL,");
            StrQry.Append("HeaderText TEXT NOT NULL,");
            StrQry.Append("FieldOnSource TEXT NOT NULL,");
            StrQry.Append("Type TEXT NOT NULL,");
            StrQry.Append("Format TEXT NOT NULL,");
            // Visible holds the text YES or NO rather than a boolean; ViewsData upper-cases it
            // before comparing.
            StrQry.Append("Visible TEXT NOT NULL,");
            StrQry.Append("Position INTEGER NOT NULL,");
            StrQry.Append("IdResources TEXT,");
            StrQry.Append("FOREIGN KEY(View) REFERENCES Views(Id) ON DELETE CASCADE);");           

            StrQry.Append("\r\n");
            //Aquí empiezan las queries
            StrQry.Append("\r\n").Append("INSERT INTO Views (Id,Name,Description,DataSource) VALUES(0,'CountResults','Count results full','SELECT (ThrToBack || '' ;'' || PlateDiameter || '' ;'' || gMinDiameter) as InputValues,ColonyCountRun.*,ColonyClassRun.*,(Select DeviceSN from ImagingDevice where id = (Select ImagingDevice from Environment Where id = ColonyCountRun.Environment)) as DeviceSN,(Select Name From SpiralMode where Id=ColonyCountRun.SpiralMode) as InoculationMode,(Select Name from User where Id=ColonyCountRun.CreatedBy) as Operator,(Select Name From CountSettings where id=ColonyCountRun.Settings) as MethodName,(Select Name From ResultsGroup where id=ColonyCountRun.ResultsGroup) as ResultsGroupName,(Select Name from ColonyClassSettings where id=ColonyClassRun.ColonyClassSettings) as ColonyName from ColonyCountRun inner join ColonyClassRun on (ColonyCountRun.Id = ColonyClassRun.ColonyCountRun) left join (Select ColonyCountRun as gCountRun,min(minDiameter) as gMinDiameter from colonyClassRun cls group by colonyCountRun) on gCountRun =ColonyCountRun.Id order by ColonyCountRun.UTCCreatedTime DESC');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(1,0,'Results Group','ResultsGroupName','String','G','YES',0,'ht_ResultsGroupName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(2,0,'Plate id','Name','String','G','YES',1,'ht_PlateId');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(3,0,'Method','MethodName','String','G','YES',2,'ht_MethodName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(4,0,'CFU type','ColonyName','String','G','YES',3,'ht_ColonyName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(5,0,'Counted colonies','Count','Integer','G','YES',4,'ht_CountedColonies');");
             StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(6,0,'Counted Volume','CountedVolume','REAL','F3','YES',5,'ht_CountedVolume');");
             StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(7,0,'Concentration','CFUml','REAL','E2','YES',6,'ht_Concentration');");
             StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(8,0,'Comments','Comments','String','G','YES',7,'ht_Comments');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(9,0,'Timestamp','CreatedTime','TIMESTAMP','G','YES',8,'ht_CreatedTime');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(10,0,'Operator','Operator','String','G','YES',9,'ht_Operator');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(11,0,'Dilution Factor','DilutionFactor','Integer','G','YES',10,'ht_DilutionFactor');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(12,0,'Inoculated Volume','InoculatedVolume','Real','G','YES',11,'ht_InoculatedVolume');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(13,0,'Inoculation Mode','InoculationMode','String','G','YES',12,'ht_InoculationMode');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(14,0,'Excluded area','ExcludedFraction','Real','F2','YES',13,'ht_ExcludedFraction');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(15,0,'DeviceSN','DeviceSN','String','G','YES',14,'ht_DeviceSN');");
            //Nuevas columnas.
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(16,0,'Result group','ResultsGroup','Integer','G','NO',15,'ht_ResultsGroup');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(17,0,'Captured','CapturedImage','IMAGE','G','NO',16,'ht_CapturedImage');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(18,0,'Automatically processed','AutoProcessedImage','IMAGE','G','NO',17,'ht_AutoprocessedImage');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(19,0,'Processed','ProcessedImage','IMAGE','G','NO',18,'ht_ProcessedImage');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(20,0,'UTCTimestamp','UTCCreatedTime','TIMESTAMP','G','YES',19, 'ht_UTCTimestamp');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(21,0,'Automatically Counted colonies','CountFromAutomaticProcess','Integer','G','YES',20,'ht_CountFromAutomaticProcess');");
            // This row lists no IdResources, so the field stays NULL for the Id column.
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position) VALUES(22,0,'Id','Id','INTEGER','G','NO',21);");
             // This row writes Visible as 'Yes'; ViewsData upper-cases the value before comparing,
             // so it still counts as visible there.
             StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(23,0,'InputValues (Tb;PD;mD)','InputValues','String','G','Yes',22,'ht_InputValues');");
            // View 1 is the lite source: the same joins and subqueries as view 0, but without
            // InputValues and the minimum-diameter join. Its DataSource text therefore differs
            // from view 0's.
            StrQry.Append("\r\n").Append("INSERT INTO Views (Id,Name,Description,DataSource) VALUES(1,'CountResults_lite','Count results lite','SELECT ColonyCountRun.*,ColonyClassRun.*,(Select DeviceSN from ImagingDevice where id = (Select ImagingDevice from Environment Where id = ColonyCountRun.Environment)) as DeviceSN,(Select Name From SpiralMode where Id=ColonyCountRun.SpiralMode) as InoculationMode,(Select Name from User where Id=ColonyCountRun.CreatedBy) as Operator,(Select Name From CountSettings where id=ColonyCountRun.Settings) as MethodName,(Select Name From ResultsGroup where id=ColonyCountRun.ResultsGroup) as ResultsGroupName,(Select Name from ColonyClassSettings where id=ColonyClassRun.ColonyClassSettings) as ColonyName from ColonyCountRun inner join ColonyClassRun on (ColonyCountRun.Id = ColonyClassRun.ColonyCountRun) order by ColonyCountRun.UTCCreatedTime DESC;');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(101,1,'Results Group','ResultsGroupName','String','G','YES',0,'ht_ResultsGroupName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(102,1,'Plate id','Name','String','G','YES',1,'ht_PlateId');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(103,1,'Method','MethodName','String','G','YES',2,'ht_MethodName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(104,1,'CFU type','ColonyName','String','G','YES',3,'ht_ColonyName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(105,1,'Counted colonies','Count','Integer','G','YES',4,'ht_CountedColonies');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(106,1,'Concentration','CFUml','REAL','E2','YES',5,'ht_Concentration');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(107,1,'Comments','Comments','String','G','YES',6,'ht_Comments');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(108,1,'Timestamp','CreatedTime','TIMESTAMP','G','YES',7,'ht_CreatedTime');");
            //Nuevas columnas.
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(109,1,'Result group','ResultsGroup','Integer','G','NO',8,'ht_ResultsGroup');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(110,1,'UTCTimestamp','UTCCreatedTime','TIMESTAMP','G','YES',9,'ht_UTCTimestamp');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position) VALUES(111,1,'Id','Id','INTEGER','G','NO',9);");
            // View 2 lists count settings whose DiscardedBy is null, highest Id first, with the
            // creator's name as Operator.
            StrQry.Append("\r\n").Append("INSERT INTO Views (Id,Name,Description,DataSource) VALUES(2,'Methods','Methods','select (Select Name From User Where Id=CountSettings.CreatedBy) as Operator,* from CountSettings Where DiscardedBy is null order by Id DESC;');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position) VALUES(201,2,'Method Id','Id','Integer','G','NO',0);");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(202,2,'Name','Name','String','G','YES',1,'ht_MethodName');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(203,2,'Description','Description','String','G','YES',2,'ht_MethodDescription');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(204,2,'Created By','Operator','String','G','YES',3,'ht_Operator');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(205,2,'TimeStamp','CreatedTime','TIMESTAMP','G','YES',4,'ht_CreatedTime');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(206,2,'UTC TimeStamp','UTCCreatedTime','TIMESTAMP','G','YES',5,'ht_UTCTimestamp');");
            // View 3 is the calibration source. CalibrationRun.Id is selected explicitly as Id,
            // while CalibrationRun.* and ImagingDevice.* each bring their own Id field as well.
            StrQry.Append("\r\n").Append("INSERT INTO Views (Id,Name,Description,DataSource) VALUES(3,'Calibration','Calibration','select CalibrationRun.Id as Id,(Select Name from User where id=CalibrationRun.CreatedBy) as Operator,ImagingDevice.Name as ImagingDevice_Name,CalibrationRun.*,ImagingDevice.* from CalibrationRun join ImagingDevice on (CalibrationRun.ImagingDevice=ImagingDevice.Id) order by CalibrationRun.UTCCreatedTime DESC;');");
            // The hidden Id takes position 4, after the visible columns at 0 to 3; the migration
            // steps continue from position 5.
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position) VALUES(301,3,'Id','Id','Integer','G','NO',4);");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(302,3,'Timestamp','CreatedTime','TIMESTAMP','G','YES',0,'ht_CreatedTime');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(303,3,'Operator','Operator','String','G','YES',1,'ht_Operator');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(305,3,'DeviceSN','DeviceSN','String','G','YES',2,'ht_DeviceSN');");
            StrQry.Append("\r\n").Append("INSERT INTO Columns (Id,View,HeaderText,FieldOnSource,Type,Format,Visible,Position, IdResources) VALUES(306,3,'UTC Timestamp','UTCCreatedTime','TIMESTAMP','G','YES',3,'ht_UTCTimestamp');");
            //Aquí terminan las queries
            dataConnect();
            SQLiteCommand command = new SQLiteCommand(StrQry.ToString(), conn);
            command.ExecuteNonQuery();
            // _isEmpty is cleared only after the batch has run, marking the store as holding data.
            _isEmpty = false;
            dataDisconnect();
        }
        #endregion
    }
}
