/*
 * Exercises the main window's settings and admin menus by calling their click handlers with dialog
 * replies prepared beforehand, then checks what reached ConsoleSettings, the exported settings
 * files and the generated scripts. Replies are set up with TestEnv.Answer and TestEnv.AnswerFile
 * before a handler runs, and TestEnv.Unanswered of 0 afterwards shows every prepared dialog
 * actually appeared. EnterPassword and Generate bundle the replies for a password prompt and for
 * script generation, and AdminUnlocked reads whether admin tools are on. Several tests also write
 * settings directly to check that they are read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyneRio.Components;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.File;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    public class SettingsAdminTests : FormTest
    {
        static void EnterPassword(string password)
        {
            // Prepares the reply for one Password dialog: its only TextBox gets the text and the
            // dialog closes with OK, and Single throws if the dialog has any other number of
            // TextBoxes. Call it once per expected prompt, in the order the prompts appear.
            TestEnv.Answer("Password", delegate(Form dialog)
            {
                dialog.Controls.OfType<TextBox>().Single().Text = password;
                dialog.DialogResult = DialogResult.OK;
            });
        }

        bool AdminUnlocked
        {
            // The Enabled state of the install scripts menu item is used as the sign that admin
            // tools are unlocked.
            get { return TestEnv.Get<ToolStripMenuItem>(_form, "installScriptsToolStripMenuItem").Enabled; }
        }

        [Fact]
        public void ExportedProfileLoadsBack()
        {
            ConsoleSettings.UpdateTime = 7;
            string profile = Path.Combine(TestEnv.NewFolder(), "mine.pfm");
            TestEnv.AnswerFile(profile);
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            TestEnv.Call(_form, "toolStripMenuItemExportSettings_Click", null, EventArgs.Empty);
            // UpdateTime 7 is written in the export as the eight-digit hex dword 00000007.
            Assert.Contains("\"UpdateTime\"=dword:00000007", File.ReadAllText(profile));

            ConsoleSettings.UpdateTime = 2;
            TestEnv.AnswerFile(profile);
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            // Loading the profile puts back 7 over the 2 set just before, and Unanswered of 0
            // shows both the file dialog and the message box were used.
            TestEnv.Call(_form, "toolStripMenuItemLoadSettings_Click", null, EventArgs.Empty);
            Assert.Equal(0, TestEnv.Unanswered);
            Assert.Equal(7, ConsoleSettings.UpdateTime);
        }

        [Fact]
        public void LockUnlockAndChangeThePassword()
        {
            // With no password stored, admin tools start unlocked.
            Assert.True(AdminUnlocked);
            // Lock asks for the password twice; one and two differ, so a message box is shown and
            // the stored password stays empty.
            EnterPassword("one");
            EnterPassword("two");
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            TestEnv.Call(_form, "AdminToolsLock_Click", null, EventArgs.Empty);
            Assert.Equal("", ConsoleSettings.AdminPassword);

            // Matching entries lock the tools and store a value that is neither empty nor contains
            // the plain text.
            EnterPassword("secret");
            EnterPassword("secret");
            TestEnv.Call(_form, "AdminToolsLock_Click", null, EventArgs.Empty);
            Assert.NotEqual("", ConsoleSettings.AdminPassword);
            Assert.DoesNotContain("secret", ConsoleSettings.AdminPassword);
            Assert.False(AdminUnlocked);

            // A wrong password shows a message and leaves the tools locked; the right one then
            // unlocks them.
            EnterPassword("wrong");
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            TestEnv.Call(_form, "AdminToolsUnlock_Click", null, EventArgs.Empty);
            Assert.False(AdminUnlocked);
            EnterPassword("secret");
            TestEnv.Call(_form, "AdminToolsUnlock_Click", null, EventArgs.Empty);
            Assert.True(AdminUnlocked);

            // Change password asks for the current password and then the new one twice, and again
            // the stored value is not the plain text.
            EnterPassword("secret");
            EnterPassword("new");
            EnterPassword("new");
            TestEnv.Call(_form, "changePasswordToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(0, TestEnv.Unanswered);
            Assert.NotEqual("new", ConsoleSettings.AdminPassword);
            // EnableAdminTools(false) relocks without a prompt, so the next unlock has to accept
            // the new password.
            TestEnv.Call(_form, "EnableAdminTools", false);
            EnterPassword("new");
            TestEnv.Call(_form, "AdminToolsUnlock_Click", null, EventArgs.Empty);
            Assert.True(AdminUnlocked);

            // A password stored as plain text, before it was hashed, still unlocks.
            ConsoleSettings.SetRegKey("AdminPw", "old");
            TestEnv.Call(_form, "EnableAdminTools", false);
            EnterPassword("old");
            TestEnv.Call(_form, "AdminToolsUnlock_Click", null, EventArgs.Empty);
            Assert.True(AdminUnlocked);

            // With a password stored, a new main window starts with admin tools locked.
            frmMain next = new frmMain();
            Assert.False(TestEnv.Get<ToolStripMenuItem>(next, "installScriptsToolStripMenuItem").Enabled);
            next.Dispose();
        }

        [Fact]
        public void FieldLabelsAreStoredAndNameTheColumnsAndSearchRows()
        {
            // A saved column choice, as Set File Property Columns stores it.
            ColumnDisplays.NumberColumns = 2;
            ColumnDisplays.SetColumnName(0, "Filename");
            ColumnDisplays.SetIAFColumnName(0, "FileName");
            ColumnDisplays.SetColumnName(1, FieldLabels.DEFAULT_SUBJECT);
            ColumnDisplays.SetIAFColumnName(1, "F_Subject");
            // The dialog's TextBox that still shows the default subject label is renamed to
            // Procedure and confirmed with OK.
            TestEnv.Answer("FieldnameSettings", delegate(Form dialog)
            {
                dialog.Controls.OfType<TextBox>().First(box => box.Text == FieldLabels.DEFAULT_SUBJECT).Text = "Procedure";
                dialog.Controls.OfType<Button>().First(button => button.Text == "OK").PerformClick();
            });
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            TestEnv.Call(_form, "mnuFieldnameSettings_Click", null, EventArgs.Empty);
            Assert.Equal(0, TestEnv.Unanswered);
            // The new label reaches the label store, the keyword lookup that maps it back to
            // F_Subject, and the term list of a freshly made search row.
            Assert.Equal("Procedure", FieldLabels.SubjectLabel);
            Assert.Equal("F_Subject", FileItemKeywords.DefaultKeywords.GetFieldName("Procedure"));
            Assert.Contains("Procedure", SearchFilesForm.CreateSearchPanel().Controls.OfType<ComboBox>().First().Items.Cast<object>().Select(t => t.ToString()));

            // After a restart, the second column of Ward's grid is headed by the new label, not by
            // the column name saved earlier.
            Restart();
            GridViewFileList grid = Select(Ward, 1);
            Assert.Equal(new[] { "Filename", "Procedure" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
        }

        static void Generate(Form script, string path)
        {
            // Replies come before the click: the save dialog gets path and the completion message
            // box gets OK.
            TestEnv.AnswerFile(path);
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            TestEnv.Call(script, "btnGenerate_Click", null, EventArgs.Empty);
            Assert.Equal(0, TestEnv.Unanswered);
        }

        [Fact]
        public void InstallScriptsHoldTheirChoicesAndRememberThemApart()
        {
            string folder = TestEnv.NewFolder();
            QSRScript recorder = new QSRScript();
            TestEnv.Get<TextBox>(recorder, "txtLicenceNumber").Text = "LIC-R";
            TestEnv.Get<TextBox>(recorder, "txtInstallName").Text = "recorder.msi";
            TestEnv.Get<TextBox>(recorder, "txtWorkingPath").Text = @"C:\Work";
            TestEnv.Get<CheckBox>(recorder, "chkSilentInstall").Checked = true;
            Generate(recorder, Path.Combine(folder, "qsr.vbs"));
            TestEnv.Get<CheckBox>(recorder, "chkSilentInstall").Checked = false;
            Generate(recorder, Path.Combine(folder, "qsr2.vbs"));
            recorder.Dispose();
            string qsr = File.ReadAllText(Path.Combine(folder, "qsr.vbs"));
            Assert.Contains("const MSI_NAME=\"recorder.msi\"", qsr);
            Assert.Contains("LIC-R", qsr);
            Assert.Contains(@"C:\Work", qsr);
            // The silent install box adds /passive to the script, and the second script, generated
            // with it cleared, lacks it.
            Assert.Contains("/passive", qsr);
            Assert.DoesNotContain("/passive", File.ReadAllText(Path.Combine(folder, "qsr2.vbs")));

            QSPScript player = new QSPScript();
            TestEnv.Get<TextBox>(player, "txtLicenceNumber").Text = "LIC-P";
            TestEnv.Get<TextBox>(player, "txtInstallName").Text = "player.msi";
            Generate(player, Path.Combine(folder, "qsp.vbs"));
            player.Dispose();
            Assert.Contains("LIC-P", File.ReadAllText(Path.Combine(folder, "qsp.vbs")));

            // Even after settings are reset and the machine registry key is deleted (with false, a
            // missing key does not throw), new forms still show each script's own last values:
            // LIC-R for the recorder and player.msi for the player.
            TestEnv.ResetSettings();
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Obnozo\QSConsoleManager", false);
            Assert.Equal("LIC-R", TestEnv.Get<TextBox>(new QSRScript(), "txtLicenceNumber").Text);
            Assert.Equal("player.msi", TestEnv.Get<TextBox>(new QSPScript(), "txtInstallName").Text);
        }

        [Fact]
        public void MobileDictationsAreCopiedIntoTheChosenQueue()
        {
            // The device folder holds one dictation and one text file, and only the dictation
            // should arrive in the queue.
            string device = TestEnv.NewFolder();
            TestEnv.Dictation(device, "phone1.iaf", 0, "R_Surname", "Mobile");
            File.WriteAllText(Path.Combine(device, "notes.txt"), "not a dictation");
            // With a single queue set to _sub, the queue list preselects it.
            ConsoleSettings.NumQueues = 1;
            ConsoleSettings.SetQueuePath(0, _sub);

            MobileDownloadForm mobile = new MobileDownloadForm();
            mobile.Show();
            TestEnv.Get<TextBox>(mobile, "txtDevice").Text = device;
            Assert.Equal(_sub, TestEnv.Get<ComboBox>(mobile, "cmbQueue").SelectedItem);
            // Download is found by its caption, and the copied file is then read back to check its
            // R_Surname.
            mobile.Controls.OfType<Button>().First(b => b.Text == "Download").PerformClick();
            mobile.Dispose();
            Assert.Equal("Mobile", TestEnv.Read(Path.Combine(_sub, "phone1.iaf")).GetValue("R_Surname"));
            Assert.False(File.Exists(Path.Combine(_sub, "notes.txt")));
        }
    }
}
