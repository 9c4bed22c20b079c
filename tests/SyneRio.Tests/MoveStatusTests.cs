/*
 * Moves, drops, completes and opens a locked dictation in the Ward queue of FormTest. The
 * constructor adds a third file whose name ends in .lok, is due in two days, and has a surname and
 * a history count of 1. It then loads the queue, waits for Ward's grid to show two rows, and
 * selects only the locked row, so every action works on that file alone. Confirm queues the answer
 * for the next confirmation window, and each test calls it before the action that asks. The tests
 * then check the file on disk, its history fields, the program launched from the companion log,
 * and the recounted tree labels.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SyneRio.Components;
using SyneRio.Library.General;
using SyneRio.Library.General.Enums;
using SyneRio.Library.Queue;
using SyneRio.Library.Search;
using System.Drawing;
using Xunit;

namespace SyneRio.Tests
{
    public class MoveStatusTests : FormTest
    {
        string _locked;
        GridViewFileList _grid;

        public MoveStatusTests()
        {
            // The history count starts at 1. A confirmed move raises it to 2, as the move test
            // checks.
            _locked = TestEnv.Dictation(_ward, TestEnv.Due(DateTime.Now.AddDays(2), "locked  letter.iaf.lok"), 1, "R_Surname", "Smith", "P_NUM_HISTORY", "1");
            AddQueue();
            _grid = Select(Ward, 2);
            foreach (DataGridViewRow row in _grid.Rows)
            {
                // Only the .lok row stays selected; the fixture's overdue file in Ward is left
                // unselected.
                row.Selected = ((string)row.Cells["FileName"].Value).EndsWith(".lok");
            }
        }

        /// <summary>
        /// Fills every editable TextBox in the confirmation window with the comment and skips
        /// read-only ones. Setting DialogResult then closes the modal window with that answer.
        /// </summary>
        static void Confirm(string comment, DialogResult result)
        {
            TestEnv.Answer("ActionConfirmation", delegate(Form confirm)
            {
                foreach (Control control in confirm.Controls)
                {
                    if (control is TextBox && !((TextBox)control).ReadOnly)
                    {
                        control.Text = comment;
                    }
                }
                confirm.DialogResult = result;
            });
        }

        /// <summary>
        /// Searches depth-first through nested menu items for the first one whose Tag is the node.
        /// It returns null when no item has that node.
        /// </summary>
        MenuItem ChooseThisPath(MenuItem menu, QueueTreeNode node)
        {
            foreach (MenuItem item in menu.MenuItems)
            {
                if (item.Tag == node)
                {
                    return item;
                }
                MenuItem found = ChooseThisPath(item, node);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void MoveToWritesHistoryStartsImfUpdateAndRecountsBothQueues()
        {
            QueueMenuItem move_to = TestEnv.Get<QueueMenuItem>(_form, "_directory_menu");
            move_to.Reload();
            // Given the selection, the item for the queue the file is already in is disabled. Ward
            // is therefore not a target.
            move_to.EnableDragNode(_grid.SelectedItems);
            Assert.False(ChooseThisPath(move_to, Ward).Enabled);
            int logged = TestEnv.CompanionLog().Length;

            // A cancelled confirmation leaves the file where it was.
            Confirm("", DialogResult.Cancel);
            ChooseThisPath(move_to, Sub).PerformClick();
            Assert.True(File.Exists(_locked));

            Confirm("Checked by QA", DialogResult.OK);
            ChooseThisPath(move_to, Sub).PerformClick();
            string moved = Path.Combine(_sub, Path.GetFileName(_locked));
            Assert.False(File.Exists(_locked));
            string history = TestEnv.Read(moved).GetValue("H_Text1");
            // The history starts with the typed comment, followed by the move text with CRLF
            // separators, the source folder and the target folder.
            Assert.StartsWith("Checked by QA\r\nFile moved from\r\n" + _ward + "\r\nto\r\n" + _sub, history);
            Assert.Equal("QSR Manager", TestEnv.Read(moved).GetValue("H_User1"));
            Assert.Equal("2", TestEnv.Read(moved).GetValue("P_NUM_HISTORY"));
            // The update program is launched with the moved file's full path.
            Assert.True(TestEnv.Pump(() => TestEnv.CompanionLog().Skip(logged).Contains("ImfUpdate.exe " + moved)));
            // Labels read "name - own (in subfolders)". After the move Sub holds 2 files, and Ward
            // keeps 1 of its own with 2 below it.
            Assert.True(UntilText(Sub, "Sub - 2") && UntilText(Ward, _ward + " - 1 (2)"));
            // The moved row leaves Ward's grid, and only the overdue file remains.
            Assert.True(TestEnv.Pump(() => _grid.Rows.Count == 1));
        }

        [Fact]
        public void RowsDroppedOnAnotherQueueMoveThere()
        {
            TreeView tree = TestEnv.Get<TreeView>(_form, "DirectorytreeView");
            // Expanding and pumping events gives Sub on-screen bounds. The drop point is two
            // pixels inside Sub's left edge, halfway down, converted to screen coordinates because
            // DragEventArgs carries screen positions.
            _root.ExpandAll();
            Application.DoEvents();
            Rectangle target = Sub.Bounds;
            Point screen = tree.PointToScreen(new Point(target.Left + 2, target.Top + target.Height / 2));
            DataObject data = new DataObject(SearchListDragObject.DragFormat, _grid.SelectedItems);
            // Key state 0, allowed effect Move, current effect None.
            DragEventArgs drop = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None);
            Confirm("", DialogResult.OK);
            TestEnv.Call(_form, "DirectorytreeView_DragDrop", tree, drop);
            // An Unanswered count of 0 shows that the drop asked for confirmation and took the
            // queued OK.
            Assert.Equal(0, TestEnv.Unanswered);
            Assert.True(File.Exists(Path.Combine(_sub, Path.GetFileName(_locked))));
            Assert.True(TestEnv.Pump(() => _grid.Rows.Count == 1));
        }

        [Fact]
        public void CompletingALockedFileWritesItsStatusAndGivesBackItsName()
        {
            SearchListDragObject selected = _grid.SelectedItems;
            Confirm("", DialogResult.OK);
            // Status 1 leaves the file under its locked name.
            TestEnv.Call(_form, "status_menu_MenuClicked", 1);
            Assert.True(File.Exists(_locked));
            Confirm("Done", DialogResult.OK);
            TestEnv.Call(_form, "status_menu_MenuClicked", 2);
            // Completing the file (status 2) strips the trailing .lok. The second history entry
            // records the comment, the new status and both names.
            string unlocked = _locked.Substring(0, _locked.Length - ".lok".Length);
            Assert.True(File.Exists(unlocked));
            Assert.Equal("Done\r\nFile status changed to Complete\r\nFilename changed from " + _locked + " to " + unlocked + "\r\n",
                TestEnv.Read(unlocked).GetValue("H_Text2"));
            // Pumps until the grid row under the unlocked name shows Complete. The check returns
            // false while that row is missing.
            Assert.True(TestEnv.Pump(delegate
            {
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    if ((string)row.Cells["FileName"].Value == Path.GetFileName(unlocked))
                    {
                        return (string)row.Cells["Status"].Value == "Complete";
                    }
                }
                return false;
            }));

            // The locked name is gone now: setting its status again fails.
            Confirm("", DialogResult.OK);
            // The selection taken before the change still names the .lok file, which no longer
            // exists, so setting its status fails.
            Assert.False(SyneRio.Library.File.FileListItem.SetObjectStatus(selected, 1));
        }

        [Fact]
        public void OpenWithOffersRegisteredProductsAndStartsOneWithTheFile()
        {
            string player = Path.Combine(Shell.GetPathForApplicationShell(), "QSPlayer.exe");
            // Registers a path for the player product and removes the recorder product's key.
            // Passing false means a missing key does not throw.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obnozo\QSP").SetValue("PATH", player);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Obnozo\QSR", false);

            OpenWithMenuItem open_with = TestEnv.Get<OpenWithMenuItem>(_form, "_open_with_menu");
            open_with.EnableMenu(_grid.SelectedItems);
            Assert.True(open_with.Enabled);
            // Items are indexed by PRODUCT_TYPE. Only the product with a registered path is
            // enabled.
            Assert.False(open_with.MenuItems[(int)PRODUCT_TYPE.QSRecorder].Enabled);
            Assert.True(open_with.MenuItems[(int)PRODUCT_TYPE.QSPlayer].Enabled);

            int logged = TestEnv.CompanionLog().Length;
            open_with.MenuItems[(int)PRODUCT_TYPE.QSPlayer].PerformClick();
            // The player is launched with the locked file's full path.
            Assert.True(TestEnv.Pump(() => TestEnv.CompanionLog().Skip(logged).Contains("QSPlayer.exe " + _locked)));
        }
    }
}
