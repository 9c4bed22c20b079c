/*
 * Holds the database's table and column names as string constants, grouped by table in nested
 * classes, so queries share one spelling of each name. It also holds two small data carriers:
 * DatabaseProperties, a settable pair of a comment and an AND/OR flag, and Searchterms, a fixed
 * triple of parameter, operator and value, which sits alongside the column names for those three
 * values.
 */
namespace SyneRio
{
    public class DataBaseTables
    {

        public class DatabaseProperties
        {
            /// <summary>
            /// Starts as an empty string, so Comments is not null on a default-constructed object;
            /// the parameterless constructor leaves it that way and AndResults false.
            /// </summary>
            private string _comments = "";
            private bool _and_results;
            /// <summary>
            /// These are compile-time constants, so code in another assembly keeps the old text
            /// until it is recompiled if one of these names is changed.
            /// </summary>
            public const string TABLE_NAME = "DatabaseProperties";
            public const string COMMENTS_COLUMN = "Comments";
            public const string AND_COLUMN = "And_OR_Results";

            public string Comments
            {
                get{ return _comments;}
                set{_comments = value;}
            }

            public bool AndResults
            {
                get{ return _and_results;}
                set{_and_results = value;}
            }

            public DatabaseProperties()
            {
            }

            /// <summary>
            /// Takes the values as given with no null check, so passing null for comment makes
            /// Comments null.
            /// </summary>
            public DatabaseProperties(string comment, bool and_results)
            {
                _comments = comment;
                _and_results = and_results;
            }
        }

        public class Searchterms
        {
            public const string TABLE_NAME = "SearchTerms";
            public const string SEARCH_NAME_COLUMN = "SearchParameter";
            public const string OPERATOR = "Operator";
            public const string SELECT_VALUE = "SearchValue";

            /// <summary>
            /// Set only by the constructor and exposed only through getters, so a Searchterms value
            /// cannot change after creation.
            /// </summary>
            string _searchParameter;
            string _operator;
            string _select_value;

            public string SearchParameter
            {
                get{ return _searchParameter;}
            }
            public string SearchOperator
            {
                get{ return _operator;}
            }
            public string SelectValue
            {
                get{return _select_value;}
            }

            /// <summary>
            /// Arguments are stored unchecked; any of them may be null.
            /// </summary>
            public Searchterms(string searchParameter, string search_operator, string select_value)
            {
                _searchParameter = searchParameter;
                _operator = search_operator;
                _select_value = select_value;
            }
        }

        public class FilenamesTable
        {
            public const string TABLE_NAME = "Filenames";
            public const string PRIMARY_KEY = "RECORD_NUMBER";
            public const string FILE_NAME = "FileName";
        }

        public class DatesTable
        {
            /// <summary>
            /// Shares the primary-key column name FileReference with FieldsTable.
            /// </summary>
            public const string TABLE_NAME = "IafDatesAndTimes";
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

        public class FieldTableNames
        {
            /// <summary>
            /// Two table names sit in this class alongside the FieldName and DisplayName column
            /// names.
            /// </summary>
            public const string FIELD_TABLE_NAME = "FieldTableNames";
            public const string DATE_TABLE_NAME = "DateTimeTableNames";

            public const string FIELD_NAME = "FieldName";
            public const string DISPLAY_NAME = "DisplayName";
        }
    }
}
