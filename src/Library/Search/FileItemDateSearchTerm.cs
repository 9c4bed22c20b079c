/*
 * Search term that tests one of a file's dates against a date chosen in a DateTimePicker, ignoring
 * the time of day. The picker is the term's condition control, and its ValueChanged handler keeps
 * _selected_date current. Matches picks the file date named by _date_field and compares it using
 * Is, Is before or Is after.
 */
using System;
using System.Windows.Forms;
using SyneRio.Library.File;
using SyneRio.Library.Search.Enums;
using Obnozo.IntelligentAudioFile;

namespace SyneRio.Library.Search
{
    public class FileItemDateSearchTerm : FileItemSearchTerm
    {
        private DateFields _date_field;
        private DateTimePicker _selected_value = new DateTimePicker();
        /// <summary>
        /// Copy of the picker's value, read by Matches and GetSearchValue.
        /// </summary>
        private DateTime _selected_date;

        private static SearchTermOperator[] _common_operators = { 
                            new SearchTermOperator("Is", (int)SearchOperatorTypes.IS ),
                            new SearchTermOperator("Is before", (int)SearchOperatorTypes.LESS),
                            new SearchTermOperator("Is after", (int)SearchOperatorTypes.GREATER)
                                                              };
        public FileItemDateSearchTerm(string column_name, string field_title, DateFields date_field ): base( column_name, field_title)
        {
            _conditionControl = _selected_value;
            _date_field = date_field;
            _selected_value.ValueChanged += new EventHandler(_selected_value_ValueChanged);
            // Seeded from the picker's initial value, the current date and time, so the term works
            // before the user changes it.
            _selected_date = _selected_value.Value;
            _searchOperators = _common_operators;
        }

        void _selected_value_ValueChanged(object sender, EventArgs e)
        {
            _selected_date = _selected_value.Value;
        }


        public override bool Matches(SyneRio.Library.File.FileListItem file_item)
        {
            bool ret = false;
            // If no operator has been selected, the dereference below throws and the catch returns
            // false.
            try
            {
                // Remove time from selected date.
                DateTime selected_date = _selected_date.Date;

                DateTime test_date = DateTime.MinValue;
                switch (_date_field)
                {
                    case DateFields.DateCreated:
                        test_date = file_item.DateCreated;
                        break;
                    case DateFields.DateSent:
                        test_date = file_item.DateSent;
                        break;
                    case DateFields.DateCompleted:
                        test_date = file_item.DateCompleted;
                        break;
                    case DateFields.DateModified:
                        test_date = file_item.DateModified;
                        break;
                    case DateFields.DateRequired:
                        test_date = file_item.DateRequired;
                        break;
                }
                // For example, a selected time of 14:30 and a file time of 09:00 on the same day
                // both reduce to midnight, so Is matches and Is before and Is after do not.
                test_date = test_date.Date; //Remove time from test date

                // A file date at DateTime.MinValue or MaxValue never matches under any operator.
                // This includes any DateFields value not listed above, which leaves MinValue.
                if ( (test_date != DateTime.MaxValue.Date) && (test_date != DateTime.MinValue.Date))
                switch ((SearchOperatorTypes)_selectedOperator.OperatorVal)
                {
                    case SearchOperatorTypes.IS:
                        ret = test_date.CompareTo(selected_date) == 0;
                        break;

                    case SearchOperatorTypes.GREATER:
                        ret = test_date.CompareTo(selected_date) > 0;
                        break;

                    case SearchOperatorTypes.LESS:
                        ret = test_date.CompareTo(selected_date) < 0;
                        break;
                }
            }
            catch
            {
 
            }
           
            return ret;
        }

       

        protected override string GetSearchOperatorText()
        {
            int op = _selectedOperator.OperatorVal;
            return _common_operators[op].ToString();
        }

        protected override string GetSearchValue()
        {
            // The text has the day, the current culture's abbreviated month name and a four-digit
            // year.
            return _selected_date.Date.ToString("dd-MMM-yyyy");
        }
    }
}
