/*
 * Represents one audio file on disk for list display. It caches values read from the file's
 * fields, such as type, dates, billable times, flags, status, percent complete and any extra
 * keyword columns, and exposes them as display-ready properties. Setting FullPath copies the
 * shared global keywords into the item and calls UpdateInformation, which reloads the item only
 * when the file's write time, its size or the global keyword count has changed; a one-slot
 * semaphore guards that check. ReadUpdateInformation adds a flag that reports a change once. The
 * static SetObjectStatus changes the status of dragged files after the user confirms.
 */
using System;
using System.Collections.Generic;
using Obnozo.IntelligentAudioFile;
using SyneRio.Library.General;
using SyneRio.Presentation;
using SyneRio.Library.Search;
using SyneRio.Library.File;



namespace SyneRio.Library.File
{
    public class FileListItem : IDisposable
    {

        /// <summary>
        /// Read at 857 as an integer; any non-zero value marks the file as an addendum.
        /// </summary>
        public const string FILE_PROPERTIES_ADDENDUM_FIELD_NAME = "F_Addendum";
        /// <summary>
        /// Labels returned by FileTypeText for each file type.
        /// </summary>
        private string TEXT_DICTATION = "Dictation";
        private string TEXT_STRUCTURED = "Structured";
        private string TEXT_FORM = "Form";
        private string TEXT_INSTRUCTION = "Instruction";
        private string TEXT_FILENOTE = "FileNote";
        private string TEXT_INTERVIEW = "Interview";
        private string TEXT_FORM_TEXT = "FormText";
        private string TEXT_VOICE_REPLY = "Voicereply";
        private string _fullPath = "";
        /// <summary>
        /// Starting at MinValue makes the first UpdateInformation see a changed write time;
        /// ForceUpdate resets it to the same effect.
        /// </summary>
        private DateTime _lastDateUpdated = DateTime.MinValue;
        /// <summary>
        /// Derived from the name's date and time prefix by CalculateDateRequired, not from the
        /// file's fields.
        /// </summary>
        private DateTime _timeRequired;
        private DateTime _dateSent = DateTime.MinValue;
        private DateTime _dateCreated = DateTime.MinValue;
        private Obnozo.FieldNames.IAF_FILE_TYPES _file_type;
        /// <summary>
        /// MaxValue stands for not completed, and LoadIafFieldValues maps an unparsable completion
        /// date back to it.
        /// </summary>
        private DateTime _dateCompleted = DateTime.MaxValue;
        private TimeSpan _authorBillableTime = TimeSpan.FromMilliseconds(0);
        private TimeSpan _typistBillableTime = TimeSpan.FromMilliseconds(0);
        private TimeSpan _audioDuration = TimeSpan.FromMilliseconds(0);
        /// <summary>
        /// Compared together with the write time, so a size change alone also triggers a reload.
        /// </summary>
        private long _last_update_size = 0;
        /// <summary>
        /// A semaphore of count one lets only one UpdateInformation run at a time for this item;
        /// unlike a lock it is not tied to the thread that acquired it.
        /// </summary>
        private System.Threading.Semaphore _update_lock = new System.Threading.Semaphore(1, 1);
        /// <summary>
        /// Global keyword count at the last reload; a rise in the global list forces the next
        /// UpdateInformation to reload.
        /// </summary>
        private volatile int _last_number_loaded_keywords = 0;
        /// <summary>
        /// Shared by every item; each item copies these entries into its own _keywords so that the
        /// text loaded for one file stays on that file's copies.
        /// </summary>
        private static System.Collections.ArrayList _globalKeywords = new System.Collections.ArrayList();
        /// <summary>
        /// Null until the first AddKeyword, and set back to null by Dispose.
        /// </summary>
        private System.Collections.ArrayList _keywords = null;
        private int _sample_rate = 0;
        private bool _compressed = false;
        private string _notification = "";
        private bool _printout = false;
        private bool _archive_audio = false;
        private bool _encrypted = false;
        private string _imfFilename = "";
        private string _originalFilename = "";
        private bool _addendum = false;

        private int _fileStatus = 0;
        private int _percentComplete = 0;

        /// <summary>
        /// Set by ReadUpdateInformation and cleared by a successful reload, so a change is reported
        /// once.
        /// </summary>
        private volatile bool _data_read = false;


