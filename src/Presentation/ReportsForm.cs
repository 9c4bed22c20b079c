/*
 * Builds a report database from the field files in one folder. The form collects a database name,
 * a folder, one or more search-term panels, a match mode, comments, and the checked field and date
 * columns. Build checks the inputs, has ReportDatabase create the empty database with those
 * choices, and only then starts the worker. The worker offers every .imf file to QueryAddFile,
 * reports percent progress and returns the number added. Completion re-enables Build and shows the
 * outcome. Cancel stops a running build, and closes the form when nothing is running.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Components;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.DataBaseTables;
using SyneRio.Library.File;
using SyneRio.Library.General;
using SyneRio.Library.Reporting;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Builds a report database from the field files of a folder: each file that matches the
    /// search terms is added with the chosen field and date columns.
    /// </summary>
    public class ReportsForm : Form
    {
        private TextBox txtDatabaseName = new TextBox();
        private TextBox txtFolder = new TextBox();
        /// <summary>
        /// Holds only SearchPanel controls. btnBuild_Click casts every child to SearchPanel, so
        /// adding any other control here would make that loop throw.
        /// </summary>
        private Panel pnlTerms = new Panel();
        private RadioButton btnMatchAll = new RadioButton();
        private RadioButton btnMatchAny = new RadioButton();
        private TextBox txtComments = new TextBox();
        private CheckedListBox lstFields = new CheckedListBox();
        private CheckedListBox lstDates = new CheckedListBox();
        private ProgressBar progressBuild = new ProgressBar();
        private Button btnBuild = new Button();
        private Button btnCancel = new Button();
        /// <summary>
        /// Runs one build at a time. Build stays disabled from start to completion, so
        /// RunWorkerAsync is never called on a busy worker.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();

        public ReportsForm()
        {
            Text = "Build Report Database";
            ClientSize = new Size(600, 560);
            StartPosition = FormStartPosition.CenterParent;

            AddLabel("Database Name", 10);
            txtDatabaseName.SetBounds(120, 10, 470, 20);
            AddLabel("Field Files Folder", 40);
            txtFolder.SetBounds(120, 40, 390, 20);
            // Starts from the stored reports folder. The setting is written back only after a
            // build passes validation.
            txtFolder.Text = ConsoleSettings.ReportsPath;
            Button btnBrowse = new Button();
            btnBrowse.Text = "Browse";
            btnBrowse.SetBounds(515, 38, 75, 24);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);

            AddLabel("Search Terms", 70);
            pnlTerms.SetBounds(10, 90, 580, 120);
            pnlTerms.AutoScroll = true;
            pnlTerms.BorderStyle = BorderStyle.FixedSingle;
            Button btnMore = new Button();
            btnMore.Text = "More";
            btnMore.SetBounds(10, 215, 75, 24);
            btnMore.Click += new EventHandler(btnMore_Click);
            Button btnFewer = new Button();
            btnFewer.Text = "Fewer";
            btnFewer.SetBounds(90, 215, 75, 24);
            btnFewer.Click += new EventHandler(btnFewer_Click);
            btnMatchAll.Text = "Match all";
            btnMatchAll.SetBounds(200, 217, 100, 20);
            btnMatchAny.Text = "Match any";
            btnMatchAny.SetBounds(310, 217, 100, 20);
            // Match any starts checked. Only btnMatchAll.Checked is passed on, so the two buttons
            // act as one true/false choice.
            btnMatchAny.Checked = true;

            AddLabel("Comments", 245);
            txtComments.Multiline = true;
            txtComments.SetBounds(10, 265, 580, 50);

            AddLabel("Field Columns", 320);
            lstFields.SetBounds(10, 340, 285, 140);
            lstFields.CheckOnClick = true;
            // Only default keywords whose FieldName contains an underscore are offered as field
            // columns, and each starts checked.
            foreach (KeywordFieldNameAssociation keyword in FileItemKeywords.DefaultKeywords.Keywords)
            {
                if (keyword.FieldName.Contains("_"))
                {
                    lstFields.Items.Add(keyword, true);
                }
            }
            AddLabel("Date Columns", 320, 305);
            lstDates.SetBounds(305, 340, 285, 140);
            lstDates.CheckOnClick = true;
            foreach (string column in new string[] { DatesTable.DATE_CREATED, DatesTable.DATE_SENT, DatesTable.DATE_COMPLETED,
                DatesTable.AUDIO_DURATION, DatesTable.PLAYER_TIME, DatesTable.RECORDER_TIME })
            {
                // A date column uses its name as both display text and field name, so
                // CheckedKeywords can treat both lists alike.
                lstDates.Items.Add(new KeywordFieldNameAssociation(column, column), true);
            }

            progressBuild.SetBounds(10, 490, 580, 20);
            btnBuild.Text = "Build";
            btnBuild.SetBounds(430, 525, 75, 25);
            btnBuild.Click += new EventHandler(btnBuild_Click);
            btnCancel.Text = "Cancel";
            btnCancel.SetBounds(515, 525, 75, 25);
            btnCancel.Click += new EventHandler(btnCancel_Click);

            // The Browse, More and Fewer buttons live only in this array, so it is the only thing
            // that puts them on the form.
            Controls.AddRange(new Control[] { txtDatabaseName, txtFolder, btnBrowse, pnlTerms, btnMore, btnFewer, btnMatchAll,
                btnMatchAny, txtComments, lstFields, lstDates, progressBuild, btnBuild, btnCancel });
            // One search panel is added at once, so a build always has at least one term.
            // btnFewer_Click never removes the last panel.
            btnMore_Click(null, null);

            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            // ProgressChanged is raised on the UI thread, so the bar is set directly. DoWork only
            // reports values from 1 to 100.
            _worker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e) { progressBuild.Value = e.ProgressPercentage; };
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
        }

        /// <summary>
        /// The label sits 3 px below the given top to line up with the 20 px input beside it. It is
        /// 110 px wide, which leaves room before the inputs at x 120. The default left of 10 puts
        /// it in the left column.
        /// </summary>
        void AddLabel(string text, int top, int left = 10)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(left, top + 3, 110, 18);
            Controls.Add(label);
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Select the folder of field files";
            dialog.SelectedPath = txtFolder.Text;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                txtFolder.Text = dialog.SelectedPath;
            }
        }

        void btnMore_Click(object sender, EventArgs e)
        {
            SearchPanel panel = SearchFilesForm.CreateSearchPanel();
            panel.Width = pnlTerms.Width - 25;
            // Panels are stacked by count, e.g. with two panels present the third gets Top = 2 ×
            // its height.
            panel.Top = pnlTerms.Controls.Count * panel.Height;
            pnlTerms.Controls.Add(panel);
        }

        void btnFewer_Click(object sender, EventArgs e)
        {
            // The check keeps at least one term panel in place.
            if (pnlTerms.Controls.Count > 1)
            {
                pnlTerms.Controls.RemoveAt(pnlTerms.Controls.Count - 1);
            }
        }

        /// <summary>
        /// Returns a new set with the checked items in list order. An empty selection gives an
        /// empty set.
        /// </summary>
        FileItemKeywords CheckedKeywords(CheckedListBox list)
        {
            FileItemKeywords keywords = new FileItemKeywords();
            foreach (KeywordFieldNameAssociation keyword in list.CheckedItems)
            {
                keywords.AddKeyword(keyword);
            }
            return keywords;
        }

        void btnBuild_Click(object sender, EventArgs e)
        {
            string name = txtDatabaseName.Text.Trim();
            // An empty or all-blank name, or a folder that does not exist, stops the build before
            // anything is written.
            if (name.Length == 0 || !Directory.Exists(txtFolder.Text))
            {
                MessageBox.Show("Enter a database name and an existing folder of field files");
                return;
            }
            // ChangeExtension replaces any typed extension, e.g. "Weekly.txt" becomes
            // "Weekly.mdb", and the file always goes in ApplicationDataPath.
            string filename = Path.Combine(ConsoleSettings.ApplicationDataPath, Path.ChangeExtension(name, ".mdb"));
            // An existing file is refused, not overwritten.
            if (System.IO.File.Exists(filename))
            {
                MessageBox.Show(filename + " already exists");
                return;
            }
            // The folder is remembered only once the inputs have passed validation.
            ConsoleSettings.ReportsPath = txtFolder.Text;

            ArrayList terms = new ArrayList();
            // Terms are collected in panel order, top to bottom.
            foreach (SearchPanel panel in pnlTerms.Controls)
            {
                terms.Add(panel.SelectedSearchTerm);
            }
            ReportDatabase database = new ReportDatabase(filename);
            // When CreateDatabase returns false, the build stops here. The worker is not started
            // and Build stays enabled.
            if (!database.CreateDatabase(terms, CheckedKeywords(lstFields), CheckedKeywords(lstDates), btnMatchAll.Checked, txtComments.Text))
            {
                return;
            }
            btnBuild.Enabled = false;
            // The database and folder are packed in this order, and DoWork unpacks them by the
            // same indices.
            _worker.RunWorkerAsync(new object[] { database, txtFolder.Text });
        }

        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] args = (object[])e.Argument;
            ReportDatabase database = (ReportDatabase)args[0];
            // Only .imf files directly in the folder are read; subfolders are not searched.
            string[] files = Directory.GetFiles((string)args[1], "*.imf");
            int added = 0;
            for (int i = 0; i < files.Length; i++)
            {
                // Cancellation is checked before each file, so a file already being added is
                // finished first.
                if (_worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                if (database.QueryAddFile(files[i]))
                {
                    added++;
                }
                // Progress counts every file, added or not. For example, 3 files give 33, 66 and
                // 100. With no files the loop never runs, so the division is never reached.
                _worker.ReportProgress((i + 1) * 100 / files.Length);
            }
            e.Result = added;
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnBuild.Enabled = true;
            // Cancelled is tested first because reading Result from a cancelled run throws. Next
            // an error shows its message. Otherwise the added count is shown, e.g. "7 files added
            // to the report database".
            string message = e.Cancelled ? "Build cancelled" : e.Error != null ? e.Error.Message : e.Result + " files added to the report database";
            MessageBox.Show(message);
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            // While a build runs, Cancel only asks the worker to stop and keeps the form open.
            // Otherwise it closes the form.
            if (_worker.IsBusy)
            {
                _worker.CancelAsync();
            }
            else
            {
                Close();
            }
        }
    }
}
