// Stand-in for the companion programs (profile editors, bug reporter, registration, ImfUpdate and the
// recorder, player and viewer that Open With starts). It is copied under each of their names and only
// appends the name it was started under and its command line to companion.log beside itself.
using System;
using System.IO;
using System.Reflection;

namespace CompanionStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string self = Assembly.GetExecutingAssembly().Location;
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "companion.log"),
                Path.GetFileName(self) + " " + string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
