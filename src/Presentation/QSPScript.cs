/*
 * Generates a QSP install script from a dialog's options and remembers those options between
 * sessions. The nested RegistrySettings class maps each option to a value under one registry key
 * and can import or export that key through a .reg file. The constructor first imports the .reg
 * file, then fills the controls: folder paths from the QSPInstallScript instance and the remaining
 * options from RegistrySettings. Generate copies the trimmed control values into that script
 * object, writes the script, then stores the options back to the registry and re-exports the .reg
 * file.
 */
using System;
using SyneRio.Library.Registry;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.Installing;
using System.IO;
using SyneRio.Library.General;
using System.Windows.Forms;

namespace SyneRio.Presentation
{
	/// <summary>
	/// Dialog that generates an install script for QSP.
	/// </summary>
	public partial class QSPScript : Form
	{
		#region Registry Setting


		/// <summary>
		/// Static accessors over one registry key; every property reads or writes the registry on
		/// each access rather than caching a value.
		/// </summary>
		internal class RegistrySettings : ConsoleSettings
		{      // Registry value names under which the settings are stored.
			private const string REG_DOINSTALL= "DoInstall";
			private const string REG_MSI_NAME= "MSIName";
			private const string REG_PATCH_NAME= "PatchName";
			private const string REG_SILENT= "Silent";
			private const string REG_LICENCE_NUMBER= "LicenceNumber";
			private const string REG_INSTALL_MANAGEMENT= "InstallManagement";
			private const string REG_INSTALL_VIEWER= "InstallViewer";
			private const string REG_INSTALL_VOICE_RECOG= "QSRScript_InstallVoiceRecognition";

			// Actual Key.
			public const string REG_PATH = @"Software\Obnozo\QSConsoleManager\QSPInstall";
			/// <summary>
			/// Shared by all property accessors, so every option lives as a named value under
			/// REG_PATH.
			/// </summary>
			private static LocalRegKey _installOptions= new LocalRegKey(REG_PATH);
			/// <summary>
			/// Exports or imports the whole REG_PATH key to or from QSPScript.reg; the registry is
			/// what the properties read.
			/// </summary>
			private static RegToFile _regSave= new RegToFile("QSPScript.reg", REG_PATH);



			/// <summary>
			/// Save current settings in a reg file. The file name is inside this class.
			/// </summary>
			public static bool SaveQSPRegKeys()
			{
				// Run after the properties are set so the file holds the values just written.
				return _regSave.SaveRegKeys();
			}
			/// <summary>
			/// Get saved settings from a reg file.
			/// </summary>
			public static bool LoadQSPRegKeys()
			{
				// Run before any property is read so that values from the file replace what is in
				// the registry.
				return _regSave.LoadRegKeys();
			}


			/// <summary>
			/// All boolean options fall back to true when the value is missing, so a first run
			/// shows every checkbox ticked.
			/// </summary>
			public static bool DoInstall
			{
				get
				{
					return _installOptions.GetBoolRegKey(REG_DOINSTALL, true);
				}
				set
				{
					_installOptions.SetBoolRegKey(REG_DOINSTALL, value);
				}
			}
			public static bool SilentInstall
			{
				get
				{
					return _installOptions.GetBoolRegKey(REG_SILENT, true);
				}
				set
				{
					_installOptions.SetBoolRegKey(REG_SILENT, value);
				}
			}
			public static bool Management
			{
				get
				{
					return _installOptions.GetBoolRegKey(REG_INSTALL_MANAGEMENT, true);
				}
				set
				{
					_installOptions.SetBoolRegKey(REG_INSTALL_MANAGEMENT, value);
				}
			}
			public static bool VoiceRecognition
			{
				get
				{
					return _installOptions.GetBoolRegKey(REG_INSTALL_VOICE_RECOG, true);
				}
				set
				{
					_installOptions.SetBoolRegKey(REG_INSTALL_VOICE_RECOG, value);
				}
			}
			public static bool Viewer
			{
				get
				{
					return _installOptions.GetBoolRegKey(REG_INSTALL_VIEWER, true);
				}
				set
				{
					_installOptions.SetBoolRegKey(REG_INSTALL_VIEWER, value);
				}
			}
			/// <summary>
			/// String options fall back to an empty string when the value is missing.
			/// </summary>
			public static string MSIName
			{
				get
				{
					return (string)_installOptions.GetRegKey(REG_MSI_NAME, "");
				}
				set
				{
					_installOptions.SetRegKey(REG_MSI_NAME, value);
				}
			}

			public static string PatchName
			{
				get
				{
					return (string)_installOptions.GetRegKey(REG_PATCH_NAME, "");
				}
				set
				{
					_installOptions.SetRegKey(REG_PATCH_NAME, value);
				}
			}

			public static string LicenceNumber
			{
				get
				{
					return (string)_installOptions.GetRegKey(REG_LICENCE_NUMBER, "");
				}
				set
				{
					_installOptions.SetRegKey(REG_LICENCE_NUMBER, value);
				}
			}
		}


		#endregion //Registry Setting


		#region Vars


		/// <summary>
		/// Supplies the five folder paths shown at start-up and receives every option when the
		/// script is generated.
		/// </summary>
		QSPInstallScript _script= new QSPInstallScript();
		#endregion



		#region Construction


