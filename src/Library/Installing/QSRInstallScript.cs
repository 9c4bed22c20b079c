/*
 * Produces the registry lines of an install script for the REG_PATH key. A licence value goes to a
 * separate branch; then come a profile value and five folder values: working, import, management,
 * reports and sent. A value that was set is written as REG_SZ, and an empty one is deleted. Two
 * flags decide which extra MSI features GetInstallParameters adds to the ADDLOCAL list, and their
 * names are logged to the inherited _log. Reading a path property queries this machine's registry,
 * while setting one only affects the generated script.
 */
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyneRio.Library.Installing
{
	/// <summary>
	/// Summary description for QSRInstallScript.
	/// </summary>
	internal class QSRInstallScript : InstallScript
	{
		/// <summary>
		/// Defaults to false; when true, GetInstallParameters adds NewFeature3.
		/// </summary>
		private bool _installDPM;
		
	
		private bool _installVoiceRecognition;
		private string _profile_path = "";

		private string _workingPath = "";
		private string _importPath = "";
		private string _managementPath = "";
		private string _reportsPath = "";
		private string _sentPath = "";

		/// <summary>
		/// REG_BRANCH is relative to LocalMachine and is used only when reading. REG_PATH is the
		/// same key written out in full with its hive, and it ends in a backslash so that a value
		/// name can be appended for the script lines.
		/// </summary>
		private const string REG_BRANCH = "SOFTWARE\\Obnozo\\QSRecorder";
		private const string REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obnozo\\QSRecorder\\";
		/// <summary>
		/// Only the licence is written under this branch, and GetRegKey never reads it.
		/// </summary>
		private const string QSR_APP_REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obnozo\\QSR\\";

		private const string PROFILE_PATH_REG_KEY = "QSPROFILE";

		private const string WORKING_PATH_REG_KEY = "WorkingDirectory";
		private const string IMPORT_PATH_REG_KEY = "ImportAudioPath";
		private const string MANAGEMENT_PATH_REG_KEY = "QSRManagementPath";
		private const string REPORTS_PATH_REG_KEY = "ReportsPath";
		private const string SENT_FILE_PATH_REG_KEY = "QSRSentFilesPath";
		private const string LICENCE_REG_KEY = "LicenceID";
		
		private string _licenceNumber = "";
		public string LicenceNumber
		{
			set {_licenceNumber = value;}
		}

		public bool InstallDPM {set {_installDPM = value;}}
		public bool InstallVoiceRecognition {set {_installVoiceRecognition = value;}}
		/// <summary>
		/// Each getter returns the machine's current registry value, or an empty string when it is
		/// missing or unreadable, and never the value passed to the setter.
		/// </summary>
		public string ProfilePath 
		{
			get 
			{return (string) GetRegKey (PROFILE_PATH_REG_KEY, "");}
			set {_profile_path = value;}
		}
		public string WorkingPath 
		{
			get 
			{return (string) GetRegKey (WORKING_PATH_REG_KEY, "");}
			set {_workingPath = value;}
		}
		public string ImportPath 
		{
			get 
			{return (string) GetRegKey (IMPORT_PATH_REG_KEY, "");}
			set {_importPath = value;}
		}
		public string ManagementPath 
		{
			get 
			{return (string) GetRegKey (MANAGEMENT_PATH_REG_KEY, "");}
			set {_managementPath = value;}
		}
		public string ReportsPath 
		{
			get 
			{return (string) GetRegKey (REPORTS_PATH_REG_KEY, "");}
			set {_reportsPath = value;}
		}
		public string SentPath 
		{
			get 
			{return (string) GetRegKey (SENT_FILE_PATH_REG_KEY, "");}
			set {_sentPath = value;}
		}

		/// <summary>
		/// Writes a RegWrite when a licence number was set; otherwise it writes a RegDelete, so the
		/// script removes any licence value already present. The folder writers below apply the
		/// same rule to their own values.
		/// </summary>
		private void WriteLicence (StreamWriter writer)
		{
			string reg_key = QSR_APP_REG_PATH + LICENCE_REG_KEY;
			string var = _licenceNumber;
			if (!string.IsNullOrEmpty (var))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, var));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}


		private void WriteProfile (StreamWriter writer)
		{
			string reg_key = REG_PATH  + PROFILE_PATH_REG_KEY;
			string val = _profile_path;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, val));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteWorkingDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + WORKING_PATH_REG_KEY;
			string val = _workingPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, val));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteImportDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + IMPORT_PATH_REG_KEY;
			string val = _importPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, val));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteManagementDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + MANAGEMENT_PATH_REG_KEY;
			string val = _managementPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, val));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteReportsDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + REPORTS_PATH_REG_KEY;
			string val = _reportsPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, val));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteSentDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + SENT_FILE_PATH_REG_KEY;
			string val = _sentPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine(InstallScript.CreateStringRegText(reg_key, val));
			else
				writer.WriteLine(InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		/// <summary>
		/// Writes, in order, the licence, the profile, and the working, import, management, reports
		/// and sent folders. It always returns true, so GenerateScript fails only when an exception
		/// is thrown.
		/// </summary>
		protected override bool WriteScript (StreamWriter writer)
		{
			WriteLicence (writer);

			WriteProfile (writer);

			// Set directory registry keys
			WriteWorkingDir(writer);
			WriteImportDir(writer);
			WriteManagementDir(writer);
			WriteReportsDir(writer);
			WriteSentDir (writer);
			
			return true;
		}

		/// <summary>
		/// Opens the QSRecorder branch for reading. If the branch or value is missing or reading it
		/// fails, default_value is returned instead.
		/// </summary>
		private static object GetRegKey (string reg_key_name, object default_value)
		{
			object rc = default_value;
			RegistryKey reg_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_BRANCH);
			try
			{
				// A missing branch leaves reg_key null; the call then throws, and the catch falls
				// back to default_value.
				rc = reg_key.GetValue(reg_key_name);
				if (rc == null)
					rc = default_value;
			}
			catch {rc = default_value;}
			// The key is closed after either outcome; the null check covers a missing branch.
			if (reg_key != null)
				reg_key.Close();
			return rc;
		}

		/// <summary>
		/// For example, voice recognition alone gives ",NewFeature1" in quotes, and both flags give
		/// ",NewFeature1,NewFeature3". With no flag set it returns an empty quoted string and the
		/// ADDLOCAL list stays unchanged. Every call adds the feature names to _log again.
		/// </summary>
		protected override string GetInstallParameters()
		{
			string rc = "";
			if (_installVoiceRecognition)
			{
				rc += ",NewFeature1";
				_log += " Voice Recognition";
			}

			if (_installDPM)
			{
				rc += ",NewFeature3";
				_log += " Qs Downloader";
			}

			return InstallScript.CreateStringValue (rc);
		}
	}
}
