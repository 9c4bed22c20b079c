/*
 * An ordered list of heading-text/field-name pairs that maps column headings to database fields.
 * Callers look up field names by heading and drop entries without one. Disposing the list disposes
 * each pair, and DefaultKeywords builds a fresh standard set on each access.
 */
using System;
using System.Collections;

namespace SyneRio
{
	public class FileItemKeywords : IDisposable
	{
		private ArrayList _keywords = new ArrayList();
		public ArrayList Keywords { get { return _keywords; } }
			
		/// <summary>
		/// Iterates backwards so that RemoveAt does not shift entries still to be checked. Entries
		/// with a null or empty FieldName are removed.
		/// </summary>
		public void ClearNullRecords()
		{
			int len = _keywords.Count;
			for (int i = len - 1; i >= 0; i--)
			{
				KeywordFieldNameAssociation file_item = _keywords[i] as KeywordFieldNameAssociation;
				if (string.IsNullOrEmpty(file_item.FieldName) == true)
					_keywords.RemoveAt(i);
			}
		}


		/// <summary>
		/// Returns the FieldName of the first entry whose Text equals text by ordinal,
		/// case-sensitive comparison, or null if none matches. A match with a null FieldName lets
		/// the search continue to later duplicates.
		/// </summary>
		public string GetFieldName(string text)
		{
			string name = null;

			for (int i = 0; i < _keywords.Count && name == null; i++)
			{
				KeywordFieldNameAssociation file_item = _keywords[i] as KeywordFieldNameAssociation;
				if (file_item.Text == text)
					name = file_item.FieldName;
			}

			return name;
		}

		public void AddKeyword(String column_heading, String field_name)
		{
			KeywordFieldNameAssociation file_item = new KeywordFieldNameAssociation(column_heading, field_name);
			_keywords.Add(file_item);
		}

		/// <summary>
		/// Stores a new pair constructed from right, not right itself.
		/// </summary>
		public void AddKeyword(KeywordFieldNameAssociation right)
		{
			KeywordFieldNameAssociation file_item = new KeywordFieldNameAssociation(right);
			_keywords.Add(file_item);
		}

		public static FileItemKeywords DefaultKeywords
		{
			get
			{
				FileItemKeywords keywords = new FileItemKeywords();
				keywords.AddKeyword("Filename", "FileName");
				keywords.AddKeyword("Required", "Required");
				keywords.AddKeyword("Duration", "AudioDuration");
				keywords.AddKeyword("Date Created", "DateCreated");
				keywords.AddKeyword("Date Sent", "DateSent");
				keywords.AddKeyword("Status", "Status");
				keywords.AddKeyword("Addendum", "F_Addendum");
				keywords.AddKeyword("Last Modified", "LastModified");
				keywords.AddKeyword("%", "Percentage");
				keywords.AddKeyword("Author", "R_Surname");
				keywords.AddKeyword("Typist", "P_Surname");
				// These four headings are read from ConsoleSettings on each access.
				keywords.AddKeyword(ConsoleSettings.FieldLabels.SubjectLabel, "F_Subject");
				keywords.AddKeyword(ConsoleSettings.FieldLabels.MatterLabel, "F_Matter");
				keywords.AddKeyword(ConsoleSettings.FieldLabels.DocTypeLabel, "F_DocType");
				keywords.AddKeyword(ConsoleSettings.FieldLabels.DocNameLabel, "F_DocName");
				return keywords;
			}
		}
		public void Dispose()
		{
			foreach (KeywordFieldNameAssociation assoc in _keywords)
			{
				assoc.Dispose();
			}
			_keywords.Clear();
		}
	}
}
