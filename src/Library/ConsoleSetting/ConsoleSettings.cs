using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using SyneRio.Library.Registry;

namespace SyneRio.Library.ConsoleSetting
{
    /// <summary>
    /// Static store for console settings, all held as values under one key in the local machine
    /// registry; writing there usually needs administrative rights.
    /// </summary>
    public class ConsoleSettings
    {
        // SyneRio Names
        private const String REG_BRANCH = @"Software\Obnozo\QSConsoleManager";

        public const String MANAGER_EXTENSION = ".pfm";
        /// <summary>
        /// Open/save dialog filter string in the usual "description|pattern" form, giving
        /// "(*.pfm)|*.pfm".
        /// </summary>
        public const String MANAGER_PROFILE_FILTER = "Lordafen Manager Profile (*" + MANAGER_EXTENSION + ")|*" + MANAGER_EXTENSION;

        public const String REG_LAN_PATH = "LanQueue";
        private const String REG_NUM_PATHS = "NumberPaths";
        public const String REG_QUEUE_NAME = "QueueName";
        public const String REG_COLUMN_NAME = "ColumnName";
        public const String REG_DATABASE_FIELDS = "DatabaseFields";
        private const String REG_WIDTH = "FormWidth";
        private const String REG_PANEL_WIDTH = "PanelWidth";
        private const String REG_HEIGHT = "FormHeight";
        private const String REG_REPORT_PATH = "ReportsPath";

        private const String REG_ADMIN_PASSWORD = "AdminPw";
        private const String PASSWORD_HASH_PREFIX = "PBKDF2:";
        private const String REG_UPDATE_TIME = "UpdateTime";
        private const String REG_DETAILED_LOG = "DetailedLog";

        // Reg save object
        private static RegToFile _regSave = new RegToFile("ConsoleSettings.reg", REG_BRANCH);

        /// <summary>
        /// Save keys
        /// </summary>
        /// <returns></returns>
        public static bool SaveRegKeys()
        {
            // Writes the settings branch to the fixed file name given to _regSave above.
            return _regSave.SaveRegKeys();
        }

        /// <summary>
        /// Submits the current reg data into the file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool SaveProfile(String filename)
        {
            // A profile is the same registry branch written to a file the caller chooses.
            RegToFile file = new RegToFile(filename, REG_BRANCH);

            return file.SaveRegKeys();
        }

        /// <summary>
        /// Loads the reg keys from a file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool LoadProfile(String filename)
        {
            RegToFile file = new RegToFile(filename,REG_BRANCH);
            
            // Loading a profile writes the file's values back into the registry branch, so every
            // later accessor read sees them.
            return file.LoadRegKeys();
        }

        /// <summary>
        /// Load keys
        /// </summary>
        /// <returns></returns>
        public static bool LoadRegKeys()
        {
            return _regSave.LoadRegKeys();
        }

        public static bool EnableDetailedLog
        {
            get { return GetBoolRegKey(REG_DETAILED_LOG, false); }
            set { SetBoolRegKey(REG_DETAILED_LOG, value); }
        }

        // Number of lan queues
        public static int NumQueues
        {
            // -1 stands for a count that was never saved, which is distinct from a stored zero.
            get{return (int) GetRegKey(REG_NUM_PATHS, -1);}
            set { SetRegKey(REG_NUM_PATHS, value); }
        }

        public static int UpdateTime
        {
            // The cast throws if the stored value is not a DWORD, for example after a profile
            // edited by hand.
            get { return (int)GetRegKey(REG_UPDATE_TIME, 0);}
            set { SetRegKey(REG_UPDATE_TIME, value); }
        }

        public static String LogFileName
        {
            get{return(LocalApplicationDataPath+Path.DirectorySeparatorChar+"QSManager.txt");}
        }
        public static String IAFRegistrationLogFile
        {
            get { return (LocalApplicationDataPath + Path.DirectorySeparatorChar + "QSManagerIAFRego.txt"); }
        }

