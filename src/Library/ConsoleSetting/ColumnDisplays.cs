namespace SyneRio.Library.ConsoleSetting
{
    /// <summary>
    /// Column setup kept as numbered setting keys. NumberColumns says how many index pairs are
    /// valid.
    /// </summary>
    public class ColumnDisplays
    {
        // This is the key indicating the number of fields within the console file
        // that have been saved for display           
        private const string NUM_COLUMNS = "FieldDisplayNumberFields";

        // The prefix preceeding from the field...
        private const string COLUMN_FIELD_PREFIX = "FieldDisplayFieldNumber";
        // ... and the prefix preceeding the index into the list of IAF field names
        private const string COLUMN_IAF_FIELD_PREFIX = "FieldDisplayIAFFieldNumber";

        // returns a key composed of a field prefix and the given index
        private static string GetDisplayFieldRegName(int index)
        {
            // For example, index 3 gives "FieldDisplayFieldNumber3".
            return COLUMN_FIELD_PREFIX + index.ToString();
        }
        // returns a key composed of a IAF prefix and the given index
        private static string GetDisplayIAFFieldRegName(int index)
        {
            return COLUMN_IAF_FIELD_PREFIX + index.ToString();
        }
        public static int NumberColumns
        {
            get
            {
                int columns = 0;
                try
                {
                    // A missing or non-integer value gives 0 columns.
                    columns = (int)ConsoleSettings.GetRegKey(NUM_COLUMNS, 0);
                }
                catch
                {
                }
                return columns;
            }
            set
            {
                ConsoleSettings.SetRegKey(NUM_COLUMNS, value);
            }
        }
        public static void SetColumnName(int index, string name)
        {
            ConsoleSettings.SetRegKey(GetDisplayFieldRegName(index), name);
        }
        public static void SetIAFColumnName(int index, string name)
        {
            ConsoleSettings.SetRegKey(GetDisplayIAFFieldRegName(index), name);
        }
        public static string GetColumnName(int index)
        {
            string name = "";
            try
            {
                // A missing or non-string value gives "".
                name = (string)ConsoleSettings.GetRegKey(GetDisplayFieldRegName(index), "");
            }
            catch
            {
            }
            return name;
        }
        public static string GetColumnIAFFieldName(int index)
        {
            string key = "";
            try
            {
                key = (string)ConsoleSettings.GetRegKey(GetDisplayIAFFieldRegName(index), "");
            }
            catch
            {
            }
            return key;
        }
    }
}
