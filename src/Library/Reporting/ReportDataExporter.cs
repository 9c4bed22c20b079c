/*
 * Abstract base for exporters built on ReportDatabase's connection handling. Subclasses implement
 * ExportDatabase, report progress through UpdateProgress, and can poll _cancel, which Cancel sets.
 */
using JetOleDb;
using SyneRio.Library.File;
using SyneRio.Library.Search;
using System.Windows.Forms;

namespace SyneRio.Library.Reporting
{
    public abstract class ReportDataExporter : ReportDatabase
    {
        public delegate void DelegateNumberProcessed(int current_record, int total_records);
        public event DelegateNumberProcessed _DelegateNumberProcessed;
        
        protected FileItemKeywords _keywords;
        /// <summary>
        /// This is volatile so that a Cancel call made on another thread is seen by an export loop
        /// already running.
        /// </summary>
        protected volatile bool _cancel;

        public ReportDataExporter(string database_filename, FileItemKeywords keywords)
            : base(database_filename)
        {
            _keywords = keywords;
        }

        public void Cancel()
        {
            _cancel = true;
        }

        protected void UpdateProgress(int current_record, int total_records)
        {
            if (_DelegateNumberProcessed != null)
            {
                _DelegateNumberProcessed(current_record, total_records);
            }
        }

        public abstract bool ExportDatabase();
    }
}
