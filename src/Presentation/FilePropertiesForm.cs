/*
 * Read-only two-column list of one FileListItem's properties, built once in the constructor. Fixed
 * properties come first, then each keyword field that has text, captioned with the grid column's
 * name. Close is both the accept and cancel button, so Enter or Escape closes the window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.File;
using SyneRio.Library.General;
using SyneRio.Library.Queue;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Shows the properties and field values of one dictation file.
    /// </summary>
    public class FilePropertiesForm : Form
    {
        private ListView lstProperties = new ListView();

        public FilePropertiesForm(FileListItem item)
        {
            Text = "Properties - " + item.Filename;
            ClientSize = new Size(460, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            lstProperties.View = View.Details;
            lstProperties.FullRowSelect = true;
            lstProperties.Columns.Add("Property", 150);
            lstProperties.Columns.Add("Value", 290);
            lstProperties.SetBounds(0, 0, 460, 445);
            // Anchored on all sides so the list grows with the window while Close stays
            // bottom-right.
            lstProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.DialogResult = DialogResult.OK;
            btnClose.SetBounds(375, 450, 75, 25);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.AddRange(new Control[] { lstProperties, btnClose });
            AcceptButton = btnClose;
            CancelButton = btnClose;

            AddProperty("File Name", item.Filename);
            AddProperty("Path", Path.GetDirectoryName(item.FullPath));
            AddProperty("File Type", item.FileTypeText);
            AddProperty("Audio Format", item.AudioFormatText);
            AddProperty("Duration", item.AudioDuration.ToString());
            AddProperty("Author Billable Time", item.AuthorBillableTime.ToString());
            AddProperty("Typist Billable Time", item.PlayerBillableTime.ToString());
            AddProperty("Status", item.StatusText);
            AddProperty("Percentage Complete", item.Percentage.ToString());
            // The required date is followed by RequiredByText in parentheses.
            AddProperty("Required", item.DateRequired.ToString() + " (" + item.RequiredByText + ")");
            AddProperty("Date Created", item.DateCreated.ToString());
            AddProperty("Date Sent", item.DateSent.ToString());
            AddProperty("Last Modified", item.DateModified.ToString());
            // DateTime.MaxValue means not completed, shown as an empty value.
            AddProperty("Date Completed", item.DateCompleted == DateTime.MaxValue ? "" : item.DateCompleted.ToString());
            AddProperty("Author File", item.AuthorFilename);
            AddProperty("Management File", item.AuthorManagementFile);
            AddProperty("Notification", item.Notification);
            AddProperty("Printout", item.Printout ? "Y" : "N");
            AddProperty("Archive Audio", item.ArchiveAudio ? "Y" : "N");
            AddProperty("Addendum", item.AddendumText);
            AddProperty("Encrypted", item.Encrypted ? "Y" : "N");

            for (int i = 0; i < item.NumKeywords; i++)
            {
                KeywordFieldNameAssociation keyword = item.GetKeyword(i);
                // Starts as the raw field name. It is replaced by the caption of a matching
                // grid-view keyword column, the last match winning.
                string label = keyword.FieldName;
                foreach (KeywordFieldNameAssociation column in QueueTreeNode._gridViewFieldKeywords.Keywords)
                {
                    if (column.FieldName == keyword.FieldName)
                    {
                        label = column.Text;
                    }
                }
                // Empty keywords are skipped, and so is any label already used as a row name. A
                // keyword whose caption equals a fixed property or an earlier keyword is therefore
                // shown only once.
                if (!String.IsNullOrEmpty(keyword.Text) && lstProperties.Items.Find(label, false).Length == 0)
                {
                    AddProperty(label, keyword.Text);
                }
            }
        }

        void AddProperty(string name, string value)
        {
            ListViewItem item = new ListViewItem(new string[] { name, value });
            // The row name is the property caption, which Items.Find uses for the duplicate check
            // above.
            item.Name = name;
            lstProperties.Items.Add(item);
        }
    }
}
