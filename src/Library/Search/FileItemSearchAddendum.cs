/*
 * Search term that tests a file's Addendum flag. The chosen operator (True or False) carries the
 * whole condition, so the condition control is a disabled, empty TextBox and the search value is
 * empty.
 */
using SyneRio.Library.File;
using System.Windows.Forms;
using SyneRio.Library.Search.Enums;
using System;

namespace SyneRio.Library.Search
{
  
    internal class FileItemSearchAddendum : FileItemSearchTerm
    {
        TextBox _user_value = new TextBox();
        public FileItemSearchAddendum(string column_name, string field_title)
            : base(column_name, field_title)
        {
            _user_value.Enabled = false;
            _conditionControl = _user_value; //Show a blank textfield so that there is something in the box
            _searchOperators = _common_operators;
        }

        private static SearchTermOperator[] _common_operators = { 
                            new SearchTermOperator("True", (int)SearchOperatorTypes.IS ),
                            new SearchTermOperator("False", (int)SearchOperatorTypes.IS_NOT)
                                                              };

        public override bool Matches(SyneRio.Library.File.FileListItem file_item)
        {
            bool ret = false;
            // If no operator is selected, this throws; the message is shown and the file does not
            // match.
            try
            {
                switch ((SearchOperatorTypes)_selectedOperator.OperatorVal)
                {
                    case SearchOperatorTypes.IS:
                        ret = file_item.Addendum;
                        break;
                    case SearchOperatorTypes.IS_NOT:
                        ret = !file_item.Addendum;
                        break;
                }
            }
            catch ( Exception e)
            {
                MessageBox.Show( e.Message );
            }
            return ret;
        }


        protected override string GetSearchOperatorText()
        {
            return _selectedOperator.ToString();
        }

        protected override string GetSearchValue()
        {
            // Empty because the operator text already states True or False.
            return "";
        }
    }
}
