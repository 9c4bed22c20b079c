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
            byte[] line = System.Text.Encoding.UTF8.GetBytes(Path.GetFileName(self) + " " + string.Join(" ", args) + Environment.NewLine);
            // Several copies may start at once: each locks the log while it appends its line.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (FileStream log = new FileStream(Path.Combine(Path.GetDirectoryName(self), "companion.log"),
                        FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    {
                        log.Lock(0, int.MaxValue);
                        log.Seek(0, SeekOrigin.End);
                        log.Write(line, 0, line.Length);
                        log.Unlock(0, int.MaxValue);
                    }
                    break;
                }
                catch (IOException) when (attempt < 1000)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            return 0;
        }
    }
}
