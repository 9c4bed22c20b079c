/*
 * Names the .iaf and locked .iaf.lok extensions, plus one wildcard pattern that matches both.
 */
#region References
#endregion

namespace SyneRio
{
	public class IAFFileExtensions
	{
		public const string IAF_EXT = @".iaf";
		public const string LOCKED_EXT = @".iaf.lok";

		public static string SearchPattern
		{
			get
			{
				return "*.iaf*";
			}
		}

		public static string[] _valid_exts = { IAF_EXT, LOCKED_EXT };
	}
}
