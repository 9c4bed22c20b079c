/*
 * Holds the column-name strings that GridViewFileList compares with each DataGridViewColumn.Name
 * to decide how a cell is filled and how that column sorts.
 */
#region References
#endregion // References

namespace SyneRio
{
	class FileListColumnHeader
	{
		/// <summary>
		/// The constant display string
		/// </summary>
		public const string PATH_HEADING = "FilePath";
		/// <summary>
		/// Each value must equal a grid column's Name exactly, because the grid matches columns by
		/// ordinal string equality.
		/// </summary>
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
