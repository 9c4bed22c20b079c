/*
 * A container for one database's details: file count, search terms, properties, and separate field
 * and date/time keyword lists. Each collection starts empty and is exposed by reference, so
 * callers such as the Excel export change it in place.
 */
using System.Collections;

namespace SyneRio
{
	public class DatabaseInfo
	{
		private int _num_files=0;
		private ArrayList _search_terms = new ArrayList();
		private FileItemKeywords _fieldname_keywords = new FileItemKeywords();
		private FileItemKeywords _date_time_keywords = new FileItemKeywords();
		private DataBaseTables.DatabaseProperties _properties = new DataBaseTables.DatabaseProperties();

		public ArrayList SearchTerms { get { return _search_terms; } }
		
		public void AddSearchTerm(DataBaseTables.Searchterms term)
		{
			_search_terms.Add(term);
		}

		public FileItemKeywords FieldNames { get { return _fieldname_keywords; } }

		public FileItemKeywords DateTimeNames { get { return _date_time_keywords; } }

		public int NumFiles 
		{
			get { return _num_files; }
			set { _num_files = value; }			
		}

		public DataBaseTables.DatabaseProperties Properties
		{
			get { return _properties; }
			set { _properties = value; }
		}
	}
}
