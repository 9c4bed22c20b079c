/*
 * Keeps an ordered list of associations, each pairing a display text such as a column heading with
 * a field name. Callers add pairs, look up the field name for a text, and remove entries that have
 * no field name. DefaultKeywords builds a fresh preset list. Lookup is a linear scan in insertion
 * order. Dispose disposes every entry and then empties the list.
 */
using System;
using System.Collections;
using SyneRio.Library.General;
using SyneRio.Library.ConsoleSetting;

namespace SyneRio.Library.File
{
	public class FileItemKeywords : IDisposable
	{
        /// <summary>
        /// Only KeywordFieldNameAssociation objects may go in here, because ClearNullRecords,
        /// GetFieldName and Dispose cast every element to that type; anything else added through
        /// Keywords makes them throw InvalidCastException.
        /// </summary>
        private ArrayList _keywords = new ArrayList();

        public System.Collections.ArrayList Keywords
        {
            get { return _keywords; }
        }

        public void ClearNullRecords()
        {
            // The loop walks backwards so RemoveAt never shifts an entry that has not been checked
            // yet; with [A, B(empty field), C], i runs 2, 1, 0, and removing B still leaves A at
            // index 0 to check.
            for (int i = _keywords.Count - 1; i >= 0; i-- )
            {
                if (string.IsNullOrEmpty(((KeywordFieldNameAssociation)_keywords[i]).FieldName))
                {
                    _keywords.RemoveAt(i);
                }
            }
        }

        public string GetFieldName(string text)
        {
            string fieldName = null;

            // The scan stops at the first match whose field name is non-null. A matching entry
            // with a null field name does not end it, so a later entry with the same text can
            // still supply one. String == is ordinal and case-sensitive. When nothing matches, the
            // method returns null.
            for (int i = 0; i < _keywords.Count && fieldName == null; i++)
            {
                KeywordFieldNameAssociation k = (KeywordFieldNameAssociation)_keywords[i];
                if (k.Text == text)
                {
                    fieldName = k.FieldName;
                }
            }

            return fieldName;
        }

        public void AddKeyword(string column_heading, string field_name)
        {
            KeywordFieldNameAssociation kfa = new KeywordFieldNameAssociation(column_heading, field_name);
            _keywords.Add(kfa);
        }

        public void AddKeyword(KeywordFieldNameAssociation right)
        {
            // A new association is built from right rather than storing right itself, so this list
            // disposes its own object in Dispose.
            KeywordFieldNameAssociation kfa = new KeywordFieldNameAssociation(right);
            _keywords.Add(kfa);
        }
        
        /// <summary>
        /// Each read builds a new collection, so changing one result never alters what the next
        /// read returns.
        /// </summary>
        public static FileItemKeywords DefaultKeywords
        {
            get
            {
                FileItemKeywords fk = new FileItemKeywords();

                fk.AddKeyword( "Filename", "FileName" );
                fk.AddKeyword( "Required", "Required" );
                fk.AddKeyword( "Duration", "AudioDuration" );
                fk.AddKeyword( "Date Created", "DateCreated" );
                fk.AddKeyword( "Date Sent", "DateSent" );
                fk.AddKeyword( "Status", "Status" );
                fk.AddKeyword( "Addendum", "F_Addendum" );
                fk.AddKeyword( "Last Modified", "LastModified" );
                fk.AddKeyword( "%", "Percentage" );
                fk.AddKeyword( "Author", "R_Surname" );
                fk.AddKeyword( "Typist", "P_Surname" );
                // The last four headings are read from FieldLabels at the time of each call.
                fk.AddKeyword( FieldLabels.SubjectLabel, "F_Subject" );
                fk.AddKeyword( FieldLabels.MatterLabel, "F_Matter" );
                fk.AddKeyword( FieldLabels.DocTypeLabel, "F_DocType" );
                fk.AddKeyword( FieldLabels.DocNameLabel, "F_DocName" );

                return fk;
            }
        }

		#region IDisposable Members

		public void Dispose()
		{
			// Every entry is disposed before Clear, which leaves the collection empty and usable
			// again.
			foreach( KeywordFieldNameAssociation kfa in _keywords )
			{
				kfa.Dispose();
			}
			_keywords.Clear();
		}

		#endregion
	}
}
