/*
 * A search term that tests one named keyword field of a file item against text typed into its
 * TextBox, using Is, Is not or Contains. The typed text is trimmed, lowercased and cached on every
 * change. Matches compares it with the item's value for that field, which is also lowercased and
 * trimmed.
 */
using System;
using System.Windows.Forms;

namespace SyneRio
{
	public class FileItemFieldSearchTerm : FileItemSearchTerm
	{
		private enum SearchOperatorTypes
		{
			IS = 0,
			IS_NOT, 
			CONTAINS
		};

		private string _field_name;
		private string _field_value = "";

		TextBox _user_value = new TextBox();

		/// <summary>
		/// Each array index equals its operator's enum value; GetSearchOperatorText relies on this
		/// to look up the label.
		/// </summary>
		private static SearchTermOperator[] _common_operators = 
			new SearchTermOperator[] { new SearchTermOperator("Is", (int)SearchOperatorTypes.IS), 
																 new SearchTermOperator("Is not", (int)SearchOperatorTypes.IS_NOT), 
																 new SearchTermOperator("Contains", (int)SearchOperatorTypes.CONTAINS)};

		public FileItemFieldSearchTerm(String column_name, String field_title, String field_name)
				: base(column_name, field_title)
		{
			_conditionControl = _user_value;
			_field_name = field_name;
			_searchOperators = _common_operators;
      
			_user_value.TextChanged += new EventHandler(_user_value_TextChanged);

			// Registers the heading/field-name pair in the keyword list inherited from the base
			// class.
			_keywords.AddKeyword(field_title, field_name);
		}

		void _user_value_TextChanged(object sender, EventArgs e)
		{
			_field_value = _user_value.Text.Trim().ToLower();
		}

		public override bool Matches(FileListItem file_item)
		{
			bool res = false;

			String user_value = _field_value;

			SearchOperatorTypes searchType = (SearchOperatorTypes)_selectedOperator.OperatorVal;

			String actual_value = file_item.GetKeywordValue(_field_name).ToLower().Trim();

			switch (searchType)
			{
				case SearchOperatorTypes.IS:
					res = String.Equals(user_value, actual_value, StringComparison.CurrentCultureIgnoreCase);
					break;

				case SearchOperatorTypes.IS_NOT:
					res = !String.Equals(user_value, actual_value, StringComparison.CurrentCultureIgnoreCase);
					break;

				case SearchOperatorTypes.CONTAINS:
					// A case-sensitive Contains is enough because both strings were lowercased. An
					// empty user value matches every item.
					res = actual_value.Contains(user_value);
					break;

			}

			return res;

		}

		protected override string GetSearchOperatorText()
		{
			int num = _selectedOperator.OperatorVal;
			return _common_operators[num].ToString();
		}

		protected override string GetSearchValue()
		{
			return _field_value;
		}
	}
}
