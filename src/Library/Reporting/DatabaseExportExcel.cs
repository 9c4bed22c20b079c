/*
 * Exports the database to a new, visible Excel workbook. Row 1 holds "Filename" followed by the
 * date/time keyword texts and the field keyword texts. Each row after it holds one Filenames
 * record, with values from IafDatesAndTimes and IafFields matched on FileReference. ExportDatabase
 * first drops keywords that have no field name, writes the header, then opens one connection that
 * it shares with ReadDateTables and ReadIafFieldTables. Those two methods overwrite the Text of
 * the keywords held in _database_info, so the same objects serve first as header labels and then
 * as per-row values.
 */
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using JetOleDb;
using SyneRio.Library.DatabaseTables;
using SyneRio.Library.DataBaseTables;
using File=SyneRio.Library.File;
using SyneRio.Library.General;

namespace SyneRio.Library.Reporting
{
	/// <summary>
	/// Summary description for ExportDatabaseExcel.
	/// </summary>
	internal class DatabaseExportExcel : ReportDataExporter
	{
		/// <summary>
		/// These COM objects are kept for the whole export; the workbook is left open and visible
		/// afterwards.
		/// </summary>
		Microsoft.Office.Interop.Excel.Application oXL;
		Microsoft.Office.Interop.Excel._Workbook oWB;
		Microsoft.Office.Interop.Excel._Worksheet oSheet;
		private DatabaseInfo _database_info;
		private OleDbConnection _obj_Connection;

		/// <summary>
		/// The sheet row is 1-based, with row 1 as the header, so the n-th file goes on row n+1.
		/// </summary>
		private int _current_row = 1;

		public DatabaseExportExcel(string database_filename, File.FileItemKeywords keywords) : base(database_filename, keywords)
		{
		}
		
		/// <summary>
		/// Fills each DateTimeNames keyword's Text by position from the row for record_number.
		/// Reader column i must match keyword i. With no matching row, the values are empty. Returns false on any error.
		/// </summary>
		private bool ReadDateTables (int record_number)
		{
			// Clearing Text first means a failed query, or a record with no row, leaves empty
			// cells instead of the previous record's values. When several rows match, the last one
			// wins, because each row overwrites the same keywords.
			bool rc = false;
			foreach (KeywordFieldNameAssociation key in _database_info.DateTimeNames.Keywords)
				key.Text = "";

			try
			{
				string sqlString = "SELECT ";

				for (int i = 0; i < _database_info.DateTimeNames.Keywords.Count; i++)
				{
					KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.DateTimeNames.Keywords[i];
					if (i > 0)
						sqlString += ", ";
					sqlString += key.FieldName;
				}
				// For example, fields A and B with record 42 give SELECT A, B FROM
				// IafDatesAndTimes where FileReference = 42. With no keywords the column list is
				// empty, the command throws and the method returns false; the caller then writes
				// no date columns anyway.
				sqlString += " FROM IafDatesAndTimes where FileReference = " + record_number;

				OleDbCommand myOleDbCommand = new OleDbCommand(sqlString, _obj_Connection);
				OleDbDataReader myOleDbDataReader = myOleDbCommand.ExecuteReader();

                while(myOleDbDataReader.Read())
				{
					for(int i=0; i< myOleDbDataReader.FieldCount; i++)
					{
						object val = myOleDbDataReader.GetValue(i);
						KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.DateTimeNames.Keywords[i];
						key.Text = val.ToString();
					}
				}
				myOleDbDataReader.Close();
				rc = true;
			}
			catch 
			{}
			return rc;
		}

		/// <summary>
		/// Same as ReadDateTables, but for the IafFields table and FieldNames.
		/// </summary>
		private bool ReadIafFieldTables (int record_number)
		{
			// Text is cleared first for the same reason as in ReadDateTables: a failure here
			// blanks only the field columns of the current row.
			bool rc = false;
			foreach (KeywordFieldNameAssociation key in _database_info.FieldNames.Keywords)
				key.Text = "";

			try
			{
				string sqlString = "SELECT ";

				for (int i = 0; i < _database_info.FieldNames.Keywords.Count; i++)
				{
					KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.FieldNames.Keywords[i];
					if (i > 0)
						sqlString += ", ";
					sqlString += key.FieldName;
				}
				// For example, one field C with record 7 gives SELECT C FROM IafFields where
				// FileReference = 7.
				sqlString += " FROM IafFields where FileReference = " + record_number;


				OleDbCommand myOleDbCommand = new OleDbCommand(sqlString, _obj_Connection);
				OleDbDataReader myOleDbDataReader = myOleDbCommand.ExecuteReader();

                while(myOleDbDataReader.Read())
				{
					for(int i=0; i< myOleDbDataReader.FieldCount; i++)
					{
						object val = myOleDbDataReader.GetValue(i);
						KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.FieldNames.Keywords[i];
						key.Text = val.ToString();
					}
				}
				myOleDbDataReader.Close();
				rc = true;
			}
			catch 
			{}
			return rc;
		}