        public string Notification
        {
            get { return _notification; }
        }
        public bool Addendum
        {
            get { return _addendum; }
        }
        public string AddendumText
        {
            get
            {
                string value = "N";
                if (_addendum)
                    value = "Y";
                return value;
            }
        }
        public bool Printout
        {
            get { return _printout; }
        }
        public bool ArchiveAudio
        {
            get { return _archive_audio; }
        }
        /// <summary>
        /// 0 or 1 so that the addendum flag can be used as a number.
        /// </summary>
        public int SortAddendum
        {
            get
            {
                if (_addendum == false)
                    return 0;
                return 1;
            }
        }
        public int Status
        {
            get { return _fileStatus; }
        }
        public bool FileExists
        {
            get { return System.IO.File.Exists(_fullPath); }
        }
        public string FileTypeText
        {
            get
            {
                string text = "";
                // IAF_FORM_DICTATION and any unlisted value share the "Dictation" label.
                switch (_file_type)
                {
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_FORM_DICTATION:
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_DICTATION:
                        text = TEXT_DICTATION;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_STRUCTURED:
                        text = TEXT_STRUCTURED;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_FORM:
                        text = TEXT_FORM;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_INSTR:
                        text = TEXT_INSTRUCTION;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_FILENOTE:
                        text = TEXT_FILENOTE;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_INTERVIEW_DICTATION:
                        text = TEXT_INTERVIEW;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_FORM_TEXT_PROMPT:
                        text = TEXT_FORM_TEXT;
                        break;
                    case Obnozo.FieldNames.IAF_FILE_TYPES.IAF_VOICE_REPLY:
                        text = TEXT_VOICE_REPLY;
                        break;
                    default:
                        text = TEXT_DICTATION;
                        break;
                }
                return text;
            }
        }
        public TimeSpan AuthorBillableTime
        {
            get
            {
                return _authorBillableTime;
            }
        }
        public TimeSpan AudioDuration
        {
            get
            {
                return _audioDuration;
            }
        }
        public TimeSpan PlayerBillableTime
        {
            get
            {
                return _typistBillableTime;
            }
        }
        private static int DateTimePrefixLength
        {
            get
            {
                // Twelve characters, the length of the prefix that CreateSendFilename writes and
                // FileHasDateTimePrefix recognises.
                return "YYMMDD_HHMM_".Length;
            }
        }
        public static string CreateStatusText(int status)
        {
            string text = "";
            // The int is cast to the enum unchecked, so any value other than the three named ones
            // reads "Invalid".
            switch ((SyneRio.Library.File.Enums.FILE_STATUS)status)
            {
                case SyneRio.Library.File.Enums.FILE_STATUS.UNLOCKED:
                    text = "Unlocked";
                    break;
                case SyneRio.Library.File.Enums.FILE_STATUS.LOCKED:
                    text = "Locked";
                    break;
                case SyneRio.Library.File.Enums.FILE_STATUS.COMPLETE:
                    text = "Complete";
                    break;
                default:
                    text = "Invalid";
                    break;
            }
            return text;
        }
        public string StatusText
        {
            get
            {
                return CreateStatusText(_fileStatus);
            }
        }
        // percentage complete
        public int Percentage
        {
            get
            {
                return _percentComplete;
            }
        }
        public DateTime DateSent
        {
            get
            {
                DateTime time = _dateSent;
                // A file with no parsed sent date shows its creation date instead.
                if (time == DateTime.MinValue)
                    time = _dateCreated;
                return time;
            }
        }
        public DateTime DateCreated
        {
            get
            {
                return _dateCreated;
            }
        }
        public System.Collections.ArrayList Keywords
        {
            // Replaces the whole per-item list; the entries it held are not disposed here.
            set { _keywords = value; }
        }
        public int NumKeywords
        {
            get
            {
                int num = 0;
                try
                {
                    if (_keywords != null)
                        num = _keywords.Count;
                }
                catch
                {
                }
                return num;
            }
        }
        public static SyneRio.Library.General.KeywordFieldNameAssociation GetGlobalKeyword(int index)
        {
            SyneRio.Library.General.KeywordFieldNameAssociation result = null;
            // An index outside the list makes ArrayList throw ArgumentOutOfRangeException rather
            // than return null.
            if (_globalKeywords != null)
                result = (SyneRio.Library.General.KeywordFieldNameAssociation)_globalKeywords[index];
            return result;
        }
        public SyneRio.Library.General.KeywordFieldNameAssociation GetKeyword(int index)
        {
            SyneRio.Library.General.KeywordFieldNameAssociation result = null;
            if (_keywords != null)
                result = (SyneRio.Library.General.KeywordFieldNameAssociation)_keywords[index];
            return result;
        }
        public void ForceUpdate()
        {
            // The next UpdateInformation then sees a write time that differs and reloads even if
            // the file is unchanged.
            _lastDateUpdated = DateTime.MinValue;
        }
        // This function will add a global keyword observer to all the file 
        // items. This means that whenever a new column is added to the console
        // the new field will be able to be obtained from all files. This reduces
        // code repetition
        public static void AddGlobalKeyword(SyneRio.Library.General.KeywordFieldNameAssociation keyword)
        {
            // A keyword already present, judged by CompareTo returning 0, is ignored; otherwise a
            // new instance built from the argument is stored rather than the argument itself.
            for (int a = 0; a < _globalKeywords.Count; a++)
            {
                if (GetGlobalKeyword(a).CompareTo(keyword) == 0)
                    return;
            }
            _globalKeywords.Add(new SyneRio.Library.General.KeywordFieldNameAssociation(keyword));
        }
        public void AddKeyword(SyneRio.Library.General.KeywordFieldNameAssociation keyword)
        {
            // The list is created lazily and duplicates are rejected by the same CompareTo test,
            // so repeated calls from FullPath and UpdateInformation do not grow it.
            if (_keywords == null)
                _keywords = new System.Collections.ArrayList();
            for (int a = 0; a < _keywords.Count; a++)
            {
                if (GetKeyword(a).CompareTo(keyword) == 0)
                    return;
            }
            _keywords.Add(new SyneRio.Library.General.KeywordFieldNameAssociation(keyword));
        }
        public string GetKeywordValue(string field_name)
        {
            string result = "";
            if (_keywords != null)
            {
                // The loop stops at the first matching keyword with non-empty text; a match with
                // empty text keeps the scan going, and no match returns "".
                for (int a = 0; a < _keywords.Count && result == ""; a++)
                {
                    SyneRio.Library.General.KeywordFieldNameAssociation keyword = GetKeyword(a);
                    if (keyword.FieldName == field_name)
                        result = keyword.Text;
                }
            }
            return result;
        }
        public bool Urgent
        {
            get
            {
                // Under the usual two-digit-year rule this parses as the start of 2001.
                // CalculateDateRequired adds the year prefix to 2000, so only a name whose prefix
                // starts with 00 falls before it and reads as urgent.
                DateTime test = DateTime.Parse("1 Jan 01");
                return _timeRequired < test;
            }
        }
        public bool RequiredToday
        {
            get
            {
                // The test point is midnight at the end of today, so overdue and urgent files also
                // count as required today.
                DateTime test = DateTime.Today.AddDays(1);
                return _timeRequired < test;
            }
        }
        public string RequiredByText
        {
            get
            {
                // Under a day overdue, the hours are shown. For example, 5 hours late reads "5 hours
                // ago", and 1 day 5 hours late reads "1 days ago".
                TimeSpan span = DateRequired - DateTime.Now;
                // When nothing earlier applies this is the whole-day count, for example "2 days"
                // for a span of 2 days 3 hours; a span under one day but still ahead reads as
                // hours, such as "5 hours".
                string result = span.Days.ToString() + " days";
                if (Urgent)
                    result = "Urgent";
                else if (DateRequired < DateTime.Now)
                {
                    if (span.Days <= -1)
                        result = (span.Days * -1).ToString() + " days ago";
                    else
                        result = (span.Hours * -1).ToString() + " hours ago";
                }
                else if (span.Days < 1)
                    result = (span.Hours).ToString() + " hours";
                return result;
            }
        }
        public DateTime DateRequired
        {
            get
            {
                return _timeRequired;
            }
        }

