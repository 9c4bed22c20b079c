namespace SyneRio.Library.File
{
    public class IAFFileExtensions
    {
        // Here we have all the extensions that files may have
        public const string IAF_EXT = ".iaf";
        /// <summary>
        /// Locked files keep .iaf and add a further extension.
        /// </summary>
        public const string LOCKED_EXT = ".iaf.lok";

        public static string[] _valid_exts = new string[] { IAF_EXT, LOCKED_EXT};
        // Here we have any search pattern that we wish to use to find files
        public static string SearchPattern
        {
            get
            {
                // The trailing wildcard also matches locked ".iaf.lok" files.
                return "*" + IAF_EXT + "*";
            }
        }
    }
}