        public static String LocalApplicationDataPath
        {
            get
            {
                // Per-user folder for log files, while ApplicationDataPath below is shared by all
                // users of the machine.
                return (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) 
                                            + Path.DirectorySeparatorChar
                                            + "Obnozo" + Path.DirectorySeparatorChar + "ObnozoManager");
            }
        }

        // Return the path to a localised application data folder
        public static String ApplicationDataPath
        {
            get { return (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "ObnozoManager"); }
        }
        
        public static String QSSharedFolder
        {
            get
            {
                // Null when the variable is not set.
                return (Environment.GetEnvironmentVariable("QSSharedPath"));
            }
        }

        #region Accessors

        public static String AdminPassword
        {
            // Only a salted hash of the password is kept, so neither the registry nor an exported
            // profile holds the password; an empty string is returned when none has been set.
            get { return (String) GetRegKey(REG_ADMIN_PASSWORD, ""); }
            set { SetRegKey(REG_ADMIN_PASSWORD, String.IsNullOrEmpty(value) ? "" : HashPassword(value, Guid.NewGuid().ToByteArray())); }
        }

        /// <summary>
        /// True when the entry is the admin password. A password stored as plain text, before it
        /// was hashed, is compared as it is.
        /// </summary>
        public static bool IsAdminPassword(String entry)
        {
            String stored = AdminPassword;
            if (!stored.StartsWith(PASSWORD_HASH_PREFIX))
                return entry == stored;
            return HashPassword(entry, Convert.FromBase64String(stored.Split(':')[1])) == stored;
        }