        //used to get the last time this file was modified (updated)
        public DateTime DateModified
        {
            get
            {
                return _lastDateUpdated;
            }
        }
        //used to get the time this file was completed
        public DateTime DateCompleted
        {
            get
            {
                return _dateCompleted;
            }
        }
        public bool ReadUpdateInformation(bool clear)
        {
            // A reload reports true and leaves _data_read untouched; with no reload, true is
            // returned only while _data_read is false, and the flag is then set to clear. After
            // one reload, a call with clear true returns true once and then false, while clear
            // false keeps returning true.
            bool status = UpdateInformation();
            if (status == false)
            {
                status = !_data_read;
                _data_read = clear;
            }
            return status;
        }
        public bool UpdateInformation()
        {
            bool status = false;
            _update_lock.WaitOne();
            try
            {
                // A missing file makes FileInfo.Length throw; the catch swallows it and the method
                // returns false.
                DateTime new_last = System.IO.File.GetLastWriteTime(_fullPath);
                long new_last_update_size = new System.IO.FileInfo(_fullPath).Length;
                if (new_last != _lastDateUpdated ||
                    _last_update_size != new_last_update_size ||
                    _last_number_loaded_keywords != _globalKeywords.Count)
                {
                    // The count, write time and size are recorded before the load, so a failed
                    // load is not retried until the file changes again or ForceUpdate is called.
                    _last_number_loaded_keywords = _globalKeywords.Count;
                    // Always make sure we have the current list of keywords
                    for (int a = 0; a < _globalKeywords.Count; a++)
                        AddKeyword(GetGlobalKeyword(a));

                    _lastDateUpdated = new_last;
                    _timeRequired = CalculateDateRequired(Filename);
                    _last_update_size = new_last_update_size;

                    // With no keyword columns the file is not opened; only the required time and
                    // the change markers are refreshed, and the call still reports a change.
                    if (NumKeywords > 0)
                    {
                        status = LoadFieldData();
                    }
                    else
                        status = true;
                    if (status)
                    {
                        // Clears the flag so that ReadUpdateInformation reports this change.
                        _data_read = false;
                    }
                }
            }
            catch
            {
            }

            // Released after the catch, so an exception inside the try does not leave the
            // semaphore held.
            _update_lock.Release();
            return status;
        }

