/*
 * Password prompt: the caller sets Instructions, shows the dialog and reads EnteredPassword after
 * OK. Typed characters are masked with the system password character.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Asks for the admin password. The same dialog may be shown several times in a row, so the
    /// entry is cleared each time it is shown.
    /// </summary>
    public class Password : Form
    {
        private Label lblInstructions = new Label();
        private TextBox txtPassword = new TextBox();

        public Password()
        {
            Text = "Password";
            ClientSize = new Size(300, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            lblInstructions.SetBounds(10, 10, 280, 18);
            txtPassword.UseSystemPasswordChar = true;
            txtPassword.SetBounds(10, 32, 280, 20);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(130, 66, 75, 25);

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(215, 66, 75, 25);

            Controls.AddRange(new Control[] { lblInstructions, txtPassword, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Text shown above the entry box, set by the caller before each show.
        /// </summary>
        public string Instructions
        {
            get { return lblInstructions.Text; }
            set { lblInstructions.Text = value; }
        }

        public string EnteredPassword
        {
            get { return txtPassword.Text; }
        }

        /// <summary>
        /// Runs on both show and hide. Only on show is the box cleared and focused, so a reused
        /// dialog never shows the previous entry, and the base call comes after so VisibleChanged
        /// subscribers see the cleared box.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                txtPassword.Text = "";
                txtPassword.Focus();
            }
            base.OnVisibleChanged(e);
        }
    }
}
