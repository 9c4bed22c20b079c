/*
 * Starts and stops the application's helper executables and opens files through the shell. Helper
 * programs are looked up in an ExternalPrograms folder under the application's startup path, and
 * the log file is looked up in the startup path itself. Every launch goes through StartProcess,
 * which sets arguments only when they are non-empty and lets start errors reach the caller. The
 * registration launch first kills any running registration process, then passes the product name
 * and version from QSLicenceGenerator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SyneRio.Library.License;
using SyneRio.Library;

namespace SyneRio.Library.General
{
    public class Shell
    {
        public const int SW_SHOWNORMAL = 1;

        public const string QSR_MANAGER_NAME = @"SyneRio.exe";
        public const string BUG_SUBMIT_APP_NAME = @"BugSubmission.exe";
        public const string QSR_PROFILE_APP_NAME = @"QSRProfile.exe";
        public const string QSP_PROFILE_APP_NAME = @"QSPProfile.exe";
        public const string IMF_UPDATE_EXE = @"ImfUpdate.exe";
        public const string DPM_PROFILE_APP_NAME	= @"QSDownloaderProfileEditor.exe";
        public const string CLASS_LIB_REGO_APP_NAME = @"QSRegistration.exe";

        public static string GetPathForApplicationShell()
        {
            return Path.Combine(Application.StartupPath, "ExternalPrograms");
        }

        /// <summary>
        /// Each read returns a new array of the seven helper file names, so a caller may change it
        /// without affecting later reads.
        /// </summary>
        public static string[] AppNames
        {
            get
            {
                return new string[]
                      {   Shell.QSR_MANAGER_NAME
                      ,   Shell.BUG_SUBMIT_APP_NAME
                      ,   Shell.QSR_PROFILE_APP_NAME
                      ,   Shell.QSP_PROFILE_APP_NAME 
                      ,   Shell.IMF_UPDATE_EXE
                      ,   Shell.DPM_PROFILE_APP_NAME
                      ,   Shell.CLASS_LIB_REGO_APP_NAME
                      };
            }
        }
    

        public static void TerminateRegoApp()
        {
            // FindAndKillProcess matches by prefix, so every process whose name starts with this
            // text is killed. Process names do not include ".exe".
            FindAndKillProcess("QSRegistration");
        }

        public static bool selectFileInExplore(string filePath)
        {
            bool selectFileInExplore = false;

            try
            {
                // Nothing starts when the file does not exist, and the catch swallows any error
                // from launching Explorer.
                if (System.IO.File.Exists(filePath))
                {
                    // The path is quoted inside the /select argument, so spaces do not split it.
                    string argument = "/select, \"" + filePath + "\"";

                    System.Diagnostics.Process.Start("explorer.exe", argument);

                }
            }
            catch { }

            return selectFileInExplore;
        }

        public static bool FindAndKillProcess(string name)
        {
            bool found = false;

            // Every running process is checked with a case-sensitive StartsWith. An exception from
            // Kill is not caught here, so it ends the loop and reaches the caller.
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.StartsWith(name))
                {
                    clsProcess.Kill();
                    found = true;
                }
            }

            return found;
        }


        public static void StartRegistrationProgram()
        {
            // Any running registration instance is killed first, so only the newly started one
            // runs.
            TerminateRegoApp();
            string productName = QSLicenceGenerator.ProductName;
            string productVersion = QSLicenceGenerator.ProductVersion;

            // Produces "name" "version" "": the third argument is empty.
            string parm = String.Format("\"{0}\" \"{1}\" \"\"", productName, productVersion);

            Shell.StartProcess(Path.Combine(GetPathForApplicationShell(), QSLicenceGenerator.RegistrationAppName), parm);
        }

        public static void StartQSRProfileProgram()
        {
            // All three profile editors receive this same fixed argument string.
            Shell.StartProcess(Path.Combine(GetPathForApplicationShell(), Shell.QSR_PROFILE_APP_NAME), "<PROFILE_EDITOR_KEY>");
        }

        public static void StartQSPProfileProgram()
        {
            Shell.StartProcess(Path.Combine(GetPathForApplicationShell(), Shell.QSP_PROFILE_APP_NAME), "<PROFILE_EDITOR_KEY>");
        }

        public static void StartQSDownloaderProfileEditorProgram()
        {
            Shell.StartProcess(Path.Combine(GetPathForApplicationShell(), DPM_PROFILE_APP_NAME), "<PROFILE_EDITOR_KEY>");
        }


        public static void StartLogFileViewer()
        {
            // This starts the log file path itself rather than an executable, and it uses the
            // startup folder, not ExternalPrograms.
            Shell.StartProcess(Path.Combine(Application.StartupPath, ConsoleSetting.ConsoleSettings.LogFileName));
        }


        public static void StartBugReporterProgram()
        {
            Shell.StartProcess(Path.Combine(GetPathForApplicationShell(), Shell.BUG_SUBMIT_APP_NAME));
        }


        public static void StartIMFUpdate(string fileName)
        {
            // The file name is quoted so that a path with spaces reaches the updater as one
            // argument.
            Shell.StartProcess(Path.Combine(GetPathForApplicationShell(), Shell.IMF_UPDATE_EXE), "\"" + fileName + "\"");
        }


        public static void StartProcess(string applicationName)
        {
            // An empty parameter means StartProcess leaves Arguments unset.
            StartProcess(applicationName, String.Empty);
        }

        public static void StartProcess(string applicationName, string parameter)
        {
            ProcessStartInfo info = new ProcessStartInfo(applicationName);
            // A null or empty parameter leaves Arguments unset. Nothing here checks that the file
            // exists, so a failure in Process.Start reaches the caller.
            if (!String.IsNullOrEmpty(parameter))
            {
                info.Arguments = parameter;
            }
            Process.Start(info);
        }
    }
}
