using System;
using System.Windows.Forms;

namespace SyneRio
{
    /// <summary>
    /// Creates the drop-down lists of file parameters and operators used in the search area of the file browser.
    /// This subclass applies to the file date parameters.
    /// </summary>
    public class FileItemDateSearchTerm : FileItemSearchTerm
    {
        private DateFields _date_field;
        private DateTime _selected_date;
        private DateTimePicker _selected_value = new DateTimePicker();


        /// <summary>
        /// Used to uniquely identify the various date field
        /// differences in the public constructor (and elsewhere).
        /// </summary>
        public enum DateFields { DateCreated, DateSent, DateModified, DateRequired, DateCompleted };


        /// <summary>
        /// Used to more easily track what operator as selected in the Combo operator drop-down list
        /// </summary>
        private enum SearchOperatorTypes { IS, LESS, GREATER };

        /// <summary>
        /// Used to store the search operators appropriate for the search field in this class.
        /// Set in the constructor.
        /// </summary>
        static private SearchTermOperator[] _common_operators = 
            new SearchTermOperator[] 
            {
                new SearchTermOperator(
                    "Is",
                    (int)SearchOperatorTypes.IS),
                new SearchTermOperator(
                    "Is before",
                    (int)SearchOperatorTypes.LESS),
                new SearchTermOperator(
                    "Is after",
                    (int)SearchOperatorTypes.GREATER)
            };

        /// <summary>
        /// The constructor must be passed the information needed to populate the grid column names
        /// (used by the main form to search the grid data) and the search
        /// </summary>
        /// <param name="column_name">The column name assigned to the DataGridViewColumns in the main form</param>
        /// <param name="field_title">The text drawn in the Columns drop-down list in the main form</param>
        /// <param name="date_field">The value from the enumeration listing the different date fields</param>
        public FileItemDateSearchTerm(string column_name, string field_title, DateFields date_field)
            : base(column_name, field_title)
        {
            // The picker is exposed as the condition control so the form can host it; its value is
            // copied into _selected_date on every change.
            _conditionControl = _selected_value;
            _date_field = date_field;
            _selected_value.ValueChanged += new EventHandler(_selected_value_ValueChanged);
            // Seed from the picker's initial value so matching works before the user changes
            // anything.
            _selected_date = _selected_value.Value;
            // All instances share one static operator array; changing its elements affects every
            // date term.
            _searchOperators = _common_operators;
        }

        private void _selected_value_ValueChanged(object sender, EventArgs e)
        {
            _selected_date = _selected_value.Value;
        }

        /// <summary>
        /// Some of the comparisons here ignore the time of the date.  This comparison will take only the date
        /// from the selected_date (although the time will appear in the list box), and compare it to the values
        /// in the FileListItem object.  Some of the FileListItem objects have date and time information, and some
        /// only have date information.  The date information for the selected_date object has to be expanded to
        /// a full datetime for a correct comparison.  For dates with only a date for both objects, the time part
        /// of the date is zero for both.  For objects with both date and time, the time for the selected_date
        /// is arbitrarily assigned to 0:00 for the purposes of this comparison, even though it is not 0:00 in the
        /// textbox.
        /// </summary>
        /// <param name="file_item">The file list item to compare to this object</param>
        /// <returns></returns>
        public override bool Matches(FileListItem file_item)
        {
            bool result = false;
            try
            {
                // Only the day part is compared, so a picked 14:30 still matches items from any
                // time that day.
                DateTime selected_date = _selected_date.Date;
                DateTime item_date = DateTime.MinValue;

                switch (_date_field)
                {
                    case DateFields.DateCompleted:
                        item_date = file_item.DateCompleted.Date;
                        break;
                    case DateFields.DateCreated:
                        item_date = file_item.DateCreated.Date;
                        break;
                    case DateFields.DateModified:
                        item_date = file_item.DateModified.Date;
                        break;
                    case DateFields.DateRequired:
                        item_date = file_item.DateRequired.Date;
                        break;
                    case DateFields.DateSent:
                        item_date = file_item.DateSent.Date;
                        break;
                }

                // Item dates equal to the DateTime minimum or maximum day are treated as unset and
                // never match, whatever the operator.
                if (item_date != DateTime.MaxValue.Date && item_date != DateTime.MinValue.Date)
                {
                    // OperatorVal is cast straight to the enum, so operators must come from
                    // _common_operators; an unknown value leaves the result false.
                    switch ((SearchOperatorTypes)_selectedOperator.OperatorVal)
                    {
                        case SearchOperatorTypes.GREATER:
                            result = item_date.CompareTo(selected_date) > 0;
                            break;
                        case SearchOperatorTypes.LESS:
                            result = item_date.CompareTo(selected_date) < 0;
                            break;
                        case SearchOperatorTypes.IS:
                            result = item_date.CompareTo(selected_date) == 0;
                            break;
                    }
                }
            }
            catch { }

            return result;
        }

        protected override string GetSearchOperatorText()
        {
            // OperatorVal doubles as an index into _common_operators, which holds because each
            // entry's value equals its position (IS 0, LESS 1, GREATER 2).
            int index = (int)_selectedOperator.OperatorVal;
            return _common_operators[index].ToString();
        }

        protected override string GetSearchValue()
        {
            // Example: a picked date of 5 March 2024 shows as "05-Mar-2024"; the month
            // abbreviation follows the current culture.
            return _selected_date.Date.ToString("dd-MMM-yyyy"); 
        }
    }
}
