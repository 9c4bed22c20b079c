/*
 * Lays out one search condition as three side-by-side parts: a list of search terms, a list of
 * that term's operators, and a host panel for the term's own value control. Choosing a term
 * reloads the operators and swaps in its value control. Choosing an operator writes it back onto
 * the term object, so the selected FileItemSearchTerm itself holds the condition. Terms come only
 * through AddSearchTerm.
 */
using System;
using System.Windows.Forms;
using SyneRio.Library.Search;
using SyneRio.Library.File;

namespace SyneRio.Components
{
    class SearchPanel : Panel
    {
        /// <summary>
        /// Gap in pixels placed before each of the three child controls in OnResize.
        /// </summary>
        public const int MARGIN = 10;
        private ComboBox _propertyBox = new ComboBox(); 
        private ComboBox _conditionOperator = new ComboBox();
        private Panel _conditionValue = new Panel();
        private FileItemKeywords _searchFieldKeywords = new FileItemKeywords();
        
        #region public properties
        /// <summary>
        /// Null while no term is selected; the cast assumes every item in the list is a
        /// FileItemSearchTerm.
        /// </summary>
        public FileItemSearchTerm SelectedSearchTerm
        {
            get
            { return (FileItemSearchTerm)_propertyBox.SelectedItem; }
        }
        #endregion

        #region constructors

        /// <summary>
        /// The panel is only as tall as one combo box, so all three parts share a single row.
        /// </summary>
        public SearchPanel()
            : base()
        {
            _propertyBox.SelectedIndexChanged += new EventHandler(_propertyBox_SelectedIndexChanged);
            _conditionOperator.SelectedIndexChanged += new EventHandler(_conditionOperator_SelectedIndexChanged);
            this.Controls.Add(_propertyBox);
            this.Controls.Add(_conditionOperator);
            this.Controls.Add(_conditionValue);
            this.Height = _propertyBox.Height;
            _propertyBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _conditionOperator.DropDownStyle = ComboBoxStyle.DropDownList;
            
        }
        
        #endregion

        #region private methods

        /// <summary>
        /// Setting SelectedIndex to 0 raises the operator handler, so the term's SelectedOperator
        /// is reset to its first operator on every term change. A term with no operators throws
        /// there, shows the error in a message box, and leaves the previous value control in place.
        /// </summary>
        private void LoadOperatorConditions()
        {
            try
            { 
                _conditionOperator.Items.Clear();

                FileItemSearchTerm search_term = SelectedSearchTerm;

                foreach (SearchTermOperator search_operator in search_term.SearchOperators)
                {
                    _conditionOperator.Items.Add(search_operator);
                }

                _conditionOperator.SelectedIndex = 0;

                _conditionValue.Controls.Clear();
                _conditionValue.Controls.Add(search_term.ConditionControl);
                search_term.ConditionControl.Dock = DockStyle.Fill;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Selects this item in the list, if 'select' is true
        /// </summary>
        public bool AddSearchTerm(FileItemSearchTerm search_term, bool select)
        {
            bool index_found = true;

            _propertyBox.Items.Add(search_term);

            try
            {
                if(select)
                {
                    _propertyBox.SelectedItem = search_term;
                }
            }
            catch 
            {
                index_found = false;
            }

            return index_found;
        }

        #endregion

        #region event handlers
        void _propertyBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadOperatorConditions();

        }

        void _conditionOperator_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Stores the operator on the term object rather than in the panel, so the condition
            // survives switching to another term and back.
            this.SelectedSearchTerm.SelectedOperator = (SearchTermOperator)_conditionOperator.SelectedItem;
        }

        #endregion

        #region overrides

        /// <summary>
        /// Each child gets an equal share of the width minus MARGIN, laid out left to right. At a
        /// width of 330 with three controls, each is 100 wide, at lefts 10, 120 and 230.
        /// </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            try
            {
                _propertyBox.Width = this.Width / this.Controls.Count - MARGIN;
                _conditionOperator.Width = this.Width / this.Controls.Count - MARGIN;
                _conditionValue.Width = this.Width / this.Controls.Count - MARGIN;
                _propertyBox.Left = MARGIN;
                _conditionOperator.Left = _propertyBox.Left + _propertyBox.Width + MARGIN;
                _conditionValue.Left  = _conditionOperator.Left + _conditionOperator.Width + MARGIN;
            }
            catch { }
        }






        #endregion




    }
}
