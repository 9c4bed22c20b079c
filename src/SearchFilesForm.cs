/*
 * A Windows Forms dialog that searches the files under a chosen queue tree node on a background
 * thread and lists the matches in a grid. The user stacks one or more search panels in pnlOptions.
 * Search copies each panel's selected term into _searchTerms and adds grid columns for them, then
 * starts a worker that walks the node, and its subnodes if asked. For each file the worker loads
 * field data, tests the terms with all-or-any logic and hands matches to the UI thread through
 * Invoke. Stopping uses two ManualResetEvents, and holding the right mouse button on a row for
 * half a second starts a drag instead of opening the row's context menu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SyneRio
{
    using QSClassLibrary;

    /// <summary>
    /// Built with the queue tree root and the node searched first; the root feeds both the
    /// path-picking menu and the Move To menu.
    /// </summary>
    public class SearchFilesForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Panel pnlTop;
        private Panel pnlTopRight;
        private Button btnCancel;
        private Button btnClear;
        private Button btnSearch;
        private RadioButton btnMatchAny;
        private RadioButton btnMatchAll;
        private CheckBox chkSearchSubfolders;
        private Label lblSearch;
        private Button btnQueue;
        /// <summary>
        /// Popup under btnQueue that mirrors the whole queue tree so the user can pick the node to
        /// search.
        /// </summary>
        private ContextMenu _button_queue_popup = new ContextMenu();
        /// <summary>
        /// Right-click menu for grid rows, holding Move To, status change and open-with entries,
        /// refreshed for the current selection each time it is shown.
        /// </summary>
        private ContextMenu _grid_cell_popup = new ContextMenu();
        private SplitContainer splitContainer1;
        private Panel pnlOptions;
        private Panel pnlStatus;
        private Panel panel1;
        private Button btnFewer;
        private Button btnMore;
        private Panel pnlBottomRight;
        private Button cmdClose;

        private Thread _workerThread;
        /// <summary>
        /// Set by the UI thread to ask the worker to stop; the worker polls it before each file.
        /// </summary>
        private ManualResetEvent _eventStopThread;
        /// <summary>
        /// Set by the worker once it has seen the stop request; StopThread waits on it.
        /// </summary>
        private ManualResetEvent _eventThreadStopped;
        /// <summary>
        /// Volatile because the UI thread resets it in StartSearch while worker recursion frames
        /// read and set it.
        /// </summary>
        private volatile bool _cancel;
        /// <summary>
        /// Root of the next search; changed through the queue popup menu.
        /// </summary>
        private QueueTreeNode _selected_node;
        private QueueTreeNode _root;
        private OpenWithMenuItem _open_with_menu;
        /// <summary>
        /// One FileItemSearchTerm per search panel, rebuilt by LoadSearchTerms before each search
        /// and then read by the worker thread.
        /// </summary>
        private ArrayList _searchTerms = new ArrayList();

        GridViewFileList _dataGridView = new GridViewFileList();
        /// <summary>
        /// Runs on the UI thread and tells a right-button drag apart from a right-click: mouse-down
        /// arms it, and mouse-up disarms it before it ticks.
        /// </summary>
        System.Windows.Forms.Timer _drag_timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Used with Invoke to remove the moved rows on the UI thread after a successful drag.
        /// </summary>
        public delegate void DelegateRemovedSelectedObjects();
        private DelegateAddFilename _DelegateAddFilename;
        private DelegateRefreshGridRow _DelegateRefreshGridRow;
        private DelegateThreadFinished _DelegateThreadFinished;
        private QueueMenuItem _directory_menu;
        public DelegateRemovedSelectedObjects _DelegateRemovedSelectedObjects;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The top panel holds the path button, the match options and Search/Clear/Stop. The split
        /// container's upper half holds the search panels and the More/Fewer buttons, and its lower
        /// half holds the status bar, with the grid added later by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchFilesForm));
            pnlTop = new System.Windows.Forms.Panel();
            pnlTopRight = new System.Windows.Forms.Panel();
            btnCancel = new System.Windows.Forms.Button();
            btnClear = new System.Windows.Forms.Button();
            btnSearch = new System.Windows.Forms.Button();
            btnMatchAny = new System.Windows.Forms.RadioButton();
            btnMatchAll = new System.Windows.Forms.RadioButton();
            chkSearchSubfolders = new System.Windows.Forms.CheckBox();
            lblSearch = new System.Windows.Forms.Label();
            btnQueue = new System.Windows.Forms.Button();
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            pnlOptions = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            btnFewer = new System.Windows.Forms.Button();
            btnMore = new System.Windows.Forms.Button();
            pnlStatus = new System.Windows.Forms.Panel();
            pnlBottomRight = new System.Windows.Forms.Panel();
            cmdClose = new System.Windows.Forms.Button();
            pnlTop.SuspendLayout();
            pnlTopRight.SuspendLayout();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            panel1.SuspendLayout();
            pnlStatus.SuspendLayout();
            pnlBottomRight.SuspendLayout();
            SuspendLayout();
            // 
            // pnlTop
            // 
            pnlTop.Controls.Add(pnlTopRight);
            pnlTop.Controls.Add(btnMatchAny);
            pnlTop.Controls.Add(btnMatchAll);
            pnlTop.Controls.Add(chkSearchSubfolders);
            pnlTop.Controls.Add(lblSearch);
            pnlTop.Controls.Add(btnQueue);
            pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            pnlTop.Location = new System.Drawing.Point(0, 0);
            pnlTop.Name = "pnlTop";
            pnlTop.Size = new System.Drawing.Size(762, 99);
            pnlTop.TabIndex = 2;
            // 
            // pnlTopRight
            // 
            pnlTopRight.Controls.Add(btnCancel);
            pnlTopRight.Controls.Add(btnClear);
            pnlTopRight.Controls.Add(btnSearch);
            pnlTopRight.Dock = System.Windows.Forms.DockStyle.Right;
            pnlTopRight.Location = new System.Drawing.Point(638, 0);
            pnlTopRight.Name = "pnlTopRight";
            pnlTopRight.Size = new System.Drawing.Size(124, 99);
            pnlTopRight.TabIndex = 7;
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(53, 66);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(68, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Stop";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // btnClear
            // 
            btnClear.Location = new System.Drawing.Point(53, 38);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(68, 23);
            btnClear.TabIndex = 1;
            btnClear.Text = "Clear";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += new System.EventHandler(btnClear_Click);
            // 
            // btnSearch
            // 
            btnSearch.Location = new System.Drawing.Point(53, 9);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new System.Drawing.Size(68, 23);
            btnSearch.TabIndex = 0;
            btnSearch.Text = "Search";
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += new System.EventHandler(btnSearch_Click);
            // 
            // btnMatchAny
            // 
            btnMatchAny.AutoSize = true;
            btnMatchAny.Checked = true;
            btnMatchAny.Location = new System.Drawing.Point(176, 71);
            btnMatchAny.Name = "btnMatchAny";
            btnMatchAny.Size = new System.Drawing.Size(149, 17);
            btnMatchAny.TabIndex = 6;
            btnMatchAny.TabStop = true;
            btnMatchAny.Text = "Match any of the following";
            btnMatchAny.UseVisualStyleBackColor = true;
            // 
            // btnMatchAll
            // 
            btnMatchAll.AutoSize = true;
            btnMatchAll.Location = new System.Drawing.Point(15, 71);
            btnMatchAll.Name = "btnMatchAll";
            btnMatchAll.Size = new System.Drawing.Size(142, 17);
            btnMatchAll.TabIndex = 5;
            btnMatchAll.Text = "Match all of the following";
            btnMatchAll.UseVisualStyleBackColor = true;
            // 
            // chkSearchSubfolders
            // 
            chkSearchSubfolders.AutoSize = true;
            chkSearchSubfolders.Location = new System.Drawing.Point(15, 43);
            chkSearchSubfolders.Name = "chkSearchSubfolders";
            chkSearchSubfolders.Size = new System.Drawing.Size(111, 17);
            chkSearchSubfolders.TabIndex = 4;
            chkSearchSubfolders.Text = "Search subfolders";
            chkSearchSubfolders.UseVisualStyleBackColor = true;
            // 
            // lblSearch
            // 
            lblSearch.AutoSize = true;
            lblSearch.Location = new System.Drawing.Point(12, 19);
            lblSearch.Name = "lblSearch";
            lblSearch.Size = new System.Drawing.Size(94, 13);
            lblSearch.TabIndex = 3;
            lblSearch.Text = "Search for files in: ";
            // 
            // btnQueue
            // 
            btnQueue.AutoSize = true;
            btnQueue.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            btnQueue.Location = new System.Drawing.Point(112, 14);
            btnQueue.Name = "btnQueue";
            btnQueue.Size = new System.Drawing.Size(53, 23);
            btnQueue.TabIndex = 2;
            btnQueue.Text = "button1";
            btnQueue.UseVisualStyleBackColor = true;
            btnQueue.Click += new System.EventHandler(btnQueue_Click);
            // 
            // splitContainer1
            // 
            splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 99);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(pnlOptions);
            splitContainer1.Panel1.Controls.Add(panel1);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(pnlStatus);
            splitContainer1.Size = new System.Drawing.Size(762, 274);
            splitContainer1.SplitterDistance = 99;
            splitContainer1.TabIndex = 3;
            // 
            // pnlOptions
            // 
            pnlOptions.AutoScroll = true;
            pnlOptions.BackColor = System.Drawing.Color.White;
            pnlOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlOptions.Location = new System.Drawing.Point(0, 0);
            pnlOptions.Name = "pnlOptions";
            pnlOptions.Size = new System.Drawing.Size(758, 63);
            pnlOptions.TabIndex = 1;
            // 
            // panel1
            // 
            panel1.Controls.Add(btnFewer);
            panel1.Controls.Add(btnMore);
            panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(0, 63);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(758, 32);
            panel1.TabIndex = 0;
            // 
            // btnFewer
            // 
            btnFewer.Enabled = false;
            btnFewer.Location = new System.Drawing.Point(69, 4);
            btnFewer.Name = "btnFewer";
            btnFewer.Size = new System.Drawing.Size(57, 25);
            btnFewer.TabIndex = 1;
            btnFewer.Text = "Fewer";
            btnFewer.UseVisualStyleBackColor = true;
            btnFewer.Click += new System.EventHandler(btnFewer_Click);
            // 
            // btnMore
            // 
            btnMore.Location = new System.Drawing.Point(3, 4);
            btnMore.Name = "btnMore";
            btnMore.Size = new System.Drawing.Size(57, 25);
            btnMore.TabIndex = 0;
            btnMore.Text = "More";
            btnMore.UseVisualStyleBackColor = true;
            btnMore.Click += new System.EventHandler(btnMore_Click);
            // 
            // pnlStatus
            // 
            pnlStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            pnlStatus.Controls.Add(pnlBottomRight);
            pnlStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlStatus.Location = new System.Drawing.Point(0, 135);
            pnlStatus.Name = "pnlStatus";
            pnlStatus.Size = new System.Drawing.Size(758, 32);
            pnlStatus.TabIndex = 0;
            // 
            // pnlBottomRight
            // 
            pnlBottomRight.Controls.Add(cmdClose);
            pnlBottomRight.Dock = System.Windows.Forms.DockStyle.Right;
            pnlBottomRight.Location = new System.Drawing.Point(639, 0);
            pnlBottomRight.Name = "pnlBottomRight";
            pnlBottomRight.Size = new System.Drawing.Size(115, 28);
            pnlBottomRight.TabIndex = 1;
            // 
            // cmdClose
            // 
            cmdClose.Location = new System.Drawing.Point(44, 3);
            cmdClose.Name = "cmdClose";
            cmdClose.Size = new System.Drawing.Size(68, 24);
            cmdClose.TabIndex = 1;
            cmdClose.Text = "Close";
            cmdClose.UseVisualStyleBackColor = true;
            cmdClose.Click += new System.EventHandler(cmdClose_Click);
            // 
            // SearchFilesForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(762, 373);
            Controls.Add(splitContainer1);
            Controls.Add(pnlTop);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "SearchFilesForm";
            Text = "Search Files";
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(SearchFilesForm_FormClosing);
            pnlTop.ResumeLayout(false);
            pnlTop.PerformLayout();
            pnlTopRight.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            pnlStatus.ResumeLayout(false);
            pnlBottomRight.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// True when "Match all" is checked; the worker reads it for every term it tests.
        /// </summary>
        private bool AndResults
        {
            get
            {
                return btnMatchAll.Checked;
            }
        }

        public SearchFilesForm(QueueTreeNode root, QueueTreeNode selected_node)
        {
            // Must run first, because every later step uses the designer-created controls.
            InitializeComponent();

            _drag_timer.Enabled = false;
            _drag_timer.Interval = 500;
            _drag_timer.Tick += new EventHandler(_drag_timer_Tick);
            // Kept as fields so worker-side callbacks can hand work to the UI thread through
            // Invoke.
            _DelegateRemovedSelectedObjects = new DelegateRemovedSelectedObjects(RemovedSelectedObjects);
            splitContainer1.Panel2.Controls.Add(_dataGridView);

            _dataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridView_CellContentDoubleClick);
            _dataGridView.CellMouseDown += new
                System.Windows.Forms.DataGridViewCellMouseEventHandler(this._dataGridView_CellMouseDown);
            _dataGridView.CellMouseUp += new
                System.Windows.Forms.DataGridViewCellMouseEventHandler(this._dataGridView_CellMouseUp);
            _dataGridView.DragComplete += new
                DelegateSearchListDragObjectComplete(_dataGridView_DragComplete);

            _dataGridView.Dock = DockStyle.Fill;
            _dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            _DelegateThreadFinished = new DelegateThreadFinished(ThreadFinished);
            _DelegateAddFilename = new DelegateAddFilename(AddFullFileName);
            _DelegateRefreshGridRow = new DelegateRefreshGridRow(_dataGridView.RefreshGridRow);
            // Both events start unsignaled; StartSearch resets them again before each run.
            _eventStopThread = new ManualResetEvent(false);
            _eventThreadStopped = new ManualResetEvent(false);
            _root = root;

            _selected_node = selected_node;
            btnQueue.Text = _selected_node.Text;

            // The popup gets one top-level item named after the root, and PopulateMenu hangs the
            // full tree under it.
            MenuItem mi = new MenuItem(_root.Text);
            _button_queue_popup.MenuItems.Add(mi);
            PopulateMenu(mi, _root);

            MenuItem mi_cell = new MenuItem("Move To");
            _grid_cell_popup.MenuItems.Add(mi_cell);

            ChangeStatusMenuItem status_menu = new ChangeStatusMenuItem();
            status_menu.MenuClicked += new ChangeStatusMenuItem.DelegateStatusMenuClicked(status_menu_MenuClicked);
            _grid_cell_popup.MenuItems.Add(status_menu);

            // Move To holds a QueueMenuItem built from the root; it is reloaded before each popup
            // so it shows the current tree.
            _directory_menu = new QueueMenuItem(_root);
            mi_cell.MenuItems.Add(_directory_menu);
            _directory_menu.MenuClicked += new QueueMenuItem.DelegateQueueMenuClicked(_directory_menu_MenuClicked);

            _open_with_menu = new OpenWithMenuItem();
            _grid_cell_popup.MenuItems.Add(_open_with_menu);
            _open_with_menu.MenuClicked += new OpenWithMenuItem.DelegateOpenWithMenuClicked(_open_with_menu_MenuClicked);

            // The handlers are attached before the first panel is added so that ControlAdded lays
            // that panel out too.
            pnlOptions.Resize += new EventHandler(pnlOptions_Resize);
            pnlOptions.ControlAdded += new ControlEventHandler(pnlOptions_ControlAdded);
            pnlOptions.Controls.Add(CreateSearchPanel());

        }

        /// <summary>
        /// Stacks every panel top to bottom, each 10 pixels narrower than pnlOptions. For two
        /// panels 30 high, the tops become 0 and 30. The foreach cast assumes each child is a
        /// SearchPanel and throws InvalidCastException otherwise.
        /// </summary>
        private void pnlOptions_ControlAdded(object sender, ControlEventArgs e)
        {
            int top = 0;

            foreach (SearchPanel panel in pnlOptions.Controls)
            {
                panel.Width = pnlOptions.Width - 10;
                panel.Top = top;
                top = panel.Top + panel.Height;
            }
        }
        /// <summary>
        /// Only the widths follow a resize; the tops set in ControlAdded stay as they are.
        /// </summary>
        private void pnlOptions_Resize(object sender, EventArgs e)
        {
            foreach (SearchPanel panel in pnlOptions.Controls)
            {
                panel.Width = pnlOptions.Width - 10;
            }
        }
        /// <summary>
        /// Opens only the first selected filename with the chosen product. Any exception is
        /// swallowed, so a failure shows nothing.
        /// </summary>
        private void _open_with_menu_MenuClicked(OpenWithQSProduct.PRODUCT_TYPE product_type)
        {
            try
            {
                OpenWithQSProduct qs_prod = new OpenWithQSProduct(product_type);
                SearchListDragObject drag_obj = _dataGridView.SelectedItems;
                qs_prod.OpenFile(drag_obj.Filenames[0]);
            }
            catch { }
        }
        /// <summary>
        /// Applies the chosen status to every selected item at once.
        /// </summary>
        private void status_menu_MenuClicked(int status)
        {
            FileListItem.SetObjectStatus(_dataGridView.SelectedItems, status);
        }
        /// <summary>
        /// The rows are removed only when the drop succeeded; Invoke makes the removal run on the
        /// UI thread.
        /// </summary>
        private void _dataGridView_DragComplete(SearchListDragObject sender, bool success)
        {
            if(success)
            {
                this.Invoke(_DelegateRemovedSelectedObjects);
            }
        }
        /// <summary>
        /// Hands the selected items to the chosen node to move them there.
        /// </summary>
        private void _directory_menu_MenuClicked(QueueTreeNode node)
        {
            node.DropFiles( _dataGridView.SelectedItems);
        }
        /// <summary>
        /// The timer is stopped first so it fires once per press. DoDragDrop blocks until the drop
        /// ends, and completion is reported through DragComplete.
        /// </summary>
        private void _drag_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _drag_timer.Enabled = false;
                _drag_timer.Stop();

                SearchListDragObject drag_obj = _dataGridView.SelectedItems;
                if (drag_obj != null)
                {
                    // perform the drag-and-drop
                    _dataGridView.DoDragDrop(
                        new DataObject(SearchListDragObject.DragFormat, drag_obj),
                        DragDropEffects.Move);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Any mouse-up cancels a pending drag. If the right button came up before the timer
        /// ticked, the menus are refreshed for the selection and shown at the top-right corner of
        /// the clicked cell.
        /// </summary>
        private void _dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                _drag_timer.Enabled = false;
                _drag_timer.Stop();

                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    SearchListDragObject drag_obj = _dataGridView.SelectedItems;
                    if (drag_obj != null)
                    {
                        Rectangle rect_current = _dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                        _open_with_menu.EnableMenu(drag_obj);
                        _directory_menu.Reload();
                        _directory_menu.EnableDragNode(drag_obj);

                        _grid_cell_popup.Show(_dataGridView, new Point(rect_current.Right, rect_current.Top));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Only the right button arms the drag timer; left clicks keep normal selection.
        /// </summary>
        private void _dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    _drag_timer.Enabled = true;
                    _drag_timer.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds _searchTerms and the grid columns from the panels in their order. The grid
        /// always starts with FilePath and FileName, then adds one column per distinct
        /// GridColumnName. For example, panels set to Author, Author and Status give three terms
        /// but four columns. A panel that throws is skipped, and false means no term was loaded, so
        /// no search starts.
        /// </summary>
        private bool LoadSearchTerms()
        {
            try
            {
                _searchTerms.Clear();
                _dataGridView.Columns.Clear();
                _dataGridView.FieldKeywords.Keywords.Clear();

                _dataGridView.Columns.Add("FilePath", "Queue Path" );
                _dataGridView.Columns.Add("FileName", "Filename" );
                for (int i = 0; i < pnlOptions.Controls.Count; i++)
                {
                    try
                    {
                        SearchPanel search_panel = (SearchPanel)pnlOptions.Controls[i];
                        FileItemSearchTerm search_term = search_panel.SelectedSearchTerm;

                        _searchTerms.Add(search_term);

                        if (!_dataGridView.Columns.Contains(search_term.GridColumnName))
                        {
                            _dataGridView.Columns.Add(search_term.GridColumnName, search_term.ToString());
                        }
                    }
                    catch { }
                }
            }
            catch { }
            return _searchTerms.Count > 0;
        }
        #region Threading
        /// <summary>
        /// Safe to call when no worker exists, and it always re-enables Search through
        /// ThreadFinished. While waiting it keeps pumping messages, because a worker blocked in
        /// Invoke would otherwise never reach the stop check.
        /// </summary>
        public void StopThread()
        {
            if (_workerThread != null) // the thread is not null
            {
                if (_workerThread.IsAlive) // And the thread is alive!
                {
                    // Wait for the thread to stop
                    _eventStopThread.Set();
                    while (_workerThread.IsAlive)
                    {
                        // Wait for 100 ms, if within the 100ms the thread has finished the
                        // waitAll will return true. And we can exit the loop. Otherwise
                        // we never release the UI thread. This handling is critical!
                        ManualResetEvent[] events = new ManualResetEvent[] { _eventThreadStopped };

                        if (WaitHandle.WaitAll(events, 100, true)) break;
                        // Also make sure we process UI messages inside this loop just in case
                        // the worker thread needs to Invoke something. This is needed in some cases!
                        Application.DoEvents();
                    }
                }
            }
            ThreadFinished();
        }
        private void ThreadFinished()
        {
            btnCancel.Enabled = false;
            btnSearch.Enabled = true;
        }
        /// <summary>
        /// Any earlier worker is stopped first so only one search runs at a time. The events are
        /// reset before the new thread starts so a leftover signal cannot stop it at once.
        /// </summary>
        private void StartSearch()
        {
            StopThread();

            _eventThreadStopped.Reset();
            _eventStopThread.Reset();
            _cancel = false;
            btnCancel.Enabled = true;
            btnSearch.Enabled = false;

            _workerThread = new Thread(SearchFiles);
            _workerThread.Name = "BRAVEBEX Console Manager File Search";
            _workerThread.Start();
        }
        /// <summary>
        /// Runs on the worker thread. ThreadFinished is invoked only after a complete search; after
        /// a stop, StopThread calls it instead.
        /// </summary>
        private void SearchFiles()
        {
            if (SearchDirectory(_selected_node, chkSearchSubfolders.Checked))
            {
                this.Invoke(_DelegateThreadFinished);
            }
        }
        /// <summary>
        /// Returns false once cancelled, and the &amp;&amp; in the loop below then skips every
        /// remaining subnode. An exception while scanning this node's files is swallowed, and the
        /// subnodes are still searched.
        /// </summary>
        private bool SearchDirectory(QueueTreeNode node, bool search_subdirectories)
        {
            bool return_value = true;

            try
            {
                // Nodes with no direct files are not listed from disk at all.
                if (node.NumberDirectFiles > 0 && !_cancel)
                {
                    System.IO.DirectoryInfo tree_info = new System.IO.DirectoryInfo(node.Directory);
                    foreach (System.IO.FileInfo file_info in tree_info.GetFiles(IAFFileExtensions.SearchPattern))
                    {
                        if (_cancel)
                        {
                            return false;
                        }
                        // Check for stop event
                        if (_eventStopThread.WaitOne(0, true))
                        {
                            _cancel = true;
                            _eventThreadStopped.Set();
                            return false;
                        }

                        // The keywords of every term are registered before LoadFieldData, so each
                        // field any term needs is loaded in a single pass.
                        FileListItem file_list_item = new FileListItem();
                        file_list_item.FullPath = file_info.FullName;
                        foreach (FileItemSearchTerm fst in _searchTerms)
                        {
                            foreach (KeywordFieldNameAssociation x in fst.Keywords.Keywords)
                            {
                                file_list_item.AddKeyword(x);
                            }
                        }
                        file_list_item.LoadFieldData();

                        // In any-mode the first match sets add_file and ends the loop. In all-mode
                        // a match continues and the first miss clears add_file and ends the loop.
                        // With terms A matching and B missing, all-mode gives false and any-mode
                        // gives true after A.
                        bool cont = false;
                        bool add_file = false;
                        for (int i = 0; i < _searchTerms.Count && !cont; i++)
                        {
                            FileItemSearchTerm search_term = (FileItemSearchTerm)_searchTerms[i];
                            if (search_term.Matches(file_list_item))
                            {
                                add_file = true;
                                cont = !AndResults;
                            }
                            else if (AndResults)
                            {
                                add_file = false;
                                cont = true;
                            }
                        }
                        if (add_file)
                        {
                            // Invoke blocks the worker until the UI thread has added the row,
                            // which is why StopThread pumps messages while waiting.
                            this.Invoke(_DelegateAddFilename, file_list_item);
                        }
                    }
                }
            }
            catch
            {
            }

            if (search_subdirectories)
            {
                foreach (QueueTreeNode node2 in node.Nodes)
                {
                    return_value = return_value && SearchDirectory(node2, search_subdirectories);
                }
            }

            return return_value;
        }

        #endregion Threading

        /// <summary>
        /// Rows.Add with one value fills only the first column, and the new row is the last one.
        /// Tag keeps the FileListItem so that refresh, double-click and menus can reach it.
        /// </summary>
        private void AddFullFileName(FileListItem item)
        {
            _dataGridView.Rows.Add(item.FullPath);
            DataGridViewRow file_row = _dataGridView.Rows[_dataGridView.RowCount - 1];

            file_row.Tag = item;
            _dataGridView.RefreshGridRow(file_row);
        }
        /// <summary>
        /// Every panel offers the same fixed set of terms: status, addendum, four text fields, two
        /// name fields and five date fields. Only Status is added with true. Field labels come from
        /// ConsoleSettings.
        /// </summary>
        private SearchPanel CreateSearchPanel()
        {
            SearchPanel new_search = new SearchPanel();
            new_search.AddSearchTerm( new FileItemSearchStatus("Status", "Status"), true);
            new_search.AddSearchTerm(new FileItemSearchAddendum("F_Addendum", "Addendum"), false);

            new_search.AddSearchTerm(new FileItemFieldSearchTerm("R_Surname", "Author", "R_Surname"), false);
            new_search.AddSearchTerm(new FileItemFieldSearchTerm("P_Surname", "Typist", "P_Surname"), false);
            new_search.AddSearchTerm(new FileItemFieldSearchTerm("F_Subject", ConsoleSettings.FieldLabels.SubjectLabel, "F_Subject"), false);
            new_search.AddSearchTerm(new FileItemFieldSearchTerm("F_Matter", ConsoleSettings.FieldLabels.MatterLabel, "F_Matter"), false);
            new_search.AddSearchTerm(new FileItemFieldSearchTerm("F_DocType", ConsoleSettings.FieldLabels.DocTypeLabel, "F_DocType"), false);
            new_search.AddSearchTerm(new FileItemFieldSearchTerm("F_DocName", ConsoleSettings.FieldLabels.DocNameLabel, "F_DocName"), false);

            new_search.AddSearchTerm(new FileItemDateSearchTerm("DateCreated", "Date Created", FileItemDateSearchTerm.DateFields.DateCreated), false);
            new_search.AddSearchTerm(new FileItemDateSearchTerm("DateSent", "Date Sent", FileItemDateSearchTerm.DateFields.DateSent), false);
            new_search.AddSearchTerm(new FileItemDateSearchTerm("LastModified", "Date Modified", FileItemDateSearchTerm.DateFields.DateModified), false);
            new_search.AddSearchTerm(new FileItemDateSearchTerm("Required", "Date Required", FileItemDateSearchTerm.DateFields.DateRequired), false);
            new_search.AddSearchTerm(new FileItemDateSearchTerm("DateCompleted", "Date Completed", FileItemDateSearchTerm.DateFields.DateCompleted), false);

            return new_search;
        }

        /// <summary>
        /// Each menu level gets a "Choose this path" item tagged with its own node, followed by a
        /// submenu for each child, built recursively. A root with child A gives root → [Choose this
        /// path(root), A → [Choose this path(A)]].
        /// </summary>
        private void PopulateMenu(MenuItem menu_parent, QueueTreeNode node_parent)
        {
            MenuItem self_mi = new MenuItem();
            self_mi.Text = "Choose this path";
            self_mi.Tag = node_parent;
            self_mi.Click += new System.EventHandler(new_item_Click);
            menu_parent.MenuItems.Add(self_mi);

            MenuItem mi_node;

            foreach (QueueTreeNode node_child in node_parent.Nodes)
            {
                mi_node = new MenuItem();
                mi_node.Text = node_child.Text;
                menu_parent.MenuItems.Add(mi_node);
                PopulateMenu(mi_node, node_child);
            }
        }
        /// <summary>
        /// The root is shown by its text and any other node by its directory. A bad sender or tag
        /// is silently ignored.
        /// </summary>
        private void new_item_Click(object sender, EventArgs e)
        {
            try
            {
                _selected_node = (QueueTreeNode)((MenuItem)sender).Tag;
                if (_selected_node == _root)
                {
                    btnQueue.Text = _selected_node.Text;
                }
                else
                {
                    btnQueue.Text = _selected_node.Directory;
                }
            }
            catch { }
        }
        private void btnQueue_Click(object sender, EventArgs e)
        {
            _button_queue_popup.Show(btnQueue, new Point(0, 0));
        }

        /// <summary>
        /// Fewer is enabled only while more than one panel exists, so at least one panel always
        /// remains.
        /// </summary>
        private void btnMore_Click(object sender, EventArgs e)
        {
            pnlOptions.Controls.Add(CreateSearchPanel());
            btnFewer.Enabled = pnlOptions.Controls.Count > 1;
        }
        private void btnFewer_Click(object sender, EventArgs e)
        {
            // Removes the last panel; no relayout is needed because the others keep their tops.
            pnlOptions.Controls.RemoveAt(pnlOptions.Controls.Count - 1);
            btnFewer.Enabled = pnlOptions.Controls.Count > 1;
        }
        /// <summary>
        /// The worker is stopped before the grid is cleared, so no matches arrive afterwards. The
        /// form returns to a single fresh panel.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            StopThread();
            _dataGridView.Rows.Clear();
            _dataGridView.Columns.Clear();
            pnlOptions.Controls.Clear();
            pnlOptions.Controls.Add(CreateSearchPanel());
            btnFewer.Enabled = false;
        }
        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Old results are cleared even when no term loads and no search starts.
            _dataGridView.Rows.Clear();
            if (LoadSearchTerms())
            {
                StartSearch();
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            StopThread();
        }
        /// <summary>
        /// Stopping here keeps the worker from invoking onto a closing form.
        /// </summary>
        private void SearchFilesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            StopThread();
        }

        #region Interop
        /// <summary>
        /// Runs through Invoke after a successful drag and deletes every selected row, since those
        /// files were moved.
        /// </summary>
        private void RemovedSelectedObjects()
        {
            DataGridViewSelectedRowCollection selected_rows = _dataGridView.SelectedRows;
            foreach (DataGridViewRow file_row in selected_rows)
            {
                _dataGridView.Rows.Remove(file_row);
            }
        }
        /// <summary>
        /// Shows the properties dialog modally for an existing file, then refreshes its row and
        /// disposes the dialog. A file that no longer exists is reported and its row dropped. Any
        /// exception, including a row without a FileListItem tag, is swallowed.
        /// </summary>
        private void _dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridViewRow file_row = _dataGridView.Rows[e.RowIndex];
                FileListItem MyRow = (FileListItem)(file_row.Tag);
                if (MyRow != null)
                {
                    if (MyRow.FileExists)
                    {
                        FilePropertiesForm fpf = new FilePropertiesForm(MyRow);
                        fpf.ShowDialog(this);

                        this.Invoke(_DelegateRefreshGridRow, file_row);
                        fpf.Dispose();
                    }
                    else
                    {
                        MessageBox.Show(MyRow.FullPath + " has been moved or deleted");
                        _dataGridView.Rows.Remove(file_row);
                    }
                }
            }
            catch { }
        }

        #endregion Interop
    }
}
