/*
 * Produces the registry part of an install script: licence, paths and feature flags are staged in
 * fields, and WriteScript writes them out as one set-or-delete line per value. The path getters do
 * not return what the setters stored. They read the values already present under REG_BRANCH in the
 * local machine registry, so a caller can show the current settings and then stage new ones.
 * GetInstallParameters turns the two feature flags into a feature list and adds their names to the
 * log.
 */
using System.IO;

namespace SyneRio
{
    class QSRInstallScript : InstallScript
    {
        /// <summary>
        /// REG_BRANCH is opened for reading relative to the local machine hive, while REG_PATH and
        /// QSR_APP_REG_PATH are full paths with a trailing backslash, so a value name can be
        /// appended directly.
        /// </summary>
        private const string REG_BRANCH =  @"SOFTWARE\Obnozo\QSRecorder";
        private const string REG_PATH =  @"HKEY_LOCAL_MACHINE\SOFTWARE\Obnozo\QSRecorder\";
        private const string QSR_APP_REG_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Obnozo\QSR\";


        private const string PROFILE_PATH_REG_KEY = "QSPROFILE";
        private const string WORKING_PATH_REG_KEY = "WorkingDirectory";
        private const string IMPORT_PATH_REG_KEY = "ImportAudioPath";
        private const string MANAGEMENT_PATH_REG_KEY = "QSRManagementPath";
        private const string REPORTS_PATH_REG_KEY = "ReportsPath";
        private const string SENT_FILE_PATH_REG_KEY = "QSRSentFilesPath";
        private const string LICENCE_REG_KEY = "LicenceID";

        /// <summary>
        /// Feature flags and all text fields start false or empty, so anything never set is written
        /// as a delete line or left out of the feature list.
        /// </summary>
        private bool _installDPM = false;
        private bool _installVoiceRecognition = false;

        private string _profile_path = "";
        private string _workingPath = "";
        private string _importPath = "";
        private string _managementPath = "";
        private string _reportsPath = "";
        private string _sentPath = "";

        private string _licenceNumber = "";
	

        public string LicenceNumber
        {
            set { _licenceNumber = value; }
        }

        public bool InstallDPM
        {
            set { _installDPM = value; }
        }

        public bool InstallVoiceRecognition
        {
            set { _installVoiceRecognition = value; }
        }

        /// <summary>
        /// The getter reads the installed registry value and defaults to empty, while the setter
        /// only stages a value for the script; reading right after setting returns the old registry
        /// value, not the new one.
        /// </summary>
        public string ProfilePath
        {
            get 
            { 
                return (string)GetRegKey(PROFILE_PATH_REG_KEY, "");
            }

            set { _profile_path = value; }
        }

        public string WorkingPath
        {
            get
            {
                return (string)GetRegKey(WORKING_PATH_REG_KEY, "");
            }
            set
            {
                _workingPath = value;
            }
        }

        public string ImportPath
        {
            get
            {
                return (string)GetRegKey(IMPORT_PATH_REG_KEY, "");
            }
            set
            {
                _importPath = value;
            }
        }


        public string ManagementPath
        {
            get
            {
                return (string)GetRegKey(MANAGEMENT_PATH_REG_KEY, "");
            }
            set
            {
                _managementPath = value;
            }
        }

        public string ReportsPath
        {
            get
            {
                return (string)GetRegKey(REPORTS_PATH_REG_KEY, "");
            }
            set
            {
                _reportsPath = value;
            }
        }

        public string SentPath
        {
            get
            {
                return (string)GetRegKey(SENT_FILE_PATH_REG_KEY, "");
            }
            set 
            { _sentPath = value; }
        }