        private static String HashPassword(String password, byte[] salt)
        {
            using (System.Security.Cryptography.Rfc2898DeriveBytes hash = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, 10000))
            {
                return PASSWORD_HASH_PREFIX + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash.GetBytes(32));
            }
        }


        /// <summary>
        /// Returns the reports path/location
        /// </summary>
        public static String ReportsPath
        {
            get { return (String) GetRegKey(REG_REPORT_PATH, ""); }
            set { SetRegKey(REG_REPORT_PATH, value); }
        }


        public static String DatabaseFieldsFile
        {
            get
            {
                String default_file = Path.Combine(Application.StartupPath, "QueueProperties.txt");

                // If nothing is stored, this falls back to QueueProperties.txt in the program
                // folder, and that default is not written back.
                return (String)GetRegKey(REG_DATABASE_FIELDS, default_file);
            }
            set { SetRegKey(REG_DATABASE_FIELDS, value); }
        }

        // Width of the form
        public static int FormWidth
        {
            // -1 stands for a width that was never saved; FormHeight uses 0 for the same case.
            get{return (int) GetRegKey(REG_WIDTH, -1);}
            set { SetRegKey(REG_WIDTH, value); }
        }

        public static int FormHeight
        {
            get { return (int)GetRegKey(REG_HEIGHT, 0); }
            set { SetRegKey(REG_HEIGHT, value); }
        }
        #endregion

        /// <summary>
        /// Gets the panel width if any..
        /// </summary>
        /// <returns></returns>
        public static int PanelWidth
        {
            get
            {
                return (int)GetRegKey(REG_PANEL_WIDTH, -1);
            }
            set { SetRegKey(REG_PANEL_WIDTH, value); }
        }


        /// <summary>
        /// Returns the UNC path for a path on a mapped drive
        /// </summary>
        /// <param name="mapped_path"></param>
        /// <returns></returns>
        public static  String getUncPathName(string mapped_path)
        {
            // Null is returned when the drive letter has no RemotePath entry, or on any registry
            // error.
            String unc_path = null;

            try
            {
                // Only the first character is taken as the drive letter; an empty or null path
                // throws here and is caught below.
                String driveLetter = mapped_path.Substring(0, 1);
                String keyName = "Network\\" + driveLetter;
                String valueName = "RemotePath";

                // Open the key of the user's mapped drive; an unmapped drive has none and gives null
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName);

                // Get the value
                try
                {
                    unc_path = (String)key.GetValue(valueName);
                }
                catch
                {
                    unc_path = null;
                }
                

                // Close the key
                key.Close();
            }
            catch
            {
            }
            
            if (!String.IsNullOrEmpty(unc_path))
            {
                // The "X:" prefix is swapped for the UNC root, so "Z:\docs\a.wav" with RemotePath
                // "\\srv\share" becomes "\\srv\share\docs\a.wav".
                unc_path = unc_path + mapped_path.Substring(2,mapped_path.Length-2);
            }

            return (unc_path);
        }

       #region Queues
        public static  int GetColumnWidth(int index)
        {
            int column_width = -1;

            // Get value stored or return -1
            try
            {
                // The catch covers a stored value that is not an int; -1 then means no saved
                // width.
                column_width = (int)GetRegKey(GetColumnRegname(index), -1);
            }
            catch
            {
                // Do nothing
            }

            return (column_width);
        }

        /// <summary>
        /// Sets the specific width
        /// </summary>
        /// <param name="index"></param>
        /// <param name="column_width"></param>
        public static  void SetColumnWidth(int index,int column_width)
        {
            SetRegKey(GetColumnRegname(index), column_width);
        }

        /// <summary>
        /// Gets the queue path given the specific index
        /// </summary>
        /// <returns></returns>
        public static String GetQueuePath(int index)
        {
            String path = "";

            try
            {
                // A missing or non-string value gives an empty path.
                path = (String)GetRegKey(GetQueueRegname(index), "");
            }
            catch 
            {
            }

            return (path);
        }

        /// <summary>
        /// Sets the specific path
        /// </summary>
        /// <param name="index"></param>
        /// <param name="path"></param>
        public static void SetQueuePath(int index, String path)
        {
            SetRegKey(GetQueueRegname(index), path);
        }

        private static String GetQueueRegname(int queue_num)
        {
            // The index is padded to two digits, so queue 3 becomes "QueueName03"; indexes of 100
            // or more get three digits.
            return (REG_QUEUE_NAME + queue_num.ToString("00"));
        }

        private static String GetColumnRegname(int column)
        {
            return (REG_COLUMN_NAME + column.ToString("00"));
        }
        #endregion

        /// <summary>
        /// Static accessor to a local machine registry key
        /// </summary>
        /// <param name="reg_key_name"></param>
        public static  Object GetRegKey(String reg_key_name, Object default_value)
        {
            Object reg_value = default_value;
            // Opened for reading only, so a user without rights to write the local machine reads the
            // settings; a missing branch, like a missing value, gives the default.
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_BRANCH);

            // Catch errors just in case
            try
            {
                reg_value = key.GetValue(reg_key_name);

                // GetValue returns null when the value is absent, and this falls back to the
                // default.
                if( reg_value == null )
                    reg_value = default_value;
            }
            catch
            {
                // Just in case the key is not found
                reg_value = default_value;
            }

            if (key != null)
                key.Close();

            return (reg_value);
        }

        /// <summary>
        /// Static accessor to a local machine registry key
        /// </summary>
        /// <param name="reg_key_name"></param>
        public static bool GetBoolRegKey(String reg_key_name, bool default_value)
        {
            bool reg_value = default_value;
            int int_value = 0;

            if (default_value)
                int_value = 1;

            // Catch errors just in case
            try
            {
                // The value is stored as a DWORD, 0 or 1, with any non-zero read as true; a
                // non-int value leaves the default.
                reg_value = ((int)GetRegKey(reg_key_name, int_value) != 0);
            }
            catch
            {
                // Just in case the key is not found
            }

            return (reg_value);
        }


        /// <summary>
        /// Static accessor to a local machine registry key
        /// </summary>
        /// <param name="reg_key_name"></param>
        public static void SetRegKey(String reg_key_name, Object reg_value)
        {
           RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(REG_BRANCH);

           // An int is stored as a DWORD and a String as REG_SZ; no catch here, so access-denied
           // errors reach the caller.
           key.SetValue(reg_key_name, reg_value);

           key.Close();
        }

        public static void SetBoolRegKey(String reg_key_name, bool reg_value)
        {
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(REG_BRANCH);

            if (reg_value)
            {
                key.SetValue(reg_key_name, 1);
            }
            else
            {
                key.SetValue(reg_key_name, 0);
            }

            key.Close();
        }

    }
}
