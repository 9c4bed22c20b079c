/*
 * Runs the client side of a UDP licence handshake and gathers machine identity data.
 * SocketListener opens a UDP listener on an OS-chosen port in its constructor, then builds a
 * module key from product, version, a time-based key, computer name and user name. Login and
 * logout requests are space-separated text, signed with SHA-1 over the text plus a shared key, and
 * sent on each configured port. A success reply records the licence number, maintenance date and
 * server port, pins the server address and enables a 60-second timer that repeats the login.
 * Systeminfo supplies cached computer and user names, MAC addresses, CPU id, BIOS serial and a
 * volume serial through DNS, WMI and kernel32.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;

using Command_Console;
using SyneRio.LicenceServerManager;

namespace SyneRio.LicenceServerManager
{
    
        //Lower level delegates required to log connection messages up the hierarchy
        public class SocketListener
        {
            /// <summary>
            /// Sent as the second field of every request; replies must carry "QsLicenceServer" in
            /// the same position.
            /// </summary>
            public const string MESSAGE_CLIENT = "QsLicenceClient";
            /// <summary>
            /// Set only when listen succeeds, so each instance opens at most one UdpClient.
            /// </summary>
            private bool _connected = false;

            private const string SECRET_KEY = "<UDP_SECRET_KEY>";

            /// <summary>
            /// The port the OS assigned in listen(0); it leads every request so the server knows
            /// where to reply.
            /// </summary>
            private int _listen_port = 0;

            /// <summary>
            /// Null means no server is known yet, so RemoteIpAddress falls back to broadcast. It is
            /// set by setRemoteServer or by recv after a success reply.
            /// </summary>
            private IPAddress _remote_target = null;
            public int ListenPort { get { return _listen_port; } }

            /// <summary>
            /// Server port taken from the last success reply; while it is 0 the timer sends
            /// nothing.
            /// </summary>
            private int _remote_port = 0;

            public bool EnableTimer
            {
                get
                {
                    return _pollTimer.Enabled;
                }

                set
                {
                    _pollTimer.Enabled = value;
                }
            }

            private string _moduleKey = "";
            private string _profileName = "noProfileName";

        /// <summary>
        /// One broadcast-enabled socket is used for all sends. Replies are read on _usck, so they
        /// must be addressed to _listen_port, not to this socket's own port.
        /// </summary>
        private Socket _sending_socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
            private System.Collections.Generic.List<int> _portsList = new List<int>();
            private UdpClient _usck = null;
            /// <summary>
            /// A replying server must echo this value in the third field, or decodeServerMessage
            /// rejects the reply.
            /// </summary>
            private long _key_text_key = 0;

            string _computerName;
            string _userName;
            string _versionString;

            /// <summary>
            /// Starts as LICENCE_INVALID_REQUEST until a decoded reply sets it.
            /// </summary>
            QSClient.LICENCE_RETURN _server_status = QSClient.LICENCE_RETURN.LICENCE_INVALID_REQUEST;
            public QSClient.LICENCE_RETURN LicenceStatus
            {

                // Once the status is LICENCE_SUCCESS further sets are ignored, so a later error
                // reply cannot replace a successful login for this instance; before that every set
                // replaces the value.
                set
                {
                            if (_server_status != QSClient.LICENCE_RETURN.LICENCE_SUCCESS)
                            {
                                _server_status = value;
                            }
                        }

               get
            { return  _server_status;}
            }

            #region Timer_Code

            /// <summary>
            /// Created disabled by the constructor, enabled by recv after a success reply, and
            /// disabled again by callLogoutAllPorts. Elapsed is raised on a thread-pool thread.
            /// </summary>
            System.Timers.Timer _pollTimer = new System.Timers.Timer(60000); //60 seconds

            /// <summary>
            /// Repeats the login only to the port the server reported, not to the configured list,
            /// and does nothing until a success reply has set _remote_port.
            /// </summary>
            void _pollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                if (_remote_port != 0)
                {
                    sendServerLoginRequest(_remote_port);
                }
            }

            #endregion
            #region Build_and_process_messages

            private QSClient.QSPRODUCT _product_type = QSClient.QSPRODUCT.QSManager;
            string ProductTypeString
            {
                // The enum's integer value as text, not its name.
                get { return ((int)_product_type).ToString(); }
            }
            public delegate void delegateDisplayConnection(IPEndPoint endpoint, string message);
            public delegate void delegateDisplayLicenceMessageReturn(IPEndPoint endpoint, QSClient.LICENCE_RETURN status);

            private string _server_licence_number = "";

            public string LicenceNumber { get { return _server_licence_number; } }

            private DateTime _maintenance_date = DateTime.MinValue;

            public DateTime MaintenanceDate { get { return _maintenance_date; } }

            /// <summary>
            /// Returns the first address DNS gives for the name, or null when the lookup throws.
            /// </summary>
            public static IPAddress getIpAddressFromHostname(string hostname)
            {
                IPAddress addr = null;

                try
                {
                    addr = Dns.GetHostEntry(hostname).AddressList[0];
                }
                catch
                {
                }

                return addr;
            }

            /// <summary>
            /// Same lookup, but stores the address as the target; on failure it returns false and
            /// leaves the current target unchanged.
            /// </summary>
            public bool setRemoteServer(string hostname)
            {
                bool GotAddress = false;

                try
                {
                    IPAddress addr = Dns.GetHostEntry(hostname).AddressList[0];

                    if (addr != null)
                    {
                        RemoteIpAddress = addr;
                        GotAddress = true;
                    }
                }
                catch
                {
                }

                return GotAddress;
            }

            public IPAddress RemoteIpAddress
            {
                get
                {
                    IPAddress ret_address = _remote_target;

                    if (ret_address == null)
                    {
                        ret_address = IPAddress.Broadcast; // Assume just one server if not specified
                    }

                    return ret_address;
                }

                set
                {
                    _remote_target = value;
                }
            }

            #endregion

            #region External_Interface

            //Register fo message logging across messaging boundaries
            public delegate void delegateLogMessage(string message);
            public event delegateLogMessage _udpMessageLog;

            public event delegateDisplayConnection _delegateDisplayConnection;
            public event delegateDisplayLicenceMessageReturn _delegateDisplayLicenceMessageReturn;

            public string ModuleKey
            {
                set
                {
                    _moduleKey = value;
                }

                get
                {
                    return _moduleKey;
                }
            }
            public string ProfileName
            {
                get
                {
                    return _profileName;
                }

                set
                {
                    _profileName = value;
                }
            }

            #endregion

            /// <summary>
            /// Hashes the ASCII bytes, with characters outside ASCII becoming '?', and returns 40
            /// lower-case hex digits; recv compares hashes ignoring case.
            /// </summary>
            private static string GetSHA1(string text)
            {
                byte[] buffer = Encoding.ASCII.GetBytes(text);

                SHA1Managed SHA1 = new SHA1Managed();

                byte[] HashData = SHA1.ComputeHash(buffer);
                string hex = "";

                foreach (byte x in HashData)
                {
                    hex += String.Format("{0:x2}", x);
                }
                return hex;
            }

            /// <summary>
            /// Builds "&lt;listen port&gt; QsLicenceClient &lt;module key&gt; &lt;profile&gt;
            /// &lt;message&gt; &lt;hash&gt;", with the hash taken over everything before it with
            /// the key appended directly. The module key itself contains spaces, so fields fall at
            /// fixed positions only while names and profile contain no spaces.
            /// </summary>
            private string buildRequestMessage(string message)
            {
                string ret_msg = _listen_port + " " + MESSAGE_CLIENT + " " + ModuleKey + " " + ProfileName + " " + message; 
                string hash = GetSHA1(ret_msg + SECRET_KEY);

                ret_msg = ret_msg + " " + hash;

                return (ret_msg);


            }

            /// <summary>
            /// listen(0) must succeed before buildModuleKey, because the key includes the assigned
            /// port; failure throws and leaves the object unusable. The ports list is copied, so
            /// later changes to the caller's array have no effect.
            /// </summary>
            public SocketListener(QSClient.QSPRODUCT product_type, int[] ports_list, string version)
            {
                _sending_socket.EnableBroadcast = true;
                _sending_socket.DontFragment = true;

                _pollTimer.Enabled = false;
                _pollTimer.Elapsed += new System.Timers.ElapsedEventHandler(_pollTimer_Elapsed);

                for (int loop = 0; loop < ports_list.Length; loop++)
                {
                    _portsList.Add(ports_list[loop]);
                }

                _product_type = product_type;

                _computerName = Systeminfo.ComputerName;
                _userName = Systeminfo.Username;
                _versionString = version;

                if (!this.listen(0))
                {
                    throw new System.Exception("Unable to Open UDP Port");
                }

                _moduleKey = buildModuleKey(_listen_port);
            }

            /// <summary>
            /// The time key is the current UTC file time plus the port, so listeners started in the
            /// same tick on ports 50000 and 50001 still get different keys.
            /// </summary>
            private string buildModuleKey(int key)
            {
                _key_text_key = DateTime.Now.ToFileTimeUtc() + key;

                return ProductTypeString + " " + _versionString + " " + _key_text_key.ToString() + " " + _computerName + " " + _userName;
            }

            /// <summary>
            /// Sends a login to the current remote address, which is broadcast until a server
            /// answers, on every configured port.
            /// </summary>
            public void callLoginAllPorts()
            {
                //Send message to log intent
                foreach (int port in _portsList)
                {
                    sendServerLoginRequest(port);
                }
            }

            /// <summary>
            /// Stops the timer first so no login repeat follows the logout.
            /// </summary>
            public void callLogoutAllPorts()
            {
                _pollTimer.Enabled = false;

                //Send message to log intent
                foreach (int port in _portsList)
                {
                    sendServerLogoutRequest(port);
                }
            }

            //Send message to server
            public bool sendServerLoginRequest(int port)
            {
                // The result stays false whether or not the send works; a failed send throws from
                // SendTo instead.
                bool ret = false;

                IPEndPoint target = new IPEndPoint(this.RemoteIpAddress, port);

                string msg = buildRequestMessage(((int)QSClient.LICENCE_REQUEST.REQUEST_LICENCE).ToString());
                byte[] buf = Encoding.ASCII.GetBytes(msg);

                _sending_socket.SendTo(buf, target);

                return ret;
            }

            //Send message to server
            public bool sendServerLogoutRequest(int port)
            {
                bool ret = false;

                // Logout goes to the broadcast address even when a server address is already
                // known.
                IPEndPoint target = new IPEndPoint(IPAddress.Broadcast, port); //now everyone knows it's ending

                string msg = buildRequestMessage(((int)QSClient.LICENCE_REQUEST.RETURN_LICENCE).ToString());

                byte[] buf = Encoding.ASCII.GetBytes(msg);

                _sending_socket.SendTo(buf, target);

                return ret;
            }

            //Hook into asynchronous response handling
            void recv(IAsyncResult res)
            {
                // EndReceive fills this with the sender's address; the reply port comes from the
                // message's first field instead.
                IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);

                try
                {
                    Byte[] received_bytes = _usck.EndReceive(res, ref RemoteIpEndPoint);
                    string received_string = Encoding.ASCII.GetString(received_bytes);

                    string[] split_data = received_string.Split(' ');

                    if (_udpMessageLog != null)
                    {
                        _udpMessageLog("Receive UDP " + received_string);
                    }

                    int source_port = 0;
                    string message = "";
                    string check_hash = "";

                    // A reply needs at least three space-separated fields. For "P QsLicenceServer
                    // K 0 H", H is taken as the hash, and the text before it is hashed and
                    // compared.
                    if (split_data.Length > 2)
                    {
                        source_port = int.Parse(split_data[0]);
                        check_hash = split_data[split_data.Length - 1];
                        // Cutting the hash's length off the end and trimming removes the
                        // separating space, leaving exactly the text the sender hashed when
                        // nothing follows the hash.
                        message = received_string.Substring(0, received_string.Length - (check_hash.Length)).Trim();

                        string hash_key = GetSHA1(message + SECRET_KEY);

                        //We just assume here that this message came from the server because it knows correctly what the secret hash string is
                        if (String.Compare(hash_key, check_hash, true) == 0)
                        {
                            // Combines the sender's IP address with the port named in the reply's
                            // first field.
                            IPEndPoint endpoint = new IPEndPoint(RemoteIpEndPoint.Address, source_port);
                            if (decodeServerMessage(endpoint, message))
                            {
                                // Pins the server address, so later logins and timer repeats go to
                                // this server only.
                                _remote_target = RemoteIpEndPoint.Address;
                                this.EnableTimer = true;
                            }

                            if (_delegateDisplayConnection != null)
                            {
                                _delegateDisplayConnection(endpoint, message);
                            }
                        }
                        else
                        {
                            if (_udpMessageLog != null)
                            {
                                _udpMessageLog("Invalid Hash " + hash_key + " " + check_hash);
                            }
                        }

                    }
                }
                catch (Exception err)
                {
                    if (_udpMessageLog != null)
                    {
                        _udpMessageLog("Receve error " + err.Message);
                    }
                }

                // Re-arms the receive on every path, including hash and parse failures, so one bad
                // packet does not stop listening.
                _usck.BeginReceive(recv, null);
            }

            /// <summary>
            /// Expects fields 0 port, 1 "QsLicenceServer", 2 key echo and 3 status code, plus 4
            /// licence number and 5 maintenance date on success. Returns true only for success. Any
            /// parse error is caught and returns false without raising the display event, which
            /// otherwise fires for every accepted reply, failures included.
            /// </summary>
            public bool decodeServerMessage(IPEndPoint server_endpoint, string message)
            {
                bool success = false;

                try
                {


                    string[] split_elements = message.Split(' ');

                    int endpoint_port = int.Parse(split_elements[0]);
                    string message_type = split_elements[1];

                    // A case-sensitive match on the server tag; any other sender type is rejected
                    // before the key is read.
                    if (String.Compare("QsLicenceServer", message_type) != 0)
                    {
                        return (false);
                    }

                    long key_id = long.Parse(split_elements[2]);

                    // Rejects replies whose key echo is not this instance's module key, such as
                    // replies meant for another client.
                    if (key_id != _key_text_key)
                    {
                        return (false);
                    }

                    QSClient.LICENCE_RETURN error_code = (QSClient.LICENCE_RETURN)(int.Parse(split_elements[3]));

                    switch (error_code)
                    {

                        case QSClient.LICENCE_RETURN.LICENCE_SUCCESS:
                            _server_licence_number = split_elements[4];
                            // The date field must contain no spaces, since fields are split on
                            // spaces, and must parse under the current culture, or the whole reply
                            // is discarded.
                            _maintenance_date = DateTime.Parse(split_elements[5]);
                            this.LicenceStatus = error_code;
                            // Kept for the timer, which repeats the login on this port.
                            _remote_port = endpoint_port;


                            success = true;

                            break;

                        case QSClient.LICENCE_RETURN.LICENCE_INVALID_VERSION:
                            this.LicenceStatus = error_code;
                            break;

                        case QSClient.LICENCE_RETURN.LICENCE_EXPIRED:
                            this.LicenceStatus = error_code;
                            break;

                        case QSClient.LICENCE_RETURN.LICENCE_NUM_EXCEEDED:
                            this.LicenceStatus = error_code;
                            break;

                        case QSClient.LICENCE_RETURN.LICENCE_NOT_REGISTERED:
                            this.LicenceStatus = error_code;
                            break;
                    }

                    if (_delegateDisplayLicenceMessageReturn != null)
                    {
                        _delegateDisplayLicenceMessageReturn(server_endpoint, error_code);
                    }
                }
                catch
                {
                }

                return success;
            }               


        /// <summary>
        /// Opens once only: later calls return true without reopening, whatever port they pass.
        /// Port 0 lets the OS choose, and the real port is read back from LocalEndPoint; on failure
        /// _connected stays false.
        /// </summary>
        public bool listen(int udp_port)
        {
            if (!_connected)
            {
                try
                {
                    _usck = new UdpClient(udp_port);

                    _usck.BeginReceive(recv, null);
                    _listen_port = ((IPEndPoint)(_usck.Client.LocalEndPoint)).Port;

                    _connected = true;
                }
                catch (System.Exception err)
                {
                }
            }

            return (_connected);
        }
    }

    /// <summary>
    /// Static, lazily cached machine identity values; each getter queries its source once and keeps
    /// the result.
    /// </summary>
    class Systeminfo
    {

        #region Volume Serial Number


        /// <summary>
        /// kernel32 volume query used only by GetVolumeSerial, which reads just the serial number
        /// out of it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        static extern long GetVolumeInformation(string PathName, StringBuilder VolumeNameBuffer, UInt32 VolumeNameSize, ref int VolumeSerialNumber, ref UInt32 MaximumComponentLength, ref UInt32 FileSystemFlags, StringBuilder FileSystemNameBuffer, UInt32 FileSystemNameSize);
        #region Volume Serial Number getter

        /// <summary>
        /// Appends ":\\", so "C" becomes "C:\\". The serial is returned as signed decimal, so a
        /// serial with the top bit set comes out negative, and a failed call leaves serNum at 0 and
        /// returns "0".
        /// </summary>
        private static string GetVolumeSerial(string strDriveLetter)
        {
            int serNum = 0;
            uint maxCompLen = 0;
            StringBuilder VolLabel = new StringBuilder(256); // Label
            UInt32 VolFlags = new UInt32();
            StringBuilder FSName = new StringBuilder(256); // File System Name
            strDriveLetter += ":\\"; // fix up the passed-in drive letter for the API call
            long Ret = GetVolumeInformation(strDriveLetter, VolLabel, (UInt32)VolLabel.Capacity, ref serNum, ref maxCompLen, ref VolFlags, FSName, (UInt32)FSName.Capacity);

            return Convert.ToString(serNum);
        }

        #endregion

        public static string HardDriveSerialNumber
        {
            get
            {
                return GetVolumeSerial("C");
            }
        }

        #endregion

        private static string _computer_name = null;
        private static string _bios_serial = null;
        private static string _cpu_serial = null;
        private static string _username = null;

        public static string Username
        {
            get
            {

                if (String.IsNullOrEmpty(_username))
                {
                    _username = System.Security.Principal.WindowsIdentity.GetCurrent().Name.Trim();
                    _username = _username.Replace(' ', '_');
                    try
                    {

                        if (_username.ToLower().Contains(ComputerName.ToLower()))
                        {
                            _username = _username.Substring(ComputerName.Length + 1);
                        }
                    }
                    catch
                    { }
                }
                return _username;

            }
        }

        private static System.Collections.ArrayList _nicList = new System.Collections.ArrayList();

        /// <summary>
        /// Fills the list once with hyphen-separated MAC strings and skips duplicates. Adapters
        /// whose MacAddress is null throw on ToString and are skipped by the catch. An empty result
        /// is not cached, so WMI is queried again on the next call.
        /// </summary>
        private static bool LoadCollectedNics()
        {
            if (_nicList.Count == 0)
            {

                System.Management.ManagementClass mgmt = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
                System.Management.ManagementObjectCollection objCol = mgmt.GetInstances();

                foreach (System.Management.ManagementObject obj in objCol)
                {  
                    try
                    {
                        bool ip_enabled = (bool)obj["IPEnabled"];
  
                        string mac =  obj["MacAddress"].ToString();
                        mac = mac.Replace(":", "-"); 
                    
                        if (!_nicList.Contains(mac))
                        {
                            _nicList.Add(mac);
                        }
                    }
                    catch { }

                    obj.Dispose();

                }
            }

            return (_nicList.Count > 0);
        }

        public static int NumAddresses
        {
            get
            {
                LoadCollectedNics();
                return (_nicList.Count);
            }
        }

        /// <summary>
        /// An index out of range returns "" through the catch.
        /// </summary>
        public static string GetNicAddress(int index)
        {
            string addr = "";

            LoadCollectedNics();

            try
            {
                addr = (string)_nicList[index];
            }
            catch { }

            return (addr);
        }


        /// <summary>
        /// An exact string match, so callers must pass the hyphen-separated form stored by
        /// LoadCollectedNics.
        /// </summary>
        public static bool HasMacAddress(string mac_address)
        {
            LoadCollectedNics();

            return (_nicList.Contains(mac_address));
        }

        /// <summary>
        /// Prefers the first address starting "00", falls back to the first entry, and returns ""
        /// when no adapters were found.
        /// </summary>
        public static string FirstMacAddress
        {
            get
            {
                string mac_address = "";

                if (LoadCollectedNics())
                {
                    int loop = 0;

                    // Loop until non empty mac address
                    for (loop = 0; loop < _nicList.Count && mac_address == ""; loop++)
                    {
                        string mac = (string)_nicList[loop];

                        // Appears to be squences starting 00 are real cards and ones starting 61 are virtual cards
                        if (mac.Substring(0, 2) == "00")
                        {
                            mac_address = mac;
                        }
                    }

                    // Use first one if no 00 ones
                    if (mac_address == "")
                    {
                        mac_address = (string)_nicList[0];
                    }
                }

                return (mac_address);
            }
        }

        /// <summary>
        /// Caches the first non-empty ProcessorId, trimmed, and returns the cache, which is null
        /// when the query fails or finds nothing.
        /// </summary>
        public static string CPUId
        {
            get
            {
                string version_string = "";

                if (_cpu_serial == null)
                {
                    try
                    {
                        System.Management.ManagementClass mgmt = new System.Management.ManagementClass("Win32_Processor");
                        System.Management.ManagementObjectCollection objCol = mgmt.GetInstances();

                        foreach (System.Management.ManagementObject obj in objCol)
                        {
                            if (version_string == string.Empty)
                            {
                                version_string = obj.Properties["ProcessorId"].Value.ToString();
                                if (version_string != string.Empty)
                                {
                                    _cpu_serial = version_string.Trim();
                                }
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    version_string = _cpu_serial;
                }

                return _cpu_serial;
            }
        }

        /// <summary>
        /// The DNS host name, cached on first use.
        /// </summary>
        public static string ComputerName
        {
            get
            {
                if (_computer_name == null)
                {
                    _computer_name = System.Net.Dns.GetHostName();
                }
                return (_computer_name);
            }
        }

        /// <summary>
        /// Caches the first non-empty BIOS serial; returns "" when the query fails or finds
        /// nothing.
        /// </summary>
        public static string BiosSerial
        {
            get
            {
                string ret_string = "";

                if (_bios_serial == null)
                {
                    try
                    {
                        System.Management.ManagementClass mgmt = new System.Management.ManagementClass("Win32_BIOS");
                        System.Management.ManagementObjectCollection objCol = mgmt.GetInstances();

                        foreach (System.Management.ManagementObject obj in objCol)
                        {
                            if (ret_string == string.Empty)
                            {
                                ret_string = obj.Properties["SerialNumber"].Value.ToString();
                                if (ret_string != string.Empty)
                                {
                                    _bios_serial = ret_string.Trim();
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
                else
                {
                    ret_string = (_bios_serial);
                }

                return ret_string;
            }
        }
    }
}
