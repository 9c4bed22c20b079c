/*
 * Search term that compares a file's numeric Status with a status picked from a drop-down list.
 * Item i of the list is the status text for value i, so the selected index is the status value
 * that Matches compares.
 */
using SyneRio.Library.File;
using System.Windows.Forms;
using SyneRio.Library.Search.Enums;
using System;
using SyneRio.Library.General;
using SyneRio.Library.File.Enums;

namespace SyneRio.Library.Search
{
  
    internal class FileItemSearchStatus: FileItemSearchTerm
    {
        int _selected_value = 0;
        ComboBox _user_value = new ComboBox();
        public FileItemSearchStatus( string column_name, string field_title)
            : base( column_name, field_title)
        {
            _user_value.DropDownStyle = ComboBoxStyle.DropDownList;
            // Fills entries 0 to MAX_STATUS - 1, which keeps each list index equal to its status
            // value.
            for (int i = 0; i < (int)FILE_STATUS.MAX_STATUS; i++)
            {
                _user_value.Items.Add(FileListItem.CreateStatusText(i));
            }
            // The handler is attached before SelectedIndex is set, so _selected_value follows the
            // list from the start.
            _user_value.SelectedIndexChanged += new EventHandler(_user_value_SelectedIndexChanged);
            _user_value.SelectedIndex = 0;
            _conditionControl = _user_value;
            _searchOperators = _common_operators;
        }

        private static SearchTermOperator[] _common_operators = { 
                            new SearchTermOperator("Is", (int)SearchOperatorTypes.IS ),
                            new SearchTermOperator("Is not", (int)SearchOperatorTypes.IS_NOT)
                                                              };

        void _user_value_SelectedIndexChanged(object sender, EventArgs e)
        {
            _selected_value = _user_value.SelectedIndex;
        }

        public override bool Matches(SyneRio.Library.File.FileListItem file_item)
        {
            bool ret = false;
            // Errors, such as having no operator chosen, are shown in a message box and give
            // false.
            try
            {
                switch ((SearchOperatorTypes)_selectedOperator.OperatorVal)
                {
                    case SearchOperatorTypes.IS:
                        ret = _selected_value == file_item.Status;
                        break;
                    case SearchOperatorTypes.IS_NOT:
                        ret = _selected_value != file_item.Status;
                        break;
                }
            }
            catch ( Exception e )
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
            // Returns the number as text, for example "2", not the status text.
            return _selected_value.ToString();
        }
    }
}
