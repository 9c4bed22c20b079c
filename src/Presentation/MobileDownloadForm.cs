/*
 * Copies dictation files from a folder where a mobile device is mounted into one of the saved
 * typing queues. The queue list is the paths from ConsoleSettings, and the first is preselected.
 * Download copies matching files from the top of the folder only, skips any whose name already
 * exists in the queue, and reports how many were copied. Files are never removed from the device.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.File;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Downloads the dictations of a mobile device, whose storage is mounted as a folder, into one
    /// of the saved typing queues.
    /// </summary>
    public class MobileDownloadForm : Form
    {
        private TextBox txtDevice = new TextBox();
        private ComboBox cmbQueue = new ComboBox();
        private Label lblResult = new Label();

        public MobileDownloadForm()
        {
            Text = "Mobile Dictation";
            ClientSize = new Size(460, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            Label lblDevice = new Label();
            lblDevice.Text = "Device Folder";
            lblDevice.SetBounds(10, 13, 90, 18);
            txtDevice.SetBounds(105, 10, 265, 20);
            Button btnBrowse = new Button();
            btnBrowse.Text = "Browse";
            btnBrowse.SetBounds(375, 8, 75, 24);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);

            Label lblQueue = new Label();
            lblQueue.Text = "Typing Queue";
            lblQueue.SetBounds(10, 43, 90, 18);
            cmbQueue.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbQueue.SetBounds(105, 40, 345, 20);
            // Queues are listed by path in settings order; with none, nothing is selected and
            // Download reports the missing choice.
            for (int i = 0; i < ConsoleSettings.NumQueues; i++)
            {
                cmbQueue.Items.Add(ConsoleSettings.GetQueuePath(i));
            }
            if (cmbQueue.Items.Count > 0)
            {
                cmbQueue.SelectedIndex = 0;
            }

            lblResult.SetBounds(10, 70, 440, 18);
            Button btnDownload = new Button();
            btnDownload.Text = "Download";
            btnDownload.SetBounds(290, 97, 75, 25);
            btnDownload.Click += new EventHandler(btnDownload_Click);
            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.SetBounds(375, 97, 75, 25);

            Controls.AddRange(new Control[] { lblDevice, txtDevice, btnBrowse, lblQueue, cmbQueue, lblResult, btnDownload, btnClose });
            CancelButton = btnClose;
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Select the mobile device";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                txtDevice.Text = dialog.SelectedPath;
            }
        }

        void btnDownload_Click(object sender, EventArgs e)
        {
            // An empty or nonexistent folder fails Directory.Exists, so both missing inputs give
            // the same message.
            if (!Directory.Exists(txtDevice.Text) || cmbQueue.SelectedItem == null)
            {
                lblResult.Text = "Choose the device folder and a typing queue";
                return;
            }
            string queue = (string)cmbQueue.SelectedItem;
            int copied = 0;
            // Only files directly in the chosen folder that match IAFFileExtensions.SearchPattern
            // are taken; subfolders are not searched.
            foreach (string file in Directory.GetFiles(txtDevice.Text, IAFFileExtensions.SearchPattern))
            {
                string target = Path.Combine(queue, Path.GetFileName(file));
                // Existing names are skipped and not counted; for example, 5 files with 2 already
                // in the queue copy 3 and report "3 dictations downloaded".
                if (!System.IO.File.Exists(target))
                {
                    // Copy is called without overwrite, so a queue file is never replaced.
                    System.IO.File.Copy(file, target);
                    copied++;
                }
            }
            // The count covers only this click, not earlier downloads.
            lblResult.Text = copied + " dictations downloaded to " + queue;
        }
    }
}
