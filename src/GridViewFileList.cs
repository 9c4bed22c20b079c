/*
 * A DataGridView subclass that shows one FileListItem per row, with the item kept in the row's
 * Tag. RefreshGridRow removes rows whose item is missing or whose file no longer exists. For the
 * rows it keeps, it colours the text by deadline and writes every cell from the item, choosing the
 * value by column name or keyword. SortCompare sorts the date and number columns by the item's
 * fields instead of by cell text. SelectedItems packs the full paths of the selected rows into a
 * SearchListDragObject and passes that object's completion back out through this grid's
 * DragComplete.
 */
#region References
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
#endregion // References

namespace SyneRio
{
	public class GridViewFileList : DataGridView
	{
		/** Private Data */
		private FileItemKeywords _gridViewFieldKeywords = new FileItemKeywords();
		
		/** Constructors */
		public GridViewFileList()
		{
			// Rows are added and removed only by code, as RefreshGridRow does.
			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
			this.AllowUserToResizeRows = false;

			this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			// Users cannot edit cells. Every value comes from RefreshGridRow.
			this.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.RowHeadersVisible = false;
			this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// DataGridView raises SortCompare only when the grid is not data-bound, so rows must
			// be added directly for the custom sorting to apply.
			this.SortCompare += new DataGridViewSortCompareEventHandler(this.GridViewFileList_SortCompare);
		}

		/** Event */
		public event DelegateSearchListDragObjectComplete DragComplete;

		/** Public Fields */
		/// <summary>
		/// Return the Grid View Keywords object for this Grid View
		/// </summary>
		public FileItemKeywords FieldKeywords { get { return _gridViewFieldKeywords; } }

		/// <summary>
		/// Get the files in the currently selected rows for a drag-drop
		/// operation.
		/// </summary>
		public SearchListDragObject SelectedItems 
		{
			get
			{
				// The result is null when no row is selected, so callers must check before
				// starting a drag.
				SearchListDragObject obj = null;
				DataGridViewSelectedRowCollection rows = this.SelectedRows;

				if (rows.Count > 0)
				{
					string[] filenames = new string[rows.Count];
					for (int i = 0; i < rows.Count; i++)
					{
						int row_index = rows[i].Index;
						// Every selected row must hold a FileListItem in Tag, or this cast or the
						// FullPath read throws.
						FileListItem item = (FileListItem)this.Rows[row_index].Tag;
						filenames[i] = item.FullPath;
					}

					obj = new SearchListDragObject(filenames);
					// Each read builds a new object and subscribes to it. When the drop target
					// calls SendDragComplete, the result is forwarded through this grid's
					// DragComplete.
					obj.DragComplete += new DelegateSearchListDragObjectComplete(this.drag_object_DragComplete);
				}

				return (obj);
			}
		}

		/** Private Properties */
		private static TimeSpan TimeRequired4Hours { get { return (TimeSpan.FromHours(4)); } }

		/** Private Functions */
		private void drag_object_DragComplete(SearchListDragObject sender, bool success)
		{
			if (this.DragComplete != null)
			{
				this.DragComplete(sender, success);
			}
		}

		/// <summary>
		/// Columns not matched here leave Handled false, so the grid falls back to comparing cell
		/// text. That fallback would put "10/1" before "9/1", which is why dates compare DateTime
		/// values.
		/// </summary>
		private void GridViewFileList_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			string columnName = e.Column.Name;
			FileListItem item1 = (FileListItem)this.Rows[e.RowIndex1].Tag;
			FileListItem item2 = (FileListItem)this.Rows[e.RowIndex2].Tag;

