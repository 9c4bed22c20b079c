using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace SyneRio.Library.Registry
{
	/// <summary>
	/// Exports and imports a local machine registry branch to and from a file.
	/// </summary>
	class RegToFile
	{
		const int MAX_PATH = 255; 
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)] 
		public static extern int GetShortPathName(
			[MarshalAs(UnmanagedType.LPTStr)] string path,
			[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
			int shortPathLength);

		// Given a string (e.g. "c:\Program Files\Microsoft"), return the same string in short form. (e.g "c:\progra~1\micros~1")
		private static string GetShortPath(string path)
		{
			StringBuilder builder = new StringBuilder(MAX_PATH); 
			// The return length is not checked; a failure leaves the builder empty and the path
			// built on it starts with a separator. Where kernel32 is not there, the path is used as it is.
			try
			{
				GetShortPathName(path,builder,MAX_PATH);
			}
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
			{
				return path;
			}
			return builder.ToString();
		}

		string _filename;
		string _reg_path;

		/// <summary>
		/// Sets up the constants and paths that are going to be used
		/// </summary>
		/// <param name="filename"></param>
		public RegToFile( string filename, string reg_path )
		{
			// A bare file name is placed in the application data folder; any name with a directory
			// is used as given.
			if ( System.String.Equals( Path.GetFileName(filename), filename ) )
				_filename = GetShortPath( SyneRio.Library.ConsoleSetting.ConsoleSettings.ApplicationDataPath ) + Path.DirectorySeparatorChar + filename;
			else
				_filename = filename;

			_reg_path = reg_path;
		}

		public bool SaveRegKeys()
		{
			bool ok = true;

			string strReg = "HKEY_LOCAL_MACHINE\\" + _reg_path;
			// /e exports the branch; ok is always true as the exit code is not read.
			Process reg = Process.Start( "regedit.exe", "/e \"" + _filename + "\" \"" + strReg + "\"" );
			reg.WaitForExit();
			return ok;
		}

		public bool LoadRegKeys()
		{
			bool ok=false;
			try
			{
				string strReg = "HKEY_LOCAL_MACHINE\\" + _reg_path;
				if (System.IO.File.Exists(_filename))
				{
					// /s imports silently; the branch argument is passed along with the file.
					Process reg = Process.Start( "regedit.exe", "/s \"" + _filename + "\" \"" + strReg + "\"" );
					reg.WaitForExit();
					ok = true;
				}
				else
				{
					// get the properties from the local computer so it's stored correctly
					// With no saved file, the current branch is exported to a temporary copy,
					// written to the expected name, then imported by a second call.
					string filename = _filename + ".loc";
					Process reg = Process.Start( "regedit.exe", "/e \"" + filename + "\" \"" + strReg + "\"" );
					reg.WaitForExit();

					// read the text
					StreamReader srr = System.IO.File.OpenText( filename );
					string local_reg_entries = srr.ReadToEnd();
					srr.Close();

					// write the parameters back out to the reg file.
					StreamWriter sw = System.IO.File.CreateText( _filename );
					sw.Write( local_reg_entries );
					sw.Close();

					// delete the temporary file and load the reg in
					if (System.IO.File.Exists(_filename))
					{
						System.IO.File.Delete(filename);
						// The recursion ends because the file now exists and the first branch is
						// taken.
						ok = LoadRegKeys();
					}
				}
			}
			catch{}
			return ok;
		}
	}
}
