/*
 * Collects a licence number, install file name, six folder paths and four install options, then
 * writes a QSR install script through QSRInstallScript. The install name, licence number and
 * options are kept between uses in one registry key through the nested RegistrySettings. Those
 * keys are loaded when the dialog opens and saved after each script is generated, while the paths
 * come from _script itself. Double-clicking a path box opens a folder browser; double-clicking the
 * install name opens a file picker and keeps only the file name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.General;
using SyneRio.Library.Installing;
using SyneRio.Library.Registry;

namespace SyneRio.Presentation
{
	/// <summary>
	/// Dialog that generates an install script for QSR; the recorder twin of QSPScript.
	/// </summary>
	public class QSRScript : Form
	{
		/// <summary>
		/// Static properties over a single registry key: boolean options read true when absent and
		/// strings read empty.
		/// </summary>
		internal class RegistrySettings : ConsoleSettings
		{
			private const string REG_DOINSTALL = "DoInstall";
			private const string REG_MSI_NAME = "MSIName";
			private const string REG_SILENT = "Silent";
			private const string REG_LICENCE_NUMBER = "LicenceNumber";
			private const string REG_INSTALL_DPM = "InstallDPM";
			private const string REG_INSTALL_VOICE_RECOG = "QSRScript_InstallVoiceRecognition";

			/// <summary>
			/// Both _installOptions and _regSave use this path, so they refer to the same key.
			/// </summary>
			public const string REG_PATH = @"Software\Obnozo\QSConsoleManager\QSRInstall";
			private static LocalRegKey _installOptions = new LocalRegKey(REG_PATH);
			private static RegToFile _regSave = new RegToFile("QSRScript.reg", REG_PATH);

			/// <summary>
			/// Load and Save simply pass through to _regSave and return its result.
			/// </summary>
			public static bool SaveQSRRegKeys() { return _regSave.SaveRegKeys(); }
			public static bool LoadQSRRegKeys() { return _regSave.LoadRegKeys(); }

			public static bool DoInstall
			{
				get { return _installOptions.GetBoolRegKey(REG_DOINSTALL, true); }
				set { _installOptions.SetBoolRegKey(REG_DOINSTALL, value); }
			}
			public static bool SilentInstall
			{
				get { return _installOptions.GetBoolRegKey(REG_SILENT, true); }
				set { _installOptions.SetBoolRegKey(REG_SILENT, value); }
			}
			public static bool DPM
			{
				get { return _installOptions.GetBoolRegKey(REG_INSTALL_DPM, true); }
				set { _installOptions.SetBoolRegKey(REG_INSTALL_DPM, value); }
			}
			public static bool VoiceRecognition
			{
				get { return _installOptions.GetBoolRegKey(REG_INSTALL_VOICE_RECOG, true); }
				set { _installOptions.SetBoolRegKey(REG_INSTALL_VOICE_RECOG, value); }
			}
			public static string MSIName
			{
				get { return (string)_installOptions.GetRegKey(REG_MSI_NAME, ""); }
				set { _installOptions.SetRegKey(REG_MSI_NAME, value); }
			}
			public static string LicenceNumber
			{
				get { return (string)_installOptions.GetRegKey(REG_LICENCE_NUMBER, ""); }
				set { _installOptions.SetRegKey(REG_LICENCE_NUMBER, value); }
			}
		}

		QSRInstallScript _script = new QSRInstallScript();
		private TextBox txtLicenceNumber = new TextBox();
		private TextBox txtInstallName = new TextBox();
		private TextBox txtProfilePath = new TextBox();
		private TextBox txtWorkingPath = new TextBox();
		private TextBox txtImportPath = new TextBox();
		private TextBox txtManagementPath = new TextBox();
		private TextBox txtReportsPath = new TextBox();
		private TextBox txtSentPath = new TextBox();
		private CheckBox chkInstall = new CheckBox();
		private CheckBox chkSilentInstall = new CheckBox();
		private CheckBox chkDPM = new CheckBox();
		private CheckBox chkVoiceRecognition = new CheckBox();
		/// <summary>
		/// Next layout row. AddRow advances it but AddCheck does not, so two checkboxes share a row
		/// and the constructor moves on between the pairs.
		/// </summary>
		private int _row = 0;

		public QSRScript()
		{
			Text = "Generate QSR Install Script";
			ClientSize = new Size(460, 400);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;

			AddRow("Licence Number", txtLicenceNumber);
			AddRow("Install Name", txtInstallName);
			AddRow("Profile Path", txtProfilePath);
			AddRow("Working Path", txtWorkingPath);
			AddRow("Import Path", txtImportPath);
			AddRow("Management Path", txtManagementPath);
			AddRow("Reports Path", txtReportsPath);
			AddRow("Sent Path", txtSentPath);
			// After the eight text rows, _row is 8, so these checks sit at y = 250 and the next
			// pair, after the increment, at y = 280.
			AddCheck("Install", chkInstall, 10);
			AddCheck("Silent Install", chkSilentInstall, 230);
			_row++;
			AddCheck("Install DPM", chkDPM, 10);
			AddCheck("Voice Recognition", chkVoiceRecognition, 230);

			Button btnGenerate = new Button();
			btnGenerate.Text = "Generate";
			btnGenerate.SetBounds(290, 365, 75, 25);
			btnGenerate.Click += new EventHandler(btnGenerate_Click);
			Button btnClose = new Button();
			btnClose.Text = "Close";
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.SetBounds(375, 365, 75, 25);
			Controls.AddRange(new Control[] { btnGenerate, btnClose });
			CancelButton = btnClose;

			foreach (TextBox path in new TextBox[] { txtProfilePath, txtWorkingPath, txtImportPath, txtManagementPath, txtReportsPath, txtSentPath })
			{
				path.DoubleClick += new EventHandler(path_DoubleClick);
			}
			txtInstallName.DoubleClick += new EventHandler(txtInstallName_DoubleClick);

			// Runs before any RegistrySettings property below is read.
			QSRScript.RegistrySettings.LoadQSRRegKeys();
			// The paths are filled from _script, not from the registry settings.
			txtProfilePath.Text = _script.ProfilePath;
			txtWorkingPath.Text = _script.WorkingPath;
			txtImportPath.Text = _script.ImportPath;
			txtManagementPath.Text = _script.ManagementPath;
			txtReportsPath.Text = _script.ReportsPath;
			txtSentPath.Text = _script.SentPath;
			txtInstallName.Text = RegistrySettings.MSIName;
			chkInstall.Checked = RegistrySettings.DoInstall;
			chkSilentInstall.Checked = RegistrySettings.SilentInstall;
			chkDPM.Checked = RegistrySettings.DPM;
			chkVoiceRecognition.Checked = RegistrySettings.VoiceRecognition;
			txtLicenceNumber.Text = RegistrySettings.LicenceNumber;
		}

		void AddRow(string text, TextBox box)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(10, 13 + _row * 30, 110, 18);
			box.SetBounds(125, 10 + _row * 30, 325, 20);
			// The control name is the caption without spaces, for example "Profile Path" gives
			// "txtProfilePath".
			box.Name = "txt" + text.Replace(" ", "");
			Controls.Add(label);
			Controls.Add(box);
			_row++;
		}

		void AddCheck(string text, CheckBox box, int left)
		{
			box.Text = text;
			box.SetBounds(left, 10 + _row * 30, 200, 20);
			Controls.Add(box);
		}

		private void btnGenerate_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = "Enter Install Script Filename";
			dialog.Filter = InstallScript.ScriptFilter;
			dialog.DefaultExt = InstallScript.DefaultScriptExt;

			// Cancelling the save dialog writes no script and stores no settings.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// Every text field is trimmed before it goes to the script.
				_script.LicenceNumber = txtLicenceNumber.Text.Trim();
				_script.InstallName = txtInstallName.Text.Trim();
				_script.DoInstall = chkInstall.Checked;
				_script.SilentInstall = chkSilentInstall.Checked;
				_script.ProfilePath = txtProfilePath.Text.Trim();
				_script.WorkingPath = txtWorkingPath.Text.Trim();
				_script.ImportPath = txtImportPath.Text.Trim();
				_script.ManagementPath = txtManagementPath.Text.Trim();
				_script.ReportsPath = txtReportsPath.Text.Trim();
				_script.SentPath = txtSentPath.Text.Trim();
				_script.InstallDPM = chkDPM.Checked;
				_script.InstallVoiceRecognition = chkVoiceRecognition.Checked;

				// The script is generated before any setting is stored, so an exception here
				// leaves the registry unchanged.
				_script.GenerateScript(dialog.FileName);

				// Only the install name, licence number and options are stored; the paths are not
				// written back here.
				QSRScript.RegistrySettings.MSIName = txtInstallName.Text.Trim();
				QSRScript.RegistrySettings.DoInstall = chkInstall.Checked;
				QSRScript.RegistrySettings.SilentInstall = chkSilentInstall.Checked;
				QSRScript.RegistrySettings.DPM = chkDPM.Checked;
				QSRScript.RegistrySettings.VoiceRecognition = chkVoiceRecognition.Checked;
				QSRScript.RegistrySettings.LicenceNumber = txtLicenceNumber.Text.Trim();
				QSRScript.RegistrySettings.SaveQSRRegKeys();

				MessageBox.Show("The install script has been generated");
				// Opens Explorer with the new script selected.
				Shell.selectFileInExplore(dialog.FileName);
			}
		}

		private void path_DoubleClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// One handler serves all six path boxes, so the box that was double-clicked is taken
			// from sender.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				((TextBox)sender).Text = dialog.SelectedPath;
			}
		}

		private void txtInstallName_DoubleClick(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "Select QSR Install";
			dialog.Filter = InstallScript.InstallFilter;
			dialog.DefaultExt = InstallScript.DefaultInstallExt;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// Only the file name is kept; the folder it was picked from is dropped.
				txtInstallName.Text = Path.GetFileName(dialog.FileName);
			}
		}
	}
}
