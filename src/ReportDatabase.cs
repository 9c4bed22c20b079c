/*
 * Builds and reads a report database in a Jet file through OLE DB. CreateDatabase stores the
 * search criteria and column lists, creates the empty file through ADOX and then adds the related
 * tables. QueryAddFile is then called per source file: it loads the file's fields through the
 * Engine and tests them against the search terms with AND or OR logic. On a match it inserts rows
 * into Filenames, IafDatesAndTimes and IafFields under a shared record number. It relies on the
 * criteria and tables that CreateDatabase set up on the same instance. ReadSearchTerms reads a
 * finished file's criteria, column names, file count and properties back into a DatabaseInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Obnozo.IntelligentAudioFile;

namespace SyneRio
{
    /// <summary>
    /// Pairs display text with an integer operator code; ToString returns the text, so the object
    /// shows that text wherever it is turned into a string.
    /// </summary>
    public class SearchTermOperator
    {
        private string _text;
        private int _operator;

        public override string ToString()
        { return _text; }

        public SearchTermOperator(string text, int operator_val)
        {
            _text = text;
            _operator = operator_val;
        }

        public int OperatorVal
        {
            get { return _operator; }
        }
    }

    public class ReportDatabase
    {
        /// <summary>
        /// _search_terms holds the FileItemSearchTerm objects copied in by CreateDatabase.
        /// _table_columns become the varchar columns of IafFields, while _date_columns are only
        /// recorded as names in DateTimeTableNames, because the dates table has fixed columns.
        /// </summary>
        private ArrayList _search_terms = new ArrayList();
        private FileItemKeywords _table_columns = new FileItemKeywords();
        private FileItemKeywords _date_columns = new FileItemKeywords();
        Obnozo.IntelligentAudioFile.Engine _iaf = new Engine();
        Obnozo.IntelligentAudioFile.Engine.Fields _fields;
        /// <summary>
        /// _filelistKeywords combines the field columns with every search term's keywords, so each
        /// loaded item carries values both for storing and for matching.
        /// </summary>
        private FileItemKeywords _filelistKeywords = new FileItemKeywords();

        private string _filename;
        private bool _and_results;
        private string _comments;

        /// <summary>
        /// _next_record_index starts at zero for each instance and rises by one per file that
        /// reaches AddFileListItem; it becomes the RECORD_NUMBER that links a file's rows across
        /// tables.
        /// </summary>
        private int _next_record_index;

        /// <summary>
        /// Both semaphores have one slot and serve as locks, one guarding record numbering and one
        /// guarding the shared Engine; every WaitOne must be matched by a Release on all paths, or
        /// the next caller blocks forever.
        /// </summary>
        Semaphore _update_lock = new Semaphore(1, 1);

        Semaphore _iaf_lock = new Semaphore(1, 1);

        public ReportDatabase(string filename)
        {
            _fields = new Engine.Fields(_iaf);
            _filename = filename;
        }

        /// <summary>
        /// Each call opens a new connection that the caller owns and must close; a failure to open
        /// throws to the caller.
        /// </summary>
        protected OleDbConnection OpenDatabase()
        {
            string connectionstring = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
                _filename + ";";

            OleDbConnection obj_Connection = new OleDbConnection(connectionstring);
            obj_Connection.Open();
            return obj_Connection;
        }

        public DatabaseInfo ReadSearchTerms()
        {
            DatabaseInfo database_info = new DatabaseInfo();
            // A failure opening the file or reading SearchTerms lands in the outer catch, which
            // returns whatever DatabaseInfo has gathered so far. The later sections each have
            // their own try, so one missing table does not stop the others.
            try
            {
                OleDbConnection obj_Connection = OpenDatabase();
                string sql = "SELECT * FROM SearchTerms";
                OleDbCommand command = new OleDbCommand(sql, obj_Connection);
                OleDbDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    database_info.AddSearchTerm(ExtractSearchTerm(reader));
                }
                // The reader is closed before the next command because an OLE DB connection cannot
                // run another command while a data reader on it is still open.
                reader.Close();
                command = null;
                reader = null;

                try
                {
                    sql = "SELECT * FROM FieldTableNames";
                    command = new OleDbCommand(sql, obj_Connection);
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        database_info.FieldNames.AddKeyword(ExtractKeyword(reader));
                    }
                    reader.Close();
                    command = null;
                    reader = null;
                }
                catch { }

                try
                {
                    sql = "SELECT * FROM DateTimeTableNames";
                    command = new OleDbCommand(sql, obj_Connection);
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        database_info.DateTimeNames.AddKeyword(ExtractKeyword(reader));
                    }
                    reader.Close();
                    command = null;
                    reader = null;
                }
                catch { }

                try
                {
                    // The file count is the number of rows read, so a report with three files
                    // gives NumFiles 3; errors here are shown to the user rather than swallowed.
                    sql = "SELECT RECORD_NUMBER FROM Filenames";
                    command = new OleDbCommand(sql, obj_Connection);
                    reader = command.ExecuteReader();
                    int count = 0;
                    while (reader.Read())
                    {
                        count++;
                    }
                    reader.Close();
                    database_info.NumFiles = count;
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                try
                {
                    DataBaseTables.DatabaseProperties database_properties = ExtractTableProperties(obj_Connection);
                    database_info.Properties = database_properties;
                }
                catch {}
                obj_Connection.Close();
            }
            catch (Exception)
            {
            }
            return database_info;
        }

        /// <summary>
        /// Inputs are appended to the instance's lists rather than replacing them, so a second call
        /// on one instance adds its terms and columns to those of the first.
        /// </summary>
        public bool CreateDatabase(ArrayList search_terms, FileItemKeywords field_columns, FileItemKeywords date_columns,
                                    bool and_results, string comments)
        {
            _comments = comments;
            _and_results = and_results;
            bool db_created = false;
            foreach (FileItemSearchTerm search_term in search_terms)
			{
                _search_terms.Add(search_term);
			}

            _table_columns.Keywords.AddRange(field_columns.Keywords);
            _date_columns.Keywords.AddRange(date_columns.Keywords);
            _filelistKeywords.Keywords.AddRange(field_columns.Keywords);

            foreach (FileItemSearchTerm searchterm in _search_terms)
            {
                foreach (KeywordFieldNameAssociation keyword in searchterm.Keywords.Keywords)
                {
                    _filelistKeywords.AddKeyword(keyword);
                }
            }

            // The empty file is created first through the ADOX catalog, whose COM object is
            // released at once, and the tables are then added over a separate OLE DB connection. A
            // failure in the catalog step is shown together with the file name, and false is
            // returned.
            try
            {
                ADOX.CatalogClass cat = new ADOX.CatalogClass();
                cat.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _filename + ";Jet OLEDB:Engine Type=5");
                Console.WriteLine("Database Created Successfully");
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cat);
                cat = null;

                db_created = CreateRelationalTables();
            }
            catch (Exception e)
            {
                MessageBox.Show(_filename + Environment.NewLine + e.Message);
            }
            return db_created;
        }

        public bool QueryAddFile(string filename)
        {
            bool file_added = false;
            // The lock spans the whole import and match because _iaf and _fields share one engine
            // state; the catch-all below ensures that Release is always reached.
            _iaf_lock.WaitOne();
            try
            {
                // The virtual file is named after the source: for input rec01.xml the path is
                // Engine.TempPath followed by rec01.iaf, so two sources with the same base name
                // share one temp path.
                string file_path = Engine.TempPath + Path.GetFileNameWithoutExtension(filename) + ".iaf";
                if (_iaf.CreateVirtualIaf(file_path))
                {
                    if (_fields.ImportFieldFile(filename))
                    {
                        FileListItem item = new FileListItem();
                        item.FullPath = file_path;

                        item.Keywords = _filelistKeywords.Keywords;
                        item.LoadIafFieldValues(_fields);
                        bool stop_checking = false;
                        bool file_ok = false;
                        // In AND mode the loop stops at the first failing term with file_ok false;
                        // in OR mode it stops at the first match with file_ok true. For term A
                        // matching and term B failing, AND rejects the file, while OR accepts it
                        // after A. With no terms the loop never runs and the file is rejected.
                        for (int i = 0; ((i < _search_terms.Count) && (stop_checking == false)); i++)
                        {
                            FileItemSearchTerm searchTerm = (FileItemSearchTerm)_search_terms[i];
                            if (searchTerm.Matches(item))
                            {
                                file_ok = true;
                                stop_checking = !_and_results;
                            }
                            else if (_and_results == true)
                            {
                                file_ok = false;
                                stop_checking = true;
                            }
                        }
                        if (file_ok)
                        {
                            file_added = AddFileListItem(item);
                        }
                        // item.Keywords was set from the shared _filelistKeywords list, so it is
                        // detached before Dispose.
                        item.Keywords = null;
                        item.Dispose();
                        item = null;
                    }
                    // The engine is closed whenever CreateVirtualIaf succeeded, whether or not the
                    // import worked.
                    _iaf.Close();
                }
            }
            catch { }
            _iaf_lock.Release();
            return file_added;
        }

        private bool AddFileListItem(FileListItem list_item)
        {
            bool file_added = false;
            try
            {
                OleDbConnection obj_Connection = OpenDatabase();
                // The index is reserved under the lock so that concurrent callers get distinct
                // numbers; it is used up even if the insert below fails, so record numbers can
                // have gaps.
                _update_lock.WaitOne();
                int record_index = _next_record_index;
                _next_record_index ++;
                _update_lock.Release();

                string primary_filename = Path.GetFileNameWithoutExtension(
                    list_item.Filename);

                 // Date and field rows are written only after the Filenames row exists, because
                 // their FileReference must match a RECORD_NUMBER there. Their results are not
                 // checked, so the file counts as added once its name is stored.
                 if (InsertFilenameIntoTable(obj_Connection, primary_filename, record_index))
                {
                    InsertDatesIntoTable(obj_Connection, record_index, list_item);
                    InsertFieldsIntoTable(obj_Connection, record_index, list_item);
                    file_added = true;
                }

                obj_Connection.Close();
            }
            catch (Exception)
            {
            }
            return file_added;
        }

        private bool InsertDatesIntoTable(OleDbConnection obj_Connection,
            int record_index, FileListItem list_item)
        {
            bool file_added = false;
            try
            {
                // Dates become OLE Automation day numbers and durations become seconds, written as
                // SQL literals. The comma replacement handles cultures that use a comma decimal
                // separator: 45000.5 printed as 45000,5 would otherwise split into two SQL values.
                string update_dates_string = "INSERT INTO IafDatesAndTimes(DateCreated," +
                    "DateSent,DateCompleted,AudioDuration,PlayerTime,RecorderTime,FileReference) VALUES (" +
                    list_item.DateCreated.ToOADate().ToString().Replace(",", ".") + ", " +
                    list_item.DateSent.ToOADate().ToString().Replace(",", ".") + ", " +
                    list_item.DateCompleted.ToOADate().ToString().Replace(",", ".") + ", " +
                    list_item.AudioDuration.TotalSeconds.ToString().Replace(",", ".") + ", " +
                    list_item.PlayerBillableTime.TotalSeconds.ToString().Replace(",", ".") + ", " +
                    list_item.AuthorBillableTime.TotalSeconds.ToString().Replace(",", ".") + ", " + record_index +
                    ")";
                OleDbCommand command = new OleDbCommand(update_dates_string, obj_Connection);
                command.ExecuteNonQuery();
                command = null;
                 file_added = true;
            }
            catch (Exception)
            {}
            return file_added;
        }

        private bool InsertFieldsIntoTable(OleDbConnection obj_Connection,
            int record_index, FileListItem list_item)
        {
            bool file_added = false;
            // With no field columns nothing is inserted and false is returned, which
            // AddFileListItem ignores.
            if (_table_columns.Keywords.Count > 0)
            {
                try
                {
                    // Column names are concatenated into the SQL, while values go in as positional
                    // ? parameters that OLE DB matches by order. For columns Author and Dept at
                    // record 5 the text is INSERT INTO IafFields(FileReference, Author, Dept )
                    // VALUES (5, ?, ?), and the parameters are added in that same order.
                    string insert_data_query = "INSERT INTO IafFields(FileReference";
                    string insert_data_query_values = " ) VALUES (" + record_index;
                    List<string> field_values = new List<string>();
                    for (int i = 0; i < _table_columns.Keywords.Count; i++)
                    {
                        KeywordFieldNameAssociation field_name_assoc =
                            (KeywordFieldNameAssociation)_table_columns.Keywords[i];
                        string field_name = field_name_assoc.FieldName;
                        string field_value = list_item.GetKeywordValue(field_name);
                        insert_data_query = insert_data_query + ", " + field_name;
                        insert_data_query_values = insert_data_query_values + ", ?";
                        field_values.Add(field_value ?? "");
                    }

                    string complete_insert_query = insert_data_query + insert_data_query_values + ")";
                    OleDbCommand command = new OleDbCommand(complete_insert_query, obj_Connection);
                    foreach (string field_value in field_values)
                    {
                        command.Parameters.AddWithValue("?", field_value);
                    }
                    command.ExecuteNonQuery();
                    command = null;

                    file_added = true;
                }
                catch (Exception)
                { }
            }
            return file_added;
        }

        private bool InsertFilenameIntoTable(OleDbConnection obj_Connection, string filename, int record_index)
        {
            bool file_added = false;
            try
            {
                // The parameter name is only a label, since OLE DB binds by position and this
                // parameter fills the single ?. A RECORD_NUMBER that is already present violates
                // the primary key, so this returns false.
                string statement = "INSERT INTO Filenames(FileName,RECORD_NUMBER) VALUES (?, " +
                    record_index + ")";
                OleDbCommand command = new OleDbCommand(statement, obj_Connection);
                command.Parameters.AddWithValue("@FileName", filename ?? "");
                command.ExecuteNonQuery();
                command = null;
                file_added = true;
            }
            catch (Exception)
            {}
            return file_added;
        }


        private DataBaseTables.DatabaseProperties ExtractTableProperties(OleDbConnection obj_Connection)
        {
            // These defaults are returned when the table is missing or empty or a value fails its
            // cast, such as a null Comments cell; with several rows, the last row wins.
            string comments = "Invalid";
            bool and_results = false;
            try
            {
                string sql = "SELECT * FROM DatabaseProperties";

                OleDbCommand command = new OleDbCommand(sql, obj_Connection);
                OleDbDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    for (int i = 0; (i < reader.FieldCount); i++)
                    {
                        object o = reader.GetValue(i);
                        string field_name = reader.GetName(i);
                        if (field_name == "Comments")
                        {
                            comments = ((string)o).Trim();
                        }
                        else if (field_name == "And_OR_Results")
                        {
                            // Any positive stored flag means AND, matching the 1 or 0 that
                            // CreateDatabaseInfoTable writes.
                            and_results = (((int)o) > 0);
                        }
                    }
                }
                reader.Close();
                command = null;
                reader = null;
            }
            catch { }
            return new DataBaseTables.DatabaseProperties(comments, and_results);
		}

        private KeywordFieldNameAssociation ExtractKeyword(OleDbDataReader reader)
        {
            string text="";
            string field_name = "";
            // Columns are matched by name, so their order does not matter and any others are
            // ignored; a null cell fails the string cast, and the exception reaches the caller.
            for(int i = 0; (i < reader.FieldCount); i++)
            {
                object o = reader.GetValue(i);
                string fieldname = reader.GetName(i);
                if (fieldname == "FieldName")
                {
                    field_name = ((string)o).Trim();
                }
                else if(fieldname == "DisplayName")
                {
                    text = ((string)o).Trim();
                }
            }
            return new KeywordFieldNameAssociation(text, field_name);
		}

        private DataBaseTables.Searchterms ExtractSearchTerm(OleDbDataReader reader)
        {
            string operator_val = "";
            string searchterm = "";
			string searchparameter="";
            for(int i = 0; (i < reader.FieldCount); i++)
            {
                object o = reader.GetValue(i);
                string fieldname = reader.GetName(i);
                // Columns are picked by the same names that CreateSearchTermsTable creates, so
                // parameter, operator and value round-trip whatever the column order.
                if (fieldname == "SearchParameter")
                {
                    searchparameter = ((string)o).Trim();
                }
                else if (fieldname == "SearchValue")
                {
                    searchterm = ((string)o).Trim();
                }
                else if (fieldname == "Operator")
                {
                    operator_val = ((string)o).Trim();
                }
            }
            return new DataBaseTables.Searchterms(searchparameter, operator_val, searchterm);
        }

        private bool CreateFilenamesTable(OleDbConnection obj_Connection)
        {
            bool table_created = false;
            try
            {
                // RECORD_NUMBER is the primary key that the dates and fields tables reference, so
                // this table must exist before them.
                string create_table_query = "CREATE TABLE Filenames ( RECORD_NUMBER INT PRIMARY KEY, FileName varchar)";
                OleDbCommand command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;
                table_created = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateFilenamesTable " + e.Message);
            }
            return table_created;
        }

        private bool CreateDatabaseInfoTable(OleDbConnection obj_Connection)
        {
            bool table_created = false;
            try
            {
                // The table holds one row: the comments as a parameter and the AND flag as a
                // literal 1 or 0, which ExtractTableProperties reads back.
                string create_table_query = "CREATE TABLE DatabaseProperties ( Comments varchar, And_OR_Results int)";
                OleDbCommand command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;
                int or_and_val = 0;
                if (_and_results)
                {
                    or_and_val = 1;
                }
                string search_terms_string = "INSERT INTO DatabaseProperties(Comments,And_OR_Results) VALUES (?," +
                    or_and_val + ")";
                command = new OleDbCommand(search_terms_string, obj_Connection);
                command.Parameters.AddWithValue("@Comments", _comments ?? "");
                command.ExecuteNonQuery();
                command = null;

                table_created = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateDatabaseInfoTable " + e.Message);
            }
            return table_created;
        }

        private bool CreateSearchTermsTable(OleDbConnection obj_Connection)
        {
            bool table_created = false;
            try
            {
                string create_table_query = "CREATE TABLE SearchTerms ( SearchParameter  varchar , Operator  varchar , SearchValue  varchar )";
                OleDbCommand command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;
                // One row per term holds the term's ToString as the parameter, then its operator
                // and its condition, bound by position to the three columns in declaration order.
                foreach (FileItemSearchTerm st in _search_terms)
                {
                    create_table_query = "INSERT INTO SearchTerms VALUES (?, ?, ? )";

                    command = new OleDbCommand(create_table_query, obj_Connection);
                    command.Parameters.AddWithValue("@SearchParameter", st.ToString() ?? "");
                    command.Parameters.AddWithValue("@Operator", st.SearchTermOperator ?? "");
                    command.Parameters.AddWithValue("@SearchValue", st.SearchCondition ?? "");
                    command.ExecuteNonQuery();
                    command = null;
                }
                command = null;

                table_created = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateSearchTermsTable " + e.Message);
            }
            return table_created;
        }

        private bool CreateFieldsTable(OleDbConnection obj_Connection)
        {
            bool table_created = false;
            try
            {
                // IafFields is created empty and gets its columns one ALTER at a time.
                // FileReference comes first and is both the primary key and a reference to
                // Filenames, so each file has at most one fields row.
                string create_table_query = "CREATE TABLE IafFields";
                OleDbCommand command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;

                create_table_query = "ALTER TABLE IafFields ADD FileReference int NOT NULL REFERENCES " +
                                        "Filenames(RECORD_NUMBER) PRIMARY KEY";
                command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;

                create_table_query = "CREATE TABLE FieldTableNames ( FieldName varchar, DisplayName varchar)";
                command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;

                for (int i = 0; i < _table_columns.Keywords.Count; i++)
                {
                    KeywordFieldNameAssociation field_name_assoc =
                        (KeywordFieldNameAssociation)_table_columns.Keywords[i];
                    string field_name = field_name_assoc.FieldName;

                    // Each FieldName goes into the SQL text as a bare varchar column name, so it
                    // must be a valid Jet identifier; FieldTableNames records its display name so
                    // that ReadSearchTerms can show it.
                    create_table_query = "ALTER TABLE IafFields ADD " +
                                           field_name +
                                           " varchar ";

                    command = new OleDbCommand(create_table_query, obj_Connection);
                    command.ExecuteNonQuery();
                    command = null;

                    create_table_query = "INSERT INTO FieldTableNames VALUES (?, ?)";

                    command = new OleDbCommand(create_table_query, obj_Connection);
                    command.Parameters.AddWithValue("@FieldName", field_name_assoc.FieldName ?? "");
                    command.Parameters.AddWithValue("@DisplayName", field_name_assoc.Text ?? "");
                    command.ExecuteNonQuery();
                    command = null;
                }

                table_created = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateFieldsTable " + e.Message);
            }
            return table_created;
        }

        private bool CreateDatesTable(OleDbConnection obj_Connection)
        {
            bool table_created = false;
            try
            {
                string create_table_query = "CREATE TABLE IafDatesAndTimes ( DateCreated double,DateSent double,DateCompleted double, AudioDuration int ,PlayerTime int ,RecorderTime int )";
                OleDbCommand command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();

                create_table_query = "ALTER TABLE IafDatesAndTimes ADD FileReference int NOT NULL REFERENCES " +
                                            "Filenames(RECORD_NUMBER) PRIMARY KEY";
                command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;



                create_table_query = "CREATE TABLE DateTimeTableNames ( FieldName varchar, DisplayName varchar)";
                command = new OleDbCommand(create_table_query, obj_Connection);
                command.ExecuteNonQuery();
                command = null;


                // A failure while listing date names is swallowed and the method still returns
                // true at the end, so only the table creation steps can make it fail.
                if (_date_columns.Keywords.Count > 0)
                {
                    try
                    {
                        for (int i = 0; i < _date_columns.Keywords.Count; i++)
                        {
                            KeywordFieldNameAssociation field_name_assoc =
                                (KeywordFieldNameAssociation)_date_columns.Keywords[i];
                            create_table_query = "INSERT INTO DateTimeTableNames VALUES (?, ?)";

                            command = new OleDbCommand(create_table_query, obj_Connection);
                            command.Parameters.AddWithValue("@FieldName", field_name_assoc.FieldName ?? "");
                            command.Parameters.AddWithValue("@DisplayName", field_name_assoc.Text ?? "");
                            command.ExecuteNonQuery();
                            command = null;
                        }

                        table_created = true;
                    }
                    catch (Exception)
                    { }
                }

                table_created = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("CreateDatesTable " + e.Message);
            }
            return table_created;
        }

        private bool CreateRelationalTables()
        {
            bool table_done = false;
            try
            {
                OleDbConnection obj_Connection = OpenDatabase();

                // The && chain runs the steps in order and stops at the first failure; Filenames
                // must come first because the dates and fields tables add references to it.
                table_done = CreateFilenamesTable(obj_Connection) && CreateDatesTable(obj_Connection) &&
                    CreateSearchTermsTable(obj_Connection) && CreateFieldsTable(obj_Connection) &&
                    CreateDatabaseInfoTable(obj_Connection);

                obj_Connection.Close();
            }
            catch (Exception)
            {}
            return table_done;
        }
    }
}
