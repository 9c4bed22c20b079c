/*
 * Writes a VBScript file that creates a WScript.Shell object, adds lines from a subclass, and can
 * then run msiexec on an MSI in the script's own folder and optionally a patch executable.
 * GenerateScript fixes the order: WriteHeader declares the shell variable and the MSI name
 * constant, the abstract WriteScript adds product-specific lines, and WriteInstall appends the
 * install step when DoInstall was set. Subclass lines usually come from the static
 * RegWrite/RegDelete helpers, which target that shell variable. GetInstallParameters lets a
 * subclass extend the ADDLOCAL feature list. Set the properties before calling GenerateScript; the
 * static filter and extension strings suit file dialogs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SyneRio.Library.Installing
{
	/// <summary>
	/// Summary description for InstallScript.
	/// </summary>
	internal abstract class InstallScript
	{
		private string _headerText;
		private string _installName = "";
		private string _patchName = "";
		protected string _log = "";
		protected bool _doInstall;
		private bool _silent_install;

		public const string MSI_VAR_NAME = "MSI_NAME";
		protected const string SHELL_VAR_NAME = "oWshShell";
		protected const string COMMENT_LINE_CHAR = "'";

		/// <summary>
		/// Wraps val in double quotes to form a VBScript string literal, e.g. abc becomes "abc".
		/// </summary>
		public static string CreateStringValue (string val)
		{
			return "\"" + val + "\"";
		}

		/// <summary>
		/// Builds a RegWrite call on the shell variable declared in WriteHeader; key K and value V
		/// give oWshShell.RegWrite "K", "V", "REG_SZ". reg_key must be a full path that includes
		/// the hive, as the subclasses' REG_PATH constants do.
		/// </summary>
		protected static string CreateStringRegText (string reg_key, string string_val)
		{
			return SHELL_VAR_NAME + ".RegWrite " + 
				   CreateStringValue(reg_key) + ", " +
				   CreateStringValue(string_val) + ", " +
				   CreateStringValue("REG_SZ");
		}

		/// <summary>
		/// Builds a RegDelete call on the same shell variable; a name without a trailing backslash
		/// makes RegDelete remove that value.
		/// </summary>
		protected static string CreateDeleteRegKeyText (string reg_key)
		{
			return SHELL_VAR_NAME + ".RegDelete " + 
				CreateStringValue(reg_key);
		}

		
		public string HeaderText {set {_headerText = value;}}
		public bool DoInstall {set {_doInstall = value;}}
		public bool SilentInstall {set {_silent_install = value;}}
		public string InstallName 
		{
			set {_installName = value;}
			get {return _installName;}
		}
		public string PatchName 
		{
			set {_patchName = value;}
			get {return _patchName;}
		}

		public static string DefaultScriptExt {get {return ".vbs";}}
		public static string ScriptFilter {get {return "Visual Basic Script (*.vbs)|*.vbs";}}

		public static string DefaultInstallExt {get {return ".msi";}}
		public static string InstallFilter {get {return "MSI Install (*.msi)|*.msi";}}

		public static string PatchFilter {get {return "Install Patch (*.exe)|*.exe";}}
		public static string DefaultPatchExt {get {return ".exe";}}

		/// <summary>
		/// Rebuilt from scratch on each WriteInstall call, so earlier calls leave no flags behind.
		/// </summary>
		private string _installFlags = "";
		/// <summary>
		/// Emits nothing unless DoInstall is true. Flag example: silent with a patch gives "
		/// /passive  /norestart", and neither gives " /promptrestart", so a restart prompt is
		/// requested only when no patch follows.
		/// </summary>
		private void WriteInstall (StreamWriter writer)
		{
			if (_doInstall)
			{
				_installFlags = _silent_install ? " /passive " : "";

				if (string.IsNullOrEmpty (_patchName))
					_installFlags += " /promptrestart";
				else
					_installFlags += " /norestart";

				writer.WriteLine("dim objFSO");
				writer.WriteLine("dim strFolder");
				writer.WriteLine("dim objFile");
				writer.WriteLine("Set objFSO = CreateObject(\"Scripting.FileSystemObject\")");
				writer.WriteLine("Set objFile = objFSO.GetFile(Wscript.ScriptFullName)");
				writer.WriteLine("strFolder = objFSO.GetParentFolderName(objFile)");

				// The generated script shows a message and skips msiexec when its own folder
				// contains a space, because the command built below puts the folder in unquoted.
				writer.WriteLine("if instr (strFolder, \" \") > 0 then");
                writer.WriteLine("  msgbox \"Unable to perform install from directory with a space in it\"");
				writer.WriteLine("else");

				writer.WriteLine("dim command");
				// Produces a VBScript concatenation of "msiexec /i ", the folder, "\", MSI_NAME,
				// the flags, the ADDLOCAL list and the subclass parameters. Those parameters are a
				// quoted literal led by a comma, so ",NewFeature1" turns the list into
				// AlwaysInstall,Application_Files,NewFeature1; an empty literal adds nothing.
				string command_text = "command = " + 
					InstallScript.CreateStringValue ("msiexec /i ") + " & strFolder & \"\\\" & " +
					MSI_VAR_NAME + " & " +
					InstallScript.CreateStringValue (_installFlags) + " & " +
					InstallScript.CreateStringValue ("  ADDLOCAL=AlwaysInstall,Application_Files") + " & " + 
					this.GetInstallParameters();

				writer.WriteLine(command_text);

                writer.WriteLine("dim result");
				// The third argument, true, makes the script wait for msiexec, so result holds its
				// exit code; any non-zero code shows the command in a message box.
				writer.WriteLine("result = " + SHELL_VAR_NAME + ".run (command, 7, true)");
				
				writer.WriteLine("if (result <> 0) then");
				writer.WriteLine("command = \"Unable to Install \" & command");
				writer.WriteLine("msgbox command");
				writer.WriteLine("end if");

				writer.WriteLine("end if");

				// This line is written after the closing end if, so the generated script runs the
				// patch even when the space check skipped msiexec, and it does not check the
				// patch's result.
				if (! string.IsNullOrEmpty (_patchName))
					writer.WriteLine("result = " + SHELL_VAR_NAME + ".run (" + InstallScript.CreateStringValue (_patchName) + ", 7, true)");


			}
		}

		/// <summary>
		/// Must run first, because it declares oWshShell and MSI_NAME, which every later line uses.
		/// The closing on error resume next lets the script continue past a failing RegWrite or
		/// RegDelete, such as deleting a value that does not exist.
		/// </summary>
		private void WriteHeader (StreamWriter writer)
		{
			writer.WriteLine("option explicit");
			writer.WriteLine("' Automated Script generated by QS Enterprise Manager " + Assembly.GetExecutingAssembly().GetName().Version.ToString());
			if (! string.IsNullOrEmpty (_headerText))
				writer.WriteLine(COMMENT_LINE_CHAR + " " + _headerText);
			writer.WriteLine("const " + MSI_VAR_NAME + "=" + CreateStringValue(_installName));
			writer.WriteLine(COMMENT_LINE_CHAR + " Create a shell Object");
			writer.WriteLine("dim " + SHELL_VAR_NAME);
			writer.WriteLine("Set " + SHELL_VAR_NAME + "=WScript.CreateObject(\"WScript.Shell\")");
		
			writer.WriteLine("on error resume next");
		}

		/// <summary>
		/// Returns the subclass result. Any exception is shown in a message box and gives false.
		/// The writer is closed either way, so a partial file may be left.
		/// </summary>
		public bool GenerateScript (string filename)
		{
			bool rc = false;

			try
			{
				using (StreamWriter writer = System.IO.File.CreateText (filename))
				{
					WriteHeader (writer);
					// rc comes only from the subclass; WriteInstall runs after it whatever it
					// returns.
					rc = WriteScript (writer);
					WriteInstall (writer);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show ("InstallScript: GenerateScript Error " + e.Message);
			}


			return rc;

		}

		/// <summary>
		/// Must return a quoted VBScript literal, because WriteInstall concatenates it into the
		/// msiexec command.
		/// </summary>
		protected abstract string GetInstallParameters();

		protected abstract bool WriteScript (StreamWriter writer);
	}
}
