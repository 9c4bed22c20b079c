/*
 * Carries a list of file names through a drag-and-drop under the DragFormat name, and lets the
 * drop target report the outcome through DragComplete.
 */
namespace SyneRio.Library.Search
{
    public class SearchListDragObject
    {
        private string[] _filenames;
        public string[] Filenames
        {
            get
            {
                return _filenames;
            }
        }

        public event DelegateSearchListDragObjectComplete DragComplete;

        public void SendDragComplete(bool success)
        {
            // Exceptions from handlers are swallowed, so a failing listener cannot break the
            // sender.
            try
            {
                if (DragComplete != null)
                {
                    DragComplete( this, success );
                }
            }
            catch
            { 
            }
        }

        public static string DragFormat
        {
            get
            {
                return "SearchListDragObject";
            }
        }

        public SearchListDragObject(string[] filenames)
        {
            _filenames = filenames;
        }
    }
}