		/// <summary>
		/// Returns true once the export has run; an error is shown and false returned. Setting
		/// _cancel from progress handling stops the loop after the current row.
		/// </summary>
		public override bool ExportDatabase()
		{
			bool rc = false;

			try
			{
				// The flag is reset so that a cancel from an earlier export on this object does
				// not stop this one.
				_cancel = false;
				_database_info = ReadSearchTerms();

				// Drop any search terms with invalid column names
				foreach (KeywordFieldNameAssociation key_name in _database_info.DateTimeNames.Keywords)
				{
					// A keyword whose Text has no field name in _keywords gets a null FieldName,
					// which ClearNullRecords then uses to remove it.
					if (string.IsNullOrEmpty (_keywords.GetFieldName (key_name.Text)))
						key_name.FieldName = null;
				}
				_database_info.DateTimeNames.ClearNullRecords();

				// Drop any search terms with invalid column names
				foreach (KeywordFieldNameAssociation key_name in _database_info.FieldNames.Keywords)
				{
					if (string.IsNullOrEmpty (_keywords.GetFieldName (key_name.Text)))
						key_name.FieldName = null;
				}
				_database_info.FieldNames.ClearNullRecords();


				// Do the export
				if (_database_info.NumFiles > 0)
				{
					// When NumFiles is zero, no workbook is opened and the method still returns
					// true.
					_current_row = 1;

					oXL = new ApplicationClass();
					oXL.Visible = true;
					oWB = (_Workbook)(oXL.Workbooks.Add(Missing.Value));
					oSheet = (_Worksheet)oWB.ActiveSheet;

					int field = 1;

					// Column example: with two date keywords and three field keywords, column 1 is
					// Filename, columns 2–3 are dates and columns 4–6 are fields. Here each Text
					// still holds the value checked through GetFieldName above, so the header has
					// to be written before the first Read call overwrites it.
					oSheet.Cells[_current_row, field] = "Filename";
					field++;

					OleDbDataReader myOleDbDataReader;

					// Write out IafDatesAndTimes fields
					for (int i = 0; i < _database_info.DateTimeNames.Keywords.Count; i++)
					{
						KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.DateTimeNames.Keywords[i];
						oSheet.Cells[_current_row, i+field] = key.Text;
					}
					field += _database_info.DateTimeNames.Keywords.Count;

					// Write out IafFields fields
					for (int i = 0; i < _database_info.FieldNames.Keywords.Count; i++)
					{
						KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.FieldNames.Keywords[i];
						oSheet.Cells[_current_row, i+field] = key.Text;
					}
					field += _database_info.FieldNames.Keywords.Count;

					// Open the database
					_obj_Connection = OpenDatabase();

					// The per-record queries in the two Read methods use this same connection
					// while this reader is still open.
					OleDbCommand obj_OleDbCommand = new OleDbCommand ("SELECT FileName, RECORD_NUMBER " +
						"FROM Filenames", _obj_Connection);

					myOleDbDataReader = obj_OleDbCommand.ExecuteReader();

					// Loop through all the filenames in the database
					while(myOleDbDataReader.Read()&& !_cancel)
					{
						_current_row++;
						int record_number = 0;
						string my_filename = "";
						// Columns are matched by name against the FilenamesTable constants, not by
						// position. The string and int casts throw on a null or differently typed
						// value, which ends the export through the catch below.
						for(int i=0; i< myOleDbDataReader.FieldCount; i++)
						{
							object val = myOleDbDataReader.GetValue(i);
							string fname = myOleDbDataReader.GetName(i);
							if (fname == FilenamesTable.FILE_NAME)
								my_filename = (string) val;
							else if (fname == FilenamesTable.PRIMARY_KEY)
								record_number = (int) val;
						}
						field = 1;
						oSheet.Cells[_current_row, field] = my_filename;
						field++;

						// The boolean result is not checked; on failure the cleared Text leaves
						// these cells empty, and the loop continues.
						ReadDateTables (record_number);
						for (int i = 0; i < _database_info.DateTimeNames.Keywords.Count; i++)
						{
							KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.DateTimeNames.Keywords[i];
							oSheet.Cells[_current_row, i+field] = key.Text;
						}
						field += _database_info.DateTimeNames.Keywords.Count;

						ReadIafFieldTables (record_number);
						for (int i = 0; i < _database_info.FieldNames.Keywords.Count; i++)
						{
							KeywordFieldNameAssociation key = (KeywordFieldNameAssociation) _database_info.FieldNames.Keywords[i];
							oSheet.Cells[_current_row, i+field] = key.Text;
						}
						field += _database_info.FieldNames.Keywords.Count;

						// Progress counts the files written, so the header row is left out.
						UpdateProgress (_current_row - 1, _database_info.NumFiles);

					}
					// Reached after the last file or after a cancel; in both cases rc becomes
					// true.
					myOleDbDataReader.Close();
					_obj_Connection.Close ();
				}
				rc = true;
			}
			catch (System.Exception e)
			{
				// An exception stops the export partway, and the rows already written stay in the
				// open workbook.
				if (_obj_Connection != null)
					_obj_Connection.Close();
				System.Windows.Forms.MessageBox.Show(e.Message);
			}

			return rc;
		}
	}
}
