/*
 * Lets the user pick a queue node, describe files with one or more search panels, and scan that
 * node's folder (and, if asked, its child nodes) on a background thread, listing each matching
 * file as a grid row. A search runs btnSearch_Click, then LoadSearchTerms to rebuild the columns
 * and _searchTerms from the panels, then StartSearch, which starts SearchFiles and the recursive
 * SearchDirectory; each hit is marshalled back to the UI thread through Invoke. The UI and worker
 * threads share _cancel and two ManualResetEvents: StopThread sets one and waits for the worker to
 * set the other or exit. In the grid, a right-button press starts a 500 ms timer: releasing first
 * shows the context menu, holding until the tick starts a drag. Drag, move and status changes then
 * remove or reload the selected rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using SyneRio.Library.File;
using SyneRio.Library.General;
using SyneRio.Library.General.Enums;
using SyneRio.Library.Queue;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.Search;
using SyneRio.Library.Search.Enums;
using SyneRio.Components;

namespace SyneRio.Presentation
{
	public class SearchFilesForm : Form
	{
    	/// <summary>
    	/// Runs SearchFiles; null until the first search, and replaced by each new search once the
    	/// previous one has stopped.
    	/// </summary>
    	private Thread _workerThread;
		/// <summary>
		/// Set by StopThread and polled by the worker before each file; reset by StartSearch before
		/// a new thread starts.
		/// </summary>
		private ManualResetEvent _eventStopThread;
		/// <summary>
		/// Set by the worker once it has seen the stop request; StopThread waits on it.
		/// </summary>
		private ManualResetEvent _eventThreadStopped;
		/// <summary>
		/// Set by the worker when it stops, so the remaining recursion skips every further folder;
		/// cleared only in StartSearch.
		/// </summary>
		private	volatile bool _cancel;
		/// <summary>
		/// The node the search starts from; changed through the queue button's popup menu.
		/// </summary>
		private QueueTreeNode _selected_node;
		private QueueTreeNode _root;
		private ContextMenu _button_queue_popup = new ContextMenu();
		private ContextMenu _grid_cell_popup = new ContextMenu();
		private	ArrayList _searchTerms = new ArrayList();
		private GridViewFileList _dataGridView = new GridViewFileList();
		private OpenWithMenuItem _open_with_menu;
		private DelegateAddFilename _DelegateAddFilename;
		private DelegateRefreshGridRow _DelegateRefreshGridRow;
		private DelegateThreadFinished _DelegateThreadFinished;
		private	QueueMenuItem _directory_menu;
		/// <summary>
		/// Separates a right click, which shows the popup, from a right-button drag.
		/// </summary>
		private System.Windows.Forms.Timer _drag_timer = new System.Windows.Forms.Timer();

		private System.ComponentModel.IContainer components;
		private Panel pnlTop;
		private Label lblSearch;
		private Button btnQueue;
		private CheckBox chkSearchSubfolders;
		private RadioButton btnMatchAll;
		private RadioButton btnMatchAny;
		private Panel pnlTopRight;
		private Button btnSearch;
		private Button btnClear;
		private SplitContainer splitContainer1;
		private Panel panel1;
		private Button btnFewer;
		private Button btnMore;
		private Panel pnlOptions;
		private Panel pnlStatus;
		private Panel pnlBottomRight;
		private Button cmdClose;
		private Button btnCancel;

		public delegate void DelegateRemovedSelectedObjects();
		/// <summary>
		/// Invoked after a successful move so that rows are removed on the UI thread.
		/// </summary>
		public DelegateRemovedSelectedObjects _DelegateRemovedSelectedObjects;

		/// <summary>
		/// True when "Match all" is chosen; the worker thread reads it for every file.
		/// </summary>
		private bool AndResults
		{
			get
			{
				return this.btnMatchAll.Checked;
			}
		}

		public SearchFilesForm(QueueTreeNode root, QueueTreeNode selected_node)
		{
			this.InitializeComponent();

			this._drag_timer.Enabled = false;
			this._drag_timer.Interval = 500;
			this._drag_timer.Tick += new EventHandler(_drag_timer_Tick);

			_DelegateRemovedSelectedObjects = RemovedSelectedObjects;
            
			this.splitContainer1.Panel2.Controls.Add(_dataGridView);
			this._dataGridView.CellContentDoubleClick += new DataGridViewCellEventHandler(_dataGridView_CellContentDoubleClick);
			this._dataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(_dataGridView_CellMouseDown);
			this._dataGridView.CellMouseUp += new DataGridViewCellMouseEventHandler(_dataGridView_CellMouseUp);
			this._dataGridView.DragComplete += new DelegateSearchListDragObjectComplete(_dataGridView_DragComplete);
			this._dataGridView.Dock = DockStyle.Fill;
			this._dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

			this._DelegateThreadFinished = new DelegateThreadFinished(ThreadFinished);
			this._DelegateAddFilename = new DelegateAddFilename(AddFullFileName);
			this._DelegateRefreshGridRow = new DelegateRefreshGridRow(this._dataGridView.RefreshGridRow);
			this._eventStopThread = new ManualResetEvent(false);
			this._eventThreadStopped = new ManualResetEvent(false);
			this._root = root;
			// A null selection falls back to the root, so btnQueue always has a node to show.
			this._selected_node = selected_node ?? root;
			this.btnQueue.Text = this._selected_node.Text;
			MenuItem path_menu = new MenuItem(this._root.Text);
			this._button_queue_popup.MenuItems.Add(path_menu);
			// The popup mirrors the whole tree below the root.
			this.PopulateMenu(path_menu, this._root);

			MenuItem move_to = new MenuItem("Move To");
			this._grid_cell_popup.MenuItems.Add(move_to);

			ChangeStatusMenuItem status_menu = new ChangeStatusMenuItem();
			status_menu.MenuClicked += new ChangeStatusMenuItem.DelegateStatusMenuClicked(status_menu_MenuClicked);
			this._grid_cell_popup.MenuItems.Add(status_menu);

			this._directory_menu = new QueueMenuItem(this._root);
			move_to.MenuItems.Add(this._directory_menu);
			this._directory_menu.MenuClicked += new QueueMenuItem.DelegateQueueMenuClicked(_directory_menu_MenuClicked);

			_open_with_menu = new OpenWithMenuItem();
			this._grid_cell_popup.MenuItems.Add(_open_with_menu);
			this._open_with_menu.MenuClicked += new OpenWithMenuItem.DelegateOpenWithMenuClicked(_open_with_menu_MenuClicked);

			// The handlers are attached before the first panel is added, so ControlAdded lays that
			// panel out.
			this.pnlOptions.Resize += new EventHandler(pnlOptions_Resize);
			this.pnlOptions.ControlAdded += new ControlEventHandler(pnlOptions_ControlAdded);
			this.pnlOptions.Controls.Add(CreateSearchPanel());
		}

		/// <summary>
		/// Stacks every panel from the top: each Top is the sum of the heights above it, so panels
		/// of height 30 and 40 sit at 0 and 30, and a third at 70. Each is 10 pixels narrower than
		/// pnlOptions.
		/// </summary>
		private void pnlOptions_ControlAdded(object sender, ControlEventArgs e)
		{
			int top = 0;
			foreach(SearchPanel item in pnlOptions.Controls)
			{
				item.Width = pnlOptions.Width - 10;
				item.Top = top;
				top = item.Top + item.Height;
			}
		}

		/// <summary>
		/// Only widths change here; the stacking from ControlAdded stays.
		/// </summary>
		private void pnlOptions_Resize(object sender, EventArgs e)
		{
			foreach(Object item in pnlOptions.Controls)
			{
				((SearchPanel)item).Width = pnlOptions.Width - 10;
			}
		}

		/// <summary>
		/// Opens only the first selected file; any failure, including an empty selection, is
		/// silently ignored.
		/// </summary>
		private void _open_with_menu_MenuClicked(PRODUCT_TYPE product_type)
		{
			try
			{
				OpenWithQSProduct open_with_qs_product = new OpenWithQSProduct(product_type);
				SearchListDragObject drag_items = this._dataGridView.SelectedItems;
				open_with_qs_product.OpenFile(drag_items.Filenames[0]);
			}
			catch
			{
			}
		}

		/// <summary>
		/// True only while SetObjectStatus runs, so DragComplete sees it only when raised inside
		/// that call.
		/// </summary>
		private bool _status_change = false;

		private void status_menu_MenuClicked(int status)
		{
			_status_change = true;
			try
			{
				FileListItem.SetObjectStatus(this._dataGridView.SelectedItems, status);
			}
			finally
			{
				_status_change = false;
			}
		}

		/// <summary>
		/// A failed operation changes no row.
		/// </summary>
		private void _dataGridView_DragComplete(SearchListDragObject sender, bool success)
		{
			if(success && _status_change)
			{
				// The files stayed where they were: their rows are read again.
				this.RefreshSelectedObjects();
			}
			else if(success)
			{
				this.Invoke(this._DelegateRemovedSelectedObjects);
			}

		}

		/// <summary>
		/// A file no longer found under its locked name is given its unlocked name: the LOCKED_EXT
		/// suffix is cut off by its length and IAF_EXT appended before the fields are reloaded.
		/// </summary>
		private void RefreshSelectedObjects()
		{
			foreach(DataGridViewRow row in this._dataGridView.SelectedRows)
			{
				FileListItem item = (FileListItem)row.Tag;
				// An unlocked or completed file has lost its locked extension.
				if(!item.FileExists && item.FullPath.ToLower().EndsWith(IAFFileExtensions.LOCKED_EXT))
				{
					item.FullPath = item.FullPath.Substring(0, item.FullPath.Length - IAFFileExtensions.LOCKED_EXT.Length) + IAFFileExtensions.IAF_EXT;
				}
				item.LoadFieldData();
				this._dataGridView.RefreshGridRow(row);
			}
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			// The worker is stopped first so that no row arrives after the grid is cleared.
			this.StopThread();
			this._dataGridView.Rows.Clear();
			this._dataGridView.Columns.Clear();
			this.pnlOptions.Controls.Clear();
			this.pnlOptions.Controls.Add(CreateSearchPanel());
			// Only one panel remains, so Fewer is disabled.
			this.btnFewer.Enabled = false;
		}

		/// <summary>
		/// Moves the selected files into the chosen queue node.
		/// </summary>
		private void _directory_menu_MenuClicked(QueueTreeNode node)
		{
			node.DropFiles(this._dataGridView.SelectedItems);
		}

		/// <summary>
		/// Fires only while the right button is still held after 500 ms; the timer is turned off
		/// first so one press starts at most one drag.
		/// </summary>
		private void _drag_timer_Tick(object sender, EventArgs e)
		{
			try
			{
				this._drag_timer.Enabled = false;
				this._drag_timer.Stop();

				SearchListDragObject drag_items = this._dataGridView.SelectedItems;
				if(drag_items != null)
				{
					this._dataGridView.DoDragDrop(new DataObject(SearchListDragObject.DragFormat, drag_items), DragDropEffects.Move);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void _dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
		{
			try
			{
				// Stopping the timer here means a release within 500 ms shows the popup instead of
				// starting a drag.
				this._drag_timer.Enabled = false;
				this._drag_timer.Stop();

				if(e.Button == MouseButtons.Right)
				{
					SearchListDragObject drag_items = this._dataGridView.SelectedItems;
					if(drag_items != null)
					{
						Rectangle rect = this._dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

						// The menus are refreshed for the current selection before the popup opens
						// at the top-right corner of the clicked cell.
						this._open_with_menu.EnableMenu(drag_items);
						this._directory_menu.Reload();
						this._directory_menu.EnableDragNode(drag_items);
						this._grid_cell_popup.Show(this._dataGridView, new Point(rect.Right, rect.Top));
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void _dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			try
			{
				// Only the right button arms the drag timer.
				if(e.Button == MouseButtons.Right)
				{
					this._drag_timer.Enabled = true;
					this._drag_timer.Start();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Rebuilds the grid with the two fixed path columns, then adds one column per distinct
		/// GridColumnName, so two panels using the same term share a column. A panel that fails to
		/// give a term is skipped, and false is returned when no term was read, so no search
		/// starts.
		/// </summary>
		private bool LoadSearchTerms()
		{
			try
			{
				this._searchTerms.Clear();
				this._dataGridView.Columns.Clear();
				this._dataGridView.FieldKeywords.Keywords.Clear();
				this._dataGridView.Columns.Add("FilePath", "Queue Path");
				this._dataGridView.Columns.Add("FileName", "Filename");
				for(int i = 0; i < this.pnlOptions.Controls.Count; i++)
				{
					try
					{
						FileItemSearchTerm search_term = ((SearchPanel)this.pnlOptions.Controls[i]).SelectedSearchTerm;
						this._searchTerms.Add(search_term);

						if(!this._dataGridView.Columns.Contains(search_term.GridColumnName))
						{
							this._dataGridView.Columns.Add(search_term.GridColumnName, search_term.ToString());
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}

			return this._searchTerms.Count > 0;
		}

		/// <summary>
		/// Called on the UI thread. The worker's Invoke calls block until this thread handles them,
		/// so the loop waits in 100 ms steps and calls Application.DoEvents between them; without
		/// that, a worker waiting in Invoke could never reach its stop check. The loop also ends if
		/// the thread exits by itself, and ThreadFinished always runs, even with no thread.
		/// </summary>
		public void StopThread()
		{
			if(this._workerThread != null && this._workerThread.IsAlive)
			{
				this._eventStopThread.Set();
				while(this._workerThread.IsAlive)
				{
					if(WaitHandle.WaitAll(new ManualResetEvent[] { this._eventThreadStopped }, 100, true))
						break;
					Application.DoEvents();
				}
			}
			ThreadFinished();
		}

		/// <summary>
		/// Runs on the UI thread, reached either through Invoke from the worker or from StopThread.
		/// </summary>
		private void ThreadFinished()
		{
			this.btnCancel.Enabled = false;
			this.btnSearch.Enabled = true;
		}

		private void StartSearch()
		{
			this.StopThread();

			// Both events and _cancel are reset after the old worker is gone; a stop event left
			// set would end the new search at its first file.
			this._eventThreadStopped.Reset();
			this._eventStopThread.Reset();
			this._cancel = false;
			this.btnCancel.Enabled = true;
			this.btnSearch.Enabled = false;

			this._workerThread = new Thread(new ThreadStart(SearchFiles));
			this._workerThread.Name = "BRAVEBEX Console Manager File Search";
			this._workerThread.Start();
		}

		private void SearchFiles()
		{
			// ThreadFinished is invoked only when the search was not cancelled; after a cancel,
			// StopThread resets the buttons.
			if(this.SearchDirectory(this._selected_node, this.chkSearchSubfolders.Checked))
			{
				this.Invoke(this._DelegateThreadFinished);
			}
		}

		/// <summary>
		/// Returns false once cancelled, and the &amp;&amp; skips every remaining child after the
		/// first false. An exception while reading a folder, such as a missing directory, is
		/// swallowed and its children are still searched.
		/// </summary>
		private bool SearchDirectory(QueueTreeNode node, bool search_subdirectories)
		{
			bool return_value = true;
			try
			{
				// The folder is read even while its queue is still counting its files.
				if(!this._cancel)
				{
					DirectoryInfo dir = new DirectoryInfo(node.Directory);
					foreach(FileInfo file in dir.GetFiles(IAFFileExtensions.SearchPattern))
					{
						// Both checks run before each file, the stop event with a zero timeout, so
						// stopping takes effect between files.
						if(this._cancel)
						{
							return false;
						}
						else if(this._eventStopThread.WaitOne(0, true))
						{
							this._cancel = true;
							this._eventThreadStopped.Set();
							return false;
						}

						FileListItem item = new FileListItem();
						item.FullPath = file.FullName;
						// The keywords of every term are added before LoadFieldData, so one load
						// serves all the terms.
						foreach(FileItemSearchTerm search_term in this._searchTerms)
						{
							foreach(KeywordFieldNameAssociation keyword in search_term.Keywords.Keywords)
							{
								item.AddKeyword(keyword);
							}
						}
						item.LoadFieldData();
						bool exit = false;
						bool add_item = false;
						// In "any" mode the first match adds the file and ends the loop; in "all"
						// mode a miss clears add_item and ends it. With terms A matching and B
						// not, "any" adds the file after A, while "all" sets it true at A and
						// false at B.
						for(int i = 0; i < this._searchTerms.Count && !exit; i++)
						{
							if(((FileItemSearchTerm)this._searchTerms[i]).Matches(item))
							{
								add_item = true;
								exit = !this.AndResults;
							}
							else if(this.AndResults)
							{
								add_item = false;
								exit = true;
							}
						}

						if(add_item)
						{
							// The worker waits here until the UI thread has added the row.
							this.Invoke(this._DelegateAddFilename, item);
						}
					}
				}
			}
			catch{}

			if(search_subdirectories)
			{
				foreach(QueueTreeNode child in node.Nodes)
				{
					return_value = return_value && this.SearchDirectory(child, search_subdirectories);
				}
			}
			return return_value;
		}

		/// <summary>
		/// Rows.Add appends the new row, which the next line takes as the last one; its Tag holds
		/// the FileListItem that other handlers cast back.
		/// </summary>
		private void AddFullFileName(FileListItem item)
		{
			this._dataGridView.Rows.Add(new object[]{item.FullPath});
			DataGridViewRow row = this._dataGridView.Rows[this._dataGridView.RowCount - 1];
			row.Tag = item;
			this._dataGridView.RefreshGridRow(row);
		}

		/// <summary>
		/// Every panel offers the same thirteen terms; Status is the only one added with true.
		/// </summary>
		internal static SearchPanel CreateSearchPanel()
		{
			SearchPanel result = new SearchPanel();
			result.AddSearchTerm(new FileItemSearchStatus("Status", "Status"), true);
			result.AddSearchTerm(new FileItemSearchAddendum("F_Addendum", "Addendum"), false);
			result.AddSearchTerm(new FileItemFieldSearchTerm("R_Surname", "Author", "R_Surname"), false);
			result.AddSearchTerm(new FileItemFieldSearchTerm("P_Surname", "Typist", "P_Surname"), false);
			result.AddSearchTerm(new FileItemFieldSearchTerm("F_Subject", FieldLabels.SubjectLabel, "F_Subject"), false);
			result.AddSearchTerm(new FileItemFieldSearchTerm("F_Matter", FieldLabels.MatterLabel, "F_Matter"), false);
			result.AddSearchTerm(new FileItemFieldSearchTerm("F_DocType", FieldLabels.DocTypeLabel, "F_DocType"), false);
			result.AddSearchTerm(new FileItemFieldSearchTerm("F_DocName", FieldLabels.DocNameLabel, "F_DocName"), false);
			result.AddSearchTerm(new FileItemDateSearchTerm("DateCreated", "Date Created", DateFields.DateCreated), false);
			result.AddSearchTerm(new FileItemDateSearchTerm("DateSent", "Date Sent", DateFields.DateSent), false);
			result.AddSearchTerm(new FileItemDateSearchTerm("LastModified", "Date Modified", DateFields.DateModified), false);
			result.AddSearchTerm(new FileItemDateSearchTerm("Required", "Date Required", DateFields.DateRequired), false);
			result.AddSearchTerm(new FileItemDateSearchTerm("DateCompleted", "Date Completed", DateFields.DateCompleted), false);

			return result;
		}

		/// <summary>
		/// Each menu level starts with "Choose this path", tagged with its node, followed by one
		/// submenu per child node; only those tagged items handle Click.
		/// </summary>
		private void PopulateMenu(MenuItem menu_parent, QueueTreeNode node_parent)
		{
			MenuItem menu_item = new MenuItem();
			menu_item.Text = "Choose this path";
			menu_item.Tag = node_parent;
			menu_item.Click += new EventHandler(new_item_Click);
			menu_parent.MenuItems.Add(menu_item);
			foreach(QueueTreeNode item in node_parent.Nodes)
			{
				MenuItem new_menu_item = new MenuItem();
				new_menu_item.Text = item.Text;
				menu_parent.MenuItems.Add(new_menu_item);
				this.PopulateMenu(new_menu_item, item);
			}
		}

		private void new_item_Click(object sender, EventArgs e)
		{
			try
			{
				this._selected_node = (QueueTreeNode)((MenuItem)sender).Tag;
				// The root shows its Text; any other node shows its directory path.
				if(this._selected_node == this._root)
				{
					this.btnQueue.Text = this._selected_node.Text;
				}
				else
				{
					this.btnQueue.Text = this._selected_node.Directory;
				}
			}
			catch
			{
			}
		}

		private void btnQueue_Click(object sender, EventArgs e)
		{
			this._button_queue_popup.Show(btnQueue, new Point(0, 0));
		}

		private void btnMore_Click(object sender, EventArgs e)
		{
			this.pnlOptions.Controls.Add(CreateSearchPanel());
			this.btnFewer.Enabled = this.pnlOptions.Controls.Count > 1;
		}

		private void btnFewer_Click(object sender, EventArgs e)
		{
			this.pnlOptions.Controls.RemoveAt(this.pnlOptions.Controls.Count - 1);
			// Fewer stays enabled only while more than one panel exists, so at least one panel
			// always remains.
			this.btnFewer.Enabled = this.pnlOptions.Controls.Count > 1;
		}

		private void cmdClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void btnSearch_Click(object sender, EventArgs e)
		{
			// Rows are cleared before LoadSearchTerms rebuilds the columns.
			this._dataGridView.Rows.Clear();
			if(this.LoadSearchTerms())
			{
				this.StartSearch();
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.StopThread();
		}

		private void SearchFilesForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			this.StopThread();
		}

		private void RemovedSelectedObjects()
		{
			foreach(DataGridViewRow row in this._dataGridView.SelectedRows)
			{
				this._dataGridView.Rows.Remove(row);
			}
		}

		/// <summary>
		/// Opens the properties dialog modally and reloads the row after it closes; a file that no
		/// longer exists has its row removed after a message.
		/// </summary>
		private void _dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				DataGridViewRow grid_row = this._dataGridView.Rows[e.RowIndex];
				FileListItem item = (FileListItem)grid_row.Tag;
				if(item != null)
				{
					if(item.FileExists)
					{
						FilePropertiesForm file_properties = new FilePropertiesForm(item);
						file_properties.ShowDialog(this);
						this.Invoke(this._DelegateRefreshGridRow, grid_row);
						file_properties.Dispose();
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(item.FullPath + " has been moved or deleted");
						this._dataGridView.Rows.Remove(grid_row);					}
				}
			}
			catch{}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Match any is checked by default, so AndResults starts false.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchFilesForm));
			this.pnlTop = new Panel();
			this.pnlTopRight = new Panel();
			this.btnCancel = new Button();
			this.btnClear = new Button();
			this.btnSearch = new Button();
			this.btnMatchAny = new RadioButton();
			this.btnMatchAll = new RadioButton();
			this.chkSearchSubfolders = new CheckBox();
			this.lblSearch = new Label();
			this.btnQueue = new Button();
			this.splitContainer1 = new SplitContainer();
			this.pnlOptions = new Panel();
			this.panel1 = new Panel();
			this.btnFewer = new Button();
			this.btnMore = new Button();
			this.pnlStatus = new Panel();
			this.pnlBottomRight = new Panel();
			this.cmdClose = new Button();
			this.pnlTop.SuspendLayout();
			this.pnlTopRight.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.pnlStatus.SuspendLayout();
			this.pnlBottomRight.SuspendLayout();
			this.SuspendLayout();
			//
			// pnlTop
			//
			this.pnlTop.Controls.Add(this.pnlTopRight);
			this.pnlTop.Controls.Add(this.btnMatchAny);
			this.pnlTop.Controls.Add(this.btnMatchAll);
			this.pnlTop.Controls.Add(this.chkSearchSubfolders);
			this.pnlTop.Controls.Add(this.lblSearch);
			this.pnlTop.Controls.Add(this.btnQueue);
			this.pnlTop.Dock = DockStyle.Top;
			this.pnlTop.Location = new Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new Size(762, 99);
			this.pnlTop.TabIndex = 2;
			//
			// pnlTopRight
			//
			this.pnlTopRight.Controls.Add(this.btnCancel);
			this.pnlTopRight.Controls.Add(this.btnClear);
			this.pnlTopRight.Controls.Add(this.btnSearch);
			this.pnlTopRight.Dock = DockStyle.Right;
			this.pnlTopRight.Location = new Point(638, 0);
			this.pnlTopRight.Name = "pnlTopRight";
			this.pnlTopRight.Size = new Size(124, 99);
			this.pnlTopRight.TabIndex = 7;
			//
			// btnCancel
			//
			this.btnCancel.Location = new Point(53, 66);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(68, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Stop";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			//
			// btnClear
			//
			this.btnClear.Location = new Point(53, 38);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new Size(68, 23);
			this.btnClear.TabIndex = 1;
			this.btnClear.Text = "Clear";
			this.btnClear.UseVisualStyleBackColor = true;
			//
			// btnSearch
			//
			this.btnSearch.Location = new Point(53, 9);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new Size(68, 23);
			this.btnSearch.TabIndex = 0;
			this.btnSearch.Text = "Search";
			this.btnSearch.UseVisualStyleBackColor = true;
			this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			//
			// btnMatchAny
			//
			this.btnMatchAny.AutoSize = true;
			this.btnMatchAny.Checked = true;
			this.btnMatchAny.Location = new Point(176, 71);
			this.btnMatchAny.Name = "btnMatchAny";
			this.btnMatchAny.Size = new Size(149, 17);
			this.btnMatchAny.TabIndex = 6;
			this.btnMatchAny.TabStop = true;
			this.btnMatchAny.Text = "Match any of the following";
			this.btnMatchAny.UseVisualStyleBackColor = true;
			//
			// btnMatchAll
			//
			this.btnMatchAll.AutoSize = true;
			this.btnMatchAll.Location = new Point(15, 71);
			this.btnMatchAll.Name = "btnMatchAll";
			this.btnMatchAll.Size = new Size(142, 17);
			this.btnMatchAll.TabIndex = 5;
			this.btnMatchAll.Text = "Match all of the following";
			this.btnMatchAll.UseVisualStyleBackColor = true;
			//
			// chkSearchSubfolders
			//
			this.chkSearchSubfolders.AutoSize = true;
			this.chkSearchSubfolders.Location = new Point(15, 43);
			this.chkSearchSubfolders.Name = "chkSearchSubfolders";
			this.chkSearchSubfolders.Size = new Size(111, 17);
			this.chkSearchSubfolders.TabIndex = 4;
			this.chkSearchSubfolders.Text = "Search subfolders";
			this.chkSearchSubfolders.UseVisualStyleBackColor = true;
			//
			// lblSearch
			//
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new Point(12, 19);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new Size(94, 13);
			this.lblSearch.TabIndex = 3;
			this.lblSearch.Text = "Search for files in: ";
			//
			// btnQueue
			//
			this.btnQueue.AutoSize = true;
			this.btnQueue.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.btnQueue.Location = new Point(112, 14);
			this.btnQueue.Name = "btnQueue";
			this.btnQueue.Size = new Size(53, 23);
			this.btnQueue.TabIndex = 2;
			this.btnQueue.Text = "button1";
			this.btnQueue.UseVisualStyleBackColor = true;
			this.btnQueue.Click += new EventHandler(this.btnQueue_Click);
			//
			// splitContainer1
			//
			this.splitContainer1.BorderStyle = BorderStyle.Fixed3D;
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new Point(0, 99);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Panel1.Controls.Add(this.pnlOptions);
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			this.splitContainer1.Panel2.Controls.Add(this.pnlStatus);
			this.splitContainer1.Size = new Size(762, 274);
			this.splitContainer1.SplitterDistance = 99;
			this.splitContainer1.TabIndex = 3;
			//
			// pnlOptions
			//
			this.pnlOptions.AutoScroll = true;
			this.pnlOptions.BackColor = Color.White;
			this.pnlOptions.Dock = DockStyle.Fill;
			this.pnlOptions.Location = new Point(0, 0);
			this.pnlOptions.Name = "pnlOptions";
			this.pnlOptions.Size = new Size(758, 63);
			this.pnlOptions.TabIndex = 1;
			//
			// panel1
			//
			this.panel1.Controls.Add(this.btnFewer);
			this.panel1.Controls.Add(this.btnMore);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new Point(0, 63);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(758, 32);
			this.panel1.TabIndex = 0;
			//
			// btnFewer
			//
			this.btnFewer.Enabled = false;
			this.btnFewer.Location = new Point(69, 4);
			this.btnFewer.Name = "btnFewer";
			this.btnFewer.Size = new Size(57, 25);
			this.btnFewer.TabIndex = 1;
			this.btnFewer.Text = "Fewer";
			this.btnFewer.UseVisualStyleBackColor = true;
			this.btnFewer.Click += new EventHandler(this.btnFewer_Click);
			//
			// btnMore
			//
			this.btnMore.Location = new Point(3, 4);
			this.btnMore.Name = "btnMore";
			this.btnMore.Size = new Size(57, 25);
			this.btnMore.TabIndex = 0;
			this.btnMore.Text = "More";
			this.btnMore.UseVisualStyleBackColor = true;
			this.btnMore.Click += new EventHandler(this.btnMore_Click);
			//
			// pnlStatus
			//
			this.pnlStatus.BorderStyle = BorderStyle.Fixed3D;
			this.pnlStatus.Controls.Add(this.pnlBottomRight);
			this.pnlStatus.Dock = DockStyle.Bottom;
			this.pnlStatus.Location = new Point(0, 135);
			this.pnlStatus.Name = "pnlStatus";
			this.pnlStatus.Size = new Size(758, 32);
			this.pnlStatus.TabIndex = 0;
			//
			// pnlBottomRight
			//
			this.pnlBottomRight.Controls.Add(this.cmdClose);
			this.pnlBottomRight.Dock = DockStyle.Right;
			this.pnlBottomRight.Location = new Point(639, 0);
			this.pnlBottomRight.Name = "pnlBottomRight";
			this.pnlBottomRight.Size = new Size(115, 28);
			this.pnlBottomRight.TabIndex = 1;
			//
			// cmdClose
			//
			this.cmdClose.Location = new Point(44, 3);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new Size(68, 24);
			this.cmdClose.TabIndex = 1;
			this.cmdClose.Text = "Close";
			this.cmdClose.UseVisualStyleBackColor = true;
			this.cmdClose.Click += new EventHandler(this.cmdClose_Click);
			//
			// SearchFilesForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(762, 373);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.pnlTop);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "SearchFilesForm";
			this.Text = "Search Files";
			this.FormClosing += new FormClosingEventHandler(this.SearchFilesForm_FormClosing);
			this.pnlTop.ResumeLayout(false);
			this.pnlTop.PerformLayout();
			this.pnlTopRight.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.pnlStatus.ResumeLayout(false);
			this.pnlBottomRight.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
