/*
 * Lays out one row of a search form: a drop-down of search terms, a drop-down of the chosen term's
 * operators, and a panel showing that term's value control. Choosing a term refills the operator
 * list and swaps in the term's control. Choosing an operator stores it on the term itself, so the
 * term objects carry the user's choices.
 */
using System;
using System.Windows.Forms;

namespace SyneRio
{
    class SearchPanel : Panel
    {
        /// <summary>
        /// Gap in pixels placed before each of the three controls.
        /// </summary>
        public const int MARGIN = 10;

        ComboBox _propertyBox = new ComboBox();
        ComboBox _conditionOperator = new ComboBox();
        Panel _conditionValue = new Panel();
        FileItemKeywords _searchFieldKeywords = new FileItemKeywords();

        public FileItemSearchTerm SelectedSearchTerm
        {
            get
            {
                return (FileItemSearchTerm)_propertyBox.SelectedItem;
            }
        }

        public SearchPanel()
        {
            _propertyBox.SelectedIndexChanged += new EventHandler(_propertyBox_SelectedIndexChanged);
            _conditionOperator.SelectedIndexChanged += new EventHandler(_conditionOperator_SelectedIndexChanged);
            Controls.Add(_propertyBox);
            Controls.Add(_conditionOperator);
            Controls.Add(_conditionValue);
            // One row tall, matching the combo box.
            Height = _propertyBox.Height;
            _propertyBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _conditionOperator.DropDownStyle = ComboBoxStyle.DropDownList;
         }

        void _conditionOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedSearchTerm.SelectedOperator = (SearchTermOperator)_conditionOperator.SelectedItem;
        }

        void _propertyBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadOperatorConditions();
        }

        /// <summary>
        /// Clearing the items first and then setting SelectedIndex to 0 fires the operator handler,
        /// so the first operator is stored on the term. A term with no operators makes that
        /// assignment throw; the error is shown in a message box and the value panel is left
        /// unchanged.
        /// </summary>
        private void LoadOperatorConditions()
        {
            try
            {
                _conditionOperator.Items.Clear();
                FileItemSearchTerm selected_item = SelectedSearchTerm;
                foreach (SearchTermOperator op in selected_item.SearchOperators)
                {
                    _conditionOperator.Items.Add(op);
                }
                _conditionOperator.SelectedIndex = 0;
                _conditionValue.Controls.Clear();
                // Adding the term's control to this panel takes it from any previous parent, so a
                // control is shown in only one place at a time.
                _conditionValue.Controls.Add(selected_item.ConditionControl);
                selected_item.ConditionControl.Dock = DockStyle.Fill;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            // Any layout exception is swallowed, leaving the earlier sizes and positions in place.
            try
            {
                // Splits the width evenly among the three children, less the margin: a width of
                // 330 gives each 100 pixels, at left positions 10, 120 and 230.
                _propertyBox.Width = (Width / Controls.Count) - MARGIN;
                _conditionOperator.Width = (Width / Controls.Count) - MARGIN;
                _conditionValue.Width = (Width / Controls.Count) - MARGIN;

                _propertyBox.Left = MARGIN;
                _conditionOperator.Left = _propertyBox.Left + _propertyBox.Width + (MARGIN);
                _conditionValue.Left = _conditionOperator.Left + _conditionOperator.Width + (MARGIN);
            }
            catch
            {
            }
        }

       

        /// <summary>
        /// The term is added even if selecting it fails. When select is set, the selection fires
        /// the property handler and loads the operators. False is returned only when setting
        /// SelectedItem throws.
        /// </summary>
        public bool AddSearchTerm(FileItemSearchTerm search_term, bool select)
        {
            bool add_result = true;
            _propertyBox.Items.Add(search_term);
            try
            {
                if (select)
                {
                    _propertyBox.SelectedItem = search_term;
                }
            }
            catch
            {
                add_result = false;
            }
            return add_result;
        }
    }
}
