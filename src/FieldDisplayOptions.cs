/*
 * Shows a dialog where the user picks which keyword-to-field associations are ticked and in what
 * order. The caller adds entries with AddKeyword, which places them ticked, then calls
 * LoadNonSelectedFields to append the remaining defaults unticked. That call must come after the
 * AddKeyword calls, because it compares against the ticked entries. The user reorders entries with
 * the up and down buttons and adds custom fields. After the dialog closes, the caller reads
 * SelectedItems.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyneRio.Library.File;
using SyneRio.Library.General;

namespace SyneRio {
    public class FieldDisplayOptions : Form {
        private IContainer components;
        private Button btnCancel;
        private Button btnOK;
        private CheckedListBox lstKeywords;
        private Button btnUp;
        private Button btnDown;
        private GroupBox groupBox1;
        private Button btnAddField;
        private TextBox txtFieldName;
        private TextBox txtColumnsName;
        private Label label1;
        private Label label2;

        /// <summary>
        /// Lists a new association constructed from the given one, not the passed instance itself,
        /// and adds it already ticked.
        /// </summary>
        public void AddKeyword(KeywordFieldNameAssociation right) {
            KeywordFieldNameAssociation keyword = new KeywordFieldNameAssociation(right);
            lstKeywords.Items.Add(keyword, true);
        }

        /// <summary>
        /// Rebuilt on every read from the ticked entries only, in their current list order, so
        /// moving an entry changes the result's order. The result is empty when nothing is ticked.
        /// </summary>
        public FileItemKeywords SelectedItems {
            get {
                FileItemKeywords selected = new FileItemKeywords();
                for (int x = 0; x < lstKeywords.CheckedItems.Count; x++) {
                    KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)lstKeywords.CheckedItems[x];
                    selected.AddKeyword(keyword);
                }
                return selected;
            }
        }

        public FieldDisplayOptions() {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Appends, unticked and after the existing entries, each default whose Text matches no
        /// ticked entry. For example, with defaults A, B and C and only A ticked, B then C are
        /// appended. The move buttons are then disabled until the user selects an entry.
        /// </summary>
        public void LoadNonSelectedFields() {
            //load dictionary for current kw list
            FileItemKeywords all = FileItemKeywords.DefaultKeywords;
            FileItemKeywords chosen = this.SelectedItems;

            for (int x = 0; x < all.Keywords.Count; x++) {
                KeywordFieldNameAssociation default_keyword = (KeywordFieldNameAssociation)all.Keywords[x];
                //do we already have this keyword?
                bool missing = true;
                // The missing flag ends the scan at the first matching Text.
                for (int y = 0; y < chosen.Keywords.Count && missing; y++) {
                    KeywordFieldNameAssociation chosen_keyword = (KeywordFieldNameAssociation)chosen.Keywords[y];
                    if (default_keyword.Text == chosen_keyword.Text)
                        missing = false;
                }
                if (missing)
                    lstKeywords.Items.Add(default_keyword, false);
            }
            btnDown.Enabled = false;
            btnUp.Enabled = false;
        }

        private void lstKeywords_SelectedIndexChanged(object sender, EventArgs e) {
            // Down needs a selection that is not last, and up needs one that is not first; with 5
            // entries and index 4 selected, only up is enabled.
            btnDown.Enabled = (lstKeywords.SelectedItem != null && lstKeywords.SelectedIndex < lstKeywords.Items.Count - 1);
            btnUp.Enabled = (lstKeywords.SelectedItem != null && lstKeywords.SelectedIndex > 0);
        }

        private void btnUp_Click(object sender, EventArgs e) {
            //get item and position before moving up
            try {
                KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)lstKeywords.SelectedItem;
                int pos = lstKeywords.SelectedIndex;
                // The tick state is read before removal because RemoveAt discards it. It is then
                // reapplied at the new index.
                bool ticked = lstKeywords.GetItemChecked(pos);
                int targetpos = pos - 1;
                if (targetpos >= 0) {
                    //set it, then remove it, then re-insert it in the right position
                    lstKeywords.Items.RemoveAt(pos);
                    lstKeywords.Items.Insert(targetpos, keyword);
                    lstKeywords.SetItemChecked(targetpos, ticked);
                    // Reselecting raises SelectedIndexChanged, which refreshes both move buttons
                    // for the new position.
                    lstKeywords.SelectedIndex = targetpos;
                }
            }
            catch {
            }
        }

        private void btnDown_Click(object sender, EventArgs e) {
            //get item and position before moving down
            try {
                KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)lstKeywords.SelectedItem;
                int pos = lstKeywords.SelectedIndex;
                bool ticked = lstKeywords.GetItemChecked(pos);
                // Removing at pos shifts later entries back by one, so inserting at pos + 1 puts
                // the entry after its former neighbour. For example, with 5 entries and pos 2, the
                // neighbour moves to 2 and the entry goes to 3.
                int targetpos = pos + 1;
                if (targetpos < lstKeywords.Items.Count) {
                    //set it, then remove it, then insert it in the right postion
                    lstKeywords.Items.RemoveAt(pos);
                    lstKeywords.Items.Insert(targetpos, keyword);
                    lstKeywords.SetItemChecked(targetpos, ticked);
                    lstKeywords.SelectedIndex = targetpos;
                }
            }
            catch {
            }
        }

        private void btnAddField_Click(object sender, EventArgs e) {
            // The constructor takes the display name first, then the field name. Clearing both
            // boxes afterwards raises TextChanged, which disables the add button again.
            KeywordFieldNameAssociation keyword = new KeywordFieldNameAssociation(txtColumnsName.Text, txtFieldName.Text);
            this.AddKeyword(keyword);
            txtFieldName.Text = "";
            txtColumnsName.Text = "";
        }

        /// <summary>
        /// Text made only of spaces counts as empty.
        /// </summary>
        private bool enableAdd {
            get {
                return (!string.IsNullOrEmpty(txtFieldName.Text.Trim()) && !string.IsNullOrEmpty(txtColumnsName.Text.Trim()));
            }
        }

        private void txtFieldName_TextChanged(object sender, EventArgs e) {
            btnAddField.Enabled = enableAdd;
        }

        private void txtColumnsName_TextChanged(object sender, EventArgs e) {
            btnAddField.Enabled = enableAdd;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Save and Cancel buttons carry DialogResult values, so ShowDialog tells them apart
        /// even though both click handlers only close the form.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FieldDisplayOptions));
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.lstKeywords = new CheckedListBox();
            this.btnUp = new Button();
            this.btnDown = new Button();
            this.groupBox1 = new GroupBox();
            this.txtColumnsName = new TextBox();
            this.txtFieldName = new TextBox();
            this.btnAddField = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(316, 397);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(76, 27);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(234, 397);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(76, 27);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "Save";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // lstKeywords
            // 
            this.lstKeywords.FormattingEnabled = true;
            this.lstKeywords.Location = new Point(7, 12);
            this.lstKeywords.Name = "lstKeywords";
            this.lstKeywords.Size = new Size(385, 304);
            this.lstKeywords.TabIndex = 3;
            this.lstKeywords.SelectedIndexChanged += new EventHandler(this.lstKeywords_SelectedIndexChanged);
            // 
            // btnUp
            // 
            this.btnUp.Location = new Point(7, 404);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new Size(26, 20);
            this.btnUp.TabIndex = 4;
            this.btnUp.Text = "-";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Location = new Point(39, 404);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new Size(26, 20);
            this.btnDown.TabIndex = 5;
            this.btnDown.Text = "+";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new EventHandler(this.btnDown_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btnAddField);
            this.groupBox1.Controls.Add(this.txtFieldName);
            this.groupBox1.Controls.Add(this.txtColumnsName);
            this.groupBox1.Location = new Point(7, 324);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(384, 63);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Custom Fields";
            // 
            // txtColumnsName
            // 
            this.txtColumnsName.Location = new Point(147, 37);
            this.txtColumnsName.Name = "txtColumnsName";
            this.txtColumnsName.Size = new Size(135, 20);
            this.txtColumnsName.TabIndex = 0;
            this.txtColumnsName.TextChanged += new EventHandler(this.txtColumnsName_TextChanged);
            // 
            // txtFieldName
            // 
            this.txtFieldName.Location = new Point(6, 37);
            this.txtFieldName.Name = "txtFieldName";
            this.txtFieldName.Size = new Size(135, 20);
            this.txtFieldName.TabIndex = 1;
            this.txtFieldName.TextChanged += new EventHandler(this.txtFieldName_TextChanged);
            // 
            // btnAddField
            // 
            this.btnAddField.Enabled = false;
            this.btnAddField.Location = new Point(302, 30);
            this.btnAddField.Name = "btnAddField";
            this.btnAddField.Size = new Size(76, 27);
            this.btnAddField.TabIndex = 7;
            this.btnAddField.Text = "Add Field";
            this.btnAddField.UseVisualStyleBackColor = true;
            this.btnAddField.Click += new EventHandler(this.btnAddField_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(144, 21);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Display As";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(5, 21);
            this.label2.Name = "label2";
            this.label2.Size = new Size(60, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Field Name";
            // 
            // FieldDisplayOptions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(398, 436);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.lstKeywords);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FieldDisplayOptions";
            this.Text = "FieldDisplayOptions";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
