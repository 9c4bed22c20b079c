/*
 * Names the columns of the file list as string constants. Eight of them, among them FileName,
 * Status and AudioDuration, are the same field names that DefaultKeywords maps headings to. The
 * class has no access modifier, so only this assembly can use it.
 */
namespace SyneRio.Library.File
{
    class FileListColumnHeader
    {
        public const string PATH_HEADING = "FilePath";
        public const string FILENAME_HEADING = "FileName";
        public const string STATUS_HEADING = "Status";
        public const string PERCENTAGE_HEADING = "Percentage";
        public const string REQUIRED_HEADING = "Required";
        public const string LAST_MODIFIED_HEADING = "LastModified";
        public const string DATE_SENT_HEADING = "DateSent";
        public const string DATE_CREATED_HEADING = "DateCreated";
        public const string DATE_COMPLETED_HEADING = "DateCompleted";

        public const string AUTHOR_BILLABLE_TIME = "RecorderTime";
        public const string TYPIST_BILLABLE_TIME = "PlayerTime";
        public const string AUDIO_DURATION = "AudioDuration";
       
    }
}
