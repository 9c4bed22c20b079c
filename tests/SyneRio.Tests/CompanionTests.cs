/*
 * Drives the main form's companion-program menus through TestEnv and checks what they cause. It
 * checks which programs start with which arguments, read back from the companion log. It checks
 * that the latest-version dialog reports a program file that is absent. It also checks that the
 * detailed-log setting carries over to a new frmMain and that the log file records the start-up.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    public class CompanionTests : FormTest
    {
        [Fact]
        public void MenusStartTheirCompanionProgramsWithShellsArguments()
        {
            // Only log lines written after this count are examined, so entries left in the log by
            // earlier tests cannot satisfy the check.
            int logged = TestEnv.CompanionLog().Length;
            TestEnv.Call(_form, "startProfileEditorToolStripMenuItem_Click", null, EventArgs.Empty);
            TestEnv.Call(_form, "dPMProfileEditorToolStripMenuItem_Click", null, EventArgs.Empty);
            TestEnv.Call(_form, "startPlayerProfileEditorToolStripMenuItem_Click", null, EventArgs.Empty);
            TestEnv.Call(_form, "toolStripMenuItemRequestTechnicalSupport_Click", null, EventArgs.Empty);
            string[] expected = { "QSRProfile.exe <PROFILE_EDITOR_KEY>", "QSDownloaderProfileEditor.exe <PROFILE_EDITOR_KEY>",
                "QSPProfile.exe <PROFILE_EDITOR_KEY>", "BugSubmission.exe " };
            // Each expected line must turn up among the new log lines, in any order; the check is
            // handed to Pump as a condition rather than tested once.
            Assert.True(TestEnv.Pump(() => expected.All(line => TestEnv.CompanionLog().Skip(logged).Contains(line))));
        }

        [Fact]
        public void CheckLatestShowsEachProgramsVersionOrThatItIsMissing()
        {
            string imf = Path.Combine(SyneRio.Library.General.Shell.GetPathForApplicationShell(), "ImfUpdate.exe");
            // ImfUpdate.exe is moved aside so the dialog must list it as Missing. The finally
            // block moves it back even when the menu call throws.
            File.Move(imf, imf + ".away");
            ListView versions = null;
            try
            {
                // The handler for the CheckLatest form keeps its first control as the version list
                // and sets DialogResult to OK, which ends the modal dialog so the menu call
                // returns.
                TestEnv.Answer("CheckLatest", delegate(Form check) { versions = (ListView)check.Controls[0]; check.DialogResult = DialogResult.OK; });
                TestEnv.Call(_form, "checkForLatestVersionToolStripMenuItem_Click", null, EventArgs.Empty);
            }
            finally
            {
                File.Move(imf + ".away", imf);
            }
            string[] shown = versions.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
            Assert.Contains("SyneRio.exe 3.0.0.0", shown);
            Assert.Contains("QSRProfile.exe 1.0.0.0", shown);
            Assert.Contains("ImfUpdate.exe Missing", shown);
        }

        [Fact]
        public void DetailedLogSettingIsStoredAndTheLogRecordsTheStart()
        {
            ToolStripMenuItem detailed = TestEnv.Get<ToolStripMenuItem>(_form, "enableDetailedLogToolStripMenuItem");
            Assert.False(detailed.Checked);
            TestEnv.Call(_form, "enableDetailedLogToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(detailed.Checked);
            Assert.True(ConsoleSettings.EnableDetailedLog);
            // A second frmMain shows that the checked state is read back from the stored setting
            // and not only held by the first form.
            frmMain next = new frmMain();
            Assert.True(TestEnv.Get<ToolStripMenuItem>(next, "enableDetailedLogToolStripMenuItem").Checked);
            next.Dispose();

            string log = File.ReadAllText(ConsoleSettings.LogFileName);
            Assert.Contains("QSManager Starting", log);
            Assert.Contains("QSRProfile.exe 1.0.0.0", log);
        }
    }
}
