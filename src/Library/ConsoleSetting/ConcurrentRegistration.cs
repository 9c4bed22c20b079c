/*
 * Keeps concurrent-licence bookkeeping in console settings: a retry counter and the date of the
 * last concurrent registration. Each value is stored as a string passed through QSLic.MixStrings
 * with the first entry of QSLic.LicenceKeys, and read back through QSLic.UnmixStrings with that
 * same key. MaxRetriesExpired and MaxDaysExpired answer yes or no from those stored values, and a
 * failed read falls back to 0 or DateTime.MinValue.
 */
using System;
using SyneRio.LicenceServerManager;
using SyneRio.Library.License;

namespace SyneRio.Library.ConsoleSetting
{
    public class ConcurrentRegistration
    {
        //Max number of times (fails) before the console restarts the counter to 0.
        //This code helps prevent users from getting a licence permanently
        //when they actually don't have a connection
        private static TimeSpan MAX_NO_CONNECT_DAYS = TimeSpan.FromDays(5);
        private const string LAST_CONCURRENT_DATE = "LastConcurrentDate";
        private const string NUM_CONCURRENT_RETRIES = "NumConcurrentRetries";
        private const int MAX_FAIL_RESTARTS = 10;
        /// <summary>
        /// 30 * 60 * 1000 = 1,800,000 milliseconds, which is thirty minutes.
        /// </summary>
        public const int TEMP_LICENCE_MILLISECONDS = (30 * 60 * 1000);

        public static bool MaxRetriesExpired
        {
            get
            {
                bool exp = false;
                // Strictly greater, so the counter must reach 11 before this reports true.
                exp = (ConcurrentRegistration.numberConcurrentRetries > MAX_FAIL_RESTARTS);
                return exp;
            }            
        }
        public static bool MaxDaysExpired
        {
            get
            {
                bool status = true;
                try
                {
                    // With no stored date the getter yields DateTime.MinValue, so this is true
                    // until a date has been saved.
                    status = DateTime.Now - MAX_NO_CONNECT_DAYS > LastConcurrentDate;
                }
                catch
                {
                }
                return status;
            }                      
        }

        public static int numberConcurrentRetries
        {
            get
            {
                int result = 0;
                try
                {
                    string enc = (string)ConsoleSettings.GetRegKey(NUM_CONCURRENT_RETRIES, "");
                    // An empty setting or a value that fails to unmix or parse leaves the count at
                    // 0.
                    if (!String.IsNullOrEmpty(enc))
                        result = int.Parse(SyneRio.Library.License.QSLic.UnmixStrings(enc, QSLic.LicenceKeys[0]));
                }
                catch
                {
                }
                return result;
            }
            set
            {
                string enc = SyneRio.Library.License.QSLic.MixStrings(value.ToString(), QSLic.LicenceKeys[0]);
                ConsoleSettings.SetRegKey(NUM_CONCURRENT_RETRIES, enc);
            }
        }

        public static DateTime LastConcurrentDate
        {
            get
            {
                DateTime dt = DateTime.MinValue;
                try
                {
                    string enc = (string)ConsoleSettings.GetRegKey(LAST_CONCURRENT_DATE, "");
                    if (!String.IsNullOrEmpty(enc))
                        dt = System.DateTime.Parse(SyneRio.Library.License.QSLic.UnmixStrings(enc, QSLic.LicenceKeys[0]));
                }
                catch
                {
                }
                return dt;
            }
            set
            {
                // Written with LicenceClientManagerInterface.dateTimeToString but read back with
                // DateTime.Parse, so the getter depends on that text parsing; any failure gives
                // DateTime.MinValue.
                string enc = SyneRio.Library.License.QSLic.MixStrings(LicenceClientManagerInterface.dateTimeToString(value), QSLic.LicenceKeys[0]);
                ConsoleSettings.SetRegKey(LAST_CONCURRENT_DATE, enc);
            }
        }
    }
}
