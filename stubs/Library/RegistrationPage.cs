// Stand-in for the maker's licence server registration page, which registers a licence server online.
// No registration can be made here: the page says so and never reports completion.
using System;
using System.Drawing;
using System.Windows.Forms;
using SyneRio.LicenceServerManager;

namespace SyneRio.Library.License
{
    public class LicenceDatabaseInterface : Form
    {
        public delegate void delegateLicenceServerPageComplete(RemoteLicenceServer server);
        public event delegateLicenceServerPageComplete _delegateLicenceServerPageComplete;

        public bool ManagerOnly;
        public RemoteLicenceServer LicenceServer;

        public LicenceDatabaseInterface(string machine_id, string hard_drive_serial, string computer_name)
        {
            Text = "Licence Server Registration";
            ClientSize = new Size(360, 90);
            Label refused = new Label();
            refused.Text = "Online registration of licence server " + computer_name + " is not available.";
            refused.SetBounds(10, 10, 340, 40);
            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.Cancel;
            close.SetBounds(275, 58, 75, 25);
            Controls.AddRange(new Control[] { refused, close });
            CancelButton = close;
        }
    }
}
