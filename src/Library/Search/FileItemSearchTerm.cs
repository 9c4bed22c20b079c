using System.Windows.Forms;
using SyneRio.Library.File;
using SyneRio.Library.Search.Enums;
using Obnozo.IntelligentAudioFile;
using SyneRio.Library.General;

namespace SyneRio.Library.Search
{
    /// <summary>
    /// A single criterion of a search: it supplies its operators, the input control and the
    /// matching rule for a file item.
    /// </summary>
    public abstract class FileItemSearchTerm
    {
        protected FileItemKeywords _keywords = new FileItemKeywords();

        private string _grid_column_name;
        private string _text;
        protected Control _conditionControl;
        protected SearchTermOperator[] _searchOperators;
        /// <summary>
        /// This is null until a caller sets SelectedOperator; subclasses use it in Matches and in
        /// the operator text.
        /// </summary>
        protected SearchTermOperator _selectedOperator;

        /// <summary>
        /// Returns the text that describes the operator.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetSearchOperatorText();

        /// <summary>
        /// Returns the text that describes the value entered by the user.
        /// For example if the user enters a date, the equivalent text is
        /// returned.
        /// </summary>
        protected abstract string GetSearchValue();

        public string GridColumnName { get { return _grid_column_name; } }
        /// <summary>
        /// Returns the text that describes the selected operator.
        /// </summary>
        public string SearchTermOperator
        {
            get
            {
                return GetSearchOperatorText();
            }
        }

        public string SearchCondition
        {
            get
            {
                return GetSearchValue();
            }
        }

        /// <summary>
        /// A list of keywords required to identify every FileItem is
        /// stored in the search term.
        /// </summary>
        public FileItemKeywords Keywords
        {
            // Returns the live collection, so callers that add to it change this term.
            get
            {
                return _keywords;
            }
        }

        /// <summary>
        /// Call this function to determine if a file item matches
        /// this search term.
        /// </summary>
        /// <returns></returns>
        public abstract bool Matches(FileListItem file_item);

        public FileItemSearchTerm(string column_name, string text)
        {
            _grid_column_name = column_name;
            _text = text;
        }

        public SearchTermOperator[] SearchOperators
        {
            get
            {
                return _searchOperators;
            }
        }

        public SearchTermOperator SelectedOperator
        {
            get
            {
                return _selectedOperator;
            }
            set
            {
                _selectedOperator = value;
            }
        }

        public Control ConditionControl
        {
            get
            {
                return _conditionControl;
            }
        }


        /// <summary>
        /// ToString gives the display title, which is also what is written as SearchParameter in
        /// the report database.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}
