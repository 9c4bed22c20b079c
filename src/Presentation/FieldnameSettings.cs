/*
 * Edits the captions of the Subject, Matter, DocType and DocName fields held in FieldLabels. Each
 * row shows the field's default name beside its current caption. OK stores the trimmed captions
 * and renames the saved columns whose IAF field matches a default keyword, then closes with OK.
 * Cancel closes without storing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.File;
using SyneRio.Library.General;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Edits the labels of the four user-named fields; OK stores them.
    /// </summary>
    public class FieldnameSettings : Form
    {
        private TextBox txtSubject = new TextBox();
        private TextBox txtMatter = new TextBox();
        private TextBox txtDocType = new TextBox();
        private TextBox txtDocName = new TextBox();

        public FieldnameSettings()
        {
            Text = "Field Name Settings";
            ClientSize = new Size(320, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            AddField(FieldLabels.DEFAULT_SUBJECT, txtSubject, FieldLabels.SubjectLabel, 0);
            AddField(FieldLabels.DEFAULT_MATTER, txtMatter, FieldLabels.MatterLabel, 1);
            AddField(FieldLabels.DEFAULT_DOC_TYPE, txtDocType, FieldLabels.DocTypeLabel, 2);
            AddField(FieldLabels.DEFAULT_DOC_NAME, txtDocName, FieldLabels.DocNameLabel, 3);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.SetBounds(150, 136, 75, 25);
            // OK uses a click handler rather than a DialogResult so the labels are stored before
            // the dialog closes; setting DialogResult at the end closes it.
            btnOK.Click += new EventHandler(btnOK_Click);

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(235, 136, 75, 25);

            Controls.AddRange(new Control[] { btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Rows are 30 pixels apart, with the label 3 pixels below its box; row 2, for example,
        /// puts the box at y = 70 and the label at y = 73.
        /// </summary>
        void AddField(string name, TextBox box, string label, int row)
        {
            Label lbl = new Label();
            lbl.Text = name;
            lbl.SetBounds(10, 13 + row * 30, 100, 18);
            box.Text = label;
            box.SetBounds(115, 10 + row * 30, 195, 20);
            Controls.Add(lbl);
            Controls.Add(box);
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            // Trimmed, so a caption of only spaces is stored as empty.
            FieldLabels.SubjectLabel = txtSubject.Text.Trim();
            FieldLabels.MatterLabel = txtMatter.Text.Trim();
            FieldLabels.DocTypeLabel = txtDocType.Text.Trim();
            FieldLabels.DocNameLabel = txtDocName.Text.Trim();
            // Saved columns take their captions from the default keywords, which carry the new labels.
            FileItemKeywords defaults = FileItemKeywords.DefaultKeywords;
            int num_columns = ColumnDisplays.NumberColumns;
            // Each column is renamed from the default keyword with the same field name; if several
            // match, the last wins, and columns with no match keep their name.
            for (int i = 0; i < num_columns; i++)
            {
                string field_name = ColumnDisplays.GetColumnIAFFieldName(i);
                foreach (KeywordFieldNameAssociation keyword in defaults.Keywords)
                {
                    if (keyword.FieldName == field_name)
                    {
                        ColumnDisplays.SetColumnName(i, keyword.Text);
                    }
                }
            }
            DialogResult = DialogResult.OK;
        }
    }
}
