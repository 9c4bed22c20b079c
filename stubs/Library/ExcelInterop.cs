// Stand-in for Excel through Microsoft.Office.Interop.Excel, which does not run here. Each workbook is a
// CSV file, rewritten whenever a cell of its sheet is set: ExcelStandIn/Book<time>.csv in the temporary
// folder (or the file that the variable EXCEL_STANDIN_CSV names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        /// <summary>
        /// Visible does nothing here; in Excel it shows the window.
        /// </summary>
        public bool Visible;
        public Workbooks Workbooks = new Workbooks();
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        /// <summary>
        /// template is ignored here; in Excel it names the template or sheet type the new workbook
        /// starts from.
        /// </summary>
        public _Workbook Add(object template)
        {
            string path = Environment.GetEnvironmentVariable("EXCEL_STANDIN_CSV");
            if (String.IsNullOrEmpty(path))
            {
                string folder = Path.Combine(Path.GetTempPath(), "ExcelStandIn");
                Directory.CreateDirectory(folder);
                path = Path.Combine(folder, "Book" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".csv");
            }
            return new _Workbook(path);
        }
    }

    public class _Workbook
    {
        public object ActiveSheet;

        public _Workbook(string path)
        {
            ActiveSheet = new _Worksheet(path);
        }
    }

    public class _Worksheet
    {
        public Range Cells;

        public _Worksheet(string path)
        {
            Cells = new Range(path);
        }
    }

    public class Range
    {
        private string _path;
        private SortedDictionary<int, SortedDictionary<int, string>> _rows = new SortedDictionary<int, SortedDictionary<int, string>>();

        public Range(string path)
        {
            _path = path;
        }

        public object this[object row, object column]
        {
            // This stub gives the stored string or null; in Excel, Cells[row, column] gives a
            // Range for that cell.
            get
            {
                SortedDictionary<int, string> cells;
                string value;
                if (_rows.TryGetValue((int)row, out cells) && cells.TryGetValue((int)column, out value))
                {
                    return value;
                }
                return null;
            }
            set
            {
                if (!_rows.ContainsKey((int)row))
                {
                    _rows[(int)row] = new SortedDictionary<int, string>();
                }
                _rows[(int)row][(int)column] = value == null ? "" : value.ToString();
                Write();
            }
        }

        private void Write()
        {
            StringBuilder text = new StringBuilder();
            foreach (SortedDictionary<int, string> cells in _rows.Values)
            {
                int last = 0;
                foreach (int column in cells.Keys)
                {
                    last = Math.Max(last, column);
                }
                for (int column = 1; column <= last; column++)
                {
                    string value;
                    cells.TryGetValue(column, out value);
                    value = value ?? "";
                    text.Append((column > 1 ? "," : "") + "\"" + value.Replace("\"", "\"\"") + "\"");
                }
                text.Append("\n");
            }
            System.IO.File.WriteAllText(_path, text.ToString());
        }
    }
}
