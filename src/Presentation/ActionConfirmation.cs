/*
 * Modal confirmation dialog: the caller fills DisplayText with the file list, shows the dialog
 * and, after OK, reads the comment from UserText. Enter and Escape act as OK and Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Asks the user to confirm an action on files: the files are listed, and a comment can be
    /// added that goes into each file's history.
    /// </summary>
    public class ActionConfirmation : Form
    {
        /// <summary>
        /// Read-only so the listed files cannot be edited; only the caller sets its text.
        /// </summary>
        private TextBox txtDisplay = new TextBox();
        private TextBox txtComment = new TextBox();

        public ActionConfirmation()
        {
            ClientSize = new Size(420, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            txtDisplay.Multiline = true;
            txtDisplay.ReadOnly = true;
            txtDisplay.ScrollBars = ScrollBars.Vertical;
            txtDisplay.SetBounds(10, 10, 400, 170);

            Label lblComment = new Label();
            lblComment.Text = "Comment";
            lblComment.SetBounds(10, 188, 400, 18);

            txtComment.Multiline = true;
            txtComment.ScrollBars = ScrollBars.Vertical;
            txtComment.SetBounds(10, 208, 400, 80);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            // Setting DialogResult on the button closes a dialog shown with ShowDialog without any
            // click handler.
            btnOK.SetBounds(250, 296, 75, 25);

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(335, 296, 75, 25);

            Controls.AddRange(new Control[] { txtDisplay, lblComment, txtComment, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public string DisplayText
        {
            get { return txtDisplay.Text; }
            set { txtDisplay.Text = value; }
        }

        /// <summary>
        /// Read-only to callers; empty when no comment was typed.
        /// </summary>
        public string UserText
        {
            get { return txtComment.Text; }
        }
    }
}
