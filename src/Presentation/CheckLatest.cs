/*
 * Lists each name in Shell.AppNames with its file version, filled once when the window is built.
 * Each file is looked for beside the running program first, then in the shell application folder.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.General;

namespace SyneRio.Presentation
{
    /// <summary>
    /// Shows the version of this program and of each companion program, or that one is missing.
    /// </summary>
    public class CheckLatest : Form
    {
        private ListView lstVersions = new ListView();

        public CheckLatest()
        {
            Text = "Check For Latest Version";
            ClientSize = new Size(420, 240);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            lstVersions.View = View.Details;
            lstVersions.Columns.Add("Program", 220);
            lstVersions.Columns.Add("Version", 180);
            lstVersions.SetBounds(0, 0, 420, 205);
            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.DialogResult = DialogResult.OK;
            btnClose.SetBounds(335, 210, 75, 25);
            Controls.AddRange(new Control[] { lstVersions, btnClose });
            AcceptButton = btnClose;

            foreach (string filename in Shell.AppNames)
            {
                string path = Path.Combine(Application.StartupPath, filename);
                // Not in the startup folder, so the shell application folder is tried instead.
                if (!System.IO.File.Exists(path))
                {
                    path = Path.Combine(Shell.GetPathForApplicationShell(), filename);
                }
                // Stays "Missing" when neither folder has the file.
                string version = "Missing";
                if (System.IO.File.Exists(path))
                {
                    // Shows the FileVersion string from the file's version resource.
                    version = FileVersionInfo.GetVersionInfo(path).FileVersion;
                }
                lstVersions.Items.Add(new ListViewItem(new string[] { filename, version }));
            }
        }
    }
}
