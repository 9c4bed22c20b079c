/*
 * Builds and reads a Jet database that records which files matched a set of search terms.
 * CreateDatabase creates the file and its tables, saving the terms, the AND/OR mode and the
 * comments. Each later QueryAddFile call loads one file's field values through the shared Engine
 * and tests them against the terms. On a match it writes a Filenames row, plus rows in
 * IafDatesAndTimes and IafFields keyed by the same record number. ReadSearchTerms reopens an
 * existing file and returns its stored terms, column names, file count and properties.
 * CreateDatabase must run first on an instance, because it fills the lists that QueryAddFile uses.
 */
using System.IO;
using System;
using System.Windows.Forms;
using Obnozo.IntelligentAudioFile;
using SyneRio.Library.File;
using System.Collections;
using JetOleDb;
using SyneRio.Library.DatabaseTables;
using SyneRio.Library.DataBaseTables;
using System.Threading;
using System.Globalization;
using SyneRio.Library.General;
using SyneRio.Library.Search;

namespace SyneRio.Library.Reporting
{
   

    /// <summary>
    /// Holds one database file's path and the search settings copied in by CreateDatabase. Every
    /// OLE DB call opens its own connection through OpenDatabase.
    /// </summary>
    public class ReportDatabase 
    {
        /// <summary>
        /// Field reader bound to _iaf in the constructor. QueryAddFile imports each file into it,
        /// and FileListItem reads the file's values from it.
        /// </summary>
        private Obnozo.IntelligentAudioFile.Engine.Fields _fields;
        private string _filename;
        /// <summary>
        /// FileItemSearchTerm objects copied in by CreateDatabase. QueryAddFile tests each file
        /// against them in this order.
        /// </summary>
        private ArrayList _search_terms = new ArrayList();
        /// <summary>
        /// Columns written to IafFields, one varchar column named by each keyword's FieldName.
        /// </summary>
        private FileItemKeywords _table_columns = new FileItemKeywords();
        /// <summary>
        /// These names are only recorded in DateTimeTableNames. IafDatesAndTimes has fixed columns
        /// either way.
        /// </summary>
        private FileItemKeywords _date_columns = new FileItemKeywords();
        /// <summary>
        /// When true, a file must match every term; when false, matching any one term is enough.
        /// </summary>
        private bool _and_results;
        private string _comments;

        Engine _iaf = new Engine();
        /// <summary>
        /// Union of the field columns and every search term's keywords. The values loaded for each
        /// file therefore cover both what is stored and what is tested.
        /// </summary>
        private FileItemKeywords _filelistKeywords = new FileItemKeywords();
        /// <summary>
        /// Guards _next_record_index so that concurrent AddFileListItem calls never get the same
        /// record number.
        /// </summary>
        private Semaphore _update_lock = new Semaphore(1, 1);
        /// <summary>
        /// Next RECORD_NUMBER to hand out. It starts at 0 for each instance and grows by one for
        /// each file added.
        /// </summary>
        private int _next_record_index = 0;
        /// <summary>
        /// Serializes QueryAddFile, because every call shares the single _iaf engine and the
        /// _fields reader.
        /// </summary>
        private Semaphore _iaf_lock = new Semaphore(1, 1);

        public ReportDatabase(string filename)
        {
            _fields = new Obnozo.IntelligentAudioFile.Engine.Fields(_iaf);
             _filename = filename;
        }

        /// <summary>
        /// Opens a new Jet 4.0 connection to _filename and returns it open; the caller owns it and
        /// must close it. Open throws if the file cannot be opened.
        /// </summary>
        protected OleDbConnection  OpenDatabase()
        {

            OleDbConnection obj_Connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _filename + ";");
            obj_Connection.Open();
            return obj_Connection;
        }

