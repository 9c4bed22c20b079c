/*
 * Shows file items in a read-only, full-row-select grid in which every row carries its
 * FileListItem in Tag. RefreshGridRow fills a row's cells by column name and colours it by due
 * time. It drops rows whose item is null or whose file no longer exists. The custom sort reads the
 * same Tag objects, so date and number columns sort by value rather than by their display text.
 * SelectedItems packs the selected files' paths into a drag object whose completion is re-raised
 * through DragComplete.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using SyneRio.Library.Search;
using SyneRio.Library.File;
using SyneRio.Library.General;

namespace SyneRio.Components
{
    public class GridViewFileList  : DataGridView 
    {
        /// <summary>
        /// The window for "due soon" in RefreshGridRow. A new four-hour span is built on each read.
        /// </summary>
        private static TimeSpan TimeRequired4Hours 
        {
            get
            {
                return TimeSpan.FromHours(4.0);
            }
        }
        public event DelegateSearchListDragObjectComplete DragComplete ;

        /// <summary>
        /// Created once per grid and exposed only through FieldKeywords; nothing in this class
        /// reads it.
        /// </summary>
        FileItemKeywords _gridViewFieldKeywords = new FileItemKeywords();
        public FileItemKeywords FieldKeywords
        {
            get
            { return _gridViewFieldKeywords; }
        }

        #region constructors
        /// <summary>
        /// Rows can only change through code: users cannot add, delete, resize or edit cells.
        /// Sorting is routed through the handler below.
        /// </summary>
        public GridViewFileList()
            : base()
        {
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.RowHeadersVisible = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.SortCompare += new DataGridViewSortCompareEventHandler(GridViewFileList_SortCompare);
        }

        /// <summary>
        /// Known columns compare the underlying FileListItem values and set Handled. Any other
        /// column name leaves Handled false, so the grid falls back to its default comparison of
        /// cell values.
        /// </summary>
        void GridViewFileList_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            string name = e.Column.Name;

            // Assumes every row's Tag is a FileListItem; a row with another or null Tag makes the
            // cast or the property reads fail.
            FileListItem filelist_1 = (FileListItem)Rows[e.RowIndex1].Tag;
            FileListItem filelist_2 = (FileListItem)Rows[e.RowIndex2].Tag;

            if (name == "Required")
            {
                e.SortResult = DateTime.Compare(filelist_1.DateRequired, filelist_2.DateRequired);
                e.Handled = true;
                return;
            }
            if (name == "Status")
            {
                // A plain difference is enough, since only its sign matters to the grid. Status 3
                // against 1 gives 2, so the first row sorts after the second.
                e.SortResult = filelist_1.Status - filelist_2.Status;
                e.Handled = true;
                return;
            }
            if (name == "F_Addendum")
            {
                e.SortResult = filelist_1.SortAddendum - filelist_2.SortAddendum;
                e.Handled = true;
                return;
            }
            if (name == "LastModified")
            {
                e.SortResult = DateTime.Compare(filelist_1.DateModified, filelist_2.DateModified);
                e.Handled = true;
                return;
            }
            if (name == "Percentage")
            {
                e.SortResult = filelist_1.Percentage - filelist_2.Percentage;
                e.Handled = true;
                return;
            }
            if (name == "DateSent")
            {
                e.SortResult = DateTime.Compare(filelist_1.DateSent, filelist_2.DateSent);
                e.Handled = true;
                return;
            }
            if (name == "DateCompleted")
            {
                e.SortResult = DateTime.Compare(filelist_1.DateCompleted, filelist_2.DateCompleted);
                e.Handled = true;
                return;
            }
            if (name == "DateCreated")
            {
                e.SortResult = DateTime.Compare(filelist_1.DateCreated, filelist_2.DateCreated);
                e.Handled = true;
                return;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns null when no row is selected. Otherwise each read builds a new drag object
        /// holding the full paths in selection order and wires its completion back to this grid.
        /// </summary>
        public SearchListDragObject SelectedItems
        {
            get
            {
                SearchListDragObject object_return = null;

                DataGridViewSelectedRowCollection rows_selected = SelectedRows;

                if (rows_selected.Count > 0)
                {
                    string[] filenames = new string[rows_selected.Count];
                    for (int i = 0; i < rows_selected.Count; i++)
                    {
                        int index = rows_selected[i].Index;
                        FileListItem file_item = (FileListItem)Rows[index].Tag;
                        filenames[i] = file_item.FullPath;
                    }

                    object_return = new SearchListDragObject(filenames);
                    object_return.DragComplete += new DelegateSearchListDragObjectComplete(drag_object_DragComplete);

                }
                return object_return;
            }
        }

        /// <summary>
        /// Relays a finished drag from any drag object handed out by SelectedItems to this grid's
        /// own DragComplete subscribers.
        /// </summary>
        void drag_object_DragComplete(SearchListDragObject sender, bool success)
        {
            if (this.DragComplete != null)
            {
                this.DragComplete.Invoke(sender, success);
            }
        }


        /// <summary>
        /// Rows without a FileListItem, or whose file is gone, are removed from the grid instead of
        /// refreshed. The method returns right after removal, so no cell of a detached row is
        /// touched.
        /// </summary>
        public void RefreshGridRow(DataGridViewRow row)
        {

            if (row.Tag == null)
            {
                row.DataGridView.Rows.Remove(row);
                return;
            }

            FileListItem file_item = (FileListItem)row.Tag;

            if (!file_item.FileExists)
            {
                row.DataGridView.Rows.Remove(row);
                return;
            }

            // Colours are checked in priority order: urgent red, past due purple, due within
            // TimeRequired4Hours (four hours) royal blue, otherwise due today cyan, else black. At
            // 10:00 a file due at 13:00 is royal blue, one due at 18:00 the same day cyan.
            Color color_date = Color.Black;

            if (file_item.Urgent)
            {
                color_date = Color.Red;
            }
            else if (file_item.DateRequired < DateTime.Now)
            {
                color_date = Color.Purple; // CALL IT OVERDUE - it is already late
            }
            else if (file_item.DateRequired < DateTime.Now + TimeRequired4Hours) // DateTime.Now < file_item.DateRequired < DateTime.Now + TimeRequired4Hours for time span 1
            {
                color_date = Color.RoyalBlue;
            }
            else if (file_item.RequiredToday)
            {  
                color_date = Color.Cyan; // CALL IT COMING UP - The action is due sometime today
            }
            
            // One fore colour for the whole row, so every cell shows the due state.
            row.DefaultCellStyle.ForeColor = color_date;
            
            // Cells are matched to data by column Name, not position. Columns can be in any order,
            // and a column with an unknown name ends up blank.
            foreach (DataGridViewColumn col_header in row.DataGridView.Columns)
            {

                string name = col_header.Name;
                int col_index = col_header.Index;
                string value_return = "";

                if (name == "FileName")
                {
                    value_return = file_item.Filename;
                }
                else if (name == "FilePath")
                {
                    value_return = Path.GetDirectoryName(file_item.FullPath);
                }
                else if (name == "Required")
                {
                    value_return = file_item.RequiredByText;
                }
                else if (name == "Status")
                {
                    value_return = file_item.StatusText;
                }
                else if (name == "F_Addendum")
                {
                    value_return = file_item.AddendumText;
                }
                else if (name == "LastModified")
                {
                    value_return = file_item.DateModified.ToString();
                }
                else if (name == "Percentage")
                {
                    value_return = file_item.Percentage.ToString();
                }
                else if (name == "DateSent")
                {
                    value_return = file_item.DateSent.ToString();
                }
                else if (name == "DateCreated")
                {
                    value_return = file_item.DateCreated.ToString();
                }
                else if (name == "DateCompleted")
                {
                    // DateTime.MaxValue marks a file not yet completed and is shown as an empty
                    // cell instead of a far-future date.
                    value_return = file_item.DateCompleted == DateTime.MaxValue ? "" : file_item.DateCompleted.ToString();
                }
                else
                {
                    // Columns with no fixed name are looked up among the item's keyword field
                    // names. If none matches, the cell keeps the empty string.
                    bool found = false;
                    for (int keyword_index = 0; keyword_index < file_item.NumKeywords && !found; keyword_index++)
                    {
                        KeywordFieldNameAssociation fna = file_item.GetKeyword(keyword_index);
                        if (name == fna.FieldName)
                        {
                            value_return = file_item.GetKeywordValue(fna.FieldName);
                        }
                    }
                }

                // Writes a value on every pass, so stale text from an earlier refresh is always
                // overwritten.
                row.Cells[col_index].Value = value_return;
            }
        }

        #endregion
    }
}
