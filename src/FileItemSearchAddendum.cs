/*
 * Implements a search term that tests a file item's Addendum flag. The operator list offers only
 * True and False, and the inherited condition control is a disabled text box because no value has
 * to be typed. Matches reads the selected operator to decide whether the flag must be set or
 * clear.
 */
using System;
using System.Windows.Forms;

namespace SyneRio
{
    class FileItemSearchAddendum : FileItemSearchTerm
    {
        TextBox _user_value = new TextBox();

        /// <summary>
        /// Shared by every instance; the OperatorVal of each entry equals its index here, which
        /// GetSearchOperatorText relies on.
        /// </summary>
        private static SearchTermOperator[] _common_operators = new SearchTermOperator[]
        {
            new SearchTermOperator("True", (int)SearchOperatorTypes.IS),
            new SearchTermOperator("False", (int)SearchOperatorTypes.IS_NOT),
        };


        private enum SearchOperatorTypes
        {
            IS,
            IS_NOT
        }

        public FileItemSearchAddendum(string column_name, string field_title)
            :base (column_name, field_title)
        {
            _user_value.Enabled = false;
            _conditionControl = _user_value;
            _searchOperators = _common_operators;
        }

        /// <summary>
        /// If no operator is selected, or any other exception occurs, a message box shows the error
        /// and the item is reported as not matching.
        /// </summary>
        public override bool Matches( FileListItem file_item)
        {
            bool matches = false;
            try
            {
                switch ((SearchOperatorTypes)_selectedOperator.OperatorVal)
                {
                    case SearchOperatorTypes.IS:
                        matches = file_item.Addendum;
                        break;
                    
                    case SearchOperatorTypes.IS_NOT:
                        matches = !file_item.Addendum;
                        break;
                    
                }
                    
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return matches;
        }

        /// <summary>
        /// Looks the text up using OperatorVal as an array index, so IS maps to entry 0 ("True")
        /// and IS_NOT to entry 1 ("False").
        /// </summary>
        protected override string GetSearchOperatorText()
        {
            int op_idx = (int)_selectedOperator.OperatorVal;
            return _common_operators[op_idx].ToString();
        }

        protected override string GetSearchValue()
        {
            // Returns an empty string because the operator alone carries the condition.
            return "";
        }
    }
}
