/*
 * Reads the physical addresses of network interfaces that are up and caches them in a static list
 * as hyphen-separated hex strings. Interfaces are ordered by type, and empty, all-zero and
 * duplicate addresses are skipped. Every public member loads the cache before reading it. The
 * cache is filled only while it is empty, so when no address qualifies, the next call queries the
 * interfaces again.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Collections;

namespace SyneRio.Library.General
{
    class MacAddress
    {
        static ArrayList _nicList = new ArrayList();

        private static bool LoadCollectedNics()
        {
            if( _nicList.Count == 0 )
            {
                //
                // Populate the array with the active NIC's.
                //
                var nics =
                    NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                    .OrderBy(nic => nic.NetworkInterfaceType)
                    .Select(nic => BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':'))
                    .ToArray();

                // BitConverter writes hyphens, the Select turns them into colons, and this loop
                // turns them back, so each entry is stored in a form like "00-1A-2B-3C-4D-5E".
                foreach (string t in nics)
                {
                    string s = t;
                    s = s.Replace(":", "-");

                    //
                    // Do not add duplicate or null (all zeros).
                    //
                    if (!_nicList.Contains(s) &&
                         !String.IsNullOrEmpty(s) &&
                         s.Trim('0', '-') != "")
                    {
                        _nicList.Add(s);
                    }
                }
            }

            return ( _nicList.Count > 0 );
        }

        public static int NumAddresses
        {
            get
            {
                LoadCollectedNics();
                return _nicList.Count;
            }
        }

        public static string GetNicAddress(int index)
        {
            string s = "";

            LoadCollectedNics();
            try
            {
                // An index outside 0 to Count-1 makes ArrayList throw; the catch turns that into
                // the empty string.
                s = (string)_nicList[index];
            }
            catch
            {}

            return s;
        }

        public static bool HasMacAddress(string mac_address)
        {
            LoadCollectedNics();
            // The match is exact and case-sensitive, so the argument must use hyphens and
            // upper-case hex, as BitConverter writes them.
            return _nicList.Contains(mac_address);
        }

        public static string FirstMacAddress
        {
            get
            {
                string address = "";

                if (MacAddress.LoadCollectedNics())
                {
                    // Every cached entry came from at least one byte, so it has two or more
                    // characters and Substring(0, 2) cannot fail.
                    for (int i = 0; i < _nicList.Count && address == ""; i++)
                    {
                        string s = (string)_nicList[ i ];
                        // Addresses starting "00" are real cards and are preferred; otherwise the
                        // first cached address is returned.
                        if (s.Substring(0, 2) == "00")
                        {
                            address = s;
                        }
                    }

                    if (address == "")
                    {
                        address = (string)_nicList[0];
                    }
                }

                // This is empty when no qualifying address was found.
                return address;
            }
        }
    }
}
