/*
 * Writes text lines to one log file, opening and closing the file on every call so nothing stays
 * open between writes. Initialise creates or truncates the file with a first line. WriteText
 * appends a line, and WriteLineBreak appends a separator row. Any I/O error is swallowed, so
 * logging never throws to the caller. ApplicationLog is a shared slot that nothing in this class
 * assigns.
 */
using System;
using System.IO;
using SyneRio.Library.ConsoleSetting;

namespace SyneRio.Library.General
{
    public class LogWriter
    {
        private const int LINE_BREAK_LEN = 80;
        /// <summary>
        /// This stays null until other code assigns an instance.
        /// </summary>
        public static LogWriter ApplicationLog = null;
        //----Class Variables ------
        private string _filename = null;
        private bool _timestamp = false;

        public bool EnableTimestamp
        {
            set { _timestamp = value; }
            get { return _timestamp; }
        }

        private String Timestamp
        {
            get 
            {

                // The date part gives a two-digit day, an abbreviated month name and a four-digit
                // year; the time part follows the current culture's short time pattern.
                return System.DateTime.Now.ToString("dd MMM yyyy") + " " + System.DateTime.Now.ToShortTimeString();
            }
        }

        //----Class Methods------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename"></param>
        public LogWriter(string filename)
        {
            _filename = filename;
        }

        /// <summary>
        /// Creates new file, or overwrites an existing file.
        /// </summary>
        /// <param name="text"></param>
        public void Initialise(string text)
        {
            try
            {
                // Passing false makes StreamWriter create the file or truncate an existing one, so
                // earlier log content is lost.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(_filename, false);

                if (_timestamp)
                {
                    text = Timestamp + " " + text;
                }

                writer.WriteLine(text);
                writer.Close();
            }
            catch
            {
                // Do nothing, log file does not work.
            }
        }

        public void WriteLineBreak(string text_char)
        {
            string text = "";

            // The row repeats text_char LINE_BREAK_LEN times. A one-character argument gives 80
            // characters, a two-character one gives 160, and an empty or null argument gives an
            // empty line.
            for (int i = 0; i < LINE_BREAK_LEN; i++)
            {
                text += text_char;
            }

            try
            {
                // The separator is appended without a timestamp, even when EnableTimestamp is
                // true.
                StreamWriter writer = new System.IO.StreamWriter(_filename, true);
                writer.WriteLine(text);
                writer.Close();

            }
            catch
            {
                // Do nothing, log file does not work.
            }
        }

        public void WriteText(string text)
        {
            try
            {
                // Passing true appends, and creates the file if it is absent, so WriteText works
                // even when Initialise was never called.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(_filename, true);

                if (_timestamp)
                {
                    text = Timestamp + " " + text;
                }

                writer.WriteLine(text);
                writer.Close();
            }
            catch
            {
                // Do nothing, log file does not work.
            }
        }

    }
}
