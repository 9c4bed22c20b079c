/*
 * Exports a database to a new, visible Excel worksheet: one header row, then one row per record
 * read from the Filenames table. ExportDatabase filters the date/time and field keyword lists and
 * writes their Text values as headers. Then, for each record, ReadDateTables and
 * ReadIafFieldTables overwrite each keyword's Text with that record's values, which are copied
 * into the row. Because Text holds first the heading and then the values, the header row must be
 * written before the first per-record read.
 */
using System;
using System.Data.OleDb;
using System.Reflection;
using Microsoft.Office.Interop.Excel;

namespace SyneRio
{
	class DatabaseExportExcel : ReportDataExporter
	{
		/// <summary>
		/// The Excel instance, workbook and sheet are created only when the database reports at
		/// least one file, and they stay open for the user after the export.
		/// </summary>
		private Application oXL;

		private _Workbook oWB;

		private _Worksheet oSheet;

		private DatabaseInfo _database_info;

		private OleDbConnection _obj_Connection;

		/// <summary>
		/// A 1-based worksheet row. Row 1 holds the headers, so file N lands on row N + 1.
		/// </summary>
		private int _current_row = 1;
 
		/// <summary>
		/// Sets Text on each DateTimeNames entry from the IafDatesAndTimes row for record_number.
		/// Reader columns map to entries by position, so the SELECT order must match the list
		/// order. With no matching row the values are empty. Any exception makes this return false.
		/// </summary>
		private bool ReadDateTables(int record_number)
		{
			bool result = false;
			foreach (KeywordFieldNameAssociation keyword in _database_info.DateTimeNames.Keywords)
				keyword.Text = "";

			try
			{
				string cmd = "SELECT ";
				for (int i = 0; i < _database_info.DateTimeNames.Keywords.Count; i++)
				{
					KeywordFieldNameAssociation keyword = _database_info.DateTimeNames.Keywords[i] as KeywordFieldNameAssociation;
					if(i > 0)
						cmd += ", ";

					cmd += keyword.FieldName;
				}

				cmd += " FROM IafDatesAndTimes where FileReference = " + record_number;

				OleDbCommand oCmd = new OleDbCommand(cmd, _obj_Connection);

				OleDbDataReader rdr = oCmd.ExecuteReader();

				// If several rows share the FileReference, each one overwrites the previous
				// values, so the last row read wins.
				while (rdr.Read())
				{
					for (int i = 0; i < rdr.FieldCount; i++)
					{
						object rdrVal = rdr.GetValue(i);
						String rdrName = rdr.GetName(i);
					
						KeywordFieldNameAssociation keyword = _database_info.DateTimeNames.Keywords[i] as KeywordFieldNameAssociation;

						keyword.Text = rdrVal.ToString();
				
					}
				}
				rdr.Close();

				result = true; 

			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Works like ReadDateTables but uses FieldNames and the IafFields table. Text is reset to
		/// empty, then filled by column position from rows matching record_number, with the last
		/// row winning. Any exception returns false and leaves the values empty.
		/// </summary>
		private bool ReadIafFieldTables(int record_number)
		{
			bool result = false;
			foreach (KeywordFieldNameAssociation keyword in _database_info.FieldNames.Keywords)
				keyword.Text = "";

			try
			{
				string cmd = "SELECT ";
				for (int i = 0; i < _database_info.FieldNames.Keywords.Count; i++)
				{
					KeywordFieldNameAssociation keyword = _database_info.FieldNames.Keywords[i] as KeywordFieldNameAssociation;
					if (i > 0)
						cmd += ", ";

					cmd += keyword.FieldName;
				}

				cmd += " FROM IafFields where FileReference = " + record_number;

				OleDbCommand oCmd = new OleDbCommand(cmd, _obj_Connection);

				OleDbDataReader rdr = oCmd.ExecuteReader();

				while (rdr.Read())
				{
					for (int i = 0; i < rdr.FieldCount; i++)
					{
						object rdrVal = rdr.GetValue(i);
						String rdrName = rdr.GetName(i);

						KeywordFieldNameAssociation keyword = _database_info.FieldNames.Keywords[i] as KeywordFieldNameAssociation;

						keyword.Text = rdrVal.ToString();

					}
				}
				rdr.Close();

				result = true;

			}
			catch
			{
			}

			return result;
		}
		/// <summary>
		/// Passes the file name and keyword set to the base class; no database or Excel work
		/// happens until ExportDatabase runs.
		/// </summary>
		public DatabaseExportExcel(String database_filename, FileItemKeywords keywords)
			: base(database_filename, keywords)
		{
		}

		

		/// <summary>
		/// Returns true when the export finishes or there are no files. Returns false after showing
		/// the exception message in a message box. A cancel stops further rows but still returns
		/// true.
		/// </summary>
		public override bool ExportDatabase()
		{
			bool result = false;

			try
			{
				_cancel = false;
				_database_info = ReadSearchTerms();
				
				// A column is kept only if its heading Text maps to a non-empty field name in the
				// supplied keywords. Other columns get a null FieldName and are removed by
				// ClearNullRecords.
				foreach (KeywordFieldNameAssociation keyword in _database_info.DateTimeNames.Keywords)
				{
					if (string.IsNullOrEmpty(_keywords.GetFieldName(keyword.Text)) == true)
						keyword.FieldName = null;								
				}

				_database_info.DateTimeNames.ClearNullRecords();
				
				foreach (KeywordFieldNameAssociation keyword in _database_info.FieldNames.Keywords)
				{
					if (string.IsNullOrEmpty(_keywords.GetFieldName(keyword.Text)) == true)
						keyword.FieldName = null;
				}

				_database_info.FieldNames.ClearNullRecords();


				//Start Excel and get Application object.
				int current_col;

				if (_database_info.NumFiles > 0)
				{
					_current_row = 1;

					oXL = new Application();
					oXL.Visible = true;

					//Get a new workbook.
					oWB = oXL.Workbooks.Add(Missing.Value);

					//Get the first iWorksheet.
					oSheet = (_Worksheet)oWB.ActiveSheet;


					//Add table headers going cell by cell.
					current_col = 1;
					// Column layout: column 1 is Filename, then D date/time columns, then F field
					// columns. For example, D = 2 and F = 3 puts dates in columns 2-3 and fields
					// in columns 4-6.
					oSheet.Cells[_current_row, current_col] = "Filename";
					current_col++;

					for (int i = 0; i < _database_info.DateTimeNames.Keywords.Count; i++)
					{
						KeywordFieldNameAssociation keyword = _database_info.DateTimeNames.Keywords[i] as KeywordFieldNameAssociation;
						oSheet.Cells[_current_row, i + current_col] = keyword.Text;
					}

					current_col += _database_info.DateTimeNames.Keywords.Count;

					for (int i = 0; i < _database_info.FieldNames.Keywords.Count; i++)
					{
						KeywordFieldNameAssociation keyword = _database_info.FieldNames.Keywords[i] as KeywordFieldNameAssociation;
						oSheet.Cells[_current_row, i + current_col] = keyword.Text;
					}

					current_col += _database_info.FieldNames.Keywords.Count;

					
					_obj_Connection = OpenDatabase();
				
					string cmd = "SELECT FileName, RECORD_NUMBER FROM Filenames";

					OleDbCommand oCmd = new OleDbCommand(cmd, _obj_Connection);

					OleDbDataReader rdr = oCmd.ExecuteReader();

					// _cancel is checked before each record, so a cancel takes effect between
					// rows, and rows already written stay in the sheet.
					while (rdr.Read() && !_cancel)
					{
						_current_row++;

						int record_number = 0;
						String file_title = "";

						for (int i = 0; i < rdr.FieldCount; i++)
						{
							object rdrVal = rdr.GetValue(i);
							String rdrName = rdr.GetName(i);

							if (rdrName == "FileName")
							{
								file_title = (String)rdrVal;
							}
							else if (rdrName == "RECORD_NUMBER")
							{
								// The casts need a string FileName and an Int32 RECORD_NUMBER. Any
								// other type, including a database null, throws, and the catch
								// below ends the export.
								record_number = (int)rdrVal;
							}

						}

						current_col = 1;
						oSheet.Cells[_current_row, current_col] = file_title;
						current_col++;
						// The return values are ignored. After a failure, the keyword Text stays
						// empty and the row gets blank cells.
						ReadDateTables(record_number);

						for (int i = 0; i < _database_info.DateTimeNames.Keywords.Count; i++)
						{
							KeywordFieldNameAssociation keyword = _database_info.DateTimeNames.Keywords[i] as KeywordFieldNameAssociation;
							oSheet.Cells[_current_row, i + current_col] = keyword.Text;
						}

						current_col += _database_info.DateTimeNames.Keywords.Count;

						ReadIafFieldTables(record_number);

						for (int i = 0; i < _database_info.FieldNames.Keywords.Count; i++)
						{
							KeywordFieldNameAssociation keyword = _database_info.FieldNames.Keywords[i] as KeywordFieldNameAssociation;
							oSheet.Cells[_current_row, i + current_col] = keyword.Text;
						}

						current_col += _database_info.FieldNames.Keywords.Count;
						
						// Reports the number of files written so far against NumFiles; for
						// example, the third record sits on row 4 and reports 3.
						UpdateProgress(_current_row - 1, _database_info.NumFiles);
					}

					rdr.Close();
					_obj_Connection.Close();
				}

				result = true;
			}

			catch (Exception e)
			{
				// The connection is still null if the failure happened before OpenDatabase, for
				// example while starting Excel.
				if (_obj_Connection != null)
					_obj_Connection.Close();
				System.Windows.Forms.MessageBox.Show(e.Message);
			}
		
			return result;
		}
	}
}
