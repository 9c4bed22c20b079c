/*
 * Checks library rules without the main form. A FileListItem takes its due time, urgency and
 * required-by text from the date prefix of its file name. Its fields, status, header times,
 * duration and format come from the dictation file. Search terms match items by text, status,
 * addendum and date. A mapped drive letter is turned into a UNC path through the current user's
 * Network registry key, and keyword lists look up and drop entries. Each test writes into its own
 * folder from TestEnv.NewFolder, so files do not mix between tests.
 */
using System;
using System.IO;
using SyneRio.Library.File;
using SyneRio.Library.General;
using SyneRio.Library.Search;
using SyneRio.Library.Search.Enums;
using Xunit;

namespace SyneRio.Tests
{
    public class LibraryRulesTests
    {
        [Fact]
        public void DueTimeAndRequiredTextComeFromTheNamePrefix()
        {
            string folder = TestEnv.NewFolder();
            DateTime now = DateTime.Now;
            FileListItem late5 = new FileListItem();
            // The due time is 5 hours 2 minutes ago. The extra 2 minutes keep the whole-hour count
            // at 5 even if the clock ticks over during the test.
            late5.FullPath = TestEnv.Dictation(folder, TestEnv.Due(now.AddHours(-5).AddMinutes(-2), "a.iaf"), 0);
            FileListItem late29 = new FileListItem();
            // 29 hours 2 minutes ago is more than one day but less than two, and the text is 1
            // days ago, so days are counted down to the whole day.
            late29.FullPath = TestEnv.Dictation(folder, TestEnv.Due(now.AddHours(-29).AddMinutes(-2), "b.iaf"), 0);
            FileListItem urgent = new FileListItem();
            // A file with this fixed prefix is treated as urgent, and its RequiredByText is Urgent
            // instead of a time.
            urgent.FullPath = TestEnv.Dictation(folder, "000101_0000_c.iaf", 0);
            FileListItem soon = new FileListItem();
            // A due time 3 hours 30 minutes ahead shows as 3 hours because the half hour is
            // dropped, and a future due time is not urgent.
            soon.FullPath = TestEnv.Dictation(folder, TestEnv.Due(now.AddHours(3).AddMinutes(30), "d.iaf"), 0);
            FileListItem undated = new FileListItem();
            // With no date prefix the due time falls back to the start of tomorrow, DateTime.Today
            // plus one day.
            undated.FullPath = TestEnv.Dictation(folder, "plain.iaf", 0);

            // The due time is compared only to the minute, the finest unit the name prefix holds.
            Assert.Equal(now.AddHours(-5).AddMinutes(-2).ToString("yyMMddHHmm"), late5.DateRequired.ToString("yyMMddHHmm"));
            Assert.Equal("5 hours ago", late5.RequiredByText);
            Assert.Equal("1 days ago", late29.RequiredByText);
            Assert.True(urgent.Urgent);
            Assert.Equal("Urgent", urgent.RequiredByText);
            Assert.False(soon.Urgent);
            Assert.Equal("3 hours", soon.RequiredByText);
            Assert.Equal(DateTime.Today.AddDays(1), undated.DateRequired);
        }

        [Fact]
        public void FieldValuesAndHeaderAreReadFromTheFile()
        {
            string folder = TestEnv.NewFolder();
            FileListItem item = new FileListItem();
            item.AddKeyword(new KeywordFieldNameAssociation("Author", "R_Surname"));
            // Status 1 reads as Locked and F_Addendum 1 as Y. D_Created and T_Created combine into
            // DateCreated, and DateSent equals it. F_Duration 00:02:30 becomes 150 seconds.
            // DateCompleted, which no field here sets, is DateTime.MaxValue.
            item.FullPath = TestEnv.Dictation(folder, "240131_0930_letter.iaf", 1, "R_Surname", "Smith", "F_Addendum", "1",
                "D_Created", "2024-01-30", "T_Created", "08:15:00", "F_Duration", "00:02:30", "F_CreateName", "letter");

            Assert.Equal("Smith", item.GetKeywordValue("R_Surname"));
            Assert.Equal("Locked", item.StatusText);
            Assert.Equal("Y", item.AddendumText);
            Assert.Equal(new DateTime(2024, 1, 30, 8, 15, 0), item.DateCreated);
            Assert.Equal(item.DateCreated, item.DateSent);
            Assert.Equal(TimeSpan.FromSeconds(150), item.AudioDuration);
            Assert.Equal(DateTime.MaxValue, item.DateCompleted);
            // No format field is passed, so this is the format of the files TestEnv.Dictation
            // writes.
            Assert.Equal("11KHz Uncompressed", item.AudioFormatText);
        }

        /// <summary>
        /// Maps Author to R_Surname, the field the author search term below reads.
        /// </summary>
        static FileListItem Item(string folder, string name, int status, params string[] fields)
        {
            FileListItem item = new FileListItem();
            item.AddKeyword(new KeywordFieldNameAssociation("Author", "R_Surname"));
            item.FullPath = TestEnv.Dictation(folder, name, status, fields);
            return item;
        }

