/*
 * Pairs an operator's display text with its numeric value. ToString returns the text, while
 * Matches switches on OperatorVal.
 */
namespace SyneRio.Library.Search
{
    public class SearchTermOperator
    {
        private string _text;
        private int _operator;
        public override string ToString()
        {
            return _text;
        }
        public SearchTermOperator(string text, int operator_val)
        {
            _text = text;
            _operator = operator_val;
        }


        public int OperatorVal
        {
            get
            {
                return _operator;
            }
        }
    }
}
