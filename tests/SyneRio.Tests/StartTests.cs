/*
 * Starts the main window from reset settings with no exported settings file and checks that it
 * opens unlicensed: the paths, search and admin menus and the queue tree are disabled, while
 * reports stay enabled. Closing the window writes its width to ConsoleSettings.reg, where 733
 * appears as the dword 000002dd. After the machine registry key is deleted, a new window still
 * reads a width of 733, showing that the file restores the settings.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void WindowOpensUnlicensedAndItsSettingsSurviveARestart()
        {
            TestEnv.ResetSettings();
            string reg = Path.Combine(ConsoleSettings.ApplicationDataPath, "ConsoleSettings.reg");
            File.Delete(reg);

            frmMain form = new frmMain();
            form.Show();
            Assert.StartsWith("QS Enterprise Manager ", form.Text);
            Assert.StartsWith("Typing Queues", TestEnv.Get<TreeView>(form, "DirectorytreeView").Nodes[0].Text);
            foreach (string menu in new string[] { "toolStripMenuItemPaths", "searchToolStripMenuItem", "toolsAdminMenuItem" })
            {
                Assert.False(TestEnv.Get<ToolStripMenuItem>(form, menu).Enabled, menu);
            }
            Assert.False(TestEnv.Get<TreeView>(form, "DirectorytreeView").Enabled);
            Assert.True(TestEnv.Get<ToolStripMenuItem>(form, "reportsToolStripMenuItem").Enabled);
            Assert.NotNull(TestEnv.Get<Label>(form, "lblUrgent").Image);

            form.Width = 733;
            form.Close();
            Assert.True(File.Exists(reg));
            Assert.Contains("\"FormWidth\"=dword:000002dd", File.ReadAllText(reg));

            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Obnozo\QSConsoleManager");
            frmMain again = new frmMain();
            Assert.Equal(733, ConsoleSettings.FormWidth);
            again.Dispose();
        }
    }
}
