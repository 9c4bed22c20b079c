/*
 * Drives the search window through its own controls and handlers to check which dictation files
 * each combination of terms finds. The constructor seeds two dictations in _ward and one in _sub,
 * so turning subfolder searching on or off changes the result. Term fills one search row, Search
 * picks match-all or match-any and the subfolder box, runs the search and returns the sorted file
 * names from the result grid, and Rows reads that grid directly. Each test opens its own window
 * with Open and closes it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyneRio.Components;
using SyneRio.Library.Queue;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    public class SearchTests : FormTest
    {
        public SearchTests()
        {
            // smith.iaf is the only file given a completion date, jones.iaf.lok is the only one
            // with F_Addendum set and the .lok suffix, and smithers.iaf sits in _sub, so it is
            // reached from _ward only when subfolders are searched.
            TestEnv.Dictation(_ward, "smith.iaf", 2, "R_Surname", "Smith", "D_Created", "2024-01-10", "T_Created", "09:00:00",
                "D_Complete", "2024-01-12", "T_Complete", "10:00:00");
            TestEnv.Dictation(_ward, "jones.iaf.lok", 1, "R_Surname", "Jones", "F_Addendum", "1", "D_Created", "2024-03-01", "T_Created", "09:00:00");
            TestEnv.Dictation(_sub, "smithers.iaf", 0, "R_Surname", "Smithers", "D_Created", "2024-02-01", "T_Created", "09:00:00");
            AddQueue();
        }

        /// <summary>Sets search row i to a term, an operator and a value, as the user picks them.</summary>
        static void Term(SearchFilesForm search, int i, string term, int op, Action<Control> value)
        {
            // Rows are added by clicking More until row i exists, so asking for row 1 when only
            // row 0 exists clicks it once; this helper never removes rows.
            Panel options = TestEnv.Get<Panel>(search, "pnlOptions");
            while (options.Controls.Count <= i)
            {
                TestEnv.Call(search, "btnMore_Click", null, EventArgs.Empty);
            }
            SearchPanel row = (SearchPanel)options.Controls[i];
            ComboBox terms = TestEnv.Get<ComboBox>(row, "_propertyBox");
            // The term is matched by its displayed text, and First throws if no item shows that
            // text, so a renamed label fails the test here.
            terms.SelectedItem = terms.Items.Cast<object>().First(t => t.ToString() == term);
            TestEnv.Get<ComboBox>(row, "_conditionOperator").SelectedIndex = op;
            // The value is set last because the condition control comes from the term just chosen:
            // a ComboBox for Status and a DateTimePicker for dates, while Author is set only
            // through Text.
            value(row.SelectedSearchTerm.ConditionControl);
        }

        static string[] Search(SearchFilesForm search, bool all, bool subfolders)
        {
            TestEnv.Get<RadioButton>(search, all ? "btnMatchAll" : "btnMatchAny").Checked = true;
            TestEnv.Get<CheckBox>(search, "chkSearchSubfolders").Checked = subfolders;
            TestEnv.Call(search, "btnSearch_Click", null, EventArgs.Empty);
            // Results are read only after the search button is enabled again, with messages pumped
            // while waiting; Pump returning false fails the test.
            Assert.True(TestEnv.Pump(() => TestEnv.Get<Button>(search, "btnSearch").Enabled));
            // Names are sorted so the assertions do not depend on the order in which rows are
            // added.
            return Rows(search).Select(r => (string)r.Cells["FileName"].Value).OrderBy(n => n).ToArray();
        }

        static IEnumerable<DataGridViewRow> Rows(SearchFilesForm search)
        {
            return TestEnv.Get<GridViewFileList>(search, "_dataGridView").Rows.Cast<DataGridViewRow>();
        }

        SearchFilesForm Open(QueueTreeNode selected)
        {
            SearchFilesForm search = new SearchFilesForm(_root, selected);
            search.Show();
            return search;
        }

        [Fact]
        public void FieldTermsSearchTheQueueWithOrWithoutItsSubfolders()
        {
            SearchFilesForm search = Open(Ward);
            Term(search, 0, "Author", 2, v => v.Text = "SMITH");
            // Operator 2 with SMITH finds smith.iaf regardless of case, and with subfolders also
            // smithers.iaf, so it is not an exact match.
            Assert.Equal(new[] { "smith.iaf" }, Search(search, false, false));
            Assert.Equal(new[] { "smith.iaf", "smithers.iaf" }, Search(search, false, true));
            // Operator 1 returns every file whose author is not exactly smith: jones.iaf.lok and
            // smithers.iaf, but not smith.iaf.
            Term(search, 0, "Author", 1, v => v.Text = "smith");
            Assert.Equal(new[] { "jones.iaf.lok", "smithers.iaf" }, Search(search, false, true).Where(n => !n.Contains("late")).ToArray());
            search.Close();
        }

        [Fact]
        public void MatchAllNeedsEveryTermAndMatchAnyOne()
        {
            SearchFilesForm search = Open(Ward);
            // Status index 2 matches smith.iaf, seeded with 2, and Author jones matches
            // jones.iaf.lok, so match-any gives both and match-all gives none.
            Term(search, 0, "Status", 0, v => ((ComboBox)v).SelectedIndex = 2);
            Term(search, 1, "Author", 0, v => v.Text = "jones");
            Assert.Equal(new[] { "jones.iaf.lok", "smith.iaf" }, Search(search, false, true));
            Assert.Empty(Search(search, true, true));
            // With operator 1 the status row excludes smith.iaf instead, so under match-all only
            // jones.iaf.lok passes both rows.
            Term(search, 0, "Status", 1, v => ((ComboBox)v).SelectedIndex = 2);
            Assert.Equal(new[] { "jones.iaf.lok" }, Search(search, true, true));
            // After Fewer drops the Author row, row 0 becomes an Addendum term that takes no
            // value; only jones.iaf.lok was seeded with F_Addendum set to 1.
            TestEnv.Call(search, "btnFewer_Click", null, EventArgs.Empty);
            Term(search, 0, "Addendum", 0, v => { });
            Assert.Equal(new[] { "jones.iaf.lok" }, Search(search, true, true));
            search.Close();
        }

        [Fact]
        public void DateTermsCompareDaysAndTheirColumnsShowTheDates()
        {
            SearchFilesForm search = Open(Ward);
            // smith.iaf, completed on 2024-01-12, is the only file with a completion date, and
            // operator 1 against 2024-02-01 finds it.
            Term(search, 0, "Date Completed", 1, v => ((DateTimePicker)v).Value = new DateTime(2024, 2, 1));
            Assert.Equal(new[] { "smith.iaf" }, Search(search, true, true));
            // The DateCompleted cell holds D_Complete and T_Complete joined and formatted with
            // DateTime.ToString, so the expected text follows the current culture.
            Assert.Equal(new DateTime(2024, 1, 12, 10, 0, 0).ToString(), Rows(search).First().Cells["DateCompleted"].Value);
            // Operator 0 compares days: smithers.iaf was created at 09:00 on 2024-02-01, yet it
            // matches a picker value of midnight that day.
            Term(search, 0, "Date Created", 0, v => ((DateTimePicker)v).Value = new DateTime(2024, 2, 1));
            Assert.Equal(new[] { "smithers.iaf" }, Search(search, true, true));
            // With 23:00 on the same day, operator 2 still finds jones.iaf.lok from March but
            // leaves out smithers.iaf, created that day.
            Term(search, 0, "Date Created", 2, v => ((DateTimePicker)v).Value = new DateTime(2024, 2, 1, 23, 0, 0));
            Assert.Contains("jones.iaf.lok", Search(search, true, true));
            Assert.DoesNotContain("smithers.iaf", Search(search, true, true));
            search.Close();
        }

        [Fact]
        public void OpenedWithNoQueueItSearchesTheRootAndClearEmptiesIt()
        {
            // With no queue selected the search covers _root, so both smith files are found across
            // the two queues.
            SearchFilesForm search = Open(null);
            Term(search, 0, "Author", 2, v => v.Text = "smith");
            Assert.Equal(new[] { "smith.iaf", "smithers.iaf" }, Search(search, false, true));

            // The nested popup item whose Tag is Sub chooses that queue as the search scope; the
            // indexes follow the popup's menu layout.
            MenuItem sub = TestEnv.Get<ContextMenu>(search, "_button_queue_popup").MenuItems[0].MenuItems[1].MenuItems[1].MenuItems[0];
            Assert.Same(Sub, sub.Tag);
            sub.PerformClick();
            // Searching Sub without subfolders now leaves smithers.iaf as the only match.
            Assert.Equal(new[] { "smithers.iaf" }, Search(search, true, false));

            // Clear leaves no rows, no grid columns and a single search row.
            TestEnv.Call(search, "btnClear_Click", null, EventArgs.Empty);
            Assert.Empty(Rows(search));
            Assert.Empty(TestEnv.Get<GridViewFileList>(search, "_dataGridView").Columns);
            Assert.Equal(1, TestEnv.Get<Panel>(search, "pnlOptions").Controls.Count);
            search.Close();
        }

        [Fact]
        public void MoveToFromResultsMovesTheFilesAndDropsTheirRows()
        {
            SearchFilesForm search = Open(Ward);
            Term(search, 0, "Author", 0, v => v.Text = "smith");
            Assert.Equal(new[] { "smith.iaf" }, Search(search, false, false));
            Rows(search).First().Selected = true;
            // The confirmation reply is prepared before the move so its prompt closes with OK; the
            // moved file then exists in _sub and its row leaves the results.
            TestEnv.Answer("ActionConfirmation", DialogResult.OK);
            TestEnv.Call(search, "_directory_menu_MenuClicked", Sub);
            Assert.True(File.Exists(Path.Combine(_sub, "smith.iaf")));
            Assert.Empty(Rows(search));
            search.Close();
        }

        [Fact]
        public void SetStatusOnResultsKeepsTheRowsAndShowsTheNewStatus()
        {
            SearchFilesForm search = Open(Ward);
            Term(search, 0, "Author", 0, v => v.Text = "jones");
            // Status operator 1 with index 2 only excludes smith.iaf, so together with Author
            // jones the match-all search narrows to jones.iaf.lok.
            Term(search, 1, "Status", 1, v => ((ComboBox)v).SelectedIndex = 2);
            Assert.Equal(new[] { "jones.iaf.lok" }, Search(search, true, false));
            Rows(search).First().Selected = true;
            TestEnv.Answer("ActionConfirmation", DialogResult.OK);
            // Status 0 shows as Unlocked and renames jones.iaf.lok to jones.iaf on disk; the row
            // stays, showing the new name and status.
            TestEnv.Call(search, "status_menu_MenuClicked", 0);
            DataGridViewRow row = Rows(search).Single();
            Assert.Equal("jones.iaf", row.Cells["FileName"].Value);
            Assert.Equal("Unlocked", row.Cells["Status"].Value);
            Assert.True(File.Exists(Path.Combine(_ward, "jones.iaf")));
            search.Close();
        }
    }
}
