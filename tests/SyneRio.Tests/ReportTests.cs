/*
 * Builds a report database from dictation files through the report form, reads it back, exports
 * chosen columns and checks that dates are stored the same way under any culture. The first test
 * makes three files, fills in name, folder, comment, one search term, the fields and the dates,
 * then builds; only files matching the term are stored. It then selects the new database in the
 * export form, saves and reloads a choice of columns, and exports to the CSV path named by
 * EXCEL_STANDIN_CSV. Finally it runs the exporter directly to check its progress callback. The
 * second test creates the database directly under German formatting and reads the stored date back
 * through JetOleDb.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyneRio.Components;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.DatabaseTables;
using SyneRio.Library.File;
using SyneRio.Library.Reporting;
using SyneRio.Library.Search;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    public class ReportTests
    {
        [Fact]
        public void BuiltDatabaseHoldsTheMatchingFilesAndExportsTheirColumns()
        {
            TestEnv.ResetSettings();
            string folder = TestEnv.NewFolder();
            TestEnv.Dictation(folder, "a.imf", 0, "R_Surname", "Smith", "F_Subject", "Hip", "D_Created", "2024-01-10", "T_Created", "09:00:00");
            TestEnv.Dictation(folder, "b.imf", 0, "R_Surname", "Jones", "F_Subject", "Knee", "D_Created", "2024-01-11", "T_Created", "09:00:00");
            TestEnv.Dictation(folder, "c.imf", 0, "R_Surname", "Smithers", "D_Created", "2024-01-12", "T_Created", "09:00:00");
            // A six-character GUID suffix gives every run a new database name.
            string name = "Report" + Guid.NewGuid().ToString("N").Substring(0, 6);

            ReportsForm build = new ReportsForm();
            build.Show();
            TestEnv.Get<TextBox>(build, "txtDatabaseName").Text = name;
            TestEnv.Get<TextBox>(build, "txtFolder").Text = folder;
            TestEnv.Get<TextBox>(build, "txtComments").Text = "Weekly";
            // The first panel in the terms area is the first search row.
            SearchPanel row = (SearchPanel)TestEnv.Get<Panel>(build, "pnlTerms").Controls[0];
            ComboBox terms = TestEnv.Get<ComboBox>(row, "_propertyBox");
            terms.SelectedItem = terms.Items.Cast<object>().First(t => t.ToString() == "Author");
            // Operator index 2 with "smith" matches files a and c but not b, as the file count of
            // 2 and the exported rows show.
            TestEnv.Get<ComboBox>(row, "_conditionOperator").SelectedIndex = 2;
            row.SelectedSearchTerm.ConditionControl.Text = "smith";
            CheckedListBox fields = TestEnv.Get<CheckedListBox>(build, "lstFields");
            for (int i = 0; i < fields.Items.Count; i++)
            {
                // Only Author and Subject are stored, along with the first date column.
                fields.SetItemChecked(i, fields.Items[i].ToString() == "Author" || fields.Items[i].ToString() == "Subject");
            }
            CheckedListBox dates = TestEnv.Get<CheckedListBox>(build, "lstDates");
            for (int i = 0; i < dates.Items.Count; i++)
            {
                dates.SetItemChecked(i, i == 0);
            }
            // Building ends with a message that the queued OK closes. The pump waits for it to be
            // consumed.
            TestEnv.Answer("MessageBoxForm", DialogResult.OK);
            TestEnv.Call(build, "btnBuild_Click", null, EventArgs.Empty);
            Assert.True(TestEnv.Pump(() => TestEnv.Unanswered == 0));
            // Building remembers the chosen folder as the reports path.
            Assert.Equal(folder, ConsoleSettings.ReportsPath);
            build.Close();

            string database = Path.Combine(ConsoleSettings.ApplicationDataPath, name + ".mdb");
            DatabaseInfo info = new ReportDatabase(database).ReadSearchTerms();
            Assert.Equal(2, info.NumFiles);
            Assert.Equal("Weekly", info.Properties.Comments);

            ExportDataForm export = new ExportDataForm();
            export.Show();
            // Export stays disabled until a database is chosen.
            Assert.False(TestEnv.Get<Button>(export, "btnExport").Enabled);
            ListBox databases = TestEnv.Get<ListBox>(export, "lstDatabases");
            databases.SelectedItem = databases.Items.Cast<FileInfo>().First(f => f.Name == name + ".mdb");
            Assert.Equal("2", TestEnv.Get<TextBox>(export, "txtNumFiles").Text);
            Assert.Equal("Weekly", TestEnv.Get<TextBox>(export, "txtComments").Text);
            CheckedListBox exportable = TestEnv.Get<CheckedListBox>(export, "lstExportable");
            // The three columns are the two stored fields and the chosen date.
            Assert.Equal(3, exportable.Items.Count);
            for (int i = 0; i < exportable.Items.Count; i++)
            {
                exportable.SetItemChecked(i, exportable.Items[i].ToString() != "Subject");
            }
            string choice = Path.Combine(TestEnv.NewFolder(), "choice.exp");
            TestEnv.AnswerFile(choice);
            TestEnv.Call(export, "saveExportSettingsToolStripMenuItem_Click", null, EventArgs.Empty);
            // The settings file holds field names, one per line, so Author is written as
            // R_Surname. The lines are sorted because their order is not asserted.
            Assert.Equal(new[] { "DateCreated", "R_Surname" }, File.ReadAllLines(choice).OrderBy(l => l).ToArray());
            for (int i = 0; i < exportable.Items.Count; i++)
            {
                exportable.SetItemChecked(i, false);
            }
            TestEnv.AnswerFile(choice);
            TestEnv.Call(export, "loadExportSettingsToolStripMenuItem_Click", null, EventArgs.Empty);
            // Loading after unchecking everything checks the two saved columns again, shown under
            // their display names.
            Assert.Equal(new[] { "Author", "DateCreated" }, exportable.CheckedItems.Cast<object>().Select(i => i.ToString()).OrderBy(t => t).ToArray());
            string csv = Path.Combine(TestEnv.NewFolder(), "export.csv");
            Environment.SetEnvironmentVariable("EXCEL_STANDIN_CSV", csv);
            TestEnv.Call(export, "btnExport_Click", null, EventArgs.Empty);
            // Export is disabled while running, so its return to enabled marks completion.
            Assert.True(TestEnv.Pump(() => TestEnv.Get<Button>(export, "btnExport").Enabled));
            // Cleared so later tests do not write to this file.
            Environment.SetEnvironmentVariable("EXCEL_STANDIN_CSV", null);
            export.Close();

            string[] lines = File.ReadAllLines(csv);
            // The header and every value are quoted. Filename has no extension, and the date uses
            // DateTime's current-culture text.
            Assert.Equal("\"Filename\",\"DateCreated\",\"Author\"", lines[0]);
            // Subject is left out and file b was never stored. The rows are sorted because their
            // order is not asserted.
            Assert.Equal(new[] { "\"a\",\"" + new DateTime(2024, 1, 10, 9, 0, 0) + "\",\"Smith\"", "\"c\",\"" + new DateTime(2024, 1, 12, 9, 0, 0) + "\",\"Smithers\"" },
                lines.Skip(1).OrderBy(l => l).ToArray());

            // The exporter reports success and counts the files written, the last being the total.
            Environment.SetEnvironmentVariable("EXCEL_STANDIN_CSV", csv);
            DatabaseExportExcel exporter = new DatabaseExportExcel(database, new FileItemKeywords());
            int[] progress = null;
            // Only the last call is kept, and it reports 2 of 2.
            exporter._DelegateNumberProcessed += delegate(int current, int total) { progress = new[] { current, total }; };
            Assert.True(exporter.ExportDatabase());
            Assert.Equal(new[] { 2, 2 }, progress);
            Environment.SetEnvironmentVariable("EXCEL_STANDIN_CSV", null);
        }
    

        [Fact]
        public void DatesAreStoredUnderACultureWithADecimalComma()
        {
            string folder = TestEnv.NewFolder();
            string file = TestEnv.Dictation(folder, "a.imf", 0, "R_Surname", "Smith", "D_Created", "2024-01-10", "T_Created", "09:30:00");
            // The same Author term as the form's first row, built directly.
            FileItemFieldSearchTerm author = new FileItemFieldSearchTerm("R_Surname", "Author", "R_Surname");
            author.ConditionControl.Text = "smith";
            author.SelectedOperator = author.SearchOperators[2];
            string database = Path.Combine(folder, "dates.mdb");
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Both creation and the file insert run under German formatting.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ReportDatabase report = new ReportDatabase(database);
                Assert.True(report.CreateDatabase(new ArrayList { author }, new FileItemKeywords(), new FileItemKeywords(), true, ""));
                Assert.True(report.QueryAddFile(file));
            }
            finally
            {
                // Restored before reading, so the read-back value is compared as a DateTime rather
                // than as text.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            JetOleDb.OleDbConnection connection = new JetOleDb.OleDbConnection("Data Source=" + database);
            connection.Open();
            JetOleDb.OleDbDataReader dates = new JetOleDb.OleDbCommand("SELECT DateCreated FROM IafDatesAndTimes", connection).ExecuteReader();
            Assert.True(dates.Read());
            // The stored value combines D_Created with T_Created's 09:30.
            Assert.Equal(new DateTime(2024, 1, 10, 9, 30, 0), dates.GetValue(0));
            dates.Close();
            connection.Close();
        }
    }
}