        public void LoadIafFieldValues(Obnozo.IntelligentAudioFile.Engine.Fields fields)
        {
            try
            {
                // A missing or non-numeric FILETYPE falls back to plain dictation.
                int type = int.Parse(fields.GetValue("FILETYPE"));
                _file_type = (Obnozo.FieldNames.IAF_FILE_TYPES)type;
            }
            catch
            {
                _file_type = Obnozo.FieldNames.IAF_FILE_TYPES.IAF_DICTATION;
            }
            try
            {
                _printout = fields.GetValue("F_Printout") == "YES";
            }
            catch
            {
            }
            try
            {
                _archive_audio = fields.GetValue("F_Archive") == "YES";
            }
            catch
            {
            }
            // notify info
            _notification = fields.GetValue("F_Notify");

            string new_filename_no_ext = fields.GetValue("F_CreateName");

            // Without F_CreateName the name comes from the path with any prefix removed:
            // "240315_0930_Smith.iaf" gives "Smith", so _originalFilename becomes "Smith.iaf". For
            // "x.iaf.lok" the stem is "x.iaf" and the extension ".lok", so the result is
            // "x.iaf.lok" again.
            if (String.IsNullOrEmpty(new_filename_no_ext))
            {
                new_filename_no_ext = System.IO.Path.GetFileNameWithoutExtension(_fullPath);
                if (FileHasDateTimePrefix(new_filename_no_ext))
                    new_filename_no_ext = new_filename_no_ext.Substring(DateTimePrefixLength, new_filename_no_ext.Length - DateTimePrefixLength);
            }
            _originalFilename = new_filename_no_ext + System.IO.Path.GetExtension(_fullPath);
            string manage_dir = fields.GetValue("R_Manage");

            // The management file is the original name plus ".imf" inside that directory, for
            // example "Smith.iaf.imf"; an empty R_Manage leaves the previous value unchanged.
            if (manage_dir != "")
                _imfFilename = manage_dir + System.IO.Path.DirectorySeparatorChar + _originalFilename + ".imf";
            string date_sent = fields.GetValue("D_Sent");
            string time_sent = fields.GetValue("T_Sent");
            _dateSent = CalculateDate(date_sent, time_sent);

            string date_created = fields.GetValue("D_Created");
            string time_created = fields.GetValue("T_Created");
            _dateCreated = CalculateDate(date_created, time_created);
            // With no parsable creation fields, the file system's creation time is used instead.
            if (_dateCreated == DateTime.MinValue)
                _dateCreated = System.IO.File.GetCreationTime(_fullPath);

            // A case-sensitive exact match, so only the text "True" sets the flag.
            _encrypted = fields.GetValue("E_EncryptedFile") == "True";

            string date_completed = fields.GetValue("D_Complete");
            string time_completed = fields.GetValue("T_Complete");

            try
            {
                // Any non-zero integer marks an addendum; a missing or non-numeric value clears
                // it.
                int addendum = int.Parse(fields.GetValue(FILE_PROPERTIES_ADDENDUM_FIELD_NAME));
                _addendum = addendum != 0;
            }
            catch
            {
                _addendum = false;
            }

            _dateCompleted = CalculateDate(date_completed, time_completed);
            try
            {
                // On a parse failure each billable time keeps its previous value, which starts at
                // zero.
                _authorBillableTime = TimeSpan.Parse(fields.GetValue("T_Recorded"));
            }
            catch
            {
            }
            try
            {
                _typistBillableTime = TimeSpan.Parse(fields.GetValue("T_Played"));
            }
            catch
            {
            }
            try
            {
                _audioDuration = TimeSpan.Parse(fields.GetValue("F_Duration"));
            }
            catch
            {
            }
            // CalculateDate gives MinValue when nothing parses; that is mapped back to the
            // not-completed marker MaxValue.
            if (_dateCompleted == DateTime.MinValue)
                _dateCompleted = DateTime.MaxValue;
            // Now go through our extra columns
            for (int a = 0; a < NumKeywords; a++)
            {
                SyneRio.Library.General.KeywordFieldNameAssociation keyword = GetKeyword(a);
                string text = fields.GetValue(keyword.FieldName);
                if (text != keyword.Text)
                    keyword.Text = text;
            }
        }
        public bool LoadFieldData()
        {
            bool status = false;

            // load information into keywords first
            DateTime new_last = System.IO.File.GetLastWriteTime(_fullPath);
            // Updated again here because LoadFieldData can also be called on its own, not only
            // from UpdateInformation.
            _lastDateUpdated = new_last;
            _timeRequired = CalculateDateRequired(Filename);

            Obnozo.IntelligentAudioFile.Engine file = new Obnozo.IntelligentAudioFile.Engine();
            // If the file does not open, false is returned and the status, percent complete and
            // field values from the last load stay as they were.
            if (file.Open(_fullPath))
            {
                Obnozo.IntelligentAudioFile.Engine.Fields fields = new Obnozo.IntelligentAudioFile.Engine.Fields(file);
                _sample_rate = file.SampleRate;
                _compressed = file.Compressed;

                _percentComplete = file.PercentageComplete;
                _fileStatus = file.Status;
                LoadIafFieldValues(fields);
                file.Close();
                status = true;
            }
            return status;
        }
        public string AudioFormatText
        {
            get
            {
                // Integer division drops the remainder: 44100 gives "44KHz " and an unread rate of
                // 0 gives "0KHz ".
                string text = (_sample_rate / 1000).ToString() + "KHz ";
                if (_compressed)
                    text += "Compressed";
                else
                    text += "Uncompressed";
                return text;
            }
        }
        public string FullPath
        {
            get
            {
                return _fullPath;
            }
            set
            {
                _fullPath = value;
                // Global keywords are copied in before the first update so that their columns are
                // filled by that same load; the result of UpdateInformation is discarded.
                for (int a = 0; a < _globalKeywords.Count; a++)
                    AddKeyword(GetGlobalKeyword(a));
                UpdateInformation();
            }
        }
        public string Filename
        {
            get
            {
                return System.IO.Path.GetFileName(_fullPath);
            }
        }
        public string AuthorFilename
        {
            get
            {
                return _originalFilename;
            }
        }
        public string AuthorManagementFile
        {
            get
            {
                return _imfFilename;
            }
        }
        public bool Encrypted
        {
            get { return _encrypted; }
        }
        public static DateTime CalculateDate(string date, string time)
        {
            DateTime retVal = DateTime.MinValue;
            try
            {
                // Joined with a space, so two empty strings give " ", which fails to parse and
                // yields MinValue; the accepted formats follow the current culture.
                string date_time = date + " " + time;
                retVal = DateTime.Parse(date_time);
            }
            catch
            {
            }
            return retVal;
        }
        public string CreateSendFilename(DateTime required_time)
        {
            // For a time of 09:30 on 15 March 2024 and an original name of "Smith.iaf" this gives
            // "240315_0930_Smith.iaf", the prefix that FileHasDateTimePrefix recognises.
            return required_time.ToString("yyMMdd_HHmm") + "_" + _originalFilename;
        }
        private static bool FileHasDateTimePrefix(string filename)
        {
            bool value = false;
            try
            {
                // The parsed numbers only confirm that positions 0 to 5 and 7 to 10 hold numbers;
                // a name shorter than twelve characters makes Substring throw and gives false.
                int yr = int.Parse(filename.Substring(0, 2));
                int month = int.Parse(filename.Substring(2, 2));
                int day = int.Parse(filename.Substring(4, 2));
                int hour = int.Parse(filename.Substring(7, 2));
                int min = int.Parse(filename.Substring(9, 2));
                value = ((filename.Substring(6, 1) == "_") &&
                    (filename.Substring(11, 1) == "_"));
            }
            catch
            {
            }
            return value;
        }
        private static DateTime CalculateDateRequired(string filename)
        {
            // Midnight at the end of today is kept when the name has no parsable prefix, because
            // retVal is replaced only after all five parses succeed.
            DateTime retVal = DateTime.Today.AddDays(1);
            try
            {
                int yr = int.Parse(filename.Substring(0, 2));
                int month = int.Parse(filename.Substring(2, 2));
                int day = int.Parse(filename.Substring(4, 2));
                int hour = int.Parse(filename.Substring(7, 2));
                int min = int.Parse(filename.Substring(9, 2));
                // The year is an offset from 2000 and the other parts are added one by one:
                // "240315_0930_" gives 2024, month 3, day 15, 09:30. The underscores are not
                // checked, and a month of 13 rolls into January of the next year.
                retVal = DateTime.Parse("1 Jan 2000");
                retVal = retVal.AddYears(yr);
                retVal = retVal.AddMonths(month - 1);
                retVal = retVal.AddDays(day - 1);
                retVal = retVal.AddHours(hour);
                retVal = retVal.AddMinutes(min);
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// This function will take the dragged information (which is a drag object)
        /// containing all the files the user has selected, and then using this
        /// information, sets their status them on the disk and finally sending a 
        /// drop response back to the drag'r with the result of the setting of the 
        /// status
        /// </summary>
        public static bool SetObjectStatus(SearchListDragObject dragged, int new_status)
        {
            // Stays true unless a file cannot be opened or its processing throws; a cancelled
            // dialog changes nothing and also returns true.
            bool status = true;

            ActionConfirmation confirm = new ActionConfirmation();
            // Create an array of filenames that the user has selected
            string[] filenames = dragged.Filenames;

            // Create a confirmation message for the user to confirm the
            // change in status

            confirm.Text = "Set Status";
            string display = "Changed the following files status to " + CreateStatusText(new_status);
            foreach (string file in filenames)
            {
                display += Environment.NewLine + System.IO.Path.GetFileName(file);
            }
            confirm.DisplayText = display;
            if (confirm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string msg = confirm.UserText;
                // The user's text is followed by a line break only when it is longer than one
                // character.
                if (msg.Length > 1)
                    msg = msg + "\r\n";
                confirm.Dispose();

                // Now this is a bit of a hack, we must disable events from the QueueTreeNode. Right now,
                // the SetObjectStatus() function is only used from a drop generated by the SearchList. It is highly likely
                // that any files set through this interface will be in the queue tree. Since a large number of 
                // queue tree refreshes will need to take place to the queue tree we disable the events and then
                // re-enable it at the end of the set up
                //
                // Note that as the drag source is the search list, so we can guarantee that the queue tree
                // has already be set up. The search list would never have been visible to the user if the search list
                // has not been set up.
                bool original_disable_events = SyneRio.Library.Queue.QueueTreeNode.DisableEvents;
                // The original setting is restored at the end of the confirmed path.
                SyneRio.Library.Queue.QueueTreeNode.DisableEvents = true;

                // Set the status of all the files selected by the user
                foreach (string file in filenames)
                {
                    try
                    {
                        Obnozo.IntelligentAudioFile.Engine editor = new Obnozo.IntelligentAudioFile.Engine();
                        Obnozo.IntelligentAudioFile.Engine.Fields fields = new Obnozo.IntelligentAudioFile.Engine.Fields(editor);

                        // We need to set the history values to what we are doing
		                string user = "QSR Manager";
		                // History time stamp in "dd-MMM-yyyy, HH:mm:ss" form after a fixed leading
		                // part.
		                string dt = "00:00:00, " + DateTime.Now.ToString("dd-MMM-yyyy, HH:mm:ss");
		                string text = msg + "File status changed to " + CreateStatusText(new_status);
		                string new_filename = file;
                        if (editor.Open(file))
                        {
                            bool rename_from_locked = false;
                            // An excellent impromptu workaround for renaming the file to a unlocked file
                            if ((file.ToLower().EndsWith(IAFFileExtensions.LOCKED_EXT)) && (new_status != (int)SyneRio.Library.File.Enums.FILE_STATUS.LOCKED))
                            {
                                rename_from_locked = true;
                                new_filename = file.Replace(IAFFileExtensions.LOCKED_EXT, IAFFileExtensions.IAF_EXT);
                                text += "\r\nFilename changed from " + file + " to " + new_filename + "\r\n";
                            }

			                int num_hist = 0;
			                try
			                {
				                // A missing or non-numeric count starts the history at slot 0.
				                num_hist = int.Parse(fields.GetValue("P_NUM_HISTORY"));
			                }
			                catch
			                {
			                }
			                string user_key = "";
			                string date_key = "";
			                string text_key = "";
			                // The entry is written only when field names exist for that slot;
			                // otherwise the status still changes but no history is added.
			                if (Obnozo.FieldNames.GetHistoryFieldNames(num_hist, ref text_key, ref date_key, ref user_key))
			                {
				                fields.Add(user_key, user);
				                fields.Add(date_key, dt);
				                fields.Add(text_key, text);
				                num_hist++;
				                fields.Add("P_NUM_HISTORY", num_hist.ToString());
			                }

                            // The status is saved and the file closed before the move, because the
                            // rename works on the closed file.
                            editor.Status = new_status;
                            editor.Save();
                            editor.Close();

                            if (rename_from_locked)
                            {
                                try
                                {
                                    System.IO.File.Move(file, new_filename);
                                }
                                catch
                                {
                                    System.Windows.Forms.MessageBox.Show("Unable to rename " + file);
                                    // On a failed rename the old path is kept, so the update below
                                    // runs on the file that still exists.
                                    new_filename = file;
                                }
                            }
                        }
                        else
                        {
                            // A file that cannot be opened keeps its status, and the drop fails.
                            status = false;
                        }
                        try
                        {
                            // Runs for every file, including one that could not be opened.
                            SyneRio.Library.General.Shell.StartIMFUpdate(new_filename);
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                        status = false;
                    }
                }
                try
                {
                    // Reports the overall result back to the drag source; a failure here is
                    // ignored.
                    dragged.SendDragComplete(status);
                }
                catch
                {
                }
                SyneRio.Library.Queue.QueueTreeNode.DisableEvents = original_disable_events;
            }
            else
                confirm.Dispose();
            return status;
        }
        public void Dispose()
        {
            // Disposes only this item's own keyword instances; the shared global list is left
            // intact.
            if (_keywords != null)
            {
                foreach (object o in _keywords)
                {
                    SyneRio.Library.General.KeywordFieldNameAssociation key = (SyneRio.Library.General.KeywordFieldNameAssociation)o;
                    key.Dispose();
                }
                _keywords.Clear();
                _keywords = null;
            }
        }
    }
}
