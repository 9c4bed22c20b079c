/*
 * Generates a VBScript (.vbs) file that, when run, writes or deletes registry string values and
 * can then start msiexec on an MSI in the script's own folder, followed by an optional patch
 * program. The abstract base fixes the order of the script's sections. First it writes a header
 * that declares MSI_NAME and the shell object. Next it calls the subclass's WriteScript for the
 * registry lines. Last it writes the install block, which embeds the subclass's
 * GetInstallParameters expression. Callers set the properties first and then call GenerateScript,
 * which reads them only at that time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SyneRio
{
    abstract class InstallScript
    {
        /// <summary>
        /// The generated RegWrite, RegDelete and run lines write oWshShell literally instead of
        /// reading this field, so they match the header's Dim and Set only while this value is
        /// unchanged.
        /// </summary>
        protected static string SHELL_VAR_NAME = "oWshShell";
        protected static String COMMENT_LINE_CHAR = "'";

        /// <summary>
        /// Puts the text between double quotes as it stands, with no escaping: abc becomes "abc",
        /// and C:\Data becomes "C:\Data".
        /// </summary>
        public static string CreateStringValue(string val)
        {
            return "\"" + val + "\"";
        }

        private string _headerText = "";
        /// <summary>
        /// When false, WriteInstall writes nothing, and the script holds only the header and the
        /// registry lines.
        /// </summary>
        protected bool _doInstall;
        private bool _silent_install = false;

        /// <summary>
        /// The subclass's GetInstallParameters appends one feature name here for each chosen
        /// feature, every time it runs.
        /// </summary>
        protected String _log = "";

        private string _installFlags = "";
        
        /// <summary>
        /// The returned text is pasted after "&amp; " in the command assignment, so it must be a
        /// valid VBScript string expression, such as a quoted literal.
        /// </summary>
        protected abstract string GetInstallParameters();
        /// <summary>
        /// Runs after the header, so the script body can use oWshShell and MSI_NAME; the returned
        /// value becomes GenerateScript's result.
        /// </summary>
        protected abstract bool WriteScript(StreamWriter writer);

        /// <summary>
        /// When this is set to non-empty text, WriteHeader adds it as an extra comment line.
        /// </summary>
        public string HeaderText
        {
            set { _headerText = value; }
        }

        public bool DoInstall
        {
            set { _doInstall = value; }
        }

        public bool SilentInstall
        {
            set { _silent_install = value; }
        }

        private string _installName = "";
        public string InstallName
        {
            get { return _installName; }
            set { _installName = value; }
        }

        private string _patchName = "";
        public string PatchName
        {
            get { return _patchName; }
            set { _patchName = value; }
        }

        /// <summary>
        /// The filter properties use the file-dialog form "description|pattern".
        /// </summary>
        public static string DefaultScriptExt
        {
            get {return ".vbs";}
        }
        public static string ScriptFilter
        {
            get { return "Visual Basic Script (*.vbs)|*.vbs"; }
        }

        /// <summary>
        /// With key HKLM\A\B and value C:\X, this gives: oWshShell.RegWrite "HKLM\A\B", "C:\X",
        /// "REG_SZ".
        /// </summary>
        protected static string CreateStringRegText(string reg_key, string string_val)
        {
            return "oWshShell.RegWrite " +
            CreateStringValue(reg_key) + ", " +
            CreateStringValue(string_val) + ", " +
            CreateStringValue("REG_SZ");
        }

        /// <summary>
        /// If the value is absent, the header's on error resume next lets the generated script
        /// carry on past this line.
        /// </summary>
        protected static string CreateDeleteRegKeyText(string reg_key)
        {
            return "oWshShell.RegDelete " + CreateStringValue(reg_key);
        }

        /// <summary>
        /// The header and the install command write MSI_NAME literally and do not read this
        /// constant.
        /// </summary>
        public const string MSI_VAR_NAME = "MSI_NAME";

        public static string DefaultInstallExt
        {
            get { return ".msi"; }
        }
        public static string InstallFilter
        {
            get { return "MSI Install (*.msi)|*.msi"; }
        }

        public static string PatchFilter
        {
            get { return "Install Patch (*.exe)|*.exe"; }
        }

        public static string DefaultPatchExt
        {
            get { return ".exe"; }
        }

        /// <summary>
        /// The emitted script finds the folder it runs from and shows a message instead of
        /// installing if that path has a space. Otherwise it runs msiexec, waits for it, and shows
        /// the full command in a message box if the exit code is not zero.
        /// </summary>
        private void WriteInstall(StreamWriter writer)
        {
            if (_doInstall)
            {
                // Set afresh on each call, so flags never carry over from an earlier script.
                _installFlags = _silent_install ? " /passive " : "";
                // With no patch, msiexec may prompt for a restart; with a patch, the restart is
                // suppressed because the patch command follows. A silent install with a patch gets
                // " /passive  /norestart".
                if (String.IsNullOrEmpty(_patchName))
                {
                    _installFlags += " /promptrestart";
                }
                else
                {
                    _installFlags += " /norestart";
                }

                writer.WriteLine("dim objFSO");
                writer.WriteLine("dim strFolder");
                writer.WriteLine("dim objFile");
                writer.WriteLine("Set objFSO = CreateObject(\"Scripting.FileSystemObject\")");
                writer.WriteLine("Set objFile = objFSO.GetFile(Wscript.ScriptFullName)");
                writer.WriteLine("strFolder = objFSO.GetParentFolderName(objFile)");
                writer.WriteLine("if instr (strFolder, \" \") > 0 then");
                writer.WriteLine("  msgbox \"Unable to perform install from directory with a space in it\"");
                writer.WriteLine("else");
                writer.WriteLine("dim command");
                // Worked trace: MSI app.msi in C:\Setup, silent, no patch, voice recognition only.
                // The command becomes msiexec /i C:\Setup\app.msi /passive  /promptrestart
                // ADDLOCAL=AlwaysInstall,Application_Files,NewFeature1. The leading comma from
                // GetInstallParameters joins that feature onto the ADDLOCAL list.
                writer.WriteLine("command = " +
                    CreateStringValue("msiexec /i ") +
                    " & strFolder & \"\\\" & MSI_NAME & " +
                    CreateStringValue(_installFlags) + 
                    " & " +
                    CreateStringValue("  ADDLOCAL=AlwaysInstall,Application_Files") +
              // Comma delimited list of features
                    " & " + GetInstallParameters());
                writer.WriteLine("dim result");
                // Window style 7 runs the program minimized and leaves the current window active;
                // true makes run wait, so result holds msiexec's exit code.
                writer.WriteLine("result = oWshShell.run (command, 7, true)");
                writer.WriteLine("if (result <> 0) then");
                writer.WriteLine("command = \"Unable to Install \" & command");
                writer.WriteLine("msgbox command");
                writer.WriteLine("end if");
                writer.WriteLine("end if");
                // This line is written after the closing end if, so the patch runs even when the
                // install was skipped for the space check or failed, and its result is not
                // checked.
                if (!String.IsNullOrEmpty(_patchName))
                {
                    writer.WriteLine("result = oWshShell.run (" + CreateStringValue(_patchName) + ", 7, true)");
                }
            }
        }

        private void WriteHeader(StreamWriter writer)
        {
            writer.WriteLine("option explicit");
            // The version comes from the running assembly, so the script records which build
            // generated it.
            writer.WriteLine(COMMENT_LINE_CHAR + " Automated Script generated by QS Enterprise Manager " + Assembly.GetExecutingAssembly().GetName().Version.ToString());
            if (!String.IsNullOrEmpty(_headerText))
            {
                writer.WriteLine(COMMENT_LINE_CHAR + " " + _headerText);
            }
            writer.WriteLine("const MSI_NAME=" + CreateStringValue(_installName));
            writer.WriteLine(COMMENT_LINE_CHAR + " Create a shell Object");
            writer.WriteLine("dim " + SHELL_VAR_NAME);
            writer.WriteLine("Set "+SHELL_VAR_NAME + "=WScript.CreateObject(\"WScript.Shell\")");
            // From here on, runtime errors in the generated registry and run lines do not stop the
            // script.
            writer.WriteLine("on error resume next");
        }

        /// <summary>
        /// Returns WriteScript's value. Any exception shows a message box instead of being thrown.
        /// It returns false if the failure comes before WriteScript returns, but WriteScript's
        /// value if the failure comes later, in WriteInstall or Close.
        /// </summary>
        public bool GenerateScript(String filename)
        {
            bool bret = false;
            try
            {
                // CreateText replaces any existing file at this path.
                StreamWriter writer = File.CreateText(filename);
                WriteHeader(writer);

                bret = WriteScript(writer);

                WriteInstall(writer);

                writer.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("InstallScript: GenerateScript Error " + e.Message);
            }

            return bret;
        }
    }

    class QSPInstallScript : InstallScript
    {
        /// <summary>
        /// Each flag that is set adds one feature to the ADDLOCAL list through
        /// GetInstallParameters.
        /// </summary>
        private bool _installIafManagement;
        private bool _installViewer;
        private bool _installVoiceRecognition;


        public string LicenceNumber
        {
            set { _licenceNumber = value; }
        }

        public bool InstallIafManagement
        {
            set { _installIafManagement = value; }
        }

        public bool InstallViewer
        {
            set { _installViewer = value; }
        }

        public bool InstallVoiceRecognition
        {
            set { _installVoiceRecognition = value; }
        }

        /// <summary>
        /// REG_BRANCH is the HKLM-relative form of REG_PATH. GetRegKey uses it to read the local
        /// machine, while REG_PATH goes into the generated script.
        /// </summary>
        private const string REG_BRANCH = "SOFTWARE\\Obnozo\\QSPlayer";
        private const string REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obnozo\\QSPlayer\\";
        /// <summary>
        /// The licence value is written under this branch, not under REG_PATH.
        /// </summary>
        private const string QSP_APP_REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obnozo\\QSP\\";

        private const string PROFILE_PATH_REG_KEY = "QSPROFILE";
        private const string DEFAULT_PATH_REG_KEY = "DefaultDirectory";
        private const string DOWNLOAD_PATH_REG_KEY = "DownloadAudioPath";
        private const string COMPLETED_PATH_REG_KEY = "CompleteAudioPath";
        private const string REPORTS_PATH_REG_KEY = "ReportsPath";
        private const string LICENCE_REG_KEY = "LicenceID";


        private string _profile_path = "";
        /// <summary>
        /// The setter stores the value for the script, but the getter reads the current machine's
        /// registry through GetRegKey. After ProfilePath = "X", reading ProfilePath gives the
        /// installed value, or "" if there is none.
        /// </summary>
        public string ProfilePath
        {
            get { return (string) GetRegKey(PROFILE_PATH_REG_KEY, ""); }
            set { _profile_path = value; }
        }

        private string _defaultPath = "";
        public string DefaultPath
        {
            get { return (string) GetRegKey(DEFAULT_PATH_REG_KEY, ""); }
            set { _defaultPath = value; }
        }

        private string _downloadPath = "";
        public string DownloadPath
        {
            get { return (string) GetRegKey(DOWNLOAD_PATH_REG_KEY, ""); }
            set { _downloadPath = value; }
        }

        private string _completedPath = "";
        public string CompletedPath
        {
            get { return (string) GetRegKey(COMPLETED_PATH_REG_KEY, ""); }
            set { _completedPath = value; }
        }


        private string _reportsPath = "";
        public string ReportsPath
        {
            get { return (string) GetRegKey(REPORTS_PATH_REG_KEY, ""); }
            set { _reportsPath = value; }
        }

        private string _licenceNumber = "";

        /// <summary>
        /// A non-empty licence is written as REG_SZ; an empty one emits RegDelete, so running the
        /// script removes any existing licence. The five path writers below follow the same rule
        /// for their own values.
        /// </summary>
        private void WriteLicence(StreamWriter writer)
        {
            string reg_key = QSP_APP_REG_PATH + LICENCE_REG_KEY;
            string val = _licenceNumber;
            if (!String.IsNullOrEmpty(val))
            {
                writer.WriteLine(CreateStringRegText(reg_key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(reg_key));
            }
        }

        private void WriteProfile(StreamWriter writer)
        {
            string reg_key = REG_PATH + PROFILE_PATH_REG_KEY;
            string val = _profile_path;
            if (!String.IsNullOrEmpty(val))
            {
                writer.WriteLine(CreateStringRegText(reg_key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(reg_key));
            }
        }

        private void WriteDefaultDir(StreamWriter writer)
        {
            string reg_key = REG_PATH + DEFAULT_PATH_REG_KEY;
            string val = _defaultPath;
            if (!String.IsNullOrEmpty(val))
            {
                writer.WriteLine(CreateStringRegText(reg_key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(reg_key));
            }
        }

        private void WriteDownloadDir(StreamWriter writer)
        {
            string reg_key = REG_PATH + DOWNLOAD_PATH_REG_KEY;
            string val = _downloadPath;
            if (!String.IsNullOrEmpty(val))
            {
                writer.WriteLine(CreateStringRegText(reg_key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(reg_key));
            }
        }

        private void WriteCompletedDir(StreamWriter writer)
        {
            string reg_key = REG_PATH + COMPLETED_PATH_REG_KEY;
            string val = _completedPath;
            if (!String.IsNullOrEmpty(val))
            {
                writer.WriteLine(CreateStringRegText(reg_key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(reg_key));
            }
        }

        private void WriteReportsDir(StreamWriter writer)
        {
            string reg_key = REG_PATH + REPORTS_PATH_REG_KEY;
            string val = _reportsPath;
            if (!String.IsNullOrEmpty(val))
            {
                writer.WriteLine(CreateStringRegText(reg_key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(reg_key));
            }
        }

        /// <summary>
        /// Writes exactly one registry line for each of the six settings, in a fixed order, and
        /// always reports success.
        /// </summary>
        protected override bool WriteScript(StreamWriter writer)
        {
            WriteLicence(writer);
            WriteProfile(writer);
            WriteDefaultDir(writer);
            WriteDownloadDir(writer);
            WriteCompletedDir(writer);
            WriteReportsDir(writer);
            return true;
        }

        /// <summary>
        /// When the branch is missing, OpenSubKey returns null, and the GetValue call throws inside
        /// the try, so the default is returned. A missing value name also gives the default.
        /// </summary>
        private static Object GetRegKey(String reg_key_name, Object default_value)
        {
            Object val = default_value;

            // Opened for reading only, so no write access to HKLM is needed; a missing branch gives
            // the default.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_BRANCH);
            try
            {
                val = key.GetValue(reg_key_name);
                if (val == null)
                {
                    val = default_value;
                }
            }
            catch
            {
                val = default_value;
            }
            if (key != null)
                key.Close();

            return val;
        }

        /// <summary>
        /// With voice recognition and viewer chosen, this returns the VBScript literal
        /// ",NewFeature1,NewFeature3" and adds " Voice Recognition Viewer" to _log. With no feature
        /// chosen it returns an empty literal, and the ADDLOCAL list stays unchanged.
        /// </summary>
        protected override string GetInstallParameters()
        {
            string extra_params = "";
            if (_installVoiceRecognition)
            {
                extra_params += ",NewFeature1";
                  _log += " Voice Recognition";
            }
            if (_installViewer)
            {
                extra_params += ",NewFeature3";
                _log += " Viewer";
            }
            if (_installIafManagement)
            {
                extra_params += ",NewFeature4";
                _log += " IAF Management";
            }
          // Comma delimited list of features
            return CreateStringValue(extra_params);
        }
    }
}