		/// <summary>
		/// Runs InitializeComponent first, since the controls filled below are created there.
		/// </summary>
		public QSPScript()
		{
			InitializeComponent();
			// Load registry Keys

			// Once the registry keys are loaded we get them from memory
			QSPScript.RegistrySettings.LoadQSPRegKeys();
			txtProfilePath.Text= _script.ProfilePath;
			txtDefaultDirectory.Text= _script.DefaultPath;
			txtDownloadPath.Text= _script.DownloadPath;
			txtReportsPath.Text= _script.ReportsPath;
			txtCompletedPath.Text= _script.CompletedPath;
			// Only the installer file name is restored here; the folder paths come from _script
			// instead.
			txtInstallName.Text= RegistrySettings.MSIName;
			chkIafManagement.Checked= RegistrySettings.Management;
			chkInstall.Checked= RegistrySettings.DoInstall;
			chkViewer.Checked= RegistrySettings.Viewer;
			chkSilentInstall.Checked= RegistrySettings.SilentInstall;
			chkVoiceRecognition.Checked= RegistrySettings.VoiceRecognition;
			txtLicenceNumber.Text= RegistrySettings.LicenceNumber;
		}




		#endregion // Construction



		#region Logic

		/// <summary>
		/// Does nothing if the save dialog is cancelled; otherwise it generates first and saves
		/// settings afterwards.
		/// </summary>
		private void btnGenerate_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog= new SaveFileDialog();
			dialog.Title= "Enter Install Script Filename";
			dialog.Filter= InstallScript.ScriptFilter;
			dialog.DefaultExt= InstallScript.DefaultScriptExt;

			if(dialog.ShowDialog()== DialogResult.OK)
			{
				// Copy session wide data
            _script.LicenceNumber= txtLicenceNumber.Text.Trim();
            // Text values are trimmed so stray spaces never reach the script or the registry.
            _script.InstallName= txtInstallName.Text.Trim();
            _script.DoInstall= chkInstall.Checked;
            _script.SilentInstall= chkSilentInstall.Checked;
            _script.ProfilePath= txtProfilePath.Text.Trim();
            _script.DefaultPath= txtDefaultDirectory.Text.Trim();
            _script.DownloadPath= txtDownloadPath.Text.Trim();
            _script.ReportsPath= txtReportsPath.Text.Trim();
            _script.CompletedPath= txtCompletedPath.Text.Trim();
            _script.InstallIafManagement= chkIafManagement.Checked;
            _script.InstallViewer= chkViewer.Checked;
            _script.InstallVoiceRecognition= chkVoiceRecognition.Checked;

            // Generate install script
			_script.GenerateScript(dialog.FileName);

				// Store the settings in the registry
            QSPScript.RegistrySettings.MSIName= txtInstallName.Text.Trim();
            // Reached only if GenerateScript returns without throwing, so a failed generation
            // leaves the stored options unchanged.
            QSPScript.RegistrySettings.Viewer= chkViewer.Checked;
            QSPScript.RegistrySettings.Management= chkIafManagement.Checked;
            QSPScript.RegistrySettings.DoInstall= chkInstall.Checked;
            QSPScript.RegistrySettings.SilentInstall= chkSilentInstall.Checked;
            QSPScript.RegistrySettings.VoiceRecognition= chkVoiceRecognition.Checked;
            QSPScript.RegistrySettings.LicenceNumber= txtLicenceNumber.Text.Trim();

            // Exports the updated key so the next dialog instance loads these values.
            QSPScript.RegistrySettings.SaveQSPRegKeys();

				//Confirm to user
				MessageBox.Show("The install script has been generated");

				// Select the file in explorer
            Shell.selectFileInExplore(dialog.FileName);
			}
		}
		#endregion



		/// <summary>
		/// Cancelling the folder browser leaves the existing text unchanged; the three handlers
		/// below do the same for their own fields.
		/// </summary>
		private void txtDefaultDirectory_DoubleClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog= new FolderBrowserDialog();
			dialog.Description= "Select Default Path";
			if(dialog.ShowDialog()== DialogResult.OK)
			{
				txtDefaultDirectory.Text= dialog.SelectedPath;
			}

		}

		private void txtDownloadPath_DoubleClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog= new FolderBrowserDialog();
			dialog.Description= "Select Download Path";
			if(dialog.ShowDialog()== DialogResult.OK)
			{
				txtDownloadPath.Text= dialog.SelectedPath;
			}

		}

		private void txtCompletedPath_DoubleClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog= new FolderBrowserDialog();
			dialog.Description= "Select Completed Path";
			if(dialog.ShowDialog()== DialogResult.OK)
			{
				txtCompletedPath.Text= dialog.SelectedPath;
			}

		}

		private void txtReportsPath_DoubleClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog= new FolderBrowserDialog();
			dialog.Description= "Select Reports Path";
			if(dialog.ShowDialog()== DialogResult.OK)
			{
				txtReportsPath.Text= dialog.SelectedPath;
			}

		}

		/// <summary>
		/// Lets the user pick the installer file instead of typing its name.
		/// </summary>
		private void txtInstallName_DoubleClick(object sender, EventArgs e)
		{
			OpenFileDialog dialog= new OpenFileDialog();
			dialog.Title= "Select QSP Install";
			dialog.Filter= InstallScript.InstallFilter;
			dialog.DefaultExt= InstallScript.DefaultInstallExt;

			if(dialog.ShowDialog()== DialogResult.OK)
			{
				// Keeps only the file name and drops the folder, e.g. C:\Setup\QSP.msi becomes
				// QSP.msi.
				txtInstallName.Text= Path.GetFileName(dialog.FileName);
			}

		}

	}
}
