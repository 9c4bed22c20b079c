/*
 * Collects the MAC addresses of the machine's network adapters through the WMI class
 * Win32_NetworkAdapterConfiguration. They go into a static list on first use, with dashes in place
 * of colons. Count, index, membership and preferred-address queries are all answered from that
 * cache.
 */
using System;
using System.Management;
using System.Collections;

namespace QSLicences
{
    class MacAddress
    {
        /// <summary>
        /// Shared for the whole process: once it holds any address it is never reloaded, while an
        /// empty result makes every later call query WMI again.
        /// </summary>
        private static ArrayList _nicList = new ArrayList();

        private static bool LoadCollectedNics()
        {
            if (_nicList.Count == 0)
            {
                ManagementClass mgmtClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mgmtClass.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                        // An adapter whose properties cannot be read or converted, such as one
                        // with no MAC address, throws here and is skipped.
                        try
                        {
                            bool IPEnabled = (bool)mo["IPEnabled"];
                            string macAddress = mo["MacAddress"].ToString();
                            macAddress = macAddress.Replace(":", "-");
                            // Each address is kept once, in discovery order, so index 0 is the
                            // first adapter WMI reported with a readable address.
                            if (!_nicList.Contains(macAddress))
                            {
                                _nicList.Add(macAddress);
                            }
                        }
                        catch
                        {
                        }

                    mo.Dispose();
                }
            }
            return (_nicList.Count > 0);
        }

        public static int NumAddresses
        {
            get
            {
                LoadCollectedNics();
                return _nicList.Count;
            }
        }

        /// <summary>
        /// An index outside the list gives an empty string instead of an exception.
        /// </summary>
        public static string GetNicAddress(int index)
        {
            string adr = "";
            LoadCollectedNics();
            try
            {
                adr = (string)_nicList[index];
            }
            catch
            {
            }
            return adr;
        }

        /// <summary>
        /// Uses exact, case-sensitive string equality, so callers must pass the dash-separated
        /// form.
        /// </summary>
        public static bool HasMacAddress(string mac_address)
        {
            LoadCollectedNics();
            return _nicList.Contains(mac_address);
        }

        /// <summary>
        /// Prefers the first address starting with "00": for the list "0A-…", "00-1B-…" it returns
        /// the second. Without such an address it falls back to entry 0, and with no adapters it
        /// returns "".
        /// </summary>
        public static string FirstMacAddress
        {
            get
            {
                string mac_address = "";
                if (LoadCollectedNics())
                {
                    int idx = 0;
                    for (idx = 0; idx < _nicList.Count && mac_address == ""; idx++)
                    {
                        string str_addr = (string)_nicList[idx];
                        if(str_addr.Substring(0, 2) == "00")
                        {
                            mac_address = str_addr;
                        }
                    }
                    if (mac_address == "")
                    {
                        mac_address = (string)_nicList[0];
                    }
                }
                return mac_address;
            }
        }
    }
}
