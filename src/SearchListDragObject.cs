#region References

using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion

namespace SyneRio
 {
	/// <summary>
	/// This object is used to communicate when a drag & drop operation is complete.
	/// </summary>
	/// <param name="success">When true, the operation succeeded; when false it failed.</param>
	public delegate void DelegateSearchListDragObjectComplete(SearchListDragObject sender, bool success);

	/// <summary>
	/// This object is dragged between controls.
	/// Usage:
	///	string file = "testfile.txt";
	///	SearchListDragObject test_object = new SearchListDragObject(new string[] { file });
	///	IDataObject dragDropData = new DataObject(SearchListDragObject.DragFormat, test_object);
	///	DoDragDrop(dragDropData, DragDropEffects.Copy);
	///	Can then be extracted with:
	///	void OnDropObject(object sender, DragEventArgs e)
	///	{
	///		string message = "";
	///		IDataObject dd = e.Data;
	///		if (dd.GetDataPresent(SearchListDragObject.DragFormat))
	///		{
	///			SearchListDragObject dragObject = (SearchListDragObject)e.Data.GetData(SearchListDragObject.DragFormat);
	///			message += dragObject.Filenames[0];
	///		}
	///	}
	/// </summary>
	public class SearchListDragObject
	{
		/** Events */

		/// <summary>
		/// Event fired when the drop operation is complete
		/// </summary>
		public event DelegateSearchListDragObjectComplete DragComplete;

		/** Private Fields */
		private string[] _filenames;

		/** Public */
		/// <summary>
		/// Accessor for the files contained in this object.
		/// </summary>
		public string[] Filenames { get { return _filenames; } }

		/// <summary>
		/// Send an announcement that the operation is complete.
		/// </summary>
		public void SendDragComplete(bool success)
		{
			// Handler exceptions are swallowed so a failing listener cannot disrupt the drop that
			// calls this.
			try
			{
				if (this.DragComplete != null)
				{
					this.DragComplete(this, success);
				}
			}
			catch
			{
				// eat the message
			}
		}

		/// Define a format constant that can be used for the SearchListDragObject.  Kinda like a MIME type.
		public static string DragFormat { get { return ("SearchListDragObject"); } }

		/** Constructors */
		public SearchListDragObject(string[] filenames)
		{
			// The array is stored as given, so later changes by the caller show through Filenames.
			_filenames = filenames;
		}
	}
}
