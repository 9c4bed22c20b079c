/*
 * Declares the table and column name constants used by the search database, plus two small record
 * holders. DatabaseProperties carries a settable comment and an and-results flag. Searchterms
 * holds a parameter, operator and value that are set once by its constructor and only read
 * afterwards.
 */
namespace SyneRio.Library.DataBaseTables
{
    public class DatabaseProperties
    {
        public const string TABLE_NAME = "DatabaseProperties";
        public const string COMMENTS_COLUMN = "Comments";
        public const string AND_COLUMN = "And_OR_Results";

        /// <summary>
        /// Defaults for the parameterless constructor: an empty comment and false for the
        /// and-results flag.
        /// </summary>
        private string _comments = "";
        private bool _and_results = false;

        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
            }
        }
        public bool AndResults
        {
            get
            {
                return _and_results;
            }
            set
            {
                _and_results = value;
            }
        }

        /// <summary>
        /// Leaves the field defaults in place so the properties can be filled one by one.
        /// </summary>
        public DatabaseProperties()
        {
        }
        public DatabaseProperties(string comment, bool and_results)
        {
            _comments = comment;
            _and_results = and_results;
        }
    }

    public class DatesTable
    {
        public const string TABLE_NAME = "IafDatesAndTimes";
        /// <summary>
        /// Both the dates table and the fields table are keyed on the same column name, so a row in
        /// each can be matched by file reference.
        /// </summary>
        public const string PRIMARY_KEY = "FileReference";
        public const string DATE_CREATED = "DateCreated";
        public const string DATE_SENT = "DateSent";
        public const string DATE_COMPLETED = "DateCompleted";
        public const string AUDIO_DURATION = "AudioDuration";
        public const string PLAYER_TIME = "PlayerTime";
        public const string RECORDER_TIME = "RecorderTime";
    }

    public class FieldsTable
    {
        public const string TABLE_NAME = "IafFields";
        public const string PRIMARY_KEY = "FileReference";
    }

    /// <summary>
    /// This is used as template for all tables to understand
    /// and collate the data within the tables for use within
    /// the search list.
    /// </summary>
    public class FieldTableNames
    {
        /// <summary>
        /// Two table names share the FIELD_NAME and DISPLAY_NAME columns below, one for the field
        /// list and one for date and time fields.
        /// </summary>
        public const string FIELD_TABLE_NAME = "FieldTableNames";
        public const string DATE_TABLE_NAME = "DateTimeTableNames";
        /// <summary>
        /// The name of the physical field name within the IAF file.
        /// </summary>
        public const string FIELD_NAME = "FieldName";
        /// <summary>
        /// The name used as the column display within the search list.
        /// </summary>
        public const string DISPLAY_NAME = "DisplayName";
    }

    public class FilenamesTable
    {
        public const string TABLE_NAME = "Filenames";
        /// <summary>
        /// Unlike the two tables keyed on FileReference, this table is keyed on a record number
        /// column.
        /// </summary>
        public const string PRIMARY_KEY = "RECORD_NUMBER";
        public const string FILE_NAME = "FileName";
    }

    public class Searchterms
    {
        public const string TABLE_NAME = "SearchTerms";
        public const string SEARCH_NAME_COLUMN = "SearchParameter";
        public const string OPERATOR = "Operator";
        public const string SELECT_VALUE = "SearchValue";
        /// <summary>
        /// These have no setters, so a Searchterms keeps the values its constructor received.
        /// </summary>
        private string _searchParameter;
        private string _operator;
        private string _select_value;
        public string SearchParameter
        {
            get
            {
                return _searchParameter;
            }
        }
        public string SearchOperator
        {
            get
            {
                return _operator;
            }
        }
        public string SelectValue
        {
            get
            {
                return _select_value;
            }
        }

        /// <summary>
        /// No check is made on the arguments, so null values are stored as given.
        /// </summary>
        public Searchterms(string searchParameter, string search_operator, string select_value)
        {
            _searchParameter = searchParameter;
            _operator = search_operator;
            _select_value = select_value;
        }
    }
}
