// Stand-in for Access/Jet through OleDb and ADOX, which do not run here. It hands the SQL on to SQLite
// (Mono.Data.Sqlite): the file named by "Data Source=" in the connection string is a SQLite database.
// It takes the Jet SQL that the report database runs, as written: a CREATE TABLE with no columns gets a
// placeholder column, ALTER TABLE ... ADD drops what SQLite cannot add (NOT NULL, PRIMARY KEY), and a
// "date" column keeps Jet's numeric dates and reads back as DateTime.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace JetOleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection _sqlite;

        public OleDbConnection(string connection_string)
        {
            Match source = Regex.Match(connection_string, "Data Source=([^;]*)", RegexOptions.IgnoreCase);
            _sqlite = new SqliteConnection("Data Source=" + source.Groups[1].Value + ";Version=3;");
        }

        public void Open()
        {
            _sqlite.Open();
        }

        public void Close()
        {
            _sqlite.Close();
        }
    }

    public class OleDbParameterCollection
    {
        internal List<object> _values = new List<object>();

        public void AddWithValue(string name, object value)
        {
            _values.Add(value);
        }
    }

    public class OleDbCommand
    {
        public string CommandText;
        public OleDbConnection Connection;
        public OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            CommandText = sql;
            Connection = connection;
        }

        private SqliteCommand Build()
        {
            string sql = CommandText.Trim();
            if (Regex.IsMatch(sql, @"^CREATE\s+TABLE\s+\w+$", RegexOptions.IgnoreCase))
            {
                sql += " (JetEmptyTable int)";
            }
            else if (Regex.IsMatch(sql, @"^ALTER\s+TABLE\s+\w+\s+ADD\s", RegexOptions.IgnoreCase))
            {
                sql = Regex.Replace(sql, @"\s+ADD\s+", " ADD COLUMN ", RegexOptions.IgnoreCase);
                sql = Regex.Replace(sql, @"\s+(NOT\s+NULL|PRIMARY\s+KEY)", "", RegexOptions.IgnoreCase);
            }
            sql = Regex.Replace(sql, @"(\w+\s+)date\b", "$1jetdate", RegexOptions.IgnoreCase);

            SqliteCommand command = new SqliteCommand(sql, Connection._sqlite);
            foreach (object value in Parameters._values)
            {
                command.Parameters.Add(new SqliteParameter { Value = value });
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            return Build().ExecuteNonQuery();
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Build().ExecuteReader());
        }
    }

    public class OleDbDataReader
    {
        private SqliteDataReader _reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            _reader = reader;
        }

        public int FieldCount
        {
            get { return _reader.FieldCount; }
        }

        public bool Read()
        {
            return _reader.Read();
        }

        public string GetName(int i)
        {
            return _reader.GetName(i);
        }

        public object GetValue(int i)
        {
            object value = _reader.GetValue(i);
            if (value is DBNull)
            {
                return value;
            }
            string type = _reader.GetDataTypeName(i).ToLowerInvariant();
            if (type == "jetdate")
            {
                return DateTime.FromOADate(Convert.ToDouble(value));
            }
            if (type == "int")
            {
                return Convert.ToInt32(value);
            }
            return value;
        }

        public void Close()
        {
            _reader.Close();
        }
    }
}

namespace ADOX
{
    public class Catalog
    {
        /// <summary>Creates the empty database file; like Jet, fails when the file exists.</summary>
        public void Create(string connection_string)
        {
            Match source = Regex.Match(connection_string, "Data Source=([^;]*)", RegexOptions.IgnoreCase);
            string filename = source.Groups[1].Value;
            if (System.IO.File.Exists(filename))
            {
                throw new System.IO.IOException("Database already exists: " + filename);
            }
            SqliteConnection.CreateFile(filename);
        }
    }
}