        [Fact]
        public void SearchTermsMatchFieldsStatusAddendumAndDates()
        {
            string folder = TestEnv.NewFolder();
            // Smith's file has status 2, an addendum, and a created date before the search date.
            // Jones's file has status 0, no addendum, and a created date after it, so each
            // criterion below separates the two.
            FileListItem smith = Item(folder, "240131_0930_a.iaf", 2, "R_Surname", "Smithers", "F_Addendum", "1",
                "D_Created", "2024-01-30", "T_Created", "08:00:00");
            FileListItem jones = Item(folder, "240205_0930_b.iaf", 0, "R_Surname", "Jones", "D_Created", "2024-02-03", "T_Created", "08:00:00");

            FileItemFieldSearchTerm author = new FileItemFieldSearchTerm("R_Surname", "Author", "R_Surname");
            author.ConditionControl.Text = "smith";
            // Operator 2 accepts smith for Smithers but not Jones, a partial match that ignores
            // case. Operator 0 rejects Smithers but accepts JONES for Jones, a whole-value match
            // that also ignores case. Operator 1 then accepts Smithers and rejects Jones, the
            // reverse of operator 0.
            author.SelectedOperator = author.SearchOperators[2];
            Assert.True(author.Matches(smith));
            Assert.False(author.Matches(jones));
            author.SelectedOperator = author.SearchOperators[0];
            Assert.False(author.Matches(smith));
            author.ConditionControl.Text = "JONES";
            Assert.True(author.Matches(jones));
            author.SelectedOperator = author.SearchOperators[1];
            Assert.True(author.Matches(smith));
            Assert.False(author.Matches(jones));

            FileItemSearchStatus status = new FileItemSearchStatus("Status", "Status");
            ((System.Windows.Forms.ComboBox)status.ConditionControl).SelectedIndex = 2;
            status.SelectedOperator = status.SearchOperators[0];
            Assert.True(status.Matches(smith));
            Assert.False(status.Matches(jones));

            FileItemSearchAddendum addendum = new FileItemSearchAddendum("F_Addendum", "Addendum");
            addendum.SelectedOperator = addendum.SearchOperators[0];
            // No addendum condition is set, so the test only requires that the file with
            // F_Addendum 1 and the file without it give different results.
            Assert.NotEqual(addendum.Matches(smith), addendum.Matches(jones));

            FileItemDateSearchTerm created = new FileItemDateSearchTerm("DateCreated", "Date Created", DateFields.DateCreated);
            ((System.Windows.Forms.DateTimePicker)created.ConditionControl).Value = new DateTime(2024, 2, 1);
            created.SelectedOperator = created.SearchOperators[1];
            Assert.True(created.Matches(smith));
            Assert.False(created.Matches(jones));
            created.SelectedOperator = created.SearchOperators[2];
            Assert.True(created.Matches(jones));
            // DateCompleted is DateTime.MaxValue for these files, as the field test shows, so
            // operator 1, which accepted the earlier file above, rejects it here.
            FileItemDateSearchTerm completed = new FileItemDateSearchTerm("DateCompleted", "Date Completed", DateFields.DateCompleted);
            completed.SelectedOperator = completed.SearchOperators[1];
            Assert.False(completed.Matches(smith));
        }

        [Fact]
        public void AMappedDriveIsFoundUnderTheUsersNetworkKey()
        {
            // getUncPathName swaps the drive letter for the RemotePath stored under
            // HKEY_CURRENT_USER\Network\<letter>, and a letter with no such key gives null. The
            // key is deleted in finally even when an assertion fails.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Network\Q").SetValue("RemotePath", @"\\srv\share");
            try
            {
                Assert.Equal(@"\\srv\share\docs\a.iaf", SyneRio.Library.ConsoleSetting.ConsoleSettings.getUncPathName(@"Q:\docs\a.iaf"));
                Assert.Null(SyneRio.Library.ConsoleSetting.ConsoleSettings.getUncPathName(@"P:\docs\a.iaf"));
            }
            finally
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Network\Q");
            }
        }

        [Fact]
        public void KeywordListsFindFieldsAndDropEmptyOnes()
        {
            // DefaultKeywords maps Author to R_Surname, and a keyword it lacks gives null.
            FileItemKeywords keywords = FileItemKeywords.DefaultKeywords;
            Assert.Equal("R_Surname", keywords.GetFieldName("Author"));
            Assert.Null(keywords.GetFieldName("Nothing"));
            // An entry with an empty field name counts as a null record, so ClearNullRecords
            // leaves one entry fewer.
            keywords.AddKeyword("Blank", "");
            int count = keywords.Keywords.Count;
            keywords.ClearNullRecords();
            Assert.Equal(count - 1, keywords.Keywords.Count);

            FileListItem item = new FileListItem();
            item.AddKeyword(new KeywordFieldNameAssociation("Author", "R_Surname"));
            // A second keyword on the same field R_Surname is not added, so NumKeywords stays 1:
            // an item holds one keyword per field name.
            item.AddKeyword(new KeywordFieldNameAssociation("Writer", "R_Surname"));
            Assert.Equal(1, item.NumKeywords);
        }
    }
}