        /// <summary>
        /// Opens an existing database and extracts the search terms used to
        /// construct the database.
        /// </summary>
        public DatabaseInfo ReadSearchTerms()
        {
            // The partly filled db_info is returned whatever fails. Each table below is read in
            // its own try, so a missing table only leaves its own part empty.
            DatabaseInfo db_info = new DatabaseInfo();
            try
            {
                OleDbConnection obj_Connection = OpenDatabase();

               //Select all search term data 
                string sql = "SELECT * FROM SearchTerms";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                OleDbDataReader reader = obj_Command.ExecuteReader();
                //-------------------------------------------------------
                while (reader.Read())
                {
                    db_info.AddSearchTerm(ExtractSearchTerm(reader));
                }
                // The reader is closed before the next command on the same connection.
                reader.Close();
                reader = null;

                //Get the names for the field columns.
                try
                {
                    //Select all field names 
                    sql = "SELECT * FROM FieldTableNames";
                    obj_Command = new OleDbCommand(sql, obj_Connection);
                    reader = obj_Command.ExecuteReader();
                    //-------------------------------------------------------
                    while (reader.Read())
                    {
                        // A DBNull name makes ExtractKeyword throw, which ends this table's loop
                        // through the catch below; keywords read before that stay in the list.
                        db_info.FieldNames.AddKeyword(ExtractKeyword( reader ));
                    }
                    reader.Close();
                    reader = null;
                }
                catch
                {
                    //Ignore errors.
                }

                //Get the names for the date-time columns.
                try
                {
                    //Select all date-time names
                    sql = "SELECT * FROM DateTimeTableNames";
                    obj_Command = new OleDbCommand(sql, obj_Connection);
                    reader = obj_Command.ExecuteReader();
                    //-------------------------------------------------------
                    while (reader.Read())
                    {
                        db_info.DateTimeNames.AddKeyword(ExtractKeyword(reader));
                    }
                    reader.Close();
                    reader = null;
                }
                catch
                {
                    //Ignore errors.
                }

                //Count the number of files
                try
                {
                    //Select all record numbers here
                    sql = "SELECT RECORD_NUMBER FROM Filenames";
                    // Counts files by reading every RECORD_NUMBER row. If the query fails,
                    // NumFiles is not set.
                    obj_Command = new OleDbCommand(sql, obj_Connection);
                    reader = obj_Command.ExecuteReader();
                    //-------------------------------------------------------
                    int num_files = 0;
                    while (reader.Read())
                    {
                        num_files++;
                    }
                    reader.Close();
                    db_info.NumFiles = num_files;

                }
                catch (Exception ex)
                {
                    // Unlike the other sections, a failure here is shown to the user.
                    MessageBox.Show( ex.Message );
                }

                // Extract the properties of all the fields
                try
                {
                    // Reads back the comments and the AND/OR flag saved by
                    // CreateDatabaseInfoTable.
                    DatabaseProperties db_props = ExtractTableProperties(obj_Connection);
                    db_info.Properties = db_props;
                }
                catch
                {
                }

                obj_Connection.Close();
             
            }
            catch (Exception e)
            {
            }
            return db_info;
        }

       

