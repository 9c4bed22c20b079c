/*
 * Stores one colour per file-due status index in console settings as its 32-bit ARGB integer.
 * Reading returns the caller's default colour when the read or cast fails.
 */
using System.Drawing;

namespace SyneRio.Library.ConsoleSetting
{
    public class FileDueColours
    {
        private const string REG_COLOUR_PREFIX = "FileDueColour";
        private static string createColourRegKey(int index)
        {
            // The "00" format pads to two digits: index 3 gives "FileDueColour03", while 123 gives
            // "FileDueColour123".
            return REG_COLOUR_PREFIX + index.ToString("00");
        }
        public static void setDueColour(int status_index, Color colour)
        {
            int col = colour.ToArgb();

            ConsoleSettings.SetRegKey(createColourRegKey(status_index), col);
        }
        public static Color getDueColour(int status_index, Color default_colour)
        {
            Color col = default_colour;
            try
            {
                // The default is also passed as ARGB, so both paths yield the same kind of value.
                col = Color.FromArgb((int)ConsoleSettings.GetRegKey(createColourRegKey(status_index),
                    default_colour.ToArgb()));
            }
            catch
            {
            }
            return col;
        }
    }
}
