/*
 * Pairs a display text with a field name; instances sort by field name but convert to a string as
 * their text.
 */
using System;

namespace SyneRio.Library.General
{
    public class KeywordFieldNameAssociation
        : IComparable, IDisposable
    {
        public string FieldName
        {
            get { return this._fieldName; }
            set { this._fieldName = value; }
        }

        #region IComparable Members

        /// <summary>
        /// Compares FieldName values with String.Compare, which is culture-sensitive and sorts a
        /// null name first; obj must be a KeywordFieldNameAssociation or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            KeywordFieldNameAssociation right = (KeywordFieldNameAssociation)obj;
            return String.Compare(this.FieldName, right.FieldName);
        }

        #endregion

        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>
        /// String conversion gives Text, not FieldName, even though ordering uses FieldName.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }

        #region constructors/destructors

        public KeywordFieldNameAssociation(string text, string field_name)
        {
            this._text = text;
            this._fieldName = field_name;
        }

        /// <summary>
        /// Copies both string references from right.
        /// </summary>
        public KeywordFieldNameAssociation(KeywordFieldNameAssociation right)
        {
            this._text = right._text;
            this._fieldName = right._fieldName;
        }

        /// <summary>
        /// Clears both fields; afterwards Text and FieldName return null.
        /// </summary>
        public void Dispose()
        {
            this._text = null;
            this._fieldName = null;
        }

        #endregion

        private string _fieldName;
        private string _text;
    }
}
