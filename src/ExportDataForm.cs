/*
 * Lets the user pick an .mdb report database from the application data folder, view its stored
 * search terms, comments and file count, and choose which fields to export. Selecting a database
 * reads its details through ReportDatabase and fills the grid and the checked field list. Export
 * builds a DatabaseExportExcel exporter from the checked fields and runs it on a worker thread.
 * Progress and completion come back to the UI thread through Invoke, and a ManualResetEvent lets
 * StopThread wait for the worker while still pumping messages. Field selections can be saved to
 * and loaded from text files holding one field name per line.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using JetOleDb;
using SyneRio.Library.DataBaseTables;
using SyneRio.Library.DatabaseTables;
using SyneRio.Library.File;
using SyneRio.Library.General;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.Reporting;
using SyneRio.Presentation;

namespace SyneRio
{
    /// <summary>
    /// Summary description for ExportDataForm.
    /// </summary>
    public class ExportDataForm : System.Windows.Forms.Form
    {
        // ********************************** Declarations ****************************

        private const string EXPORT_EXTENSION = ".exp";

        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel pnlCentre;
        private System.Windows.Forms.Panel pnlTopRight;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.TextBox txtComments;
        private System.Windows.Forms.Label lblAndResults;
        private System.Windows.Forms.DataGridView gridViewOperation;
        private System.Windows.Forms.DataGridViewTextBoxColumn Parameter;
        private System.Windows.Forms.DataGridViewTextBoxColumn Operation;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.DataGridViewTextBoxColumn AND;
        private System.Windows.Forms.CheckedListBox lstExportable;
        private System.Windows.Forms.Label lblComments;
        private System.Windows.Forms.TextBox txtNumFiles;
        private System.Windows.Forms.Label lblNumFiles;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblSelectField;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ListBox lstDatabases;

        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveExportSettingsToolStripMenuItem;
        private ToolStripMenuItem loadExportSettingsToolStripMenuItem;
        /// <summary>
        /// Set when a database is chosen in lstDatabases; btnExport_Click passes its full path to
        /// the exporter.
        /// </summary>
        private FileInfo _selected_file = null;

        private System.ComponentModel.IContainer components=null;

        // ****************************** Export Processing ***************************

        private System.Threading.Thread _workerThread = null;
        /// <summary>
        /// Bound to ThreadFinished and invoked on the UI thread when the worker's export returns.
        /// </summary>
        private DelegateThreadFinished _DelegateThreadFinished = null;     // Delegate
        /// <summary>
        /// Reset before each export starts and set by the worker when the export returns;
        /// StopThread waits on it.
        /// </summary>
        private System.Threading.ManualResetEvent _eventThreadStopped;

        /// <summary>
        /// Created anew by each Export click; btnCancel_Click forwards Cancel to it.
        /// </summary>
        private ReportDataExporter _exporter = null;
        /// <summary>
        /// Bound to UpdateProgress; the exporter's progress callback runs on the worker thread and
        /// marshals through this delegate with Invoke.
        /// </summary>
        private ReportDataExporter.DelegateNumberProcessed _DelegateNumberProcessed = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblNumFiles = new System.Windows.Forms.Label();
            this.txtNumFiles = new System.Windows.Forms.TextBox();
            this.lblComments = new System.Windows.Forms.Label();
            this.txtComments = new System.Windows.Forms.TextBox();
            this.pnlTopRight = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.pnlCentre = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblSelectField = new System.Windows.Forms.Label();
            this.lstExportable = new System.Windows.Forms.CheckedListBox();
            this.gridViewOperation = new System.Windows.Forms.DataGridView();
            this.Parameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Operation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AND = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblAndResults = new System.Windows.Forms.Label();
            this.lstDatabases = new System.Windows.Forms.ListBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveExportSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadExportSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlTop.SuspendLayout();
            this.pnlTopRight.SuspendLayout();
            this.pnlCentre.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewOperation)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 316);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(563, 33);
            this.pnlBottom.TabIndex = 0;
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lblNumFiles);
            this.pnlTop.Controls.Add(this.txtNumFiles);
            this.pnlTop.Controls.Add(this.lblComments);
            this.pnlTop.Controls.Add(this.txtComments);
            this.pnlTop.Controls.Add(this.lstDatabases);
            this.pnlTop.Controls.Add(this.pnlTopRight);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 24);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(563, 132);
            this.pnlTop.TabIndex = 1;
            // 
            // lblNumFiles
            // 
            this.lblNumFiles.AutoSize = true;
            this.lblNumFiles.Location = new System.Drawing.Point(193, 81);
            this.lblNumFiles.Name = "lblNumFiles";
            this.lblNumFiles.Size = new System.Drawing.Size(80, 13);
            this.lblNumFiles.TabIndex = 5;
            this.lblNumFiles.Text = "Number of Files";
            // 
            // txtNumFiles
            // 
            this.txtNumFiles.Location = new System.Drawing.Point(193, 100);
            this.txtNumFiles.Name = "txtNumFiles";
            this.txtNumFiles.ReadOnly = true;
            this.txtNumFiles.Size = new System.Drawing.Size(75, 20);
            this.txtNumFiles.TabIndex = 4;
            // 
            // lblComments
            // 
            this.lblComments.AutoSize = true;
            this.lblComments.Location = new System.Drawing.Point(193, 12);
            this.lblComments.Name = "lblComments";
            this.lblComments.Size = new System.Drawing.Size(56, 13);
            this.lblComments.TabIndex = 3;
            this.lblComments.Text = "Comments";
            // 
            // txtComments
            // 
            this.txtComments.Location = new System.Drawing.Point(193, 31);
            this.txtComments.Name = "txtComments";
            this.txtComments.ReadOnly = true;
            this.txtComments.Size = new System.Drawing.Size(279, 20);
            this.txtComments.TabIndex = 2;
            // 
            // pnlTopRight
            // 
            this.pnlTopRight.Controls.Add(this.progressBar1);
            this.pnlTopRight.Controls.Add(this.btnCancel);
            this.pnlTopRight.Controls.Add(this.btnExport);
            this.pnlTopRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlTopRight.Location = new System.Drawing.Point(478, 0);
            this.pnlTopRight.Name = "pnlTopRight";
            this.pnlTopRight.Size = new System.Drawing.Size(85, 132);
            this.pnlTopRight.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 80);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(65, 13);
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Value = 50;
            this.progressBar1.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(12, 44);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(66, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnExport
            // 
            this.btnExport.Enabled = false;
            this.btnExport.Location = new System.Drawing.Point(12, 12);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(66, 25);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // pnlCentre
            // 
            this.pnlCentre.Controls.Add(this.panel1);
            this.pnlCentre.Controls.Add(this.lstExportable);
            this.pnlCentre.Controls.Add(this.gridViewOperation);
            this.pnlCentre.Controls.Add(this.lblAndResults);
            this.pnlCentre.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCentre.Location = new System.Drawing.Point(0, 156);
            this.pnlCentre.Name = "pnlCentre";
            this.pnlCentre.Size = new System.Drawing.Size(563, 160);
            this.pnlCentre.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.CausesValidation = false;
            this.panel1.Controls.Add(this.lblSelectField);
            this.panel1.Location = new System.Drawing.Point(289, 13);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(267, 20);
            this.panel1.TabIndex = 4;
            // 
            // lblSelectField
            // 
            this.lblSelectField.AutoSize = true;
            this.lblSelectField.Location = new System.Drawing.Point(3, 3);
            this.lblSelectField.Name = "lblSelectField";
            this.lblSelectField.Size = new System.Drawing.Size(79, 13);
            this.lblSelectField.TabIndex = 0;
            this.lblSelectField.Text = "Fields to Export";
            // 
            // lstExportable
            // 
            this.lstExportable.CheckOnClick = true;
            this.lstExportable.FormattingEnabled = true;
            this.lstExportable.Location = new System.Drawing.Point(289, 33);
            this.lstExportable.Name = "lstExportable";
            this.lstExportable.Size = new System.Drawing.Size(267, 139);
            this.lstExportable.TabIndex = 3;
            // 
            // gridViewOperation
            // 
            this.gridViewOperation.AllowUserToAddRows = false;
            this.gridViewOperation.AllowUserToDeleteRows = false;
            this.gridViewOperation.AllowUserToResizeRows = false;
            this.gridViewOperation.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridViewOperation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridViewOperation.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Parameter,
            this.Operation,
            this.Value,
            this.AND});
            this.gridViewOperation.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridViewOperation.Location = new System.Drawing.Point(12, 13);
            this.gridViewOperation.Name = "gridViewOperation";
            this.gridViewOperation.RowHeadersVisible = false;
            this.gridViewOperation.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridViewOperation.Size = new System.Drawing.Size(267, 159);
            this.gridViewOperation.TabIndex = 2;
            // 
            // Parameter
            // 
            this.Parameter.HeaderText = "Field";
            this.Parameter.Name = "Parameter";
            // 
            // Operation
            // 
            this.Operation.HeaderText = "Operation";
            this.Operation.Name = "Operation";
            // 
            // Value
            // 
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            // 
            // AND
            // 
            this.AND.HeaderText = "";
            this.AND.Name = "AND";
            // 
            // lblAndResults
            // 
            this.lblAndResults.AutoSize = true;
            this.lblAndResults.Location = new System.Drawing.Point(12, 20);
            this.lblAndResults.Name = "lblAndResults";
            this.lblAndResults.Size = new System.Drawing.Size(0, 13);
            this.lblAndResults.TabIndex = 1;
            // 
            // lstDatabases
            // 
            this.lstDatabases.FormattingEnabled = true;
            this.lstDatabases.Location = new System.Drawing.Point(12, 12);
            this.lstDatabases.Name = "lstDatabases";
            this.lstDatabases.Size = new System.Drawing.Size(175, 108);
            this.lstDatabases.TabIndex = 1;
            this.lstDatabases.SelectedIndexChanged += new System.EventHandler(this.lstDatabases_SelectedIndexChanged);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(563, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveExportSettingsToolStripMenuItem,
            this.loadExportSettingsToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // saveExportSettingsToolStripMenuItem
            // 
            this.saveExportSettingsToolStripMenuItem.Name = "saveExportSettingsToolStripMenuItem";
            this.saveExportSettingsToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.saveExportSettingsToolStripMenuItem.Text = "Save Export Settings";
            this.saveExportSettingsToolStripMenuItem.Click += new System.EventHandler(this.saveExportSettingsToolStripMenuItem_Click);
            // 
            // loadExportSettingsToolStripMenuItem
            // 
            this.loadExportSettingsToolStripMenuItem.Name = "loadExportSettingsToolStripMenuItem";
            this.loadExportSettingsToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.loadExportSettingsToolStripMenuItem.Text = "Load Export Settings";
            this.loadExportSettingsToolStripMenuItem.Click += new System.EventHandler(this.loadExportSettingsToolStripMenuItem_Click);
            // 
            // ExportDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(563, 349);
            this.Controls.Add(this.pnlCentre);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ExportDataForm";
            this.Text = "Export Data";
            this.Load += new System.EventHandler(this.ExportDataForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportDataForm_FormClosing);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlTopRight.ResumeLayout(false);
            this.pnlCentre.ResumeLayout(false);
            this.pnlCentre.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewOperation)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public ExportDataForm()
        {
            InitializeComponent();

            // Starts unsignalled, and StartExport resets it again before each run.
            _eventThreadStopped = new System.Threading.ManualResetEvent(false);
            _DelegateThreadFinished = new DelegateThreadFinished(ThreadFinished);
            _DelegateNumberProcessed = new ReportDataExporter.DelegateNumberProcessed(UpdateProgress);
        }


        /// <summary>
        /// Turns record counts into a percentage for the bar, e.g. 37 of 200 gives 3700 / 200 = 18.
        /// Multiplying before dividing keeps the integer result from collapsing to 0. A total of
        /// zero, or a value outside the bar's range, throws, and the catch leaves the bar
        /// unchanged.
        /// </summary>
        private void UpdateProgress(int current_record,int total_records)
        {
            try
            {
                int percent = current_record * 100;
                percent /= total_records;
                progressBar1.Value = percent;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds every .mdb file in the application data folder as a FileInfo item, which the
        /// selection handler casts back.
        /// </summary>
        private void ExportDataForm_Load(object sender, EventArgs e)
        {
            DirectoryInfo folder = new DirectoryInfo(ConsoleSettings.ApplicationDataPath);
            FileInfo[] files = folder.GetFiles("*.mdb");

            foreach (FileInfo f in files)
            {
                lstDatabases.Items.Add(f);
            }
        }

        /// <summary>
        /// Checks the first item whose FieldName exactly equals field_name and stops there,
        /// returning whether a match was found. The load handler uses a false result to collect
        /// names that are not in the current list.
        /// </summary>
        private bool CheckItem(string field_name)
        {
            bool found = false;

            for (int i = 0; i < lstExportable.Items.Count && !found; i++)
            {
                KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)lstExportable.Items[i];

                if (keyword.FieldName == field_name)
                {
                    found = true;
                    lstExportable.SetItemCheckState(i, CheckState.Checked);
                }
            }

            return found;
        }


        /// <summary>
        /// Get the selected fields
        /// </summary>
        private FileItemKeywords GetSelectedFields()
        {
            // Only checked items are taken, in the list's index order, which is sorted.
            FileItemKeywords keywords = new FileItemKeywords();

            foreach (KeywordFieldNameAssociation keyword in lstExportable.CheckedItems)
            {
                keywords.Keywords.Add(keyword);
            }

            return keywords;
        }


        /// <summary>
        /// Reads the chosen database's stored search and field details and rebuilds the grid,
        /// comments, field list and file count from them. Any exception is swallowed, so controls
        /// updated before the failure keep their new contents and the rest keep their old ones.
        /// </summary>
        private void lstDatabases_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                _selected_file = (FileInfo)lstDatabases.SelectedItem;
                ReportDatabase database = new ReportDatabase(_selected_file.FullName);
                DatabaseInfo d_info = database.ReadSearchTerms();

                gridViewOperation.Rows.Clear();

                // The connector shown between rows depends on the database's AndResults flag.
                string and_results = "OR";

                if (d_info.Properties.AndResults)
                {
                    and_results = "AND";
                }

                for (int i = 0; i < d_info.SearchTerms.Count; i++)
                {
                    Searchterms s = (Searchterms)d_info.SearchTerms[i];
                    string and = and_results;

                    // The last row gets an empty connector, so three terms show as A OR, B OR, C.
                    if (i == d_info.SearchTerms.Count - 1)
                    {
                        and = "";
                    }

                    gridViewOperation.Rows.Add(s.SearchParameter, s.SearchOperator, s.SelectValue, and);
                }

                txtComments.Text = d_info.Properties.Comments;

                // Date-time names are added before field names, and all start unchecked, so checks
                // made for a previous database are lost.
                lstExportable.Items.Clear();

                for(int i = 0; i < d_info.DateTimeNames.Keywords.Count; i++)
                {
                    lstExportable.Items.Add(d_info.DateTimeNames.Keywords[i],false);
                }

                for(int i = 0; i < d_info.FieldNames.Keywords.Count; i++)
                {
                    lstExportable.Items.Add(d_info.FieldNames.Keywords[i],false);
                }

                // Sorting after filling orders the combined list by each item's display text.
                lstExportable.Sorted = true;

                txtNumFiles.Text = d_info.NumFiles.ToString();
                // Export is possible only when the database records at least one file.
                btnExport.Enabled = (d_info.NumFiles > 0);
            }
            catch
            {
            }
        }

        private void btnExport_Click(object sender, System.EventArgs e)
        {
            btnExport.Enabled = false;

            // Each click builds a new exporter from the selected file path and the fields checked
            // at that moment.
            _exporter = new DatabaseExportExcel(_selected_file.FullName, GetSelectedFields());
            _exporter._DelegateNumberProcessed += new ReportDataExporter.DelegateNumberProcessed(_exporter__DelegateNumberProcessed);

            StartExport();
        }

        /// <summary>
        /// Runs on the worker thread. Invoke blocks the worker until UpdateProgress has run on the
        /// UI thread, and any exception, such as when the form is already gone, is ignored.
        /// </summary>
        private void _exporter__DelegateNumberProcessed(int current_record, int total_records)
        {
            try
            {
                this.Invoke(this._DelegateNumberProcessed, new object[] { current_record, total_records });
            }
            catch
            {
            }
        }

        /// <summary>
        /// This does the actual export
        /// </summary>
        private void ExportDatabase()
        {
            // Runs on the worker thread and blocks for the whole export.
            _exporter.ExportDatabase();
            // The event is set before the Invoke so StopThread, polling on the UI thread, sees the
            // export as ended without waiting for ThreadFinished to be dispatched. The form may
            // then be closed and disposed before the Invoke, which is ignored as for progress.
            _eventThreadStopped.Set();
            try
            {
                this.Invoke(_DelegateThreadFinished);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Blocks the caller until the worker ends. It waits up to 100 ms at a time on
        /// _eventThreadStopped and calls DoEvents in between, so the UI thread can still service
        /// the worker's Invoke calls instead of both threads waiting on each other. It always ends
        /// with ThreadFinished, so the controls are restored even when there is no worker.
        /// </summary>
        public void StopThread()
        {
            if (_workerThread != null)
            {
                if (_workerThread.IsAlive)
                {
                    while (_workerThread.IsAlive)
                    {
                        System.Threading.ManualResetEvent[] handles = new System.Threading.ManualResetEvent[1];
                        handles[0] = _eventThreadStopped;

                        // With a single handle, WaitAll acts as a plain wait. The loop ends when
                        // the event is set or the thread is no longer alive.
                        if (System.Threading.WaitHandle.WaitAll(handles, 100, true))
                        {
                            break;
                        }

                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }

            ThreadFinished();
        }

        private void ThreadFinished()
        {
            EnableButtons(true);
        }

        /// <summary>
        /// One flag switches between two states. False enables Cancel and shows the progress bar
        /// while locking Export and both lists; true reverses all of these.
        /// </summary>
        private void EnableButtons(bool enable_export)
        {
            btnCancel.Enabled = !enable_export;
            btnExport.Enabled = enable_export;	// enable if not exporting
            progressBar1.Visible = !enable_export;
            lstDatabases.Enabled = enable_export;
            lstExportable.Enabled = enable_export;
            
        }
        

        private void StartExport()
        {
            // Waits for any earlier worker first, so two exports never overlap and an old worker
            // cannot set the event after it is reset.
            StopThread();

            // Must come before the thread starts; otherwise a quickly finishing worker's Set could
            // be cleared.
            _eventThreadStopped.Reset();
            EnableButtons(false);
            progressBar1.Value = 0;

            _workerThread = new System.Threading.Thread(ExportDatabase);
            _workerThread.Name = "BRAVEBEX Console Manager Database Exporter";
            _workerThread.Start();
        }


        /// <summary>
        /// Only asks the exporter to stop; the controls come back when the worker ends. Exceptions
        /// are ignored, including the one raised when no export has been started.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                _exporter.Cancel();
            }
            catch
            {
            }
        }

        private void ExportDataForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Waits for any running export to end before the form closes; the close itself is
            // never cancelled.
            StopThread();
        }

        /// <summary>
        /// Writes the FieldName of each checked field, one per line, to the chosen .exp file, in
        /// the form the load handler reads back.
        /// </summary>
        private void saveExportSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog save_dlg = new SaveFileDialog();
            save_dlg.Title = "Save Export Field Settings";
            save_dlg.Filter = "Export Filename (*" + EXPORT_EXTENSION + ")|*" + EXPORT_EXTENSION;
            save_dlg.OverwritePrompt = true;
            save_dlg.DefaultExt = EXPORT_EXTENSION;
            save_dlg.InitialDirectory = ConsoleSettings.ApplicationDataPath;
            if (save_dlg.ShowDialog() == DialogResult.OK)
            {
                FileItemKeywords selected = GetSelectedFields();

                // CreateText overwrites an existing file; the dialog has already asked the user to
                // confirm.
                StreamWriter writer = File.CreateText(save_dlg.FileName);

                foreach (KeywordFieldNameAssociation f_name in selected.Keywords)
                {
                    writer.WriteLine(f_name.FieldName);                    
                }

                writer.Close();
            }
        }

        /// <summary>
        /// Reads field names line by line and checks the matching entries; names with no match are
        /// gathered and reported in one message.
        /// </summary>
        private void loadExportSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog open_dlg = new OpenFileDialog();
            open_dlg.Title = "Load Export Field Settings";
            open_dlg.Filter = "Export Filename (*" + EXPORT_EXTENSION + ")|*" + EXPORT_EXTENSION;
            open_dlg.DefaultExt = EXPORT_EXTENSION;
            open_dlg.InitialDirectory = ConsoleSettings.ApplicationDataPath;
            if (open_dlg.ShowDialog() == DialogResult.OK)
            {
                // ClearSelected removes only the highlight, not the check marks, so loaded fields
                // are added to the fields already checked.
                lstExportable.ClearSelected();
                StreamReader reader = File.OpenText(open_dlg.FileName);
                string line;
                string fields = "";

                while ((line = reader.ReadLine()) != null)
                {
                    if (!CheckItem(line))
                    {
                        // Each unmatched name is preceded by a newline, so the message lists one
                        // name per line under its heading.
                        fields = fields + System.Environment.NewLine + line;
                    }
                }

                reader.Close();

                if (!string.IsNullOrEmpty(fields))
                {
                    MessageBox.Show("Unable to Set the following fields" + fields);
                }
            }
        }
    }
}
