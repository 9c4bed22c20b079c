using System.Windows.Forms;

namespace SyneRio
{
    /// <summary>
    /// Base for one column's search criterion: subclasses supply the operator list, the condition
    /// control and the matching rule, and ToString gives the caption shown in the column list.
    /// </summary>
    public abstract class FileItemSearchTerm
    {
        private string _grid_column_name;
        protected FileItemKeywords _keywords = new FileItemKeywords();
        /// <summary>
        /// Set by subclasses in their constructors; stays null until a subclass assigns it.
        /// </summary>
        protected Control _conditionControl;
        protected SearchTermOperator[] _searchOperators;
        /// <summary>
        /// Left null until assigned; subclasses read it in Matches and operator text, so set it
        /// before either runs.
        /// </summary>
        protected SearchTermOperator _selectedOperator;

        private string _text;

        public FileItemSearchTerm (string column_name, string text)
        {
            _grid_column_name = column_name;
            _text = text;
        }

        public string GridColumnName
        {
            get
            {
                return _grid_column_name;
            }
        }

        public FileItemKeywords Keywords
        {
            get
            {
                return _keywords;
            }
        }

        /// <summary>
        /// Computed on each read from the current operator, so it follows later changes to
        /// SelectedOperator.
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

        public override string ToString()
        {
            return _text;
        }

        protected abstract string GetSearchOperatorText();
        protected abstract string GetSearchValue();
        
        /// <summary>
        /// Compares this file item search criterion to the given file list item, and determines whether
        /// the given file fits the criterion.
        /// </summary>
        /// <param name="file_item">The file to compare to this object's browser item</param>
        /// <returns>A boolean indicating whether the given file list item passes the given file
        /// item search criterion</returns>
        public abstract bool Matches (FileListItem file_item);
    }
}