			if (columnName == FileListColumnHeader.REQUIRED_HEADING)
			{
				e.SortResult = DateTime.Compare(item1.DateRequired, item2.DateRequired);
				e.Handled = true;
			}
			else if (columnName == FileListColumnHeader.STATUS_HEADING)
			{
				// Only the sign matters here. Statuses 2 and 5 give -3, so the first row sorts
				// first when ascending.
				e.SortResult = item1.Status - item2.Status;
				e.Handled = true;
			}
			else if (columnName == "F_Addendum")
			{
				e.SortResult = item1.SortAddendum - item2.SortAddendum;
				e.Handled = true;
			}
			else if (columnName == FileListColumnHeader.LAST_MODIFIED_HEADING)
			{
				e.SortResult = DateTime.Compare(item1.DateModified, item2.DateModified);
				e.Handled = true;
			}
			else if (columnName == FileListColumnHeader.PERCENTAGE_HEADING)
			{
				e.SortResult = item1.Percentage - item2.Percentage;
				e.Handled = true;
			}
			else if (columnName == FileListColumnHeader.DATE_SENT_HEADING)
			{
				e.SortResult = DateTime.Compare(item1.DateSent, item2.DateSent);
				e.Handled = true;
			}
			else if (columnName == FileListColumnHeader.DATE_COMPLETED_HEADING)
			{
				e.SortResult = DateTime.Compare(item1.DateCompleted, item2.DateCompleted);
				e.Handled = true;
			}
			else if (columnName == FileListColumnHeader.DATE_CREATED_HEADING)
			{
				e.SortResult = DateTime.Compare(item1.DateCreated, item2.DateCreated);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Update the list of files that show in the Grid View Control
		/// </summary>
		public void RefreshGridRow(DataGridViewRow row)
		{
			// Get the item corresponding to this row
			if (row.Tag == null)
			{
				// A row without an item is dropped. The method returns because the row has left
				// the grid.
				row.DataGridView.Rows.Remove(row);
				return;
			}
			FileListItem item = (FileListItem)row.Tag;

			// Skip non-existent files
			if (!item.FileExists)
			{
				row.DataGridView.Rows.Remove(row);
				return;
			}

			// Adjust the text color of the item based on the Required By time
			Color row_color = Color.Black;
			// The first matching test wins, so Urgent overrides an overdue date. For example, a
			// file due in two hours is not before now but is before now plus four hours, so it
			// shows RoyalBlue, while one due yesterday shows Purple.
			if (item.Urgent)
				row_color = Color.Red;
			else if (item.DateRequired < DateTime.Now)
				row_color = Color.Purple;
			else if (item.DateRequired < DateTime.Now + TimeRequired4Hours)
				row_color = Color.RoyalBlue;
			else if (item.RequiredToday)
				row_color = Color.Cyan;
			row.DefaultCellStyle.ForeColor = row_color;

			// Now update the data
			foreach (DataGridViewColumn column in row.DataGridView.Columns)
			{
				string column_name = column.Name;
				// Cells are written by column index, whatever the display order.
				int index = column.Index;
				// The empty default clears any column that matches nothing, including a keyword
				// column the item lacks.
				string cell_value = "";

				// Set the value of the corresponding cell
				if (column_name == FileListColumnHeader.FILENAME_HEADING)
				{
					cell_value = item.Filename;
				}
				else if (column_name == FileListColumnHeader.PATH_HEADING)
				{
					cell_value = Path.GetDirectoryName(item.FullPath);
				}
				else if (column_name == FileListColumnHeader.REQUIRED_HEADING)
				{
					cell_value = item.RequiredByText;
				}
				else if (column_name == FileListColumnHeader.STATUS_HEADING)
				{
					cell_value = item.StatusText;
				}
				else if (column_name == "F_Addendum")
				{
					cell_value = item.AddendumText;
				}
				else if (column_name == FileListColumnHeader.LAST_MODIFIED_HEADING)
				{
					DateTime date_modified = item.DateModified;
					cell_value = date_modified.ToString();
				}
				else if (column_name == FileListColumnHeader.PERCENTAGE_HEADING)
				{
					cell_value = item.Percentage.ToString();
				}
				else if (column_name == FileListColumnHeader.DATE_SENT_HEADING)
				{
					DateTime date_sent = item.DateSent;
					cell_value = date_sent.ToString();
				}
				else if (column_name == FileListColumnHeader.DATE_CREATED_HEADING)
				{
					cell_value = item.DateCreated.ToString();
				}
				else if (column_name == FileListColumnHeader.DATE_COMPLETED_HEADING)
				{
					// DateTime.MaxValue marks an item with no completion date and shows as a blank
					// cell.
					cell_value = item.DateCompleted == DateTime.MaxValue ? "" : item.DateCompleted.ToString();
				}
				else
				{
					// Look for a keyword
					bool found_it = false;
					// The loop stops at the first keyword whose FieldName equals the column name.
					for (int i = 0; (i < item.NumKeywords) && (found_it == false); i++)
					{
						KeywordFieldNameAssociation keyinfo = item.GetKeyword(i);
						if (column_name == keyinfo.FieldName)
						{
							cell_value = item.GetKeywordValue(keyinfo.FieldName);
						}
					}
				}
				// Every column is rewritten on each refresh, so stale values never remain.
				row.Cells[index].Value = cell_value;
			}
		}
	}
}
