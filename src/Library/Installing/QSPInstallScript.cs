/*
 * Supplies the registry lines of an install script: a licence value under its own branch, then a
 * profile value and four directory values under REG_PATH. Each value becomes a RegWrite when it
 * was set and a RegDelete when it is empty. Three install flags choose extra MSI features through
 * GetInstallParameters, which also appends their names to the inherited _log. The path properties
 * are asymmetric: a setter only stores the value for the script, while a getter returns what this
 * machine's registry currently holds.
 */
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyneRio.Library.Installing
{
	/// <summary>
	/// Summary description for QSPInstallScript.
	/// </summary>
	internal class QSPInstallScript : InstallScript
	{
		private bool _installIafManagement;
		private bool _installViewer;
		private bool _installVoiceRecognition;
		private string _profile_path = "";

		private string _defaultPath = "";
		private string _downloadPath = "";
		private string _completedPath = "";
		private string _reportsPath = "";

		/// <summary>
		/// REG_BRANCH is the subkey below LocalMachine that GetRegKey reads. REG_PATH names the
		/// same key with its hive prefix and a trailing backslash, which the generated RegWrite and
		/// RegDelete lines need.
		/// </summary>
		private const string REG_BRANCH = "SOFTWARE\\Obnozo\\QSPlayer";
		private const string REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obnozo\\QSPlayer\\";
		/// <summary>
		/// The licence goes under this separate branch, which GetRegKey never reads.
		/// </summary>
		private const string QSP_APP_REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obnozo\\QSP\\";

		private const string PROFILE_PATH_REG_KEY = "QSPROFILE";

		private const string DEFAULT_PATH_REG_KEY = "DefaultDirectory";
		private const string DOWNLOAD_PATH_REG_KEY = "DownloadAudioPath";
		private const string COMPLETED_PATH_REG_KEY = "CompleteAudioPath";
		private const string REPORTS_PATH_REG_KEY = "ReportsPath";
		private const string LICENCE_REG_KEY = "LicenceID";

		private string _licenceNumber = "";

		public string LicenceNumber
		{
			set {_licenceNumber = value;}
		}

		public bool InstallIafManagement {set {_installIafManagement = value;}}
		public bool InstallViewer {set {_installViewer = value;}}
		public bool InstallVoiceRecognition {set {_installVoiceRecognition = value;}}

		/// <summary>
		/// The getter reads the live registry value through GetRegKey and falls back to an empty
		/// string, so it does not return what the setter stored.
		/// </summary>
		public string ProfilePath 
		{
			get 
			{return (string) GetRegKey (PROFILE_PATH_REG_KEY, "");}
			set {_profile_path = value;}
		}
		public string DefaultPath 
		{
			get 
			{return (string) GetRegKey (DEFAULT_PATH_REG_KEY, "");}
			set {_defaultPath = value;}
		}
		public string DownloadPath 
		{
			get 
			{return (string) GetRegKey (DOWNLOAD_PATH_REG_KEY, "");}
			set {_downloadPath = value;}
		}
		public string CompletedPath 
		{
			get 
			{return (string) GetRegKey (COMPLETED_PATH_REG_KEY, "");}
			set {_completedPath = value;}
		}
		public string ReportsPath 
		{
			get 
			{return (string) GetRegKey (REPORTS_PATH_REG_KEY, "");}
			set {_reportsPath = value;}
		}

		/// <summary>
		/// Every Write method here follows one rule: a non-empty value becomes a REG_SZ RegWrite,
		/// while an empty or null value becomes a RegDelete, so running the script also clears any
		/// value already on the machine.
		/// </summary>
		private void WriteLicence (StreamWriter writer)
		{
			string reg_key = QSP_APP_REG_PATH + LICENCE_REG_KEY;
			string val = _licenceNumber;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine (InstallScript.CreateStringRegText (reg_key, val));
			else
				writer.WriteLine (InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteProfile (StreamWriter writer)
		{
			string reg_key = REG_PATH  + PROFILE_PATH_REG_KEY;
			string val = _profile_path;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine (InstallScript.CreateStringRegText (reg_key, val));
			else
				writer.WriteLine (InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteDefaultDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + DEFAULT_PATH_REG_KEY;
			string val = _defaultPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine (InstallScript.CreateStringRegText (reg_key, val));
			else
				writer.WriteLine (InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteDownloadDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + DOWNLOAD_PATH_REG_KEY;
			string val = _downloadPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine (InstallScript.CreateStringRegText (reg_key, val));
			else
				writer.WriteLine (InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteCompletedDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + COMPLETED_PATH_REG_KEY;
			string val = _completedPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine (InstallScript.CreateStringRegText (reg_key, val));
			else
				writer.WriteLine (InstallScript.CreateDeleteRegKeyText (reg_key));
		}

		private void WriteReportsDir (StreamWriter writer)
		{
			string reg_key = REG_PATH  + REPORTS_PATH_REG_KEY;
			string val = _reportsPath;
			if (!string.IsNullOrEmpty (val))
				writer.WriteLine (InstallScript.CreateStringRegText (reg_key, val));
			else
				writer.WriteLine (InstallScript.CreateDeleteRegKeyText (reg_key));
		}
	
		/// <summary>
		/// Writes the licence, the profile, then the default, download, completed and reports
		/// directories. It never returns false itself, so GenerateScript reports true unless
		/// writing throws.
		/// </summary>
		protected override bool WriteScript (StreamWriter writer)
		{
			WriteLicence (writer);

			WriteProfile (writer);

			// Set directory registry keys
			WriteDefaultDir(writer);
			WriteDownloadDir(writer);
			WriteCompletedDir(writer);
			WriteReportsDir(writer);

			return true;
		}

		/// <summary>
		/// Opens the branch for reading only, so no write access to HKLM is needed. A missing
		/// branch or value, or a read error, yields default_value.
		/// </summary>
		private static object GetRegKey (string reg_key_name, object default_value)
		{
			object rc = default_value;
			RegistryKey reg_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_BRANCH);
			try
			{
				// When the branch is missing, reg_key is null; this call then throws, and the
				// catch returns default_value.
				rc = reg_key.GetValue(reg_key_name);
				if (rc == null)
					rc = default_value;
			}
			catch {rc = default_value;}
			// The key is closed whether or not the read succeeded; the null check covers a missing
			// branch.
			if (reg_key != null)
				reg_key.Close();
			return rc;
		}

		/// <summary>
		/// Builds the comma-led feature list in a fixed order. For example, with the viewer and IAF
		/// management flags set it returns ",NewFeature3,NewFeature4" in quotes, and _log gains "
		/// Viewer IAF Management". With no flag set it returns an empty quoted string. Each call
		/// appends to _log again.
		/// </summary>
		protected override string GetInstallParameters()
		{
			string rc = "";
			if (_installVoiceRecognition)
			{
				rc += ",NewFeature1";
				_log += " Voice Recognition";
			}

			if (_installViewer)
			{
				rc += ",NewFeature3";
				_log += " Viewer";
			}
			
			if (_installIafManagement)
			{
				rc += ",NewFeature4";
				_log += " IAF Management";
			}

			return InstallScript.CreateStringValue (rc);
		}
	}
}
