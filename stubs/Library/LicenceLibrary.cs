// Stand-in for the maker's licence library (licence generator, stored licence, registration launcher and
// the string mixing of stored settings). No licence can be had here: every check refuses, no key is stored,
// the grace path stays closed and nothing is mixed or unmixed. The launcher starts the registration program,
// which is itself a stand-in that registers nothing.
using System;
using SyneRio.Library.General;

namespace SyneRio.Library.License
{
    public enum REGISTRATION_RESULT
    {
        VALID_PROFILE,
        INVALID_PROFILE,
        NO_PROFILE
    }

    public class QSLicenceGenerator
    {
        public static string ProductName = "";
        public static string ProductVersion = "";
        public static string RegistrationAppName = "";

        public LogWriter RegoLogWriter;

        public QSLicenceGenerator(int product_index)
        {
        }

        public static void SetPasskey(string passkey)
        {
        }

        public bool CheckLicence(bool show_messages)
        {
            return false;
        }

        public int GetPassphraseAnswer(ref string question, DateTime valid_until, bool show_messages)
        {
            return (int)REGISTRATION_RESULT.NO_PROFILE;
        }

        /// <summary>Starts RegistrationAppName with the product name and version; false when it cannot be started.</summary>
        public static bool LaunchRegistrationApplication()
        {
            try
            {
                Shell.StartRegistrationProgram();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public class QSLicenceInterface
    {
        public static bool LicenceUninstalled
        {
            get { return true; }
        }

        public static void LoadRegKeys()
        {
        }

        public static void SaveRegKeys()
        {
        }

        public static DateTime GetMaintenanceDate()
        {
            return DateTime.MinValue;
        }

        public static DateTime GetLastAppLoadDate()
        {
            return DateTime.MaxValue;
        }

        public static bool GetManageDate()
        {
            return true;
        }

        public static void SetManagerDate()
        {
        }

        public static void ClearManagerTime()
        {
        }
    }

    public class QSLic
    {
        public static string[] LicenceKeys = new string[] { "" };

        /// <summary>Stores nothing.</summary>
        public static string MixStrings(string text, string key)
        {
            return "";
        }

        /// <summary>Reads nothing back: there is no key to unmix with.</summary>
        public static string UnmixStrings(string text, string key)
        {
            throw new NotSupportedException("No licence key");
        }
    }
}
