/*
 * Bundles a drag payload: the queue tree node the drag started from and the dragged file names,
 * both set once at construction and exposed through getters, with DragFormat giving a fixed format
 * name.
 */
namespace SyneRio
{
    /// <summary>
    /// The unique object passed ot the drag-n-drop process.
    /// </summary>
    class QueueListDragObject
    {
        QueueTreeNode _origin;

        /// <summary>
        /// Stored as passed, not copied, so later changes to the caller's array show through
        /// Filenames.
        /// </summary>
        string[] _filenames;
        public QueueListDragObject(QueueTreeNode origin, string[] filenames)
        {
            _origin = origin;
            _filenames = filenames;
        }

        public QueueTreeNode Origin
        {
            get
            {
                return _origin;
            }
        }

        public string[] Filenames
        {
            get
            {
                return _filenames;
            }
        }

        public static string DragFormat
        {
            get
            {
                return "QueueListDragObject";
            }
        }
    }
}
