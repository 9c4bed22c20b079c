/*
 * FormTest gives each test fresh settings, a new folder Ward with a subfolder Sub each holding one
 * dictation, and a shown frmMain whose root tree node is kept in _root. Dispose closes that form.
 * Its helpers act as a user would: AddQueue loads Ward as a queue, UntilCounts waits until both
 * folders show counts taken from the disk, UntilText reruns the form's UpdateTree until a node's
 * label matches, and Select picks a node and waits for its grid rows. Ward and Sub are read from
 * the tree, so they are valid only after a queue is loaded. QueueTests uses these helpers to check
 * labels, due colours, saving and reloading, deleting, rebuilding, the queue menu, the refresh
 * interval and legend colours.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.General;
using SyneRio.Library.General.Enums;
using SyneRio.Library.Queue;
using SyneRio.Components;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    /// <summary>
    /// frmMain, unlicensed, with two nested queue folders: Ward holds an overdue file, Ward/Sub one
    /// due in three days.
    /// </summary>
    public class FormTest : IDisposable
    {
        protected string _ward;
        protected string _sub;
        protected frmMain _form;
        protected QueueTreeNode _root;

        public FormTest()
        {
            TestEnv.ResetSettings();
            _ward = Path.Combine(TestEnv.NewFolder(), "Ward");
            _sub = Path.Combine(_ward, "Sub");
            Directory.CreateDirectory(_sub);
            // Ward's file was due two hours ago and Sub's is due in three days. These give Ward an
            // overdue colour and Sub a no-priority colour.
            TestEnv.Dictation(_ward, TestEnv.Due(DateTime.Now.AddHours(-2), "late.iaf"), 0);
            TestEnv.Dictation(_sub, TestEnv.Due(DateTime.Now.AddDays(3), "later.iaf"), 0);
            _form = new frmMain();
            _form.Show();
            _root = TestEnv.Get<QueueTreeNode>(_form, "_rootNode");
        }

        public void Dispose()
        {
            _form.Close();
        }

        /// <summary>
        /// Assumes one loaded queue (Ward) with one child folder (Sub).
        /// </summary>
        protected QueueTreeNode Ward { get { return (QueueTreeNode)_root.Nodes[0]; } }
        protected QueueTreeNode Sub { get { return (QueueTreeNode)Ward.Nodes[0]; } }

        /// <summary>What the Add Typing Queue handler does once the folder is chosen.</summary>
        protected void AddQueue()
        {
            // Calls the handler's folder step directly, so no folder dialog is needed.
            TestEnv.Call(_form, "LoadQueuePath", _ward);
            UntilCounts();
        }

        /// <summary>Waits until the added queue is loaded and shows its counts, as a user sees it before a click.</summary>
        protected void UntilCounts()
        {
            // On timeout, the failure message reports how many queues loaded.
            Assert.True(TestEnv.Pump(() => _root.Nodes.Count == 1 && Ward.Nodes.Count == 1 && Ward.Loader.LoadComplete),
                _root.Nodes.Count + " queues");
            int sub_files = Directory.GetFiles(_sub).Length;
            // Expected labels come from the disk. With the fixture alone, Sub reads "Sub - 1" and
            // Ward reads its full path followed by " - 1 (1)".
            Assert.True(UntilText(Sub, "Sub - " + sub_files) && UntilText(Ward, _ward + " - " + Directory.GetFiles(_ward).Length + " (" + sub_files + ")"));
        }

        /// <summary>Closes the program, starts it again and adds the queue.</summary>
        protected void Restart()
        {
            _form.Close();
            _form = new frmMain();
            _form.Show();
            _root = TestEnv.Get<QueueTreeNode>(_form, "_rootNode");
            AddQueue();
        }

        protected bool UntilText(QueueTreeNode node, string text)
        {
            // Each poll first runs UpdateTree, so the label is rebuilt before it is compared.
            return TestEnv.Pump(delegate
            {
                TestEnv.Call(_form, "UpdateTree");
                return node.Text == text;
            });
        }

        /// <summary>Selects the queue as a click in the tree does and waits for its grid.</summary>
        protected GridViewFileList Select(QueueTreeNode node, int rows)
        {
            TestEnv.Get<TreeView>(_form, "DirectorytreeView").SelectedNode = node;
            // The node's grid exists only after selection, so the test waits for both the grid and
            // its row count.
            Assert.True(TestEnv.Pump(() => node.DataGridView != null && node.DataGridView.Rows.Count == rows));
            return node.DataGridView;
        }
    }

    public class QueueTests : FormTest
    {
        [Fact]
        public void AddedQueueShowsEachFolderByNameWithCountsAndDueColours()
        {
            AddQueue();
            Assert.Equal("Sub", Sub.QueueName);
            Assert.Equal(FileDueStatus.imgOverdue, Ward.Colour);
            Assert.Equal(FileDueStatus.imgNoPriority, Sub.Colour);
            // The root shows overdue, like Ward, even though Sub has no priority.
            Assert.Equal(FileDueStatus.imgOverdue, _root.Colour);
        }

        [Fact]
        public void AddTypingQueueListsTheQueueAtItsFirstSelection()
        {
            // Answers the folder picker with Ward, as if the user had chosen it.
            TestEnv.AnswerDialog<FolderBrowserDialog>(folders => folders.SelectedPath = _ward);
            // Closing asks whether to save the added queue.
            TestEnv.Answer("MessageBoxForm", DialogResult.No);
            TestEnv.Call(_form, "toolStripMenuItemSetPath_Click", null, EventArgs.Empty);
            UntilCounts();
            Assert.EndsWith("_late.iaf", (string)Select(Ward, 1).Rows[0].Cells["FileName"].Value);
        }

        [Fact]
        public void SavedQueuesLoadAtTheNextStart()
        {
            AddQueue();
            TestEnv.Call(_form, "saveQueuesToolStripMenuItem_Click", null, EventArgs.Empty);
            // Saving stores one queue in the settings.
            Assert.Equal(1, ConsoleSettings.NumQueues);

            // A second form built from the saved settings loads Ward and its subfolder without
            // AddQueue.
            frmMain next = new frmMain();
            next.Show();
            QueueTreeNode root = TestEnv.Get<QueueTreeNode>(next, "_rootNode");
            Assert.True(TestEnv.Pump(() => root.Nodes.Count == 1 && root.Nodes[0].Nodes.Count == 1));
            Assert.Equal(_ward, ((QueueTreeNode)root.Nodes[0]).Directory);
            next.Close();
        }

        [Fact]
        public void DeleteRemovesTheSelectedQueue()
        {
            AddQueue();
            TestEnv.Get<TreeView>(_form, "DirectorytreeView").SelectedNode = Ward;
            // Deleting removes the node at once. Closing then asks about saving, and the queued No
            // answers it; Unanswered being 0 proves the question came.
            TestEnv.Call(_form, "deleteTypingQueueToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(0, _root.Nodes.Count);
            // Closing asks whether to save the changed queues.
            TestEnv.Answer("MessageBoxForm", DialogResult.No);
            _form.Close();
            Assert.Equal(0, TestEnv.Unanswered);
        }

        [Fact]
        public void RebuildFindsNewFoldersAndFileChangesRecount()
        {
            AddQueue();
            // A folder made after loading is picked up only when the queue is rebuilt.
            Directory.CreateDirectory(Path.Combine(_ward, "New"));
            TestEnv.Get<TreeView>(_form, "DirectorytreeView").SelectedNode = Ward;
            TestEnv.Call(_form, "rebuildQueueToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(TestEnv.Pump(() => Ward.Nodes.Count == 2 && Ward.Loader.LoadComplete));

            // Sub is found by name, because the order of the two children after a rebuild is not
            // assumed.
            QueueTreeNode sub = null;
            foreach (QueueTreeNode node in Ward.Nodes)
            {
                if (node.QueueName == "Sub")
                {
                    sub = node;
                }
            }
            // A file overdue by 30 hours is counted without a refresh, taking Sub to 2 files.
            TestEnv.Dictation(_sub, TestEnv.Due(DateTime.Now.AddHours(-30), "urgent.iaf"), 0);
            Assert.True(UntilText(sub, "Sub - 2"));
            // GetFiles returns full paths, and Path.Combine returns a rooted second argument
            // unchanged. This deletes Ward's only file.
            File.Delete(Path.Combine(_ward, Directory.GetFiles(_ward)[0]));
            TestEnv.Call(_form, "refreshToolStripMenuItem_Click", null, EventArgs.Empty);
            // Ward now has 0 files of its own and 2 below it.
            Assert.True(UntilText(Ward, _ward + " - 0 (2)"));
            // Sub's colour becomes overdue because of the new file.
            Assert.True(TestEnv.Pump(() => { TestEnv.Call(_form, "UpdateTree"); return sub.Colour == FileDueStatus.imgOverdue; }));
        }

        [Fact]
        public void RightClickOpensTheQueueMenuForTheSelectedQueue()
        {
            AddQueue();
            TestEnv.Get<TreeView>(_form, "DirectorytreeView").SelectedNode = Ward;
            TestEnv.Call(_form, "DirectorytreeView_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            ContextMenuStrip menu = TestEnv.Get<ContextMenuStrip>(_form, "contextMenuStripQueuePopup");
            Assert.True(TestEnv.Pump(() => menu.Visible));
            // The popup's Tag is the selected queue node. Delete is shown and Add is hidden when a
            // queue is selected.
            Assert.Same(Ward, menu.Tag);
            Assert.True(TestEnv.Get<ToolStripMenuItem>(_form, "deleteQueueToolStripMenuItem").Available);
            Assert.False(TestEnv.Get<ToolStripMenuItem>(_form, "addQueueToolStripMenuItem").Available);
            menu.Close();
        }

        [Fact]
        public void RefreshIntervalIsStoredAndTimesTheTimer()
        {
            ToolStripComboBox interval = TestEnv.Get<ToolStripComboBox>(_form, "UpdateTimetoolStripComboBox");
            // Index 5 stores 5 and sets the timer to 300000 ms, which is 5 × 60000, so each step
            // is one minute.
            Assert.Equal(21, interval.Items.Count);
            interval.SelectedIndex = 5;
            Assert.Equal(5, ConsoleSettings.UpdateTime);
            Assert.Equal(300000, TestEnv.Get<Timer>(_form, "tmrIconUpdate").Interval);
        }

        [Fact]
        public void LegendColourIsChosenStoredAndTintsTheLegendAtStart()
        {
            // The colour picker is answered with orange. getDueColour then returns it in place of
            // the red default.
            TestEnv.AnswerDialog<ColorDialog>(colours => colours.Color = Color.Orange);
            TestEnv.Call(_form, "lblUrgent_Click", null, EventArgs.Empty);
            Assert.Equal(Color.Orange.ToArgb(), FileDueColours.getDueColour((int)FileDueStatus.imgUrgent, Color.Red).ToArgb());
            frmMain next = new frmMain();
            // A new form, not shown, already tints the urgent legend image during construction.
            // The pixel at (5,8) must have orange's red value exactly and green within 16.
            Bitmap urgent = (Bitmap)TestEnv.Get<Label>(next, "lblUrgent").Image;
            Color body = urgent.GetPixel(5, 8);
            Assert.InRange(body.G, Color.Orange.G - 16, Color.Orange.G + 16);
            Assert.Equal(Color.Orange.R, body.R);
            next.Close();
        }

        [Fact]
        public void LoaderWithNoThreadCountsAsComplete()
        {
            Assert.True(new QueueLoader(null).LoadComplete);
        }
    }
}
