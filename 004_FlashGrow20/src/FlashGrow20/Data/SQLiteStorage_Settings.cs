/*
 * Manages the settings SQLite database. It builds the base schema and raises an existing file to
 * the current schema version through a numbered chain of migrations. It saves a DataSet table by
 * table in a fixed order, and archives old count runs together with a separate images database. It
 * writes versioned rows for methods, colonies and users: a new row gets a PreviousVersion link,
 * and the old row gets DiscardedBy and discard times. Most writes call dataConnect, run one
 * multi-statement command on this.conn, then call dataDisconnect; the BD rows in Versions decide
 * which migrations still run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Windows.Forms;
using NewAppFG2;
using Properties = NewAppFG2.Properties;

namespace FlashGrow20.Data
{
    /// <summary>
    /// Extends SQLiteStorage and relies on its filePath, conn, dataConnect, dataDisconnect,
    /// getString, getNextId and setTable members. ImagesStorage has to be set before Archive or
    /// DeleteRegistersBefore runs, because both dereference it.
    /// </summary>
    public class SQLiteStorage_Settings :SQLiteStorage
    {
        /// <summary>
        /// Second storage whose file holds the CapturedImages table. Archive copies and vacuums its
        /// file, and DeleteRegistersBefore attaches that file as IMAGES_DB, so it must be assigned
        /// before either runs.
        /// </summary>
        public SQLiteStorage ImagesStorage { get; set; }

        /// <summary>
        /// Table names grouped in rows. save walks the array row by row, left to right, so Role and
        /// Versions reach setTable before User and Language, and ColonyClassRun comes last. Empty
        /// strings only pad the rectangular 7 by 12 array and are skipped. To add a table, put it
        /// in a free cell of the row that matches its place in that order, or widen the array.
        /// </summary>
        string[,] orderingTables = new string[7,12]
        {
            {"Role", "Versions", "", "","", "", "", "","", "", "", ""},
            {"User", "Language","", "","", "", "","", "", "", "", ""},
            {"BarcodeReader", "ColonyClassSettings","DeviceModel", "ImageResolution", "LightingMode","OperationType", "ResultsGroup","Session", "ShapeStyle", "SpiralMode", "System", ""},
            {"CountSettings", "ImagingDevice","OperationButton","","","","","","","","","" },
            {"Environment","","","","","","","","","","","" },
            {"CalibrationRun","ColonyCountRun","","","","","","","","","","" },
            {"ColonyClassRun","","","","","","","","","","","" }
        };

        /// <summary>
        /// Calls the base constructor, then sets filePath to the path getPathFromFilename derives
        /// from the given name; connectToCopy overwrites that path again for the instances it
        /// makes.
        /// </summary>
        public SQLiteStorage_Settings(string filename):base()
        {
            this.filePath = getPathFromFilename(filename);
        }

        /// <summary>
        /// Raises the database to currentVersion by running migrations until the stored BD version
        /// is at least that number.
        /// </summary>
        public override void updateVersion(string currentVersion)
        {
            // currentVersion must be a decimal integer string; otherwise Int32.Parse throws
            // FormatException before anything is changed.
            int vIni = Int32.Parse(currentVersion);

            // Each pass re-reads the newest BD row and runs the migration for that number. The
            // loop ends only when the stored number reaches vIni, so every case must write a
            // higher version. Example with vIni 28 and a file at 5: case 5 enters the chain 5to6
            // through 20to21, which stops after writing 21. The next passes then run one step
            // each, from 21 up to 28, and the loop breaks.
            while (true)
            {
                // VersionNumber is a TEXT column, hence the Int32.Parse of the returned string.
                // ORDER BY Id DESC puts the latest setVersion insert first, because setVersion
                // appends rows rather than updating one.
                int vBD = Int32.Parse(this.getString("SELECT VersionNumber FROM Versions WHERE Type='BD' ORDER BY Id DESC;"));
                // A file already at or above the target version is left as it is.
                if (vBD >= vIni) break;
                // Cases 1 to 19 enter a chain in which each step calls the next, up to 20to21.
                // Cases 20 to 27 run a single step and return to the loop. Case 0 only builds
                // AccessList and writes 1, so the following pass starts the chain.
                switch (vBD)
                {
                    // A version 0 file gets its AccessList table here. Later migrations such as
                    // 6to7 and 8to9 insert AccessList rows, so they depend on this step having run
                    // first.
                    case 0:
                        this.createDataTableAccessList(); break;
                    case 1:
                        this.changesFromVersion1to2(); break;
                    case 2:
                        this.changesFromVersion2to3(); break;
                    case 3:
                        this.changesFromVersion3to4(); break;
                    case 4:
                        this.changesFromVersion4to5(); break;
                    case 5:
                        this.changesFromVersion5to6(); break;
                    case 6:
                        this.changesFromVersion6to7(); break;
                    case 7:
                        this.changesFromVersion7to8(); break;
                    case 8:
                        this.changesFromVersion8to9(); break;
                    case 9:
                        this.changesFromVersion9to10(); break;
                    case 10:
                        this.changesFromVersion10to11(); break;
                    case 11:
                        this.changesFromVersion11to12(); break;
                    case 12:
                        this.changesFromVersion12to13(); break;
                    case 13:
                        this.changesFromVersion13to14(); break;
                    case 14:
                        this.changesFromVersion14to15(); break;
                    case 15:
                        this.changesFromVersion15to16(); break;
                    case 16:
                        this.changesFromVersion16to17(); break;
                    case 17:
                        this.changesFromVersion17to18(); break;
                    case 18:
                        this.changesFromVersion18to19(); break;
                    case 19:
                        this.changesFromVersion19to20(); break;
                    case 20:
                        this.changesFromVersion20to21(); break;
                    case 21:
                        this.changesFromVersion21to22(); break;
                    case 22:
                        this.changesFromVersion22to23(); break;
                    case 23:
                        this.changesFromVersion23to24(); break;
                    case 24:
                        this.changesFromVersion24to25(); break;
                    case 25:
                        this.changesFromVersion25to26(); break;
                    case 26:
                        this.changesFromVersion26to27(); break;
                    case 27:
                        this.changesFromVersion27to28(); break;
                }
            }
        }

        /// <summary>
        /// Appends a new Versions row of Type BD holding the given number, with local and UTC
        /// timestamps in yyyy-MM-dd HH:mm:ss.fff; earlier rows are kept as history. Callers invoke
        /// it only after their migration batch has returned. A batch that throws therefore leaves
        /// the stored number unchanged, and the same step is attempted again on the next
        /// updateVersion.
        /// </summary>
        private void setVersion(string version)
        {
            //Set DB version table.
            StringBuilder sqlCmd  = new StringBuilder("--Set version to database\r\n")
                .Append("INSERT INTO Versions (\"Type\",VersionNumber,UpdatedTime,UTCUpdatedTime) VALUES('BD',") 
                .Append("'" + version + "',") 
                .Append("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',")
                .Append("'" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "');");

            // Connects for this single insert and disconnects again; each migration has already
            // called dataDisconnect before it calls setVersion.
            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();
        }

        /// <summary>
        /// Adds limit and alarm columns to TempoTable, creates ProtectedMethods with three seed
        /// names, records version 2 and chains to the next step. These statements run without an
        /// explicit transaction.
        /// </summary>
        private void changesFromVersion1to2()
        {
            //Add Columns to TempoTable.
            StringBuilder sqlCmd = new StringBuilder("--Add Columns LowerLimit and UpperLimit to TempoTable and ColonyClassSettings SQLite\r\n");
            // The header starts with --, so it is an SQL line comment, and its trailing newline
            // ends that comment. Every migration header needs that newline; without it, all
            // appended statements would be part of the comment and nothing would run.
            sqlCmd.Append("ALTER TABLE TempoTable Add Column LowerLimit Integer Default Null;");
            sqlCmd.Append("ALTER TABLE TempoTable Add Column UpperLimit Integer Default Null;");
            sqlCmd.Append("ALTER TABLE TempoTable Add Column CFUWarning Real Default Null;");
            sqlCmd.Append("ALTER TABLE TempoTable Add Column CFUAlarm Real Default Null;");
            
            // ProtectedMethods is created here. The names seeded below are the ones 5to6 renames
            // and 6to7 deletes.
            sqlCmd.Append("Create Table ProtectedMethods (Name TEXT PRIMARY KEY NOT NULL,Description TEXT);\n");
            sqlCmd.Append("INSERT INTO ProtectedMethods (Name,Description) VALUES('New Method','Former method');");
            sqlCmd.Append("INSERT INTO ProtectedMethods (Name,Description) VALUES('WhiteOnBlackVerification','Process verification');");
            sqlCmd.Append("INSERT INTO ProtectedMethods (Name,Description) VALUES('BlackOnWhiteVerification','Process verification');");
            
            this.dataConnect();
            // System.Data.SQLite runs each semicolon-separated statement of CommandText in turn,
            // so one ExecuteNonQuery applies the whole batch. A failing statement stops the batch,
            // and the statements before it stay applied because no transaction is open here.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

           
            // Version 2 is written before chaining on, so if a later step fails, the next
            // updateVersion resumes from the last recorded number.
            this.setVersion("2");
            this.changesFromVersion2to3();
        }

        /// <summary>
        /// Adds mergeLatitude, minRelSizeBar and backless to CountSettings with defaults.
        /// getWriteMethodQuery names all three columns and 5to6 updates two of them, so both depend
        /// on this step.
        /// </summary>
        private void changesFromVersion2to3()
        {
            //Add Columns to CountSettings.
            StringBuilder sqlCmd = new StringBuilder("--Add Columns to store new CountSettings parameters. SQLite\r\n");
            sqlCmd.Append("ALTER TABLE CountSettings Add Column mergeLatitude Integer Default 50;");
            sqlCmd.Append("ALTER TABLE CountSettings Add Column minRelSizeBar Integer Default 50;");
            sqlCmd.Append("ALTER TABLE CountSettings Add Column backless Integer Default 0;");
            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

            //Set Version to Data Base.
            this.setVersion("3");
            this.changesFromVersion3to4();
        }

        private void changesFromVersion3to4()
        {
            //Add Columns to ImagingDevice for New Communication Type and NewIpAdress.
            StringBuilder sqlCmd = new StringBuilder("--Add Columns to store new ImagingDevice parameters (CommunicationType & IpAddress). SQLite\r\n");
            sqlCmd.Append("ALTER TABLE ImagingDevice Add Column CommunicationType String Default 'Ethernet';");
            sqlCmd.Append("ALTER TABLE ImagingDevice Add Column IpAddress String Default '0.0.0.0';");
            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

            //Set Version to Data Base.
            this.setVersion("4");
            this.changesFromVersion4to5();
        }

        /// <summary>
        /// Adds input-value columns to ColonyCountRun and ColonyClassRun. 12to13 later rebuilds
        /// ColonyCountRun and copies ThrToBack and PlateDiameter, so it can only run after this
        /// step.
        /// </summary>
        private void changesFromVersion4to5()
        {
            //Add Columns for new input values.
            StringBuilder sqlCmd = new StringBuilder("--Add Columns to store new InputValues.\r\n");
            sqlCmd.Append("ALTER TABLE ColonyCountRun Add Column ThrToBack Integer Default null;");
            sqlCmd.Append("ALTER TABLE ColonyCountRun Add Column PlateDiameter Real Default null;");
            // SQLite accepts ADD without the COLUMN keyword, so these two statements add columns
            // just like the ones above.
            sqlCmd.Append("ALTER TABLE ColonyClassRun Add MinDiameter Real Default null;");
            sqlCmd.Append("ALTER TABLE ColonyClassRun Add MaxDiameter Real Default null;");
            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

            //Set Version to Data Base.
            this.setVersion("5");
            this.changesFromVersion5to6();
        }

        /// <summary>
        /// Turns the two methods named with a Verification suffix into VERIFICATION_ methods with
        /// fixed parameters, and renames them to match in ProtectedMethods. It sets MergeLatitude
        /// and minRelSizeBar, which exist only after 2to3.
        /// </summary>
        private void changesFromVersion5to6()
        {
            //Set up verification methods.
            StringBuilder sqlCmd = new StringBuilder("--Add VERIFICATION METHODS.\r\n");
            sqlCmd.Append("Update CountSettings set name='VERIFICATION_WhiteOnBlack', Description='', ImageDiameter=80,FlatGradient=90,CtrGradient=25,ThrToBack=89,Latitude=100,RidgeAngle=0,ShapeMinDistance=10, MergeLatitude=100,minRelSizeBar=35 Where Name='WhiteOnBlackVerification';");
            // The diameter ranges target fixed Ids 1 to 6. Rows with other Ids are untouched, and
            // whatever rows hold those Ids receive these ranges.
            sqlCmd.Append("Update ColonyClassSettings set MinDiameter=0.53, MaxDiameter=0.95 where id=4;");
            sqlCmd.Append("Update ColonyClassSettings set MinDiameter=1.66, MaxDiameter=1.99 where id=5;");
            sqlCmd.Append("Update ColonyClassSettings set MinDiameter=0.53, MaxDiameter=3.05 where id=6;");
            sqlCmd.Append("Update ColonyClassSettings set MinDiameter=0.86, MaxDiameter=1.28 where id=1;");
            sqlCmd.Append("Update ColonyClassSettings set MinDiameter=1.92, MaxDiameter=2.33 where id=2;");
            sqlCmd.Append("Update ColonyClassSettings set MinDiameter=3.03, MaxDiameter=3.32 where id=3;");
            sqlCmd.Append("Update CountSettings set name='VERIFICATION_BlackOnWhite', Description='', ImageDiameter=80,FlatGradient=90,CtrGradient=25,ThrToBack=89,Latitude=100,RidgeAngle=0,ShapeMinDistance=10, MergeLatitude=100,minRelSizeBar=35 Where Name='BlackOnWhiteVerification';");
            // These renames match the CountSettings renames above, so both tables carry the same
            // VERIFICATION_ names afterwards.
            sqlCmd.Append("Update ProtectedMethods set Name='VERIFICATION_WhiteOnBlack' Where Name='WhiteOnBlackVerification';");
            sqlCmd.Append("Update ProtectedMethods set Name='VERIFICATION_BlackOnWhite' Where Name='BlackOnWhiteVerification';");
            
            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

            //Set Version to Data Base.
            this.setVersion("6");
            this.changesFromVersion6to7();
        }

        /// <summary>
        /// Marks New Method and both VERIFICATION_ methods as discarded with DiscardedBy 0 and
        /// appends Deprecated to their names, so no CountSettings row keeps those three names
        /// afterwards. It then rebuilds ProtectedMethods and grants one button to roles 1 and 2.
        /// </summary>
        private void changesFromVersion6to7()
        {
            //Deprecate former methods and update protected methods.
            StringBuilder sqlCmd = new StringBuilder("--Deprecate New Method and VERIFICATION METHODS.\r\n");
            // One pair of timestamps is taken once and shared by all three updates, so the
            // discarded rows carry identical times.
            string DiscardedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string UTCDiscardedTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            sqlCmd.Append("Update CountSettings set Name = 'New Method Deprecated', DiscardedTime='" + DiscardedTime + "', UTCDiscardedTime='" + UTCDiscardedTime + "', DiscardedBy=0 where name='New Method';").Append("\n");
            sqlCmd.Append("Update CountSettings set Name = 'VERIFICATION_WhiteOnBlack Deprecated', DiscardedTime='" + DiscardedTime + "', UTCDiscardedTime='" + UTCDiscardedTime + "', DiscardedBy=0  where name='VERIFICATION_WhiteOnBlack';").Append("\n");
            sqlCmd.Append("Update CountSettings set Name = 'VERIFICATION_BlackOnWhite Deprecated', DiscardedTime='" + DiscardedTime + "', UTCDiscardedTime='" + UTCDiscardedTime + "', DiscardedBy=0  where name='VERIFICATION_BlackOnWhite';").Append("\n");
            sqlCmd.Append("--Update immutable methods.\r\n");
            // Deleting every row except New Method and then inserting the nine names below leaves
            // ten rows when New Method was present; 15to16 deletes New Method later.
            sqlCmd.Append("Delete from ProtectedMethods where Name not in ('New Method');\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('VERIFICATION_ColorsOnWhite',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('VERIFICATION_ColorsOnBlack',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('VERIFICATION_WhiteOnBlack',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('VERIFICATION_BlackOnWhite',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('TEMPLATE_Transmitted_Sharp',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('TEMPLATE_Transmitted_Fuzzy',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('TEMPLATE_Sharp',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('TEMPLATE_Fuzzy',null);\n");
            sqlCmd.Append("Insert into ProtectedMethods ('Name','Description') VALUES('TEMPLATE_Colors',null);\n");
            sqlCmd.Append("--Permissions to btn_MakeInputValuesPersistents.\r\n");
            // Only roles 1 and 2 get a row for this resource here; role 0 receives none in this
            // step.
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('btn_MakeInputValuesPersistents',1,3);\n");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('btn_MakeInputValuesPersistents',2,3);\n");
            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

            //Set Version to Data Base.
            this.setVersion("7");
            this.changesFromVersion7to8();
        }

        /// <summary>
        /// Discards every active ImagingDevice and inserts a single device named camera. It then
        /// points each active Environment at that device through a new Environment version. The
        /// three batches share one transaction, which commits before setVersion runs.
        /// </summary>
        private void changesFromVersion7to8()
        {
            SQLiteTransaction trans = null;
            //Add DiscardToExistingDevices
            StringBuilder sqlCmd = new StringBuilder("--Invalidate existing imaging device.\n");
            string DiscardedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string UTCDiscardedTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");;
            // Only rows still active (DiscardedBy null) are touched, so devices discarded earlier
            // keep their original discard times.
            sqlCmd.Append("Update ImagingDevice set DiscardedTime='" + DiscardedTime + "', UTCDiscardedTime='" + UTCDiscardedTime + "', DiscardedBy=0 where DiscardedBy is null;").Append("\n");

            //Create device named camera.
            sqlCmd.Append("-- Create camera Device").Append("\n");
            // The DiscardedTime pair is refreshed, and here it serves as the camera row's
            // CreatedTime and UTCCreatedTime.
            DiscardedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            UTCDiscardedTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // This insert must stay the last statement of the batch, because LastInsertRowId, read
            // just below, returns the rowid of the most recent insert on this connection.
            sqlCmd.Append("Insert into ImagingDevice (Name,DeviceModel,PortName,CalInterval,CreatedTime,CreatedBy,UTCCreatedTime,CommunicationType) VALUES('camera',1,'Auto detect',30,'" + DiscardedTime + "',0,'" + UTCDiscardedTime + "','Ethernet');");
            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            // idDeviceCamera is the new camera's Id; the third batch writes it into
            // Environment.ImagingDevice.
            long idDeviceCamera = this.conn.LastInsertRowId;

            //build new environment register and discard current existing.
            sqlCmd.Clear();
             DiscardedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
             UTCDiscardedTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Copies each active Environment row into a new row with PreviousVersion set to the
            // old Id and a fresh CreatedTime. CreatedBy is not in the column list, so the copies
            // get NULL there.
            sqlCmd.Append("insert into Environment(System,ImagingDevice,BarcodeReader,Language,MinutesForAutomaticLogout,DaysCalibrationExpirationTime,CreatedTime,PreviousVersion,UTCCreatedTime) select System,ImagingDevice,BarcodeReader,Language,MinutesForAutomaticLogout,DaysCalibrationExpirationTime,'" + DiscardedTime + "',Id,'" + UTCDiscardedTime + "' from Environment where discardedBy is null;\n");
            // The CreatedBy is not null condition discards the old rows but skips the fresh
            // copies, whose CreatedBy is NULL. Example: active row 4 with CreatedBy 1 is copied as
            // row 9 with PreviousVersion 4; row 4 is then discarded and row 9 stays active.
            sqlCmd.Append("update Environment set DiscardedBy = 0, DiscardedTime='" + DiscardedTime + "', UTCDiscardedTime='" + UTCDiscardedTime + "' where DiscardedBy is null and CreatedBy is not null;\n");
            // The same command object is reused with new text, so it still runs on this.conn
            // inside the open transaction.
            sqlCommand.CommandText = sqlCmd.ToString();
            sqlCommand.ExecuteNonQuery();
            sqlCmd.Clear();
            // Runs as a separate batch after the copies exist. Every row still active, the copies
            // included, gets CreatedBy 0 and the camera Id.
            sqlCmd.Append("update Environment set CreatedBy = 0, ImagingDevice=" + idDeviceCamera.ToString() + " where DiscardedBy is null;\n");
            sqlCommand.CommandText = sqlCmd.ToString();
            sqlCommand.ExecuteNonQuery();
            // Device and environment changes become visible together at this commit; if any batch
            // throws, Commit is not reached.
            trans.Commit();
            this.dataDisconnect();

            //Set Version to database.
            this.setVersion("8");
            this.changesFromVersion8to9();
        }

        /// <summary>
        /// Adds Th_to_Background and Abs_min_diameter to WorkSheets and grants
        /// ctrl_btnDeleteWorkSheet to role 2. From this step on, each batch runs inside a
        /// transaction that commits before the version is written.
        /// </summary>
        private void changesFromVersion8to9()
        {
            //Add new input values to worksheets.
            StringBuilder sqlCmd = new StringBuilder("--Add new input values to Worksheets.\n");
            sqlCmd.Append("ALTER TABLE WorkSheets ADD Th_to_Background INTEGER Default Null;").Append("\n");
            sqlCmd.Append("ALTER TABLE WorkSheets ADD Abs_min_diameter Real Default Null;").Append("\n");
            // ctrl_btnDeleteWorkSheet goes to role 2 here; role 1 receives it only in 18to19.
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('ctrl_btnDeleteWorkSheet',2,1+2);").Append("\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction.
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion
            this.setVersion("9");
            this.changesFromVersion9to10();
        }

        /// <summary>
        /// Adds a nullable RemoteInputFolder text column to System; existing rows get NULL.
        /// </summary>
        private void changesFromVersion9to10()
        {
            //Add RemoteInputFolder to table system.
            StringBuilder sqlCmd = new StringBuilder("--Add RemoteInputFolder to table System.\n");
            sqlCmd.Append("ALTER TABLE System ADD RemoteInputFolder TEXT Default Null;").Append("\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction.
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion
            this.setVersion("10");
            this.changesFromVersion10to11();
        }

        /// <summary>
        /// AccessList has no uniqueness constraint on Resource and Role, so these inserts add rows
        /// even when a matching pair already exists.
        /// </summary>
        private void changesFromVersion10to11()
        {
            //Add view to supervisor and method permissions
            StringBuilder sqlCmd = new StringBuilder("--Modify AccessList.\n");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('ctrl_btnViewOtherUsers',2,3);").Append("\n");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('btn_ColonyCountSettings',1,3);").Append("\n");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('btn_ColonyCountSettings',2,3);").Append("\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction.
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("11");
            this.changesFromVersion11to12();
        }

        /// <summary>
        /// Square brackets quote identifiers in SQLite, so [AccessList], [Resource], [Role] and
        /// [Permissions] name the same table and columns as the unquoted forms used elsewhere.
        /// </summary>
        private void changesFromVersion11to12()
        {
            //Add permissions to Delete method for operator and supervisor.
            StringBuilder sqlCmd = new StringBuilder("--Modify AccessList.\n");
            sqlCmd.Append("INSERT INTO [AccessList]([Resource], [Role], [Permissions]) VALUES('DeleteMethod',2,3);").Append("\n");
            sqlCmd.Append("INSERT INTO [AccessList]([Resource], [Role], [Permissions]) VALUES('DeleteMethod',1,3);").Append("\n");

            //dataConnection.
            this.dataConnect();

            //Start Transaction.
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("12");
            this.changesFromVersion12to13();
        }

        /// <summary>
        /// Renames ValidFraction and ValidFractionFromAutomaticProcess to their ExcludedFraction
        /// names by rebuilding ColonyCountRun: it creates ColonyCountRun_New, copies every row,
        /// drops the old table and renames the new one. Values are copied unchanged under the new
        /// names. The INSERT column list must match the new table, and the SELECT list must match
        /// the old one position by position.
        /// </summary>
        private void changesFromVersion12to13()
        {
            StringBuilder sqlCmd = new StringBuilder("--change ValidFraction to excludedFraction.\n");
            // Dropping ColonyCountRun_New first lets CREATE TABLE succeed even when a table of
            // that name remains. ThrToBack and PlateDiameter in the copy exist only after 4to5.
            sqlCmd.Append("PRAGMA foreign_keys=OFF; "
                    + "DROP TABLE IF EXISTS ColonyCountRun_New; "
                    + "CREATE TABLE ColonyCountRun_New ("
                    + "Id INTEGER PRIMARY KEY ,"
                    + "Name TEXT DEFAULT 'Plate 1',"
                    + "Comments TEXT DEFAULT 'no comment',"
                    + "\"CreatedBy\" INTEGER DEFAULT NULL,"
                    + "Environment INTEGER DEFAULT NULL,"
                    + "\"Settings\" INTEGER DEFAULT NULL,"
                    + "ResultsGroup INTEGER DEFAULT NULL,"
                    + "SpiralMode INTEGER DEFAULT NULL,"
                    + "InoculatedVolume REAL DEFAULT 1.0,"
                    + "DilutionFactor REAL DEFAULT 10.0,"
                    + "ExcludedFraction REAL,"
                    + "ExcludedFractionFromAutomaticProcess REAL,"
                    + "CapturedImage TEXT,"
                    + "ProcessedImage TEXT,"
                    + "AutoProcessedImage TEXT,"
                    + "CreatedTime DATETIME DEFAULT CURRENT_TIMESTAMP,"
                    + "UTCCreatedTime DateTime DEFAULT NULL, "
                    + "ThrToBack Integer Default null, "
                    + "PlateDiameter Real Default null); "
                    + "INSERT INTO ColonyCountRun_New (Id ,Name ,Comments ,\"CreatedBy\",Environment ,\"Settings\" ,ResultsGroup ,SpiralMode ,InoculatedVolume ,DilutionFactor ,ExcludedFraction , ExcludedFractionFromAutomaticProcess ,CapturedImage ,ProcessedImage ,AutoProcessedImage ,CreatedTime,UTCCreatedTime, ThrToBack, PlateDiameter) SELECT Id ,Name ,Comments ,\"CreatedBy\",Environment ,\"Settings\" ,ResultsGroup ,SpiralMode ,InoculatedVolume ,DilutionFactor ,ValidFraction ,ValidFractionFromAutomaticProcess ,CapturedImage ,ProcessedImage ,AutoProcessedImage ,CreatedTime,UTCCreatedTime, ThrToBack, PlateDiameter from ColonyCountRun; "
                    + "DROP TABLE IF EXISTS ColonyCountRun; "
                    + "ALTER TABLE ColonyCountRun_New RENAME TO ColonyCountRun; "
                    + "PRAGMA foreign_key_check;").Append("\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans1 = this.conn.BeginTransaction();

            //Execute Commands.
            SQLiteCommand command = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            int result = command.ExecuteNonQuery();

            //Commit Transaction.
            trans1.Commit();

            //start transaction
            SQLiteTransaction trans2 = this.conn.BeginTransaction();
            
            //set pragma foreign keys ON.
            sqlCmd.Clear();
            sqlCmd.Append("PRAGMA foreign_keys = ON;");
            command.CommandText = sqlCmd.ToString();
            result += command.ExecuteNonQuery();
            
            //Commit Transaction.
            trans2.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("13");
            this.changesFromVersion13to14();
        }

        /// <summary>
        /// Adds a nullable Plate_Diameter column. The table was created as WorkSheets, and SQLite
        /// matches table names without regard to case, so Worksheets refers to it.
        /// </summary>
        private void changesFromVersion13to14()
        {
            StringBuilder sqlCmd = new StringBuilder("-- Add Plate_Diameter input value to worksheets.\n");
            sqlCmd.Append("ALTER TABLE Worksheets add column Plate_Diameter REAL;").Append("\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction.
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("14");
            this.changesFromVersion14to15();
        }

        /// <summary>
        /// Adds DaysToLapsePwd to System; existing rows get the default 30.
        /// </summary>
        private void changesFromVersion14to15()
        {
            StringBuilder sqlCmd = new StringBuilder("-- Add column DaysToLapsePwd to System.\n");
            sqlCmd.Append("ALTER TABLE System add column DaysToLapsePwd INTEGER DEFAULT 30;").Append("\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction.
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("15");
            this.changesFromVersion15to16();
        }

        /// <summary>
        /// Discards any row still named New Method and removes that name from ProtectedMethods.
        /// 6to7 already renamed the earlier New Method rows, so this catches rows given that name
        /// later, such as a row inserted without a Name, which takes the column default.
        /// </summary>
        private void changesFromVersion15to16()
        {
            string DateNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string DateNowUTC = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");

            StringBuilder sqlCmd = new StringBuilder("-- Deprecate New Method.\n");
            // The DiscardedTime is null filter stops rows that are already discarded from
            // receiving new times.
            sqlCmd.Append("Update CountSettings set DiscardedTime='"+ DateNow + "', UTCDiscardedTime='"+ DateNowUTC + "', DiscardedBy=0 where name='New Method' and DiscardedTime is null;").Append("\n");
            sqlCmd.Append("Delete from ProtectedMethods where Name = 'New Method';\n");

            //dataConnection
            this.dataConnect();

            //Start Transaction
            SQLiteTransaction trans = this.conn.BeginTransaction();

            //Execute Command.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();

            //Commit Transaction.
            trans.Commit();

            //disconnect from DB.
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("16");
            this.changesFromVersion16to17();
        }

        /// <summary>
        /// Creates ProtectedResultsGroup with two names, then deletes every ResultsGroup row whose
        /// Name is not one of them, active or discarded alike. The DELETE must follow the inserts;
        /// run first, it would empty ResultsGroup.
        /// </summary>
        private void changesFromVersion16to17()
        {
            SQLiteTransaction trans = null;
            //Protect Results Groups
            StringBuilder sqlCmd = new StringBuilder("-- Protected results groups.\n");
            sqlCmd.Append("CREATE TABLE ProtectedResultsGroup (Name TEXT PRIMARY KEY NOT NULL);").Append("\n");
            sqlCmd.Append("INSERT INTO ProtectedResultsGroup (Name) VALUES ('Count Results');");
            sqlCmd.Append("INSERT INTO ProtectedResultsGroup (Name) VALUES ('Verification');");
            sqlCmd.Append("DELETE FROM ResultsGroup where Name not in (Select Name from ProtectedResultsGroup);");

            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("17");
            this.changesFromVersion17to18();
        }

        /// <summary>
        /// Adds the verification interval columns to Environment. It also creates LastVerification,
        /// which has no primary key, so any number of rows may exist there.
        /// </summary>
        private void changesFromVersion17to18()
        {
            SQLiteTransaction trans = null;    
            StringBuilder sqlCmd = new StringBuilder("-- issue 268: add verification interval parameter and its checkbox.\n");
            sqlCmd.Append("ALTER TABLE Environment ADD COLUMN DaysBetweenVerifications REAL DEFAULT 60;");
            sqlCmd.Append("ALTER TABLE Environment ADD COLUMN ForceVerifications BOOLEAN DEFAULT false;");
            sqlCmd.Append("CREATE TABLE LastVerification (CountRunId Integer Default Null, CameraSN TEXT DEFAULT NULL);");
            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("18");
            this.changesFromVersion18to19();
        }

        /// <summary>
        /// Gives roles 1000, 1001 and 1002 a copy of every role 0 permission. It then adds new
        /// resources for roles 0 to 2 and removes tabbar_resultsViewBar from the copied roles.
        /// </summary>
        private void changesFromVersion18to19()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- issue 318: Permetre treballar sense llicència amb permisos mínims (Llicència Lite implícita).\n");
            // The copies run first, so the role 0 rows inserted further down (CreateResultsGroup,
            // ModeRemote, tabbar_ExternalCounter) are not copied to roles 1000 to 1002.
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Select Resource,1000,Permissions from AccessList where Role=0;");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Select Resource,1001,Permissions from AccessList where Role=0;");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Select Resource,1002,Permissions from AccessList where Role=0;");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('CreateResultsGroup',0,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('CreateResultsGroup',1,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('CreateResultsGroup',2,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('btn_AuditTrail',2,3);");

            //Modes
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('ModeRemote',0,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('ModeRemote',1,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('ModeRemote',2,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('tabbar_ExternalCounter',0,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('tabbar_ExternalCounter',1,3);");
            sqlCmd.Append("insert into AccessList (Resource,Role,Permissions) Values('tabbar_ExternalCounter',2,3);");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('ctrl_btnDeleteWorkSheet',1,1+2);").Append("\n");
            // Role >= 1000 limits the delete to the copied roles, so roles 0 to 2 keep
            // tabbar_resultsViewBar.
            sqlCmd.Append("Delete from AccessList where Role >= 1000 and Resource = 'tabbar_resultsViewBar';");
            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("19");
            this.changesFromVersion19to20();
        }

        /// <summary>
        /// Discards the two VERIFICATION_ methods that are still active. SQLite evaluates
        /// CURRENT_TIMESTAMP in UTC as yyyy-MM-dd HH:mm:ss without milliseconds, so here
        /// DiscardedTime holds the same UTC value as UTCDiscardedTime, whereas the other steps
        /// write local time into DiscardedTime.
        /// </summary>
        private void changesFromVersion19to20()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- Always import Verification Methods.\n");
            sqlCmd.Append("Update CountSettings set DiscardedBy=0, DiscardedTime=CURRENT_TIMESTAMP, UTCDiscardedTime=CURRENT_TIMESTAMP where (Name='VERIFICATION_BlackOnWhite' or Name='VERIFICATION_WhiteOnBlack') And DiscardedBy is null;");
            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("20");
            this.changesFromVersion20to21();
        }

        /// <summary>
        /// Sets the InoculatedVolume lower limit in ValueLimits. This step ends the chain: it
        /// writes 21 without calling 21to22, so updateVersion's loop performs each remaining step
        /// in its own pass.
        /// </summary>
        private void changesFromVersion20to21()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- Inoculated volume limits.\n");
            sqlCmd.Append("Update ValueLimits set lowerLimit = 0.0001 Where ValueName='InoculatedVolume';");
            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("21");
        }

        /// <summary>
        /// Discards both VERIFICATION_ methods again with a reason text, binding the times as
        /// DbType.DateTime parameters instead of formatted strings. There is no DiscardedBy filter,
        /// so rows discarded by 19to20 receive these new values too.
        /// </summary>
        private void changesFromVersion21to22()
        {
            SQLiteTransaction trans = null;
            // now and utcNow are read once, so every matching row gets the same pair of times.
            DateTime now = DateTime.Now;
            DateTime utcNow = DateTime.UtcNow;
            StringBuilder sqlCmd = new StringBuilder("-- Delete former Verificacion methods.\n");
            sqlCmd.Append("Update CountSettings SET DiscardedBy = 0, DiscardedTime = @DiscardedTime, UTCDiscardedTime = @UTCDiscardedTime, ReasonForChange = 'DB version update.' where Name in ('VERIFICATION_BlackOnWhite','VERIFICATION_WhiteOnBlack');");

            this.dataConnect();
            trans = this.conn.BeginTransaction();
            
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.Parameters.Add("@DiscardedTime", DbType.DateTime).Value = now;
            sqlCommand.Parameters.Add("@UTCDiscardedTime", DbType.DateTime).Value = utcNow;
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            //update DBVersion.
            this.setVersion("22");
        }

        /// <summary>
        /// Removes the formulari.xml entry from ApplicationSettings. 25to26 and 26to27 delete it
        /// again along with other .xml entries; a DELETE that matches no row changes nothing.
        /// </summary>
        private void changesFromVersion22to23()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- Delete stored formulari.xml\n");
            sqlCmd.Append("Delete from ApplicationSettings where name = 'formulari.xml';");

            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            // Update DBVersion
            setVersion("23");
        }

        /// <summary>
        /// Renames the Spread inoculation mode and replaces its Comments. The WHERE on the old name
        /// means a second run matches no row.
        /// </summary>
        private void changesFromVersion23to24()
        {
            StringBuilder sqlCmd = new StringBuilder("-- Rename 'Spread' inoculation mode\n");
            sqlCmd.Append("UPDATE SpiralMode SET Name = 'Spread or Poured', Comments = 'Sample spread or poured homogeneously over the whole plate.' WHERE Name = 'Spread';");
            this.dataConnect();
            var trans = this.conn.BeginTransaction();
            var sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            // Update DBVersion
            setVersion("24");
        }

        /// <summary>
        /// Grants ctrl_btnImportWorkSheet to role 0; createDataTableAccessList gave it only to
        /// roles 1 and 2.
        /// </summary>
        private void changesFromVersion24to25()
        {
            StringBuilder sqlCmd = new StringBuilder("-- Allow Operator role to import/export worksheets\n");
            sqlCmd.Append("INSERT INTO AccessList (Resource, Role, Permissions) VALUES ('ctrl_btnImportWorkSheet', 0, 3);");
            this.dataConnect();
            var trans = this.conn.BeginTransaction();
            var sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            // Update DBVersion
            setVersion("25");
        }

        /// <summary>
        /// Removes both formulari.xml and rev_form.xml from ApplicationSettings in one statement.
        /// </summary>
        private void changesFromVersion25to26()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- Delete stored formulari.xml and rev_form.xml\n");
            sqlCmd.Append("Delete from ApplicationSettings where name = 'formulari.xml' or name = 'rev_form.xml';");

            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            // Update DBVersion
            setVersion("26");
        }

        /// <summary>
        /// LIKE '%.xml' removes every ApplicationSettings row whose name ends in .xml. SQLite's
        /// LIKE ignores ASCII case by default, so names ending in .XML go too.
        /// </summary>
        private void changesFromVersion26to27()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- Delete all stored report templates\n");
            sqlCmd.Append("DELETE FROM ApplicationSettings WHERE name LIKE '%.xml';");

            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            // Update DBVersion
            setVersion("27");
        }

        /// <summary>
        /// Adds IncludeImages to System; existing rows get TRUE, which SQLite stores as the integer
        /// 1.
        /// </summary>
        private void changesFromVersion27to28()
        {
            SQLiteTransaction trans = null;
            StringBuilder sqlCmd = new StringBuilder("-- Add IncludeImages column to System table\n");
            sqlCmd.Append("ALTER TABLE System ADD COLUMN IncludeImages BOOLEAN DEFAULT TRUE;");

            this.dataConnect();
            trans = this.conn.BeginTransaction();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            trans.Commit();
            this.dataDisconnect();

            // Update DBVersion
            setVersion("28");
        }

        /// <summary>
        /// Drops and rebuilds AccessList with the base permission rows, then records version 1.
        /// updateVersion runs it for version 0, and createDataTablesSettings runs it at the end of
        /// a fresh build. Either way, all AccessList rows written before are lost.
        /// </summary>
        private void createDataTableAccessList()
        {
            StringBuilder sqlCmd = new StringBuilder("--Create DataTable AccessList SQLite\r\n");
            sqlCmd.Append("DROP TABLE IF EXISTS AccessList;");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS AccessList(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY , ");
            sqlCmd.Append("Resource TEXT, ");
            sqlCmd.Append("Role INTEGER NOT NULL, ");
            sqlCmd.Append("Permissions INTEGER NOT NULL");
            sqlCmd.Append(");\n");
            // SQLite evaluates Permissions 1+2 and stores 3. Id is an INTEGER PRIMARY KEY, so a
            // plain insert with an Id that already exists fails.
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(0,'tabbar_colonyCountBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(1,'tabbar_colonyCountBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(2,'tabbar_colonyCountBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(3,'group_InternalCalibrationRunDialog_Controls',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(4,'group_InternalCalibrationRunDialog_Controls',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(5,'tabbar_environmentBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(6,'tabbar_verifyBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(7,'tabbar_verifyBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(8,'tabbar_verifyBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(9,'tabbar_calibrationBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(10,'tabbar_calibrationBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(11,'tabbar_calibrationBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(12,'tabbar_resultsViewBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(13,'tabbar_resultsViewBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(14,'tabbar_resultsViewBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(15,'tabbar_usersBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(16,'tabbar_usersBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(17,'tabbar_usersBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(18,'tabbar_handlerBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(19,'tabbar_handlerBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(20,'tabbar_handlerBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(21,'tabbar_workSheetBar',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(22,'tabbar_workSheetBar',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(23,'tabbar_workSheetBar',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(24,'ctrl_btnAddNewUser',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(25,'ctrl_btnChangeOtherUserPassword',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(26,'ctrl_btnUnsuscribeUser',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(27,'ctrl_btnCountSettings',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(28,'ctrl_btnCountSettings',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(29,'ctrl_btnPurga',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(30,'ctrl_btnChangeRolToUser',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(31,'ctrl_btnCreateWorkSheet',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(32,'ctrl_btnEditWorkSheet',2,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(33,'ctrl_btnCreateWorkSheet',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(34,'ctrl_btnEditWorkSheet',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(35,'ctrl_btnImportWorkSheet',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Id,Resource,Role,Permissions) VALUES(36,'ctrl_btnImportWorkSheet',2,1+2);");
            // These rows give no Id, so SQLite assigns each one the next value above the largest
            // rowid present at that moment.
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('SelectView',0,1+2);");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('SelectView',1,1+2);");
            sqlCmd.Append("Insert into AccessList (Resource,Role,Permissions) VALUES('SelectView',2,1+2);");
            // INSERT OR REPLACE deletes any row already holding Id 37 or 38 before inserting,
            // instead of failing on the duplicate key.
            sqlCmd.Append("Insert or replace into AccessList(Id,Resource,Role,Permissions) VALUES(37,'mnu_ReprocessImage',1,1+2);");
            sqlCmd.Append("Insert or replace into AccessList(Id,Resource,Role,Permissions) VALUES(38,'mnu_ReprocessImage',2,1+2);");

            //Execute DDL commands into data base.
            this.dataConnect();
            // The whole script, DROP included, runs in one ExecuteNonQuery without an explicit
            // transaction.
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            this.dataDisconnect();

            //Set Version to Data Base.
            this.setVersion("1");
        }

        /// <summary>
        /// Passes each named table of ds to setTable in orderingTables order, then clears _isEmpty.
        /// Tables of ds not named in orderingTables are not passed to setTable here.
        /// </summary>
        public override void save(DataSet ds)
        {
            //Save ordering
            int ntbl1 = orderingTables.GetUpperBound(0);
            int ntbl2 = orderingTables.GetUpperBound(1);
            // GetUpperBound is inclusive, hence <=; for the 7 by 12 array, i runs 0 to 6 and j
            // runs 0 to 11.
            for (int i = orderingTables.GetLowerBound(0);i <= ntbl1;i++)
            {
                for (int j = orderingTables.GetLowerBound(1); j <= ntbl2;j++)
                {
                    string tblName = orderingTables[i, j];
                    if (tblName != "")
                    {
                        this.setTable(tblName, ds);
                    }
                }
            }
            // _isEmpty is cleared even when no table was written.
            this._isEmpty = false;
        }
        /// <summary>
        /// Declared without an access modifier, so it is private; it simply forwards to base.read.
        /// </summary>
        DataSet read(DataSet ds)
        {
            return base.read(ds);
        }

        /// <summary>
        /// Copies both database files into the archive folder for archiveDate. It then deletes the
        /// runs created on or before that date, or only their images, records the purge and vacuums
        /// both files. Returns true only when every step succeeds; on an exception it releases the
        /// locks, shows a message box and returns false.
        /// </summary>
        public override bool Archive(DateTime archiveDate,int UserId,bool onlyImages)
        {
            bool archived = false;

            //Create Purge destination folder
           
            string currDataPath = this.filePath;
            // The folder for this date is created only when it does not exist yet.
            string targetDataFileDirectory = GetTargetDataFolder(archiveDate);
            if (!Directory.Exists(targetDataFileDirectory))
            {
                Directory.CreateDirectory(targetDataFileDirectory);
            }
            //build new Data Base File Name
            string targetDataFileName = Path.GetFileName(currDataPath);
            
            //Take a Shared lock in le DB
            SQLiteConnection sqlConn = this.getSharedLock();
            // The connections from getSharedLock are held until both File.Copy calls finish, then
            // handed back to releaseSharedLock.
            SQLiteConnection sqlConnImages = ImagesStorage.getSharedLock();
            
            try
            {
                //Copy DB file to destination folder
                File.Copy(currDataPath, Path.Combine(targetDataFileDirectory, targetDataFileName));
                // File.Copy without the overwrite flag throws IOException when the target file
                // already exists. Archiving twice into the same folder therefore ends in the catch
                // with the PurgueAlreadyExists message.
                File.Copy(ImagesStorage.filePath, Path.Combine(targetDataFileDirectory, Path.GetFileName(ImagesStorage.filePath)));

                //Release Shared lock.
                releaseSharedLock(sqlConn);
                // The locks are released only after both copies are taken, so the archive files
                // hold the rows that the delete below removes from the live files.
                ImagesStorage.releaseSharedLock(sqlConnImages);

                //delete registers before archiveDate.
                DeleteRegistersBefore(archiveDate,onlyImages);

                //Make Purge register in current database.
                auditPurge(archiveDate,targetDataFileDirectory,targetDataFileName,UserId);

                //connect to backupDB
                connectToCopy(targetDataFileDirectory,targetDataFileName);

                //Vacuum Data Base
                ImagesStorage.VacuumDatabase();
                // Vacuuming comes last, after the deletes and the purge record; the images file is
                // vacuumed before the settings file.
                this.VacuumDatabase();

                archived = true;
            }
            catch (Exception ex)
            {
                // The catch releases both locks again, then shows the resource message with the
                // exception text in a finally block. The message appears even when a release
                // throws, and in that case the release exception leaves Archive.
                archived = false;

                //Release Shared lock using private object.
                try
                {
                    releaseSharedLock(sqlConn);
                    ImagesStorage.releaseSharedLock(sqlConnImages);
                }
                finally
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.PurgueAlreadyExists + "\n" + ex.Message);
                }
            }

            return archived;
        }

        string GetTargetDataFolder(DateTime archiveDate)
        {
            return AppDataPathProvider.Instance.GetArchiveDataFolderPath(archiveDate);
        }

        /// <summary>
        /// Builds a storage for the copied file. The constructor sets filePath from fileName alone,
        /// and the next line replaces it with folder joined to fileName.
        /// </summary>
        SQLiteStorage_Settings connectToCopy(string folder,string fileName)
        {
            SQLiteStorage_Settings prevDB = new SQLiteStorage_Settings(fileName);
            prevDB.filePath = Path.Combine(folder, fileName);
            return prevDB;
        }

        /// <summary>
        /// Writes one Purges row with the cutoff date, archive folder, file name, user and current
        /// UTC time. Both dates use four fractional digits (ffff), unlike the three used elsewhere
        /// in this class. Null folder or file names are bound as empty strings, because Purges
        /// declares both columns NOT NULL.
        /// </summary>
        void auditPurge(DateTime archiveDate,string targetDataFileDirectory,string targetDataFileName,int UserId)
        {
            this.dataConnect();
            using (SQLiteCommand sqlCommand = new SQLiteCommand("Insert into Purges (LimitDate,DataFolder,DataFilename,CreatedBy,UTCCreatedTime) VALUES('" + archiveDate.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "',@DataFolder,@DataFilename," + UserId.ToString() + ",'" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "');", this.conn))
            {
                sqlCommand.Parameters.AddWithValue("@DataFolder", targetDataFileDirectory ?? string.Empty);
                sqlCommand.Parameters.AddWithValue("@DataFilename", targetDataFileName ?? string.Empty);
                sqlCommand.ExecuteNonQuery();
            }
            this.dataDisconnect();
        }

        /// <summary>
        /// Attaches the images database as IMAGES_DB and lists the ColonyCountRun rows created up
        /// to archiveDate. It then runs one BEGIN TRANSACTION to COMMIT script that deletes their
        /// images and, unless onlyImages is true, the runs and their ColonyClassRun rows.
        /// </summary>
        void DeleteRegistersBefore(DateTime archiveDate,bool onlyImages)
        {
            //Attach Image Data Base
            string sqlAttach = "ATTACH DATABASE \"" + ImagesStorage.filePath + "\" AS IMAGES_DB;";
            
            // The attach and every later command use this.conn, so the single script below can
            // delete in both files within its one transaction.
            this.dataConnect();
            using (SQLiteCommand sqlCommand = new SQLiteCommand(sqlAttach, this.conn))
            {
                sqlCommand.ExecuteNonQuery();
            }
            

            // Find images to delete and related colony count runs.
            string SQLServer = "Select ColonyCountRun.Id,ColonyCountRun.CapturedImage,ColonyCountRun.ProcessedImage,ColonyCountRun.AutoProcessedImage from ColonyCountRun left join IMAGES_DB.CapturedImages on (IMAGES_DB.CapturedImages.Name=ColonyCountRun.CapturedImage) where ColonyCountRun.CreatedTime<='" + archiveDate.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "';";
            // The script opens its own transaction. With no matching runs it is just BEGIN
            // TRANSACTION; COMMIT; and deletes nothing.
            StringBuilder SQLCommand = new StringBuilder("BEGIN TRANSACTION;\n");

            // CreatedTime is compared as text with the cutoff string; for values stored in the
            // same yyyy-MM-dd HH:mm:ss layout, text order matches time order, so <= keeps runs up
            // to that instant. The left join keeps runs that have no matching image row.
            using (SQLiteCommand sqlCommand = new SQLiteCommand(SQLServer, this.conn))
            {
                SQLiteDataReader reader = sqlCommand.ExecuteReader();
                DataTable dt = new DataTable();
                // The rows are first copied into a DataTable, and the script is built from that
                // copy.
                dt.Load(reader);
                foreach (DataRow row in dt.Rows)
                {
                    if (!onlyImages)
                    {
                        // The run is deleted by Id and its class runs by their ColonyCountRun
                        // reference; both statements are added only when onlyImages is false.
                        SQLCommand.Append("DELETE FROM ColonyCountRun WHERE ID = " + row["Id"]?.ToString() + ";\n");
                        SQLCommand.Append("DELETE FROM ColonyClassRun WHERE ColonyCountRun = " + row["Id"]?.ToString() + ";\n");
                    }

                    // A run can name up to three images, and each name gets its own delete. A NULL
                    // column yields DBNull, whose ToString is empty, so that statement looks for
                    // an image with an empty Name. Single quotes are doubled to keep the SQL
                    // literal intact.
                    SQLCommand.Append("DELETE FROM IMAGES_DB.CapturedImages WHERE Name='" + row["CapturedImage"]?.ToString().Replace("'", "''") + "';\n");
                    SQLCommand.Append("DELETE FROM IMAGES_DB.CapturedImages WHERE Name='" + row["ProcessedImage"]?.ToString().Replace("'", "''") + "';\n");
                    SQLCommand.Append("DELETE FROM IMAGES_DB.CapturedImages WHERE Name='" + row["AutoProcessedImage"]?.ToString().Replace("'", "''") + "';\n");
                }
            }
            SQLCommand.Append("COMMIT;\n");

            using (SQLiteCommand sqlCommand = new SQLiteCommand(SQLCommand.ToString(), this.conn))
            {
                string sql = SQLCommand.ToString();
                // A failure in the script leaves this method, and Archive's catch reports it.
                try
                {
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            this.dataDisconnect();
        }

        /// <summary>
        /// Deletes the methods discarded on days before archiveDate, together with their colony
        /// settings, and clears the PreviousVersion links that pointed to them.
        /// </summary>
        void DeleteMethodsDiscardedBeforeDate(DateTime archiveDate)
        {
            // The cutoff is the bare yyyy-MM-dd and the comparison is by text. A DiscardedTime on
            // the archive day itself continues with a time, so it sorts after the cutoff and is
            // kept; only earlier days match.
            string sqlServer = "SELECT * FROM CountSettings WHERE DiscardedTime is not null AND DiscardedTime < '" + string.Format("{0:yyyy-MM-dd}", archiveDate) + "';";
            string SQLCommand = string.Empty;
            this.dataConnect();

            SQLiteDataReader reader;
            using (SQLiteCommand sqlCommand = new SQLiteCommand(sqlServer, this.conn))
            {
                reader = sqlCommand.ExecuteReader();
            }
            // With no matching rows, nothing is executed.
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    string countSettingsId = reader["id"].ToString();
                    // Each method adds three statements: delete its ColonyClassSettings rows,
                    // delete the method row, and reset PreviousVersion in methods that pointed to
                    // it, so no CountSettings row keeps a link to a deleted Id.
                    SQLCommand += "DELETE FROM ColonyClassSettings Where CountSettings =" + countSettingsId + ";\n";
                    SQLCommand += "DELETE FROM CountSettings WHERE Id=" + countSettingsId + ";\n";
                    SQLCommand += "Update CountSettings set PreviousVersion=null where PreviousVersion=" + countSettingsId + ";";
                }

                // Runs once after all per-method statements: any ColonyClassSettings
                // PreviousVersion that no longer matches an existing Id is set to NULL.
                SQLCommand += "Update  ColonyClassSettings set PreviousVersion=null where PreviousVersion is not null and PreviousVersion not in (select id from ColonyClassSettings);";

                // The reader is disposed before the delete script runs on the same connection.
                reader.Dispose();
                using (SQLiteCommand sqllCommand = new SQLiteCommand(SQLCommand, this.conn))
                {
                    sqllCommand.ExecuteNonQuery();
                }
            }
            this.dataDisconnect();
        }

        /// <summary>
        /// Deletes the runs created on days before archiveDate, with their ColonyClassRun rows, and
        /// returns the deleted run Ids; the list is empty when nothing matched. Runs from the
        /// archive day itself are kept, because their CreatedTime text sorts after the bare date.
        /// </summary>
        List<int> DeleteColonyCountRunAndColonyClassRunBeforeDate(DateTime archiveDate)
        {
            List<int> deleteCountsIds = new List<int>();
            string sqlServer = "SELECT * FROM ColonyCountRun WHERE CreatedTime < '" + string.Format("{0:yyyy-MM-dd}", archiveDate) + "';";
            string SQLCommand = string.Empty;
            this.dataConnect();

            SQLiteDataReader reader;
            using (SQLiteCommand sqlCommand = new SQLiteCommand(sqlServer, this.conn))
            {
                reader = sqlCommand.ExecuteReader();
            }

            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    string countRunId = reader["id"].ToString();
                    // The ColonyClassRun rows are deleted before their ColonyCountRun row.
                    SQLCommand += "DELETE FROM ColonyClassRun Where ColonyCountRun =" + countRunId + ";\n";
                    SQLCommand += "DELETE FROM ColonyCountRun WHERE Id=" + countRunId + ";\n";
                    // int.Parse reads back the Id text, so the list holds one entry per deleted
                    // run.
                    deleteCountsIds.Add(int.Parse(countRunId));
                }

                reader.Dispose();

                using (SQLiteCommand sqllCommand = new SQLiteCommand(SQLCommand, this.conn))
                {
                    sqllCommand.ExecuteNonQuery();
                }
            }

            this.dataDisconnect();
            return deleteCountsIds;
        }

        /// <summary>
        /// Mirrors the Before method with &gt;. The bare date sorts before every time on the same
        /// day, so runs created on the archive day itself are deleted along with all later ones.
        /// </summary>
        List<int> DeleteColonyCountRunAndColonyClassRunAfterDate(DateTime archiveDate)
        {
            List<int> deleteCountsIds = new List<int>();
            string sqlServer = "SELECT * FROM ColonyCountRun WHERE CreatedTime > '" + string.Format("{0:yyyy-MM-dd}", archiveDate) + "';";
            string SQLCommand = string.Empty;
            this.dataConnect();

            SQLiteDataReader reader;
            using (SQLiteCommand sqlCommand = new SQLiteCommand(sqlServer, this.conn))
            {
                reader = sqlCommand.ExecuteReader();
            }

            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    string countRunId = reader["id"].ToString();
                    SQLCommand += "DELETE FROM ColonyClassRun Where ColonyCountRun =" + countRunId + ";\n";
                    SQLCommand += "DELETE FROM ColonyCountRun WHERE Id=" + countRunId + ";\n";
                    deleteCountsIds.Add(int.Parse(countRunId));
                }

                reader.Dispose();

                using (SQLiteCommand sqllCommand = new SQLiteCommand(SQLCommand, this.conn))
                {
                    sqllCommand.ExecuteNonQuery();
                }
            }

            this.dataDisconnect();
            return deleteCountsIds;
        }

        /// <summary>
        /// Public entry for building an empty settings database; all the work happens in
        /// createDataTablesSettings.
        /// </summary>
        public void createDataTables()
        {
            //Create Empty Database
            this.createDataTablesSettings();
        }

        /// <summary>
        /// Drops the settings tables listed below and recreates the base schema. It fills that
        /// schema from the scriptSettingsInserts resource with the current times and four user
        /// accounts, then rebuilds AccessList, which records version 1. These tables lack columns
        /// that migrations add later, such as CountSettings.mergeLatitude and
        /// ColonyCountRun.ThrToBack, so updateVersion must run before getWriteMethodQuery's insert
        /// can succeed.
        /// </summary>
        private void createDataTablesSettings()
        {
            StringBuilder sqlCmd = new StringBuilder("--Create DataTables Settings SQLite\r\n");
            sqlCmd.Append("\r\n");
            // TempoTable's primary key spans all five columns, so two rows clash only when every
            // value matches.
            sqlCmd.Append("DROP TABLE IF EXISTS TempoTable;");
            sqlCmd.Append("Create Table  IF NOT EXISTS TempoTable(");
            sqlCmd.Append("\"Type\" TEXT,");
            sqlCmd.Append("MarkColor UNSIGNED INTEGER,");
            sqlCmd.Append("\"Count\" INTEGER,");
            sqlCmd.Append("\"Estim.\" INTEGER,");
            sqlCmd.Append("CFUml REAL,");
            sqlCmd.Append("PRIMARY KEY (\"Type\",MarkColor,\"Count\",\"Estim.\",CFUml)");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM TempoTable;");
            sqlCmd.Append("");

            //para drop query mejor separar por ";" para especificar que se ejecutan por separado
            sqlCmd.Append("DROP TABLE IF EXISTS ApplicationSettings;");
            // Each drop comes before the matching CREATE TABLE IF NOT EXISTS, so those tables are
            // made new with this layout instead of keeping an older one; Versions is dropped too,
            // so its history starts over. AccessList is not listed because
            // createDataTableAccessList drops and rebuilds it.
            sqlCmd.Append("DROP TABLE IF EXISTS ColonyClassRun;");           
            sqlCmd.Append("DROP TABLE IF EXISTS ColonyCountRun;");
            sqlCmd.Append("DROP TABLE IF EXISTS CalibrationRun;");
            sqlCmd.Append("DROP TABLE IF EXISTS ColonyClassSettings;");
            sqlCmd.Append("DROP TABLE IF EXISTS CountSettings;");
            sqlCmd.Append("DROP TABLE IF EXISTS OperationButton;");
            sqlCmd.Append("DROP TABLE IF EXISTS ResultsGroup;");
            sqlCmd.Append("DROP TABLE IF EXISTS Environment;");
            sqlCmd.Append("DROP TABLE IF EXISTS Security;");
            sqlCmd.Append("DROP TABLE IF EXISTS BarcodeReader;");
            sqlCmd.Append("DROP TABLE IF EXISTS ImagingDevice;");
            sqlCmd.Append("DROP TABLE IF EXISTS DeviceModel;");
            sqlCmd.Append("DROP TABLE IF EXISTS \"System\";");
            sqlCmd.Append("DROP TABLE IF EXISTS \"Session\";");
            sqlCmd.Append("DROP TABLE IF EXISTS \"User\";");
            sqlCmd.Append("DROP TABLE IF EXISTS OperationType;");
            sqlCmd.Append("DROP TABLE IF EXISTS ImageResolution;");
            sqlCmd.Append("DROP TABLE IF EXISTS SpiralMode;");
            sqlCmd.Append("DROP TABLE IF EXISTS ShapeStyle;");
            sqlCmd.Append("DROP TABLE IF EXISTS Versions;");
            sqlCmd.Append("DROP TABLE IF EXISTS Language;");
            sqlCmd.Append("DROP TABLE IF EXISTS FailedLogins;");
            sqlCmd.Append("DROP TABLE IF EXISTS DateAndTimeFormat;");
            // This matches the WorkSheets table created below, since SQLite table names ignore
            // case.
            sqlCmd.Append("DROP TABLE IF EXISTS Worksheets;");
            sqlCmd.Append("DROP TABLE IF EXISTS Purges;");
            sqlCmd.Append("DROP TABLE IF EXISTS \"CountMode\";");
            sqlCmd.Append("DROP TABLE IF EXISTS ValueLimits;");
            sqlCmd.Append("DROP TABLE IF EXISTS ExportedCountRun;");
            sqlCmd.Append("\n");

            //Create new table for limits of magnitudes. Fill with default values.
            sqlCmd.Append("CREATE TABLE if not exists ValueLimits (valueName TEXT Not Null primary key,lowerLimit REAL Not Null Default 0.0,upperLimit REAL Not Null);\n");

            //Create new table for app settings.XX
            sqlCmd.Append("Create Table if not exists ApplicationSettings (Name Text Primary Key Not null,Value Text Not null default '');");

            //Operation type.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS OperationType(Id INTEGER PRIMARY KEY , Name TEXT);");
            sqlCmd.Append("DELETE FROM OperationType;");
            sqlCmd.Append("");

            //Lighting mode.
            sqlCmd.Append("DROP TABLE IF EXISTS LightingMode;");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS LightingMode(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM LightingMode;");
            sqlCmd.Append("");

            //resolucion
            sqlCmd.Append("");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS ImageResolution(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT,");
            sqlCmd.Append("Width INTEGER,");
            sqlCmd.Append("Height INTEGER");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM ImageResolution;");
            sqlCmd.Append("");

            //Spiral mode.
            sqlCmd.Append("");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS SpiralMode(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT,");
            sqlCmd.Append("Comments TEXT DEFAULT \"no comment\",");
            sqlCmd.Append("Volume1 REAL DEFAULT NULL,");
            sqlCmd.Append("Volume2 REAL DEFAULT NULL,");
            sqlCmd.Append("Volume3 REAL DEFAULT NULL,");
            sqlCmd.Append("Volume4 REAL DEFAULT NULL,");
            sqlCmd.Append("Volume5 REAL DEFAULT NULL,");
            sqlCmd.Append("Volume6 REAL DEFAULT NULL,");
            sqlCmd.Append("LimCount INTEGER DEFAULT 160");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM SpiralMode;");
            sqlCmd.Append("");

            //Shape style.
            sqlCmd.Append("");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS ShapeStyle(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM ShapeStyle;");
            sqlCmd.Append("");
            //Role
            sqlCmd.Append("DROP TABLE IF EXISTS Role;");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS Role(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM Role;");
            sqlCmd.Append("");

            //User
            sqlCmd.Append("");
            // User rows are versioned. UpdateUserPassword and UpdateUserRole insert a new row with
            // PreviousVersion set to the old Id and fill DiscardedBy and DiscardedTime on the old
            // row, so the active row for a name is the one with DiscardedBy NULL.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"User\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT,");
            sqlCmd.Append("Password TEXT,");
            sqlCmd.Append("Role INTEGER,");
            // CreatedTime is NOT NULL with no default, so every insert into User must supply it,
            // as both update methods do.
            sqlCmd.Append("CreatedTime DATETIME NOT NULL,");
            sqlCmd.Append("CreatedBy INTEGER,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("PwdDateCreation DATETIME,");
            sqlCmd.Append("TimesToBlock INTEGER,");
            sqlCmd.Append("UTCCreatedTime DateTime DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DateTime DEFAULT NULL,");
            sqlCmd.Append("UTCPwdDateCreation DATETIME");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM \"User\";");
            sqlCmd.Append("");

            //Session.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"Session\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("UserId INTEGER DEFAULT NULL,");
            sqlCmd.Append("StartTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("EndTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCStartTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCEndTime DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("");
            //System
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"System\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT NOT NULL,");
            sqlCmd.Append("Description TEXT DEFAULT '',");
            sqlCmd.Append("ScreenPpi REAL DEFAULT NULL,");
            sqlCmd.Append("ForceChangePassword BOOLEAN,");
            sqlCmd.Append("AdmitOnlyStrongPasswords BOOLEAN,");
            sqlCmd.Append("ForceNewCalibration BOOLEAN,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UseSystemListSep Boolean default true, CharListSeparator Text default ';', UseSystemDecimalSep Boolean default true, CharDecimalSeparator Text default '.',");
            sqlCmd.Append("ExportResults boolean default false,");
            sqlCmd.Append("ExportResultsFolder Text default null");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM \"System\";");
            sqlCmd.Append("");

            //DeviceModel
            sqlCmd.Append("--DeviceModel\r\n");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"DeviceModel\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT NOT NULL,");
            sqlCmd.Append("Description TEXT DEFAULT '',");
            sqlCmd.Append("NominalHeight REAL DEFAULT 0.0,");
            sqlCmd.Append("NominalDistance REAL DEFAULT 0.0,");
            sqlCmd.Append("RExposure REAL DEFAULT 0.0,");
            sqlCmd.Append("RBlueGain REAL DEFAULT 0.0,");
            sqlCmd.Append("RRedGain REAL DEFAULT 0.0,");
            sqlCmd.Append("TExposure REAL DEFAULT 0.0,");
            sqlCmd.Append("TBlueGain REAL DEFAULT 0.0,");
            sqlCmd.Append("TRedGain REAL DEFAULT 0.0,");
            sqlCmd.Append("MaxHorzDev REAL DEFAULT 0.0,");
            sqlCmd.Append("MaxVertDev REAL DEFAULT 0.0,");
            sqlCmd.Append("PxlHeight INTEGER DEFAULT 0,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM \"DeviceModel\";");
            sqlCmd.Append("");

            //ImagingDevice
            sqlCmd.Append("--ImagingDevice\r\n");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"ImagingDevice\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT DEFAULT 'New Device',");
            sqlCmd.Append("Description TEXT DEFAULT '',");
            sqlCmd.Append("DeviceModel INTEGER DEFAULT NULL,");
            sqlCmd.Append("DeviceSN TEXT DEFAULT '',");
            sqlCmd.Append("CameraSN TEXT DEFAULT '',");
            sqlCmd.Append("PortName TEXT DEFAULT 'Auto detect',");
            sqlCmd.Append("CalInterval INTEGER DEFAULT 30,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("");
            //BarcodeReader
            sqlCmd.Append("--BarcodeReader\r\n");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"BarcodeReader\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT NOT NULL,");
            sqlCmd.Append("Description TEXT DEFAULT '',");
            sqlCmd.Append("PortName STRING DEFAULT NULL,");
            sqlCmd.Append("BaudRate INTEGER NOT NULL,");
            sqlCmd.Append("Parity INTEGER NOT NULL,");
            sqlCmd.Append("DataBits INTEGER NOT NULL,");
            sqlCmd.Append("StopBits INTEGER NOT NULL,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM BarcodeReader;\n");
            sqlCmd.Append("");

            //Environment
            sqlCmd.Append("--Environment\r\n");
            // Environment rows are versioned like User rows; 7to8 follows that pattern, copying
            // the active rows with PreviousVersion and then discarding the originals.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"Environment\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("\"System\" INTEGER DEFAULT NULL,");
            sqlCmd.Append("ImagingDevice INTEGER DEFAULT NULL,");
            sqlCmd.Append("BarcodeReader INTEGER DEFAULT NULL,");
            sqlCmd.Append("Language INTEGER DEFAULT NULL,");
            sqlCmd.Append("MinutesForAutomaticLogout REAL DEFAULT 60,");
            sqlCmd.Append("DaysCalibrationExpirationTime REAL DEFAULT 60,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("ReasonForChange Text DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM Environment;");
            sqlCmd.Append("");

            //ResultsGroup
            sqlCmd.Append("--ResultsGroup\r\n");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"ResultsGroup\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT DEFAULT 'Count Results',");
            sqlCmd.Append("Text TEXT DEFAULT '',");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM ResultsGroup;");
            sqlCmd.Append("");

            //OperationButton
            sqlCmd.Append("--OperationButton\r\n");
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"OperationButton\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("OperationType INTEGER DEFAULT NULL,");
            sqlCmd.Append("OperationId INTEGER DEFAULT NULL,");
            sqlCmd.Append("Position INTEGER DEFAULT NULL,");
            sqlCmd.Append("Visible BOOLEAN,");
            sqlCmd.Append("Image TEXT DEFAULT NULL,");
            sqlCmd.Append("\"TEXT\" TEXT,");
            sqlCmd.Append("TIP TEXT,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM OperationButton;");
            sqlCmd.Append("");

            //CountSettings
            sqlCmd.Append("--CountSettings\r\n");
            // CountSettings holds the methods. getWriteMethodQuery writes a row here with INSERT
            // OR REPLACE by Id, and getDiscardedMethodQuery marks it discarded instead of deleting
            // it.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"CountSettings\"(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT DEFAULT 'New Method',");
            sqlCmd.Append("Description TEXT DEFAULT '',");
            //imageCapture
            sqlCmd.Append("--ImageCapture\r\n");
            sqlCmd.Append("ExposureTime REAL DEFAULT 0.0,");
            sqlCmd.Append("LightingMode INTEGER DEFAULT 1,");
            sqlCmd.Append("ImageResolution INTEGER DEFAULT 1,");
            sqlCmd.Append("PlateDiameter REAL DEFAULT 85.0,");
            sqlCmd.Append("ImageDiameter REAL DEFAULT 77.0,");
            sqlCmd.Append("OffsetX REAL DEFAULT 0.0,");
            sqlCmd.Append("OffsetY REAL DEFAULT 0.0,");
            //imageProcess
            sqlCmd.Append("--Image process\r\n");
            sqlCmd.Append("Smoothing INTEGER DEFAULT 1,");
            sqlCmd.Append("FlatGradient INTEGER DEFAULT 50,");
            sqlCmd.Append("CrestConnection INTEGER DEFAULT 50,");
            sqlCmd.Append("FlatDiff INTEGER DEFAULT 50,");
            sqlCmd.Append("CtrGradient INTEGER DEFAULT 50,");
            sqlCmd.Append("CtrAccutance INTEGER DEFAULT 50,");
            sqlCmd.Append("ThrToBack INTEGER DEFAULT 50,");
            sqlCmd.Append("ColorThreshold INTEGER DEFAULT 50,");
            sqlCmd.Append("ChromaWeight INTEGER DEFAULT 50,");
            sqlCmd.Append("Latitude INTEGER DEFAULT 50,");
            sqlCmd.Append("RidgeAngle INTEGER DEFAULT 50,");
            sqlCmd.Append("ShapeMode INTEGER DEFAULT 0,");
            sqlCmd.Append("ShapeMinDistance INTEGER DEFAULT 50,");
            sqlCmd.Append("ShapeMaxOverlap INTEGER DEFAULT 50,");
            //Results
            sqlCmd.Append("ResultsGroup INTEGER DEFAULT null,");
            //inoc
            sqlCmd.Append("SpiralMode INTEGER DEFAULT null,");
            sqlCmd.Append("InoculatedVolume REAL DEFAULT 1.0,");
            sqlCmd.Append("DilutionFactor REAL DEFAULT 10.0,");
            //opciones
            sqlCmd.Append("-- Options\r\n");
            sqlCmd.Append("LineWidth REAL DEFAULT 0.2,");
            sqlCmd.Append("PlateLimitsColor INTEGER DEFAULT x'FF0000FF',");
            sqlCmd.Append("ImageLimitsColor INTEGER DEFAULT x'FFFFFF00',");
            sqlCmd.Append("CountedLimitsColor INTEGER DEFAULT x'FFFF0000',");
            sqlCmd.Append("SpiralGridColor INTEGER DEFAULT x'FFFFFFFF',");
            sqlCmd.Append("InputValues INTEGER DEFAULT x'0F',");
            sqlCmd.Append("ManualCorrection INTEGER DEFAULT 1,");
            sqlCmd.Append("AutoInc INTEGER DEFAULT 0,");
            //auditoria
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DateTime DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DateTime DEFAULT NULL,");
            sqlCmd.Append("ReasonForChange TEXT DEFAULT NULL,");
            // getWriteMethodQuery writes 0 or 1 here from the method's FillHoles flag.
            sqlCmd.Append("FillHoles Integer default 0");
            sqlCmd.Append(");\n");
            sqlCmd.Append("DELETE FROM CountSettings;");
            sqlCmd.Append("");

            //CountMode
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS \"CountMode\"(Id INTEGER PRIMARY KEY,Name TEXT NOT NULL,Mode INTEGER NOT NULL);");

            //Blob.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS ColonyClassSettings(");
            // Each colony setting points to its method through the CountSettings column, which
            // getSqlColony fills with the method Id.
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT DEFAULT NULL,");
            sqlCmd.Append("Comment TEXT DEFAULT NULL,");
            sqlCmd.Append("CountMode INTEGER DEFAULT 0,");
            sqlCmd.Append("CountSettings INTEGER DEFAULT NULL,");
            sqlCmd.Append("MarkColor UNSIGNED INTEGER DEFAULT x'FFFFFF00',");
            sqlCmd.Append("BlobColors TEXT DEFAULT NULL,");
            sqlCmd.Append("ShapeStyle INTEGER DEFAULT NULL,");
            sqlCmd.Append("MinDiameter REAL DEFAULT 0,");
            sqlCmd.Append("MaxDiameter REAL DEFAULT 20,");
            sqlCmd.Append("-- History\r\n");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("DiscardedTime DATETIME DEFAULT NULL,");
            sqlCmd.Append("DiscardedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("PreviousVersion INTEGER DEFAULT NULL,");
            sqlCmd.Append("LowerLimit Integer Default Null,");
            sqlCmd.Append("UpperLimit Integer Default Null,");
            sqlCmd.Append("CFUWarning Real Default Null,");
            sqlCmd.Append("CFUAlarm Real Default Null,");
            sqlCmd.Append("UTCCreatedTime DateTime DEFAULT NULL,");
            sqlCmd.Append("UTCDiscardedTime DateTime DEFAULT NULL,");
            sqlCmd.Append("FOREIGN KEY (CountSettings) REFERENCES CountSettings(Id)");
            sqlCmd.Append(");\n");

            //CalibrationRun
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS CalibrationRun(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("ImagingDevice INTEGER DEFAULT NULL,");
            sqlCmd.Append("Comments TEXT DEFAULT 'no comments',");
            sqlCmd.Append("OffsetX REAL DEFAULT 0.0,");
            sqlCmd.Append("OffsetY REAL DEFAULT 0.0,");
            sqlCmd.Append("OffsetZ REAL DEFAULT 0.0,");
            sqlCmd.Append("TRedLevel REAL DEFAULT 0.0,");
            sqlCmd.Append("TIntensity REAL DEFAULT 0.0,");
            sqlCmd.Append("TBlueLevel REAL DEFAULT 0.0,");
            sqlCmd.Append("RRedLevel REAL DEFAULT 0.0,");
            sqlCmd.Append("RIntensity REAL DEFAULT 0.0,");
            sqlCmd.Append("RBlueLevel REAL DEFAULT 0.0,");
            sqlCmd.Append("CapturedImage TEXT DEFAULT \"\",");
            sqlCmd.Append("ProcessedImage TEXT DEFAULT \"\",");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT current_timestamp,");
            sqlCmd.Append("CreatedBy INTEGER DEFAULT NULL,");
            sqlCmd.Append("Environment INTEGER DEFAULT NULL,");
            sqlCmd.Append("UTCCreatedTime DateTime DEFAULT NULL");
            sqlCmd.Append(");\n");
            sqlCmd.Append("");

            //ColonyCountRun
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS ColonyCountRun(");
            // Created with ValidFraction and ValidFractionFromAutomaticProcess and without
            // ThrToBack or PlateDiameter. 4to5 adds the missing columns and 12to13 renames the
            // ValidFraction pair, so a new file must pass through those migrations.
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT DEFAULT 'Plate 1',");
            sqlCmd.Append("Comments TEXT DEFAULT 'no comment',");
            sqlCmd.Append("\"CreatedBy\" INTEGER DEFAULT NULL,");
            sqlCmd.Append("Environment INTEGER DEFAULT NULL,");
            sqlCmd.Append("\"Settings\" INTEGER DEFAULT NULL,");
            sqlCmd.Append("ResultsGroup INTEGER DEFAULT NULL,");
            sqlCmd.Append("SpiralMode INTEGER DEFAULT NULL,");
            sqlCmd.Append("InoculatedVolume REAL DEFAULT 1.0,");
            sqlCmd.Append("DilutionFactor REAL DEFAULT 10.0,");
            sqlCmd.Append("ValidFraction REAL,");
            sqlCmd.Append("ValidFractionFromAutomaticProcess REAL,");
            sqlCmd.Append("CapturedImage TEXT,");
            sqlCmd.Append("ProcessedImage TEXT,");
            sqlCmd.Append("AutoProcessedImage TEXT,");
            sqlCmd.Append("CreatedTime DATETIME DEFAULT CURRENT_TIMESTAMP,");
            sqlCmd.Append("UTCCreatedTime DateTime DEFAULT NULL");
            sqlCmd.Append(");\n");

            //ColonyClassRun
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS ColonyClassRun(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            // Links each class result to its run; the archive deletes remove these rows by this
            // column before deleting the run itself.
            sqlCmd.Append("ColonyCountRun INTEGER DEFAULT NULL,");
            sqlCmd.Append("ColonyClassSettings INTEGER DEFAULT NULL,");
            sqlCmd.Append("CountedVolume REAL DEFAULT 0.0,");
            sqlCmd.Append("CountedVolumeFromAutomaticProcess REAL DEFAULT 0.0,");
            sqlCmd.Append("Count REAL DEFAULT 0.0,");
            sqlCmd.Append("CountFromAutomaticProcess REAL DEFAULT null,");
            sqlCmd.Append("ResultsGroup INTEGER default null,");
            sqlCmd.Append("CFUmlFromAutomaticProcess REAL default null,");
            sqlCmd.Append("CFUml REAL default null");
            sqlCmd.Append(");\n");

            //Languages
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS Language(");
            sqlCmd.Append("Id INTEGER PRIMARY KEY ,");
            sqlCmd.Append("Name TEXT, ");
            sqlCmd.Append("Code TEXT ");
            sqlCmd.Append(");\n");

            //Versions
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS Versions (");
            // updateVersion orders BD rows by Id descending, so Ids must grow with each insert. An
            // INTEGER PRIMARY KEY filled without explicit Ids does that.
            sqlCmd.Append("Id INTEGER PRIMARY KEY , ");
            sqlCmd.Append("Type TEXT NOT NULL, ");
            sqlCmd.Append("VersionNumber TEXT, ");
            sqlCmd.Append("UpdatedTime  DATETIME DEFAULT current_timestamp, ");
            sqlCmd.Append("UTCUpdatedTime  DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");

            //Bad password.
            sqlCmd.Append("CREATE TABLE \"FailedLogins\"(UserName Text DEFAULT NULL,CreatedTime DATETIME DEFAULT current_timestamp,UTCCreatedTime DATETIME DEFAULT NULL);");
            sqlCmd.Append("\n");

            //Time and Date formats.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS DateAndTimeFormat (");
            sqlCmd.Append("DateSorting TEXT NOT NULL, ");
            sqlCmd.Append("DateSeparator TEXT NOT NULL, ");
            sqlCmd.Append("TimeSeparator TEXT NOT NULL, ");
            sqlCmd.Append("TimeFormat TEXT NOT NULL, ");
            sqlCmd.Append("UpdatedTime  DATETIME DEFAULT current_timestamp, ");
            sqlCmd.Append("UTCUpdatedTime  DATETIME DEFAULT NULL");
            sqlCmd.Append(");\n");

            //Worksheets
            // Primary key is Id, Plate_Id and UTCCreatedTime.
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS WorkSheets (Id Integer NOT NULL,Plate_Id Text NOT NULL,Method_Name Text NOT NULL, Inoculation_Mode Text DEFAULT null, Inoculated_Volume Real DEFAULT null, Dilution_Factor Real DEFAULT null, Result_Group Text DEFAULT null, Name Text NOT NULL, CreatedBy Integer NOT NULL, CreatedTime DateTime NOT NULL, UTCCreatedTime DateTime NOT NULL, PreviousVersion Integer, DiscardedTime DateTime, UTCDiscardedTime DateTime, DiscardedBy Integer, PRIMARY KEY ([Id], [Plate_Id], [UTCCreatedTime]));\n");

            //Purges
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS Purges(LimitDate DateTime not null,DataFolder TEXT not null,DataFilename TEXT not null,CreatedBy Integer not null,UTCCreatedTime DateTime not null);\n");

            //ExportedCountRun
            sqlCmd.Append("CREATE TABLE IF NOT EXISTS ExportedCountRun(CountRunId Integer primary key references ColonyCountRun ON Delete Cascade,Exported Integer Default Null);");

            //Create data.
            string CurrentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string CurrentUTCTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // The placeholders in the scriptSettingsInserts resource are replaced by plain text
            // substitution. Each value is wrapped in single quotes here, so the script must hold
            // the bare {Name} tokens without quotes of its own.
            string sqlInserts = Properties.Resources.scriptSettingsInserts.Replace("{CurrentDateTime}", "'" + CurrentDateTime + "'");
            sqlInserts = sqlInserts.Replace("{CurrentUTCTime}", "'" + CurrentUTCTime + "'");
            // The Operator, Programmer and Administrator passwords are stored as the Base64 text
            // of a SHA-1 hash over their UTF-8 bytes; one SHA1CryptoServiceProvider instance is
            // reused for all three hashes.
            System.Security.Cryptography.SHA1CryptoServiceProvider sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] dataOut = System.Text.Encoding.UTF8.GetBytes(Properties.Resources.PwdOperator);

            // pwdCRC32 holds the Base64 form of the 20-byte SHA-1 digest, which is 28 characters
            // long.
            string pwdCRC32 = Convert.ToBase64String(sha.ComputeHash(dataOut));

            sqlInserts = sqlInserts.Replace("{UsrOperator}", "'" + Properties.Resources.UsrOperator + "'");
            sqlInserts = sqlInserts.Replace("{PwdOperator}", "'" + pwdCRC32 + "'");
            dataOut = System.Text.Encoding.UTF8.GetBytes(Properties.Resources.PwdProgrammer);
            pwdCRC32 = Convert.ToBase64String(sha.ComputeHash(dataOut));
            sqlInserts = sqlInserts.Replace("{UsrProgrammer}", "'" + Properties.Resources.UsrProgrammer + "'");
            sqlInserts = sqlInserts.Replace("{PwdProgrammer}", "'" + pwdCRC32 + "'");
            dataOut = System.Text.Encoding.UTF8.GetBytes(Properties.Resources.PwdAdministrator);
            pwdCRC32 = Convert.ToBase64String(sha.ComputeHash(dataOut));
            sqlInserts = sqlInserts.Replace("{UsrAdministrator}", "'" + Properties.Resources.UsrAdministrator + "'");
            sqlInserts = sqlInserts.Replace("{PwdAdministrator}", "'" + pwdCRC32 + "'");
            // The SAT password is taken from the resource as it stands and is not hashed.
            pwdCRC32 = Properties.Resources.PwdSAT;
            sqlInserts = sqlInserts.Replace("{UsrSAT}", "'" + Properties.Resources.UsrSAT + "'");
            sqlInserts = sqlInserts.Replace("{PwdSAT}", "'" + pwdCRC32 + "'");
            // The insert script follows the CREATE statements in the same command, so the inserts
            // run after those tables exist.
            sqlCmd.Append(sqlInserts);

            this.dataConnect();
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlCmd.ToString(), this.conn);
            sqlCommand.ExecuteNonQuery();
            // _isEmpty is cleared before disconnecting.
            this._isEmpty = false;
            this.dataDisconnect();

            //create new Access List SQLite.
            createDataTableAccessList();

            // Update count tables
            NTables = 22;
        }

        /// <summary>
        /// Rebuilds through createDataTables. Every table that method drops loses its rows,
        /// Versions included, and AccessList is rebuilt with only its base rows.
        /// </summary>
        public override void clear()
        {
            this.createDataTables();
        }

        /// <summary>
        /// Writes a copy of colony under the next free ColonyClassSettings Id, linked to method.Id,
        /// and changes colony in place, so after the call colony.id is the new Id. Returns true on
        /// success; failures are rethrown as a new Exception carrying the message and stack trace
        /// text.
        /// </summary>
        public bool DuplicateColony(Colony colony, Method method)
        {

            // Definition transaction.
            StringBuilder sqlTransaction = new StringBuilder("Begin Transaction;\n");

            try
            {
                // Clone colony.
                int idColony = this.getNextId("ColonyClassSettings");
                // A negative id marks a colony that was never stored, so it gets no
                // PreviousVersion. Example: colony 12 gets PreviousVersion 12 and takes the new
                // Id, such as 40, while a colony with id -1 gets PreviousVersion null.
                if (colony.id < 0)
                {
                    colony.PreviousVersion = null;
                }
                else
                {
                    colony.PreviousVersion = colony.id;
                }

                colony.id = idColony;

                // Build sqlCommand for test
                sqlTransaction.Append(this.getSqlColony(colony, method.Id));

                //Complete Transaction.
                sqlTransaction.Append("\nCommit;\n");
                // getSqlColony, above, has already run its CountMode and ShapeStyle lookups
                // through getString before this connect.
                this.dataConnect();

                //Execute the whole transaction. 
                using (SQLiteCommand command = new SQLiteCommand(sqlTransaction.ToString(), this.conn))
                {
                    command.ExecuteNonQuery();
                }
                this.dataDisconnect();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// Saves method and all its colonies in one transaction. The CountSettings row and each
        /// ColonyClassSettings row are written with INSERT OR REPLACE by Id, so an existing Id is
        /// overwritten. Text fields go through the parameters that getWriteMethodQuery collects.
        /// </summary>
        public bool WriteMethod(Method method)
        {
            // Definition transaction.
            StringBuilder sqlTransaction = new StringBuilder("Begin Transaction;\n");

            try
            {
                // Build sqlCommand.
                var parameters = new Dictionary<string, string>();
                // parameters is filled while the SQL is built, and each key is added to the
                // command below before it runs.
                sqlTransaction.Append(this.getWriteMethodQuery(method, ref parameters));

                //Complete Transaction.
                sqlTransaction.Append("\nCommit;\n");
                this.dataConnect();
                //Execute the whole transaction. 
                var command = new SQLiteCommand(sqlTransaction.ToString(), this.conn);
                foreach (var p in parameters)
                {
                    // Each collected string is bound under its @ name.
                    command.Parameters.Add(new SQLiteParameter(p.Key, p.Value));
                }
                command.ExecuteNonQuery();
                this.dataDisconnect();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Marks one ColonyClassSettings row as discarded by UserId with the current local and UTC
        /// times; the row stays in the table. OR IGNORE makes a constraint conflict skip the update
        /// instead of raising an error, and an id with no row changes nothing.
        /// </summary>
        public void DiscardColonyById(int id, int UserId)
        {
            string SQLCommand = "Update OR Ignore ColonyClassSettings SET DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',UTCDiscardedTime='" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' Where Id=" + id.ToString() + ";\n";
            this.dataConnect();
            using (SQLiteCommand command = new SQLiteCommand(SQLCommand, this.conn))
            {
                command.ExecuteNonQuery();
            }
            this.dataDisconnect();
        }

        /// <summary>
        /// Returns SQL without running it; the SQL discards the method with the given Id and its
        /// still active colony settings. Colonies discarded earlier keep their original times
        /// because of the discardedTime is null filter. discardedMethodId is placed into the SQL as
        /// written, so it must be a numeric Id.
        /// </summary>
        public string getDiscardedMethodQuery(string discardedMethodId, int UserId)
        {
            string DiscardedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string DiscardedUTCTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string SQLCommand = "Update OR Ignore CountSettings SET DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + DiscardedTime + "',UTCDiscardedTime='" + DiscardedUTCTime + "' Where Id=" + discardedMethodId + ";\n";
            SQLCommand += "Update OR Ignore ColonyClassSettings SET DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + DiscardedTime + "',UTCDiscardedTime='" + DiscardedUTCTime + "' Where CountSettings=" + discardedMethodId + " and discardedTime is null;\n";

            return SQLCommand;
        }

        /// <summary>
        /// Returns SQL without running it; the SQL discards one ImagingDevice by Id with the
        /// current times. discardedDeviceId is placed into the text as written.
        /// </summary>
        public string getDiscardedDeviceQuery(string discardedDeviceId, int UserId)
        {
            string DiscardedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string DiscardedUTCTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string SQLCommand = "Update OR Ignore ImagingDevice SET DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + DiscardedTime + "',UTCDiscardedTime='" + DiscardedUTCTime + "' Where Id=" + discardedDeviceId + ";\n";

            return SQLCommand;
        }

        /// <summary>
        /// Changes a password by versioning, inside one transaction. It inserts a copy of the
        /// active user row for userName with the new password, a fresh PwdDateCreation,
        /// TimesToBlock set to 3 and PreviousVersion pointing at the old row. It then discards the
        /// old row under CreatedById.
        /// </summary>
        public bool UpdateUserPassword(string encryptedPassword, string userName, int CreatedById)
        {
            // Definición transacción.
            StringBuilder sqlTransaction = new StringBuilder("Begin Transaction;\n");
            // Looks up the Id of the active row for that name before the transaction starts;
            // quotes in the name are doubled to keep the literal intact.
            string UserId = getString("Select Id from User where name='" + userName?.Replace("'", "''") + "' and DiscardedBy is null;");
            // The new row's Id is fixed here and written explicitly into the insert.
            int nextId = this.getNextId("User");
            sqlTransaction.Append("Insert INTO User(Id,name,password,Role,CreatedTime,CreatedBy,PreviousVersion,PwdDateCreation,TimesToBlock,UTCCreatedTime,UTCPwdDateCreation) ");
            // The SELECT copies name and Role from the old row. The password is bound as
            // @EncryptedPassword and stored exactly as passed, with a null stored as an empty
            // string.
            sqlTransaction.Append(" Select " + nextId.ToString() + " as mId,name,@EncryptedPassword,Role, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' as mCreatedTime, '" + CreatedById.ToString() + "' as mCreatedBy, Id, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "', " + 3 + ", '" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' as mUTCCreatedTime,'" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' from User where id=" + UserId + ";");
            sqlTransaction.Append("\n");
            // Only the old Id is discarded; the new row keeps DiscardedBy NULL and becomes the
            // active row for that name.
            sqlTransaction.Append("Update User set DiscardedBy=" + CreatedById.ToString() + ", DiscardedTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',UTCDiscardedTime='" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' where Id=" + UserId + ";");
            sqlTransaction.Append("\n");
            
            sqlTransaction.Append("\nCommit;");

            this.dataConnect();
            using (SQLiteCommand sqlCommand = new SQLiteCommand(sqlTransaction.ToString(), this.conn))
            {
                sqlCommand.Parameters.AddWithValue("@EncryptedPassword", encryptedPassword ?? string.Empty);
                sqlCommand.ExecuteNonQuery();
            }
            this.dataDisconnect();
            return true;
        }
        /// <summary>
        /// Uses the same versioning as UpdateUserPassword, but the copy keeps password,
        /// PwdDateCreation and TimesToBlock and takes the Id of the Role whose Name equals
        /// roleName. If no Role has that name, the scalar subquery yields NULL and the new row's
        /// Role is NULL.
        /// </summary>
        public bool UpdateUserRole(string userName, string roleName, int userId)
        {
            // Definición transacción.
            StringBuilder sqlTransaction = new StringBuilder("Begin Transaction;\n");
            string Id = getString("Select Id from User where name='" + userName?.Replace("'", "''") + "' and DiscardedBy is null;");
            int nextId = this.getNextId("User");
            sqlTransaction.Append("Insert INTO User(Id,name,password,Role,CreatedTime,CreatedBy,PreviousVersion,PwdDateCreation,TimesToBlock,UTCCreatedTime,UTCPwdDateCreation) ");
            sqlTransaction.Append(" Select " + nextId.ToString() + " as mId,name,password,(Select id from Role where Name=@RoleName) as mRole, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' as mCreatedTime, '" + userId.ToString() + "' as mCreatedBy, Id, PwdDateCreation, TimesToBlock, '" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' as mUTCCreatedTime,UTCPwdDateCreation from User where id=" + Id + ";");
            sqlTransaction.Append("\n");
            sqlTransaction.Append("Update User set DiscardedBy=" + userId.ToString() + ", DiscardedTime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',UTCDiscardedTime='" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' where Id=" + Id + ";");
            sqlTransaction.Append("\n");

            sqlTransaction.Append("\nCommit;");

            this.dataConnect();
            using (SQLiteCommand sqlCommand = new SQLiteCommand(sqlTransaction.ToString(), this.conn))
            {
                // A null roleName is bound as an empty string.
                sqlCommand.Parameters.AddWithValue("@RoleName", roleName ?? string.Empty);
                sqlCommand.ExecuteNonQuery();
            }
            this.dataDisconnect();
            return true;
        }

        /// <summary>
        /// Builds the INSERT OR REPLACE for CountSettings from method, followed by one statement
        /// per colony, and keeps text values in parameters instead of the SQL. The field and value
        /// lists grow in step, so every sqlFields entry needs its value appended in the same order.
        /// </summary>
        string getWriteMethodQuery(Method method, ref Dictionary<string, string> parameters)
        {
            StringBuilder sqlCommand = new StringBuilder("INSERT or REPLACE INTO CountSettings ");
            StringBuilder sqlFields = new StringBuilder(" (");
            StringBuilder sqlValues = new StringBuilder(" VALUES(");
            StringBuilder sqlColonyClassSettings = new StringBuilder();

            try
            {
                sqlFields.Append("Id,");
                sqlValues.Append(method.Id.ToString() + ",");

                // Dictionary.Add throws on a key that is already present, so parameters must not
                // already hold these names.
                parameters.Add("@CountSettingsName", method.name);
                sqlFields.Append("Name,");
                sqlValues.Append("@CountSettingsName,");

                sqlFields.Append("Description,");
                // Both branches bind the same placeholder; a null, empty or whitespace description
                // is stored as an empty string.
                if (String.IsNullOrWhiteSpace(method.description))
                {
                    parameters.Add("@CountSettingsDescription", String.Empty);
                    sqlValues.Append("@CountSettingsDescription,");
                }
                else
                {
                    parameters.Add("@CountSettingsDescription", method.description);
                    sqlValues.Append("@CountSettingsDescription,");
                }
                    
                sqlFields.Append("ExposureTime,");
                // Floating values use InvariantCulture so the decimal mark is always '.'. Under a
                // culture with a decimal comma, 85.5 would print as 85,5 and add an extra value to
                // the VALUES list.
                sqlValues.Append(method.exposureTime.ToString(CultureInfo.InvariantCulture) + ",");

                sqlFields.Append("LightingMode,");
                // lightingMode, imageResolution, resultsGroup and spiralMode must be non-null
                // because their id is read directly. A null one throws, and the catch below
                // rewraps the error.
                sqlValues.Append(method.lightingMode.id.ToString() + ",");

                sqlFields.Append("ImageResolution,");
                sqlValues.Append(method.imageResolution.id.ToString() + ",");

                sqlFields.Append("PlateDiameter,");
                sqlValues.Append(method.plateDiameter.ToString(CultureInfo.InvariantCulture) + ",");

                sqlFields.Append("ImageDiameter,");
                sqlValues.Append(method.imageDiameter.ToString(CultureInfo.InvariantCulture) + ",");

                sqlFields.Append("OffsetX,");
                sqlValues.Append(method.offsetX.ToString(CultureInfo.InvariantCulture) + ",");

                sqlFields.Append("OffsetY,");
                sqlValues.Append(method.offsetY.ToString(CultureInfo.InvariantCulture) + ",");

                sqlFields.Append("Smoothing,");
                sqlValues.Append(method.smoothing.ToString() + ",");

                sqlFields.Append("FlatGradient,");
                sqlValues.Append(method.FlatGradient.ToString() + ",");

                sqlFields.Append("CrestConnection,");
                sqlValues.Append(method.CrestConnection.ToString() + ",");

                sqlFields.Append("FlatDiff,");
                sqlValues.Append(method.FlatDiff.ToString() + ",");

                sqlFields.Append("CtrGradient,");
                sqlValues.Append(method.CtrGradient.ToString() + ",");

                sqlFields.Append("CtrAccutance,");
                sqlValues.Append(method.CtrAccutance.ToString() + ",");

                sqlFields.Append("ThrToBack,");
                sqlValues.Append(method.ThrToBack.ToString() + ",");

                sqlFields.Append("ColorThreshold,");
                sqlValues.Append(method.ColorThreshold.ToString() + ",");

                sqlFields.Append("ChromaWeight,");
                sqlValues.Append(method.ChromaWeight.ToString() + ",");

                sqlFields.Append("Latitude,");
                sqlValues.Append(method.Latitude.ToString() + ",");

                sqlFields.Append("RidgeAngle,");
                sqlValues.Append(method.RidgeAngle.ToString() + ",");

                sqlFields.Append("mergeLatitude,");
                sqlValues.Append(method.MergeLatitude.ToString() + ",");

                sqlFields.Append("minRelSizeBar,");
                sqlValues.Append(method.MinRelSizeBar.ToString() + ",");

                sqlFields.Append("backless,");
                sqlValues.Append(method.Backless.ToString() + ",");

                sqlFields.Append("ShapeMode,");
                sqlValues.Append(method.ShapeMode.ToString() + ",");

                sqlFields.Append("ShapeMinDistance,");
                sqlValues.Append(method.ShapeMinDistance.ToString() + ",");

                sqlFields.Append("ShapeMaxOverlap,");
                sqlValues.Append(method.ShapeMaxOverlap.ToString() + ",");
                    
                
                // FillHoles is stored as 1 or 0 to match its Integer column.
                if (method.FillHoles)
                {
                    sqlFields.Append("FillHoles,");
                    sqlValues.Append("1,");
                }
                else
                {
                    sqlFields.Append("FillHoles,");
                    sqlValues.Append("0,");
                }
                    

                sqlFields.Append("ResultsGroup,");
                sqlValues.Append(method.resultsGroup.id.ToString() + ",");

                sqlFields.Append("SpiralMode,");
                sqlValues.Append(method.spiralMode.id.ToString() + ",");

                sqlFields.Append("InoculatedVolume,");
                // A nullable value without a value becomes the SQL keyword NULL. For example, a
                // missing dilutionFactor gives NULL, while 10 gives 10.
                sqlValues.Append((method.inoculatedVolume.HasValue ? method.inoculatedVolume.Value.ToString(CultureInfo.InvariantCulture) : "NULL") + ",");

                sqlFields.Append("DilutionFactor,");
                sqlValues.Append((method.dilutionFactor.HasValue ? method.dilutionFactor.Value.ToString(CultureInfo.InvariantCulture) : "NULL") + ",");

                sqlFields.Append("LineWidth,");
                sqlValues.Append(method.lineWidth.ToString(CultureInfo.InvariantCulture) + ",");

                sqlFields.Append("PlateLimitsColor,");
                sqlValues.Append(method.plateLimitsColor.ToString() + ",");

                sqlFields.Append("ImageLimitsColor,");
                sqlValues.Append(method.imageLimitsColor.ToString() + ",");

                sqlFields.Append("CountedLimitsColor,");
                sqlValues.Append(method.countedLimitsColor.ToString() + ",");

                sqlFields.Append("SpiralGridColor,");
                sqlValues.Append(method.SpiralGridColor.ToString() + ",");

                sqlFields.Append("InputValues,");
                sqlValues.Append(method.inputValues.ToString() + ",");

                sqlFields.Append("ManualCorrection,");
                sqlValues.Append(method.manualCorrection.ToString() + ",");

                sqlFields.Append("AutoInc,");
                sqlValues.Append(method.autoInc.ToString() + ",");

                sqlFields.Append("CreatedTime,");
                // Every save stamps the current local and UTC times as CreatedTime and
                // UTCCreatedTime.
                sqlValues.Append("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',");
                sqlFields.Append("UTCCreatedTime,");
                sqlValues.Append("'" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',");

                sqlFields.Append("CreatedBy,");
                // CreatedBy is written as a quoted string; the INTEGER column's affinity stores
                // numeric text such as '5' as the integer 5.
                sqlValues.Append("'" + method.CreatedBy.ToString() + "',");

                sqlFields.Append("PreviousVersion,");
                // A nullable value with no value prints as an empty string, so this whitespace
                // test picks SQL null. A null PreviousVersion gives null, and 7 gives 7.
                if (String.IsNullOrWhiteSpace(method.PreviousVersion.ToString()))
                {
                    sqlValues.Append("null,");
                }
                else
                {
                    sqlValues.Append(method.PreviousVersion.ToString() + ",");
                }

                sqlFields.Append("ReasonForChange");
                // ReasonForChange is the last field, so neither its name nor its placeholder is
                // followed by a comma.
                if (String.IsNullOrWhiteSpace(method.ReasonForChange))
                {
                    parameters.Add("@ReasonForChange", "null");
                    sqlValues.Append("@ReasonForChange");
                }
                else
                {
                    parameters.Add("@ReasonForChange", method.ReasonForChange);
                    sqlValues.Append("@ReasonForChange");
                }

                sqlFields.Append(")");
                sqlValues.Append(")");

                // Every colony is written with method.Id as its CountSettings, after the method
                // row in the same script.
                foreach (Colony colony in method.colonyClassSettings.Colonies)
                {
                    sqlColonyClassSettings.Append(getSqlColony(colony, method.Id));
                }

                // sqlFields and sqlValues are appended as StringBuilders; concatenating with ';\n'
                // calls their ToString.
                sqlCommand.Append(sqlFields);
                sqlCommand.Append(sqlValues + ";\n");
                sqlCommand.Append(sqlColonyClassSettings + "\n");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }

            return sqlCommand.ToString();
        }


        /// <summary>
        /// Returns the Mode column of the CountMode row whose Id equals the argument; int.Parse
        /// throws if that value is not an integer.
        /// </summary>
        private int GetCountModeId(int countModeMode)
        {
            return int.Parse(getString("Select Mode From CountMode Where Id=" + countModeMode.ToString() + ";"));
        }

        /// <summary>
        /// Builds one INSERT OR REPLACE for ColonyClassSettings from colony c under method
        /// methodId, running two lookups for the CountMode Mode and the ShapeStyle Id. Single
        /// quotes in name and comment become backticks, so a name a'b is stored as a`b, and name
        /// must not be null.
        /// </summary>
        private string getSqlColony(Colony c, int methodId)
        {
            StringBuilder sqlbuilder = new StringBuilder("INSERT or REPLACE INTO ColonyClassSettings ");
            StringBuilder sqlFields = new StringBuilder(" (");
            StringBuilder sqlValues = new StringBuilder(" VALUES(");

            sqlFields.Append("Id,");
            sqlValues.Append(c.id.ToString() + ",");

            sqlFields.Append("Name,");
            sqlValues.Append("'" + c.name.Replace("'", "`") + "',");

            // Comment is left out when null, so the column takes its default NULL.
            if (c.comment != null)
            {
                sqlFields.Append("Comment,");
                sqlValues.Append("'" + c.comment.Replace("'", "`") + "',");
            }
            sqlFields.Append("CountMode,");
            sqlValues.Append(GetCountModeId(c.CountMode).ToString() + ",");

            sqlFields.Append("CountSettings,");
            sqlValues.Append(methodId.ToString() + ",");

            sqlFields.Append("MarkColor,");
            sqlValues.Append(c.MarkColor.ToString() + ",");

            sqlFields.Append("BlobColors,");
            // BlobColors doubles its quotes instead and so keeps them in the stored text; a null
            // value gives the empty literal ''.
            sqlValues.Append("'" + c.BlobColors?.Replace("'", "''") + "',");

            sqlFields.Append("ShapeStyle,");
            // The ShapeStyle Id comes from a lookup by shapeStyleName, and its result is placed
            // into the VALUES list as text.
            sqlValues.Append(this.getString("Select id from ShapeStyle where Name='" + c.shapeStyleName?.Replace("'", "''") + "';") + ",");

            sqlFields.Append("MinDiameter,");
            sqlValues.Append(c.minDiameter.ToString(CultureInfo.InvariantCulture) + ",");

            sqlFields.Append("MaxDiameter,");
            sqlValues.Append(c.maxDiameter.ToString(CultureInfo.InvariantCulture) + ",");

            sqlFields.Append("CreatedTime,");
            sqlValues.Append("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',");

            sqlFields.Append("UTCCreatedTime,");
            sqlValues.Append("'" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',");

            sqlFields.Append("CreatedBy,");
            sqlValues.Append(c.CreatedBy.ToString() + ",");

            sqlFields.Append("PreviousVersion,");
            // Each nullable column uses the same empty-ToString test to choose SQL null.
            // CFUWarning and CFUAlarm print their Value with InvariantCulture so the decimal mark
            // is '.'.
            if (String.IsNullOrWhiteSpace(c.PreviousVersion.ToString()))
            {
                sqlValues.Append("null,");
            }
            else
            {
                sqlValues.Append(c.PreviousVersion.ToString() + ",");
            }

            sqlFields.Append("LowerLimit,");
            if (String.IsNullOrWhiteSpace(c.LowerLimit.ToString()))
            {
                sqlValues.Append("null,");
            }
            else
            {
                sqlValues.Append(c.LowerLimit.ToString() + ",");
            }

            sqlFields.Append("UpperLimit,");
            if (String.IsNullOrWhiteSpace(c.UpperLimit.ToString()))
            {
                sqlValues.Append("null,");
            }
            else
            {
                sqlValues.Append(c.UpperLimit.ToString() + ",");
            }

            sqlFields.Append("CFUWarning,");
            if (String.IsNullOrWhiteSpace(c.CFUWarning.ToString()))
            {
                sqlValues.Append("null,");
            }
            else
            {
                sqlValues.Append(c.CFUWarning.Value.ToString(CultureInfo.InvariantCulture) + ",");
            }

            // CFUAlarm is the last column, so no comma follows its name or its value.
            sqlFields.Append("CFUAlarm");
            if (String.IsNullOrWhiteSpace(c.CFUAlarm.ToString()))
            {
                sqlValues.Append("null");
            }
            else
            {
                sqlValues.Append(c.CFUAlarm.Value.ToString(CultureInfo.InvariantCulture));
            }

            sqlFields.Append(")");
            sqlValues.Append(")");

            sqlbuilder.Append(sqlFields);
            sqlbuilder.Append(sqlValues);
            sqlbuilder.Append(";\n");
            return sqlbuilder.ToString();
        }
    }
}