        private void WriteLicence(StreamWriter writer)
        {
            // The licence goes under the application branch, unlike the other values, which all go
            // under REG_PATH.
            string key = QSR_APP_REG_PATH + LICENCE_REG_KEY;
            string val = _licenceNumber;
            // A null or empty licence produces a delete line for the value instead of an empty
            // string.
            if (string.IsNullOrEmpty(val) == false)
            {
                writer.WriteLine(CreateStringRegText(key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(key));
            }
        }

        private void WriteProfile(StreamWriter writer)
        {
            // Each path writer follows the same rule: a non-empty value becomes a string set line,
            // and an empty or never-set value becomes a delete line, so the script always mentions
            // every value. With a profile path of D:\Profiles, the key is REG_PATH plus QSPROFILE
            // and the value is that path.
            string key = REG_PATH + PROFILE_PATH_REG_KEY;
			string val = _profile_path;
			if (string.IsNullOrEmpty(val) == false)
			{
	            writer.WriteLine(CreateStringRegText(key, val));
			}
			else
			{
	            writer.WriteLine(CreateDeleteRegKeyText(key));
			}
        }

        private void WriteWorkingDir(StreamWriter writer)
        {
            string key = REG_PATH + WORKING_PATH_REG_KEY;
            string val = _workingPath;
            if (string.IsNullOrEmpty(val) == false)
            {
                writer.WriteLine(CreateStringRegText(key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(key));
            }
        }

        private void WriteImportDir(StreamWriter writer)
        {
            string key = REG_PATH + IMPORT_PATH_REG_KEY;
            string val = _importPath;
            if (string.IsNullOrEmpty(val) == false)
            {
                writer.WriteLine(CreateStringRegText(key, val));
            }
            else
            {
                writer.WriteLine(CreateDeleteRegKeyText(key));
            }
        }
        
        private void WriteManagementDir(StreamWriter writer)
        {
            string key = REG_PATH + MANAGEMENT_PATH_REG_KEY;
			string val = _managementPath;
			if (string.IsNullOrEmpty(val) == false)
			{
				writer.WriteLine(CreateStringRegText(key, val));
			}
			else
			{
				writer.WriteLine(CreateDeleteRegKeyText(key));
			}
        }

		
        private void WriteReportsDir(StreamWriter writer)
        {   
            string key = REG_PATH + REPORTS_PATH_REG_KEY;
			string val = _reportsPath;
			if (string.IsNullOrEmpty(val) == false)
			{
				writer.WriteLine(CreateStringRegText(key, val));
			}
			else
			{
				writer.WriteLine(CreateDeleteRegKeyText(key));
			}
        }

		
        private void WriteSentDir(StreamWriter writer)
        {
            string key = REG_PATH + SENT_FILE_PATH_REG_KEY;
			string val = _sentPath;
			if (string.IsNullOrEmpty(val) == false)
			{
				writer.WriteLine(CreateStringRegText(key, val));
			}
			else
			{
				writer.WriteLine(CreateDeleteRegKeyText(key));
			}
        }
		
        
        protected override bool WriteScript(StreamWriter writer)
        {
            // Each writer makes one WriteLine call, so seven entries are written in this fixed
            // order; the method returns true unconditionally, and a stream error surfaces as an
            // exception.
            WriteLicence(writer);
            WriteProfile(writer);
            WriteWorkingDir(writer);
            WriteImportDir(writer);
            WriteManagementDir(writer);
            WriteReportsDir(writer);
            WriteSentDir(writer);
            return true;
        }       

        /// <summary>
        /// Opens the QSRecorder branch for reading only; a missing branch or a missing or
        /// unreadable value returns the default.
        /// </summary>
        private static object GetRegKey(string reg_key_name, object default_value)
        {
            object reg_key_value = default_value;
            Microsoft.Win32.RegistryKey reg_key =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_BRANCH);
            try
            {
                reg_key_value = reg_key.GetValue(reg_key_name);
                if (reg_key_value == null)
                {
                    reg_key_value = default_value;
                }
            }
            catch
            {
                reg_key_value = default_value;
            }
            // The key is closed only when it was opened; with a missing branch, reg_key is null
            // and the GetValue call above has already fallen into the catch.
            if (reg_key != null)
                reg_key.Close();
            return reg_key_value;
        }


        protected override string GetInstallParameters()
        {
            // Each chosen feature adds a comma and then its name, so both flags give
            // ,NewFeature1,NewFeature3 and neither flag gives an empty string; the leading comma
            // stays in the value passed to CreateStringValue.
            string feature_params = "";
            if (_installVoiceRecognition == true)
            {
                feature_params += ",NewFeature1";
                // The inherited _log gets a space and a readable name per feature, so calling this
                // method twice appends the names twice.
                _log += " Voice Recognition";
            }
            if (_installDPM == true)
            {
                feature_params += ",NewFeature3";
                _log += " Qs Downloader";
            }
            return CreateStringValue(feature_params);
        }
    }
}
