/*
 * Search term that compares one named field of a file with text typed in a TextBox, ignoring case
 * and surrounding spaces. The typed text is cached on every change. The constructor registers the
 * field in Keywords so that its value is loaded for each file before Matches runs.
 */
using System;
using System.Windows.Forms;
using SyneRio.Library.File;
using SyneRio.Library.Search.Enums;
using SyneRio.Library.General;

namespace SyneRio.Library.Search
{
    public class FileItemFieldSearchTerm : FileItemSearchTerm
    {
        private string _field_name;
        private TextBox _user_value = new TextBox();
        private string _field_value = "";

        private static SearchTermOperator[] _common_operators = { 
                            new SearchTermOperator("Is", (int)SearchOperatorTypes.IS ),
                            new SearchTermOperator("Is not", (int)SearchOperatorTypes.IS_NOT),
                            new SearchTermOperator("Contains", (int)SearchOperatorTypes.CONTAINS),
                                                              };
        public FileItemFieldSearchTerm(string column_name, string field_title, string field_name)
            : base(column_name, field_title)
        {
            _conditionControl = _user_value;
            _field_name = field_name;
            _searchOperators = _common_operators;
            _user_value.TextChanged += new EventHandler(_user_value_TextChanged);
            // Adds the title-to-field pair so that CreateDatabase includes this field in the
            // values QueryAddFile loads.
            _keywords.AddKeyword(field_title, field_name);
        }

        void _user_value_TextChanged(object sender, EventArgs e)
        {
            // Stored already trimmed and lower-cased, so both Matches and SearchCondition see that
            // form.
            _field_value = _user_value.Text.Trim().ToLower();
        }


        public override bool Matches(SyneRio.Library.File.FileListItem file_item)
        {
            bool ret = false;
            string search_val =_field_value;// Lower case for case insensitve comparison
            string file_val = file_item.GetKeywordValue(_field_name).ToLower().Trim(); // Lower case for case insensitve comparison
            switch ((SearchOperatorTypes)_selectedOperator.OperatorVal)
            {
                case SearchOperatorTypes.IS:
                    ret = string.Equals( search_val, file_val, StringComparison.CurrentCultureIgnoreCase);
                    break;
                case SearchOperatorTypes.IS_NOT:
                    ret = !string.Equals( search_val, file_val, StringComparison.CurrentCultureIgnoreCase) ;
                    break;
                case SearchOperatorTypes.CONTAINS:
                    // If the box is empty, every file value contains the empty string, so Contains
                    // matches all files.
                    ret = file_val.Contains(search_val);
                    break;
            }
            return ret;
        }

        protected override string GetSearchOperatorText()
        {
            return _selectedOperator.ToString();
        }

        protected override string GetSearchValue()
        {
            return _field_value;
        }
    }
}