        /// <summary>
        /// Create the database from the requested information.
        /// </summary>
        /// <returns></returns>
        public bool CreateDatabase(ArrayList search_terms, FileItemKeywords field_columns, FileItemKeywords date_columns, bool and_results, string comments)
        {
            // The inputs are appended to the instance's lists rather than replacing them, so they
            // add to anything an earlier call put there.
            _comments = comments;
            _and_results = and_results;

            bool success = false;

            foreach (FileItemSearchTerm search_term in search_terms)
            {
                _search_terms.Add(search_term);
            }
            // AddRange copies the items into this instance's own lists, so later additions to the
            // caller's lists don't reach it.
            _table_columns.Keywords.AddRange( field_columns.Keywords);
            _date_columns.Keywords.AddRange( date_columns.Keywords);

            // Setup the list of columns to query from IAF files
            _filelistKeywords.Keywords.AddRange(field_columns.Keywords);
            // Adds each term's keywords so that QueryAddFile loads the values Matches needs, even
            // for fields that are not stored as columns.
            foreach (FileItemSearchTerm search_term in _search_terms)
            {
                foreach (KeywordFieldNameAssociation key_item in search_term.Keywords.Keywords)
                {
                    _filelistKeywords.AddKeyword(key_item);
                }

            }
            
            try
            {
                ADOX.Catalog cat = new ADOX.Catalog();
                // Engine Type=5 makes ADOX create the file in Jet 4.0 format. Create throws if the
                // file already exists, which leaves success false.
                cat.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _filename + ";Jet OLEDB:Engine Type=5");
                Console.WriteLine("Database Created Successfully");
                // Releases the ADOX COM object at once instead of leaving it to garbage
                // collection.
                if (System.Runtime.InteropServices.Marshal.IsComObject(cat)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cat);
                // The tables are built over a new OLE DB connection, and success is true only if
                // every table step succeeds.
                success = CreateRelationalTables();
            }
            catch (Exception e)
            {
                MessageBox.Show(_filename + Environment.NewLine + e.Message);
            }
            return success;
        }

        /// <summary>
        /// Try to add a file item to the database. If it is accepted
        /// by the database, it is added and the function returns true.
        /// Otherwise false is returned. File must exist.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>True if the item is added to the database;false otherwise</returns>
        public bool QueryAddFile(string filename)
        {
            bool success = false;
            // The lock is held for the whole method. The empty catch below means the Release is
            // still reached when a step throws.
            _iaf_lock.WaitOne();
            try
            {
                // The virtual file sits in Engine.TempPath and is named after the source without
                // its extension; for example, a.wav gives a.iaf.
                string iaf_filename = Engine.TempPath + Path.GetFileNameWithoutExtension(filename) + ".iaf";
                if (_iaf.CreateVirtualIaf( iaf_filename ))
                {
                    // Fills _fields from the source file. If this fails the file is skipped, but
                    // the virtual file is still closed below.
                    if (_fields.ImportFieldFile(filename))
                    {
                        FileListItem list_item = new FileListItem();
                        list_item.FullPath = iaf_filename;//Don't bother working on the file.
                        // The item shares the instance's keyword list rather than a copy, and the
                        // list is detached again before Dispose below.
                        list_item.Keywords = _filelistKeywords.Keywords;
                        list_item.LoadIafFieldValues(_fields);

                        bool matched = false;
                        bool  search_ended = false;
                        // In AND mode the loop stops at the first term that fails, leaving matched
                        // false; in OR mode it stops at the first term that matches. For example,
                        // in AND mode with T1 passing and T2 failing, T1 sets matched true, then
                        // T2 sets it false and ends the loop. With no terms, matched stays false
                        // and nothing is added.
                        for (int m = 0; (m < _search_terms.Count) && (!search_ended); m++)
                        {
                            if (((FileItemSearchTerm)_search_terms[m]).Matches(list_item))
                            {
                                matched = true;
                                search_ended = !_and_results;
                            }
                            else
                                if (_and_results)
                                {
                                    matched = false;
                                    search_ended = true;
                                }
                        }
                        if (matched)
                        {
                            // success reflects only whether the Filenames row was inserted, so a
                            // file that doesn't match returns false, the same as a failure.
                            success = AddFileListItem(list_item);
                        }
                        list_item.Keywords = null;
                        list_item.Dispose();
                        list_item = null;
                    }
                    // Runs only when CreateVirtualIaf succeeded, which frees the engine for the
                    // next call.
                    _iaf.Close();
                }
        
            }
            catch
            {

            }
            _iaf_lock.Release();
            return success;
        }

        /// <summary>
        /// Writes one matched file over a fresh connection: it reserves a record number, inserts
        /// the Filenames row, then inserts the date and field rows.
        /// </summary>
        private bool AddFileListItem(FileListItem list_item)
        {
            bool success = false;
            try
            {
                OleDbConnection obj_Connection = OpenDatabase();

                // Get a unique filename index
                _update_lock.WaitOne();
                // The number is taken before any insert, so it is used up even if the insert
                // fails, and the stored numbers can then have gaps.
                int record_index = _next_record_index;
                _next_record_index++;
                _update_lock.Release();

                // Insert a key into the file list table.
                string new_filename = System.IO.Path.GetFileNameWithoutExtension(list_item.Filename);
                // The Filenames row goes first because FileReference in both other tables
                // references RECORD_NUMBER. The results of those two inserts don't change success.
                if (InsertFilenameIntoTable(obj_Connection,new_filename, record_index))
                {
                    // Insert key into other tables
                    InsertDatesIntoTable(obj_Connection, record_index, list_item);
                    InsertFieldsIntoTable(obj_Connection, record_index, list_item);
                    success = true;

                }
                obj_Connection.Close();

            }
            catch (Exception e)
            {
                
            }
            return success;
           
        }



        #region Table Management


        /// <summary>
        /// Insert the dates and times into the database.
        /// </summary>
        private bool InsertDatesIntoTable( OleDbConnection  obj_Connection, int record_index, FileListItem list_item)
        {
            // Dates are stored as OLE Automation day counts, so 06:00 on any day adds 0.25 to that
            // day's whole number. Durations are total seconds; for example, 1 min 30.5 s gives
            // 90.5. PlayerTime takes PlayerBillableTime and RecorderTime takes AuthorBillableTime.
            bool success = false;
            try
            {
                //Insert date and time; numbers are written with a decimal point whatever the culture.
                string  sql = "INSERT INTO IafDatesAndTimes(DateCreated,DateSent,DateCompleted,AudioDuration,PlayerTime,RecorderTime,FileReference) VALUES (" +
                    list_item.DateCreated.ToOADate().ToString(CultureInfo.InvariantCulture) + ", " +
                    list_item.DateSent.ToOADate().ToString(CultureInfo.InvariantCulture) + ", " +
                    list_item.DateCompleted.ToOADate().ToString(CultureInfo.InvariantCulture)+", "+
                list_item.AudioDuration.TotalSeconds.ToString(CultureInfo.InvariantCulture) + ", "+
                    list_item.PlayerBillableTime.TotalSeconds.ToString(CultureInfo.InvariantCulture) + ", "+
                    list_item.AuthorBillableTime.TotalSeconds.ToString(CultureInfo.InvariantCulture) + ", "+
                    record_index + ")";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                // FileReference is this table's primary key, so a repeated record_index throws,
                // and the catch turns that into false.
                obj_Command.ExecuteNonQuery();
                //-------------------------------------------------------
                success = true;
            }
            catch (Exception e)
            {
                
            }
            return success;
        }

        /// <summary>
        /// Insert the fields used to create the database.
        /// </summary>
        private bool InsertFieldsIntoTable(OleDbConnection obj_Connection, int record_index, FileListItem list_item)
        {
            // Builds one INSERT whose columns follow the order of _table_columns. With columns F1,
            // F2 and record 7, the text is INSERT INTO IafFields(FileReference, F1, F2 ) VALUES
            // (7, ?, ?).
            bool success = false;
            // Insert basic info into the list


            if (_table_columns.Keywords.Count > 0)
            {
                try
                {
                    //Insert local fields
                    string field_names = "INSERT INTO IafFields(FileReference";
                        string field_values = " ) VALUES (" + record_index ;
                        OleDbCommand obj_Command = new OleDbCommand();
                        obj_Command.Connection = obj_Connection;
                        for (int i = 0; i < _table_columns.Keywords.Count; i++)
                        {
                            string field_name = ((KeywordFieldNameAssociation)_table_columns.Keywords[i]).FieldName;

                            field_values += ", ?";
                            // OLE DB binds ? markers by position, so the parameter names are
                            // ignored and the values must be added in the same order as the column
                            // names.
                            obj_Command.Parameters.AddWithValue("@p" + i, list_item.GetKeywordValue(field_name));
                            field_names += ", " + field_name;
                        }
                        obj_Command.CommandText = field_names+field_values+")";
                        obj_Command.ExecuteNonQuery();
                        //-------------------------------------------------------
                        success = true;
                }
                catch (Exception e)
                {
                }
            }

            return success;
        }

         /// <summary>
        /// Insert a new filename in the list of filenames.
        /// </summary>
        private bool InsertFilenameIntoTable(OleDbConnection obj_Connection, string filename, int record_index)
        {
            // Returns false if record_index already exists, because RECORD_NUMBER is the primary
            // key. A null name is stored as an empty string.
            bool success = false;
            try
            {
                //Insert values
                string sql = "INSERT INTO Filenames(FileName,RECORD_NUMBER) VALUES (?, " + record_index + ")";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.Parameters.AddWithValue("@FileName", filename ?? "");
                obj_Command.ExecuteNonQuery();
                //-----------------------------------------------------------
                success = true;
            }
            catch (Exception e)
            {
            }
            return success;
        }

        

        /// <summary>
        /// Read the settings for the search that were stored when the
        /// database was created.
        /// </summary>
        private DatabaseProperties ExtractTableProperties(OleDbConnection obj_Connection)
        {
            // These defaults are returned when the table is missing, empty or unreadable. If the
            // table has several rows, the last row read wins.
            string comments = "Invalid";
            bool and_results = false;
            try
            {
                //Select all values
                string sql = "SELECT * FROM DatabaseProperties";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                OleDbDataReader reader = obj_Command.ExecuteReader();
                //---------------------------------------------
                while (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object val = reader.GetValue(i);
                        string name = reader.GetName(i);
                        if (name == DatabaseProperties.COMMENTS_COLUMN)
                        {
                            // A DBNull value fails the cast and jumps to the catch, which keeps
                            // any values already read.
                            comments = ((string)val).Trim();
                        }
                        else
                            if (name == DatabaseProperties.AND_COLUMN)
                            {
                                // CreateDatabaseInfoTable stores 1 or 0 here, and any positive
                                // value is read as AND mode.
                                and_results = ((int)val) > 0;
                            }
                    }
                }
                reader.Close();
                reader = null;
            }
            catch
            {

            }
            return new DatabaseProperties( comments, and_results);
        }

        private KeywordFieldNameAssociation ExtractKeyword(OleDbDataReader reader)
        {
            // Columns are matched by name, not by position, and a missing column leaves its value
            // empty. A DBNull value throws InvalidCastException to the caller.
            string full_name = "";
            string field_name = "";
           

            for (int i = 0; i < reader.FieldCount; i++)
            {
                object val = reader.GetValue(i);
                string name = reader.GetName(i);
                if (name == FieldTableNames.FIELD_NAME)
                {
                    field_name = ((string)val).Trim();
                }
                else
                    if (name == FieldTableNames.DISPLAY_NAME)
                    {
                        full_name = ((string)val).Trim();
                    }
            }
            // The display name is the first constructor argument and the field name the second.
            return new KeywordFieldNameAssociation(full_name, field_name );
        }

       
       

        private Searchterms ExtractSearchTerm(OleDbDataReader reader)
        {
            // Uses the same lookup by column name as ExtractKeyword, reading the three SearchTerms
            // columns written by CreateSearchTermsTable.
            string col_name = "";
            string op = "";
            string cond = "";

            for (int i = 0; i < reader.FieldCount; i++)
            {
                object val = reader.GetValue(i);
                string name = reader.GetName(i);
                if (name == Searchterms.SEARCH_NAME_COLUMN)
                {
                    col_name = ((string)val).Trim();
                }
                else
                    if (name == Searchterms.SELECT_VALUE)
                    {
                        cond = ((string)val).Trim();
                    }
                    else
                        if (name == Searchterms.OPERATOR)
                        {
                            op = ((string)val).Trim();
                        }
            }
            return new Searchterms( col_name,  op,  cond);
        }


        private bool CreateFilenamesTable(OleDbConnection obj_Connection)
        {
            bool success = false;
            try
            {
                // RECORD_NUMBER is the primary key that IafFields and IafDatesAndTimes reference,
                // so this table must exist before them.
                string sql = "CREATE TABLE Filenames ( RECORD_NUMBER INT PRIMARY KEY, FileName varchar)";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();
                success = true;

            }
            catch (Exception e)
            {
                MessageBox.Show("CreateFilenamesTable " + e.Message);
            }
            return success;
        }


        /// <summary>
        /// Create the internal table containing the settings for the search. These
        /// are used when the database is re-opened.
        /// </summary>
        private bool CreateDatabaseInfoTable(OleDbConnection obj_Connection)
        {
            bool success = false;
            try
            {
                string sql = "CREATE TABLE DatabaseProperties ( Comments varchar, And_OR_Results int)";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();
                // AND mode is stored as 1 and OR mode as 0; ExtractTableProperties reads any value
                // above 0 as AND.
                int v = 0;
                if (_and_results)
                    v = 1;
                // Writes a single row. The comments go through a parameter, with null stored as an
                // empty string.
                sql = "INSERT INTO DatabaseProperties(Comments,And_OR_Results) VALUES (?," + v + ")";
                obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.Parameters.AddWithValue("@Comments", _comments ?? "");
                obj_Command.ExecuteNonQuery();
                success = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateDatabaseInfoTable " + e.Message);
            }
            return success;
        }

        /// <summary>
        /// Create the internal table containing the settings for the search. These
        /// are used when the database is re-opened.
        /// </summary>
        private bool CreateSearchTermsTable(OleDbConnection obj_Connection)
        {
            bool success = false;
            try
            {
                string sql = "CREATE TABLE SearchTerms ( SearchParameter  varchar , Operator  varchar , SearchValue  varchar )";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();

                // Writes one row per term, in list order, and none when there are no terms. The
                // first column gets the term's display text from ToString, followed by the
                // operator text and the value text.
                foreach (FileItemSearchTerm item in _search_terms)
                {
                    // There is no column list, so the values fill the columns in the order the
                    // CREATE TABLE above declared them.
                    sql = "INSERT INTO SearchTerms VALUES (?, ?, ? )";
                    obj_Command = new OleDbCommand(sql, obj_Connection);
                    obj_Command.Parameters.AddWithValue("@SearchParameter", item.ToString() ?? "");
                    obj_Command.Parameters.AddWithValue("@Operator", item.SearchTermOperator ?? "");
                    obj_Command.Parameters.AddWithValue("@SearchValue", item.SearchCondition ?? "");
                    obj_Command.ExecuteNonQuery();
                }

                success = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateSearchTermsTable " + e.Message);
            }
            return success;
        }

        /// <summary>
        /// Create the table holding the field columns and the table of
        /// their display names.
        /// </summary>
        private bool CreateFieldsTable(OleDbConnection obj_Connection)
        {
            bool success = false;
            try
            {
                // Creates IafFields with no columns. The key and one column per field are added by
                // the ALTER TABLE statements below.
                string sql = "CREATE TABLE IafFields";
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();

                // Link to the same "primary" key as the file list 
                
                sql = "ALTER TABLE IafFields ADD FileReference int NOT NULL REFERENCES Filenames(RECORD_NUMBER) PRIMARY KEY";
                obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();

                //Create list for name links
                sql = "CREATE TABLE FieldTableNames ( FieldName varchar, DisplayName varchar)";
                obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();

                for (int i = 0; i < _table_columns.Keywords.Count; i++)
                {
                    KeywordFieldNameAssociation item = (KeywordFieldNameAssociation)_table_columns.Keywords[i];
                    string field_name = item.FieldName;
                    // Each FieldName becomes a varchar column name exactly as written, so it must
                    // be a valid and unique Jet column name. Otherwise this throws and the method
                    // returns false.
                    sql = "ALTER TABLE IafFields ADD " + field_name + " varchar ";
                    obj_Command = new OleDbCommand(sql, obj_Connection);
                    obj_Command.ExecuteNonQuery();

                    // Records the pair of FieldName and display text that ReadSearchTerms reads
                    // back from FieldTableNames.
                    sql = "INSERT INTO FieldTableNames VALUES (?, ?)";
                    obj_Command = new OleDbCommand(sql, obj_Connection);
                    obj_Command.Parameters.AddWithValue("@FieldName", item.FieldName ?? "");
                    obj_Command.Parameters.AddWithValue("@DisplayName", item.Text ?? "");
                    obj_Command.ExecuteNonQuery();
                }

                success = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateFieldsTable " + e.Message);
            }
            return success;
        }

         /// <summary>
        /// Create the table holding the dates and times and the table of
        /// the date-time display names.
        /// </summary>
        private bool CreateDatesTable(OleDbConnection obj_Connection)
        {
            bool success = false;
            try
            {
                //Create column
                string sql = "CREATE TABLE IafDatesAndTimes ( DateCreated date,DateSent date,DateCompleted date, AudioDuration int ,PlayerTime int ,RecorderTime int )";
                // The six date and duration columns are fixed, and _date_columns adds no columns
                // here.
                OleDbCommand obj_Command = new OleDbCommand(sql, obj_Connection);
                obj_Command.ExecuteNonQuery();
                //---------------------------------------------
                // Link to the same "primary" key as the file list
                       
                        sql = "ALTER TABLE IafDatesAndTimes ADD FileReference int NOT NULL REFERENCES Filenames(RECORD_NUMBER) PRIMARY KEY";
                        obj_Command = new OleDbCommand(sql, obj_Connection);
                        obj_Command.ExecuteNonQuery();

                        //Create list for name links
                sql = "CREATE TABLE DateTimeTableNames ( FieldName varchar, DisplayName varchar)";
                        obj_Command = new OleDbCommand(sql, obj_Connection);
                        obj_Command.ExecuteNonQuery();

                        // The date names go only into DateTimeTableNames. If writing them fails,
                        // the inner catch hides it and the method still returns true.
                        if (_date_columns.Keywords.Count > 0)
                        {
                            try
                            {
                                for (int i = 0; i < _date_columns.Keywords.Count; i++)
                                {
                                    KeywordFieldNameAssociation item = (KeywordFieldNameAssociation)_date_columns.Keywords[i];


                                    sql = "INSERT INTO DateTimeTableNames VALUES (?, ?)";
                                    obj_Command = new OleDbCommand(sql, obj_Connection);
                                    obj_Command.Parameters.AddWithValue("@FieldName", item.FieldName ?? "");
                                    obj_Command.Parameters.AddWithValue("@DisplayName", item.Text ?? "");
                                    obj_Command.ExecuteNonQuery();

                                }
                                success = true;
                            }
                            catch ( Exception e)
                            { 
                            }
                        }

                       

                        success = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateDatesTable " + e.Message);
            }
            return success;
        }

        /// <summary>
        /// Create the 3 related internal tables
        /// </summary>
        /// <returns></returns>
        private bool CreateRelationalTables()
        {

            bool success = false;
            try
            {
                OleDbConnection obj_Connection = OpenDatabase();
                // && stops at the first failure, so later tables are not created. Filenames comes
                // first because the dates and fields tables reference it, and each step shows its
                // own error message.
                success =
                    CreateFilenamesTable(obj_Connection) &&
                    CreateDatesTable(obj_Connection) && 
                    CreateSearchTermsTable(obj_Connection) &&
                    CreateFieldsTable(obj_Connection) &&
                    CreateDatabaseInfoTable(obj_Connection);
                obj_Connection.Close();

            }
            catch (Exception e)
            {
            }

            return success;
        }


        #endregion
    }
}
