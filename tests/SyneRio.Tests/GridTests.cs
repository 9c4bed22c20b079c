/*
 * Tests the main form's file grid for a selected queue. The constructor writes a locked dictation
 * due in two days, with author, typist, subject, addendum and duration fields, into the ward
 * folder, then adds a queue. Each test selects that queue and checks one part of the grid: row
 * contents and due colours, updates when a file changes, appears or is deleted, column moves, the
 * properties dialog, and stored column choices. _smith keeps the dictation's path, so its row is
 * found by file name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Components;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.General;
using SyneRio.Library.General.Enums;
using SyneRio.Library.Queue;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    public class GridTests : FormTest
    {
        string _smith;

        public GridTests()
        {
            // Status 1 shows as Locked and F_Addendum 1 as Y below. Slightly under 48 hours remain
            // when the grid reads the due time, and whole days are counted down, so Required shows
            // 1 days.
            _smith = TestEnv.Dictation(_ward, TestEnv.Due(DateTime.Now.AddDays(2), "smith.iaf"), 1, "R_Surname", "Smith",
                "P_Surname", "Typer", "F_Subject", "Hip", "F_Addendum", "1", "F_Duration", "00:01:05");
            AddQueue();
        }

        /// <summary>
        /// Linear search on the FileName cell that gives null when no row matches. The Pump
        /// conditions below guard that null with ?. so a missing row only fails the condition.
        /// </summary>
        static DataGridViewRow Row(GridViewFileList grid, string filename)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if ((string)row.Cells["FileName"].Value == filename)
                {
                    return row;
                }
            }
            return null;
        }

        [Fact]
        public void SelectedQueueListsItsFilesWithTheirFieldsAndDueColours()
        {
            GridViewFileList grid = Select(Ward, 2);
            DataGridViewRow smith = Row(grid, Path.GetFileName(_smith));
            Assert.Equal("Smith", smith.Cells["R_Surname"].Value);
            Assert.Equal("Typer", smith.Cells["P_Surname"].Value);
            Assert.Equal("Hip", smith.Cells["F_Subject"].Value);
            Assert.Equal("Locked", smith.Cells["Status"].Value);
            Assert.Equal("Y", smith.Cells["F_Addendum"].Value);
            Assert.Equal("00:01:05", smith.Cells["AudioDuration"].Value);
            Assert.Equal("1 days", smith.Cells["Required"].Value);
            // The grid holds two rows here, and the one that is not Smith's must be drawn in the
            // icon colour for overdue files.
            DataGridViewRow late = grid.Rows[0] == smith ? grid.Rows[1] : grid.Rows[0];
            Assert.Equal(IconImageDriver.getIconColour(FileDueStatus.imgOverdue), late.DefaultCellStyle.ForeColor);

            // The author is changed in the file itself before refresh. The row found earlier must
            // then show Smyth, which holds only if refresh updates rows in place instead of
            // replacing them.
            Obnozo.IntelligentAudioFile.Engine rewrite = new Obnozo.IntelligentAudioFile.Engine();
            rewrite.Open(_smith);
            new Obnozo.IntelligentAudioFile.Engine.Fields(rewrite).Add("R_Surname", "Smyth");
            rewrite.Save();
            rewrite.Close();
            TestEnv.Call(_form, "refreshToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(TestEnv.Pump(() => "Smyth".Equals(smith.Cells["R_Surname"].Value)));

            // A file written into the folder and a file deleted from it must each be reflected in
            // the row count with no further refresh call.
            TestEnv.Dictation(_ward, "added.iaf", 0);
            Assert.True(TestEnv.Pump(() => grid.Rows.Count == 3));
            File.Delete(_smith);
            Assert.True(TestEnv.Pump(() => grid.Rows.Count == 2));
        }

        [Fact]
        public void ValuesStayInTheirColumnsWhenColumnsMove()
        {
            GridViewFileList grid = Select(Ward, 2);
            // Moving R_Surname to display position 0 changes where it is drawn, not its name.
            // RefreshGridRow must fill cells by column name, so Smith stays under R_Surname and
            // the file name under FileName.
            grid.Columns["R_Surname"].DisplayIndex = 0;
            DataGridViewRow smith = Row(grid, Path.GetFileName(_smith));
            TestEnv.Call(_form, "RefreshGridRow", smith);
            Assert.Equal("Smith", smith.Cells["R_Surname"].Value);
            Assert.Equal(Path.GetFileName(_smith), smith.Cells["FileName"].Value);
        }

        [Fact]
        public void DoubleClickShowsTheFileProperties()
        {
            GridViewFileList grid = Select(Ward, 2);
            Dictionary<string, string> shown = new Dictionary<string, string>();
            TestEnv.Answer("FilePropertiesForm", delegate(Form properties)
            {
                foreach (ListViewItem item in ((ListView)properties.Controls[0]).Items)
                {
                    shown[item.Text] = item.SubItems[1].Text;
                }
                properties.DialogResult = DialogResult.OK;
            });
            // The double-click event on column 0 of Smith's row opens the properties form. The
            // handler above reads that form's first list into label and value pairs.
            TestEnv.Call(_form, "dataGridView_CellContentDoubleClick", grid, new DataGridViewCellEventArgs(0, Row(grid, Path.GetFileName(_smith)).Index));
            Assert.Equal("Smith", shown["Author"]);
            Assert.Equal("Locked", shown["Status"]);
            Assert.Equal("Y", shown["Addendum"]);
            Assert.Equal("11KHz Uncompressed", shown["Audio Format"]);
        }

        [Fact]
        public void ChosenColumnsAndWidthsAreStoredAndComeBack()
        {
            GridViewFileList grid = Select(Ward, 2);
            TestEnv.Answer("FieldDisplayOptions", delegate(Form options)
            {
                // Only Filename and Author stay checked, so the grid drops to two columns and
                // ColumnDisplays records two.
                CheckedListBox fields = TestEnv.Get<CheckedListBox>(options, "lstKeywords");
                for (int i = 0; i < fields.Items.Count; i++)
                {
                    string text = fields.Items[i].ToString();
                    fields.SetItemChecked(i, text == "Filename" || text == "Author");
                }
                options.DialogResult = DialogResult.OK;
            });
            TestEnv.Call(_form, "SetFilePropertyColumnsToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(2, grid.Columns.Count);
            Assert.Equal(2, ColumnDisplays.NumberColumns);
            // Cells[1] is now Author, the second of the two kept columns, as the header check
            // after Restart confirms.
            Assert.True(TestEnv.Pump(() => "Smith".Equals(Row(grid, Path.GetFileName(_smith))?.Cells[1].Value)));
            // The hand-set width of 123 must survive Restart along with the column choice and
            // order, so all three are stored and read back when the form is built again.
            grid.Columns[1].Width = 123;
            Restart();
            GridViewFileList again = Select(Ward, 2);
            Assert.Equal(new string[] { "Filename", "Author" }, new string[] { again.Columns[0].HeaderText, again.Columns[1].HeaderText });
            Assert.Equal(123, again.Columns[1].Width);
            Assert.True(TestEnv.Pump(() => "Smith".Equals(Row(again, Path.GetFileName(_smith))?.Cells[1].Value)));
        }
    }
}
