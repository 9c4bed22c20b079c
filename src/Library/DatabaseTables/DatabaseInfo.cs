/*
 * Holds the details gathered about one database for export: added search terms, two keyword lists
 * (field names and date/time names), a file count and a properties object. The list and keyword
 * objects are created with the instance and returned by reference, so callers fill them in place;
 * Properties can also be replaced.
 */
using System.Collections;
using SyneRio.Library.General;
using SyneRio.Library.DataBaseTables;

namespace SyneRio.Library.DatabaseTables
{
	/// <summary>
	/// Summary description for DatabaseInfo.
	/// </summary>
	public class DatabaseInfo
	{
		private ArrayList _search_terms = new ArrayList();
		public ArrayList SearchTerms
		{
			get {return _search_terms;}
		}	
		public void AddSearchTerm (SyneRio.Library.DataBaseTables.Searchterms term)
		{
			_search_terms.Add (term);
		}

		private SyneRio.Library.File.FileItemKeywords _fieldname_keywords = new File.FileItemKeywords();
		private SyneRio.Library.File.FileItemKeywords _date_time_keywords = new File.FileItemKeywords();
		private int _num_files;
		public File.FileItemKeywords FieldNames
		{
			get {return _fieldname_keywords;}
		}	
		public File.FileItemKeywords DateTimeNames
		{
			get {return _date_time_keywords;}
		}	
		public int NumFiles
		{
			get {return _num_files;}
			set {_num_files = value;}
		}
	
		private DatabaseProperties _properties = new DatabaseProperties();
		public DatabaseProperties Properties
		{
			set {_properties = value;}
			get {return _properties;}
		}

	}
}
