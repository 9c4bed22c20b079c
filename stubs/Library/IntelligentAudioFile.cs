// Stand-in for the maker's audio-file engine (Obnozo.IntelligentAudioFile), which is not available here.
// It keeps a dictation file as plain text of its own: a first line "IAF-STANDIN 1", header values as
// "@Name=value" lines (Status, Percentage, SampleRate, Compressed) and one "name=value" line per field,
// with backslashes, carriage returns and newlines in values escaped as \\, \r and \n.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obnozo
{
    public class FieldNames
    {
        public enum IAF_FILE_TYPES
        {
            IAF_DICTATION, IAF_STRUCTURED, IAF_FORM, IAF_INSTR, IAF_FILENOTE,
            IAF_INTERVIEW_DICTATION, IAF_FORM_TEXT_PROMPT, IAF_VOICE_REPLY, IAF_FORM_DICTATION
        }

        public const int MAX_HISTORY = 100;

        /// <summary>
        /// Gives the names of the three fields of history entry number index: its text, its date
        /// and its user. False past the last entry a file can hold.
        /// </summary>
        public static bool GetHistoryFieldNames(int index, ref string text_key, ref string date_key, ref string user_key)
        {
            if (index < 0 || index >= MAX_HISTORY)
            {
                return false;
            }
            text_key = "H_Text" + index;
            date_key = "H_Date" + index;
            user_key = "H_User" + index;
            return true;
        }
    }
}

namespace Obnozo.IntelligentAudioFile
{
    public class Engine
    {
        private const string MAGIC = "IAF-STANDIN 1";
        private string _path;
        private Dictionary<string, string> _fields = new Dictionary<string, string>();
        private bool _open;

        public int Status;
        public int PercentageComplete;
        public int SampleRate;
        public bool Compressed;

        public static string TempPath
        {
            get { return Path.GetTempPath(); }
        }

        /// <summary>A fresh challenge for the unlock question; this stand-in never accepts an answer.</summary>
        public static string UnlockQuestion
        {
            get { return Guid.NewGuid().ToString("N"); }
        }

        /// <summary>Always refuses: 2 is LICENCE_REQUIRED of the licence return values.</summary>
        public static int Unlock(string answer)
        {
            return 2;
        }

        public bool Open(string path)
        {
            Close();
            try
            {
                string[] lines = System.IO.File.ReadAllLines(path);
                if (lines.Length == 0 || lines[0] != MAGIC)
                {
                    return false;
                }
                for (int i = 1; i < lines.Length; i++)
                {
                    int eq = lines[i].IndexOf('=');
                    if (eq <= 0)
                    {
                        continue;
                    }
                    string name = lines[i].Substring(0, eq);
                    string value = Unescape(lines[i].Substring(eq + 1));
                    if (name.StartsWith("@"))
                    {
                        SetHeader(name.Substring(1), value);
                    }
                    else
                    {
                        _fields[name] = value;
                    }
                }
                _path = path;
                _open = true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        /// <summary>A new empty file held in memory under the given name, written only by Save.</summary>
        public bool CreateVirtualIaf(string path)
        {
            Close();
            _path = path;
            _open = true;
            return true;
        }

        public bool Save()
        {
            if (!_open)
            {
                return false;
            }
            StringBuilder text = new StringBuilder(MAGIC + "\n");
            text.Append("@Status=" + Status + "\n@Percentage=" + PercentageComplete + "\n@SampleRate=" + SampleRate
                + "\n@Compressed=" + (Compressed ? 1 : 0) + "\n");
            foreach (KeyValuePair<string, string> field in _fields)
            {
                text.Append(field.Key + "=" + Escape(field.Value) + "\n");
            }
            System.IO.File.WriteAllText(_path, text.ToString());
            return true;
        }

        public void Close()
        {
            _fields.Clear();
            _path = null;
            _open = false;
            Status = 0;
            PercentageComplete = 0;
            SampleRate = 0;
            Compressed = false;
        }

        private void SetHeader(string name, string value)
        {
            int number;
            int.TryParse(value, out number);
            switch (name)
            {
                case "Status": Status = number; break;
                case "Percentage": PercentageComplete = number; break;
                case "SampleRate": SampleRate = number; break;
                case "Compressed": Compressed = number != 0; break;
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string value)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    result.Append(value[i] == 'n' ? '\n' : value[i] == 'r' ? '\r' : value[i]);
                }
                else
                {
                    result.Append(value[i]);
                }
            }
            return result.ToString();
        }

        /// <summary>The fields of whatever document the engine has open.</summary>
        public class Fields
        {
            private Engine _engine;

            public Fields(Engine engine)
            {
                _engine = engine;
            }

            public string GetValue(string name)
            {
                string value;
                return _engine._fields.TryGetValue(name, out value) ? value : "";
            }

            public void Add(string name, string value)
            {
                _engine._fields[name] = value;
            }

            /// <summary>Reads the fields of a field file (the same text format) into the open document.</summary>
            public bool ImportFieldFile(string filename)
            {
                if (!_engine._open)
                {
                    return false;
                }
                Engine source = new Engine();
                if (!source.Open(filename))
                {
                    return false;
                }
                foreach (KeyValuePair<string, string> field in source._fields)
                {
                    _engine._fields[field.Key] = field.Value;
                }
                return true;
            }
        }
    }
}
