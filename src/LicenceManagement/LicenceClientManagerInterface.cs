/*
 * Defines the constants and helpers shared by the licence client manager and licence server: the
 * environment variable naming the server, the UDP ports, XML element names and request codes.
 * Machine identity is built from the CPU id, BIOS serial and computer name taken from Systeminfo.
 * It appears both as a truncated machine id and inside each manager message header. ServerDetails
 * round-trips server identity through XML: encodeXML writes the local machine's details, and
 * createFromXml reads them back into an object whose equality rests on computer name, CPU id and
 * BIOS serial.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Management;
using System.Reflection;

namespace SyneRio.LicenceServerManager
{
    /// <summary>
    /// Defines the common messges in transactions between the licence server and client manager
    /// </summary>
    public class LicenceClientManagerInterface
    {
        /// <summary>
        /// Name of the environment variable read by EnvironmentLicenceServer; when the variable is
        /// not set, the property returns null.
        /// </summary>
        public const string LICENCE_SERVER_ENVIRONMENT = "QSLicenceServer";

        /// <summary>
        /// LicenceUdpPorts and ServerUDPPorts both return this same array object, so a caller that
        /// changes an element changes it for every other caller.
        /// </summary>
        private static int[] _licence_server_udp_ports = new int[] { 777, 778, 779, 888, 889 };

        /// <summary>
        /// Get the licence server from the environment
        /// </summary>
        public static string EnvironmentLicenceServer
        {
            get {
                return Environment.GetEnvironmentVariable(LICENCE_SERVER_ENVIRONMENT);
            }
        }

        /// <summary>
        /// Message header strings passed to the Licence Server
        /// </summary>
        public const string SERVER_HEADER_ROOT = "qslicenceserver";

        public const string MESSAGE_DATA = "messagedata";
        /// <summary>
        /// Attribute stating whether the query is a request for general info, detailed licence info or product info
        /// </summary>
        public const string MESSAGE_DATA_TYPE = "type";

        public const string GENERAL_LICENCE_TYPE = "generalLicence";
        public const string DETAIL_LICENCE_TYPE = "detailLicence";
        public const string PRODUCT_CLIENTS_TYPE = "productclients";

        public const string LICENCE_INFO = "licenceinfo";
        public const string ISSUED = "numissued";
        public const string MESSAGE_CLIENT_MANAGER = "QsLicenceManager";
        public const string MESSAGE_SERVER = "QsLicenceServer";

        /// <summary>
        /// Rebuilt from Systeminfo on every access; see buildMachineId for the format and length
        /// limit.
        /// </summary>
        public static string MachineId
        {
            get
            {
                return buildMachineId(Systeminfo.CPUId, Systeminfo.BiosSerial, Systeminfo.ComputerName);
            }
        }

        public static bool MachineIDReady
        {
            get
            {
                // True when at least one of the BIOS serial and CPU id is known; the computer name
                // is not checked, so an id can be ready while one of its first two parts is empty.
                return !string.IsNullOrEmpty(Systeminfo.BiosSerial) || !string.IsNullOrEmpty(Systeminfo.CPUId);
            }
        }

        /// <summary>
        /// The numeric value of each request is written into the message header, so inserting or
        /// reordering members changes what is sent: LOGIN is 0 and RELOAD_LICENCES is 4.
        /// </summary>
        public enum MANAGER_REQUEST
        {
            LOGIN,
            LOGOUT,
            REQUEST_TCP,
            REQUEST_LICENCE_DETAILS,
            RELOAD_LICENCES
        };

        public static int[] LicenceUdpPorts
        {
            get{ return _licence_server_udp_ports;}
        }

        /// <summary>
        /// Holds one server's identity and status. Equality, ordering and hashing use only computer
        /// name, CPU id and BIOS serial, so two records for the same machine with different port,
        /// version or times compare equal.
        /// </summary>
        public class ServerDetails : IComparable
        {
            public const string INFO_HEADER = "serverinfo";
            private const string STARTUP_TIME = "startuptime";
            private const string APP_VERSION = "appversion";
            private const string UPTIME = "uptime";
            private const string CURRENT_TIME = "currenttime";

            /// <summary>
            /// These start as empty strings, and createFromXml only sets them from InnerText, so
            /// they are not null when GetHashCode uses them.
            /// </summary>
            private string _computer_name = "";
            private string _cpu_id = "";
            private string _bios_serial = "";
            private string _hard_drive_serial = "";

            private DateTime _start_time = DateTime.MinValue;
            private DateTime _last_response_time = DateTime.MinValue;
            private string _app_version = "";


            private const string COMPUTER_NAME = "computername";
            private const string BIOS_SERIAL = "biosserial";
            private const string CPU_ID= "cpuid";
            private const string HARDDRIVE_ID = "harddrive";

            private const string TCP_PORT = "port";
            private int _tcp_port;

            /// <summary>
            /// Static, so it is captured once when the ServerDetails type is initialised and is
            /// shared by every encodeXML call for the startup time and uptime.
            /// </summary>
            private static DateTime _app_startup_time = DateTime.Now;
            /// <summary>
            /// Stays 0 until MachineTCPPort is set; encodeXML writes whatever value it holds at the
            /// time of the call.
            /// </summary>
            private static int _machine_tcp_port = 0;

            public ServerDetails()
            {
            }

            public static int MachineTCPPort
            {
                get { return _machine_tcp_port; }
                set { _machine_tcp_port = value; }
            }

            public string ComputerName
            {
                get
                {
                    return _computer_name;
                }
            }

            public int TCPPort
            {
                get
                {
                    return _tcp_port;
                }
            }

            public string CPUId
            {
                get
                {
                    return _cpu_id;
                }
            }

            public string BiosSerial
            {
                get
                {
                    return _bios_serial;
                }
            }

            public string HardDriveSerial
            {
                get
                {
                    return _hard_drive_serial;
                }
            }

            public static bool operator !=(LicenceClientManagerInterface.ServerDetails a, LicenceClientManagerInterface.ServerDetails b)
            {
                return (!(a == b));
            }

            /// <summary>
            /// Checks the left side for null by casting to object, which avoids calling this
            /// operator again; a null right side with a non-null left gets 1 from CompareTo and so
            /// gives false.
            /// </summary>
            public static bool operator ==(LicenceClientManagerInterface.ServerDetails l, LicenceClientManagerInterface.ServerDetails r)
            {
                if ((object)l == null)
                {
                    return (object)r == null;
                }
                return l.CompareTo(r) == 0;
            }

            /// <summary>
            /// Comparing with null gives false because CompareTo returns 1; an obj of another type
            /// throws InvalidCastException from the cast in CompareTo rather than returning false.
            /// </summary>
            public override bool Equals(object obj)
            {
                return (this.CompareTo(obj) == 0);
            }

            /// <summary>
            /// Made of the same values that CompareTo compares.
            /// </summary>
            public override int GetHashCode()
            {
                // Combines the three hashes as ((17 × 29 + name) × 29 + cpu) × 29 + bios; in the
                // default unchecked context, overflow wraps instead of throwing.
                int hash = 17;

                hash = hash * 29 + _computer_name.GetHashCode();
                hash = hash * 29 + _cpu_id.GetHashCode();
                hash = hash * 29 + _bios_serial.GetHashCode();

                return hash;
            }

            /// <summary>
            /// Orders by computer name, then CPU id, then BIOS serial, using the culture-sensitive
            /// string.Compare; a non-null object that is not a ServerDetails throws
            /// InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int result;
                ServerDetails licence_details_obj = (ServerDetails)obj;

                result = string.Compare(_computer_name, licence_details_obj._computer_name);
                if (result == 0)
                {
                    result = string.Compare(_cpu_id, licence_details_obj._cpu_id);
                    if (result == 0)
                    {
                        result = string.Compare(_bios_serial, licence_details_obj._bios_serial);
                    }
                }
                return result;
            }

            /// <summary>
            /// Reads each child element of server_element by name; unknown names, including uptime,
            /// are ignored. Any exception becomes a null result. So null comes back when the
            /// element has no children, when a child node is not an element, or when a time or port
            /// fails to parse.
            /// </summary>
            public static ServerDetails createFromXml(XmlElement server_element)
            {
                ServerDetails result_details = null;
                try
                {
                    ServerDetails server_info = new ServerDetails();
                    foreach (XmlElement info_element in server_element)
                    {
                        string attribute = info_element.Name;
                        string value = info_element.InnerText;
                        switch (attribute)
                        {
                            case STARTUP_TIME:
                                // Read as dateTimeToString writes it, whatever the current culture.
                                server_info._start_time = DateTime.Parse(value, CultureInfo.InvariantCulture);
                                break;
                            case APP_VERSION:
                                server_info._app_version = value;
                                break;
                            case CPU_ID:
                                server_info._cpu_id = value;
                                break;
                            case BIOS_SERIAL:
                                server_info._bios_serial = value;
                                break;
                            case CURRENT_TIME:
                                server_info._last_response_time = DateTime.Parse(value, CultureInfo.InvariantCulture);
                                break;
                            case COMPUTER_NAME:
                                server_info._computer_name = value;
                                break;
                            case HARDDRIVE_ID:
                                server_info._hard_drive_serial = value;
                                break;
                            case TCP_PORT:
                                server_info._tcp_port = int.Parse(value);
                                break;
                        }
                        // Set inside the loop, so the result is non-null only after at least one
                        // child has been read.
                        result_details = server_info;
                    }
                }
                catch (Exception)
                {
                    result_details = null;
                }
                return result_details;
            }

            /// <summary>
            /// Encodes the details of the server
            /// </summary>
            public static XmlElement encodeXML(XmlDocument doc)
            {
                XmlElement server_element = doc.CreateElement(INFO_HEADER);

                XmlElement attribute_element = doc.CreateElement(APP_VERSION);
                attribute_element.InnerText = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                server_element.AppendChild(attribute_element);
                
                attribute_element = doc.CreateElement(STARTUP_TIME);
                attribute_element.InnerText = dateTimeToString(_app_startup_time);
                server_element.AppendChild(attribute_element);

                attribute_element = doc.CreateElement(UPTIME);
                // TimeSpan text, for example "02:15:30.1234567", or with a day part such as
                // "1.02:15:30.1234567" once a day has passed.
                attribute_element.InnerText = (DateTime.Now - _app_startup_time).ToString();
                server_element.AppendChild(attribute_element);

                attribute_element = doc.CreateElement(CURRENT_TIME);
                attribute_element.InnerText = dateTimeToString(DateTime.Now);
                server_element.AppendChild(attribute_element);

                attribute_element = doc.CreateElement(COMPUTER_NAME);
                attribute_element.InnerText = Systeminfo.ComputerName;
                server_element.AppendChild(attribute_element);

                attribute_element = doc.CreateElement(BIOS_SERIAL);
                attribute_element.InnerText = Systeminfo.BiosSerial;
                server_element.AppendChild(attribute_element);

                attribute_element = doc.CreateElement(CPU_ID);
                attribute_element.InnerText = Systeminfo.CPUId;
                server_element.AppendChild(attribute_element);

                attribute_element = doc.CreateElement(HARDDRIVE_ID);
                attribute_element.InnerText = Systeminfo.HardDriveSerialNumber;
                server_element.AppendChild(attribute_element);

                // The port comes from MachineTCPPort and is 0 if that was never set.
                attribute_element = doc.CreateElement(TCP_PORT);
                attribute_element.InnerText = _machine_tcp_port.ToString();
                server_element.AppendChild(attribute_element);

                return server_element;
            }
        }

        /// <summary>
        /// Joins the three parts with underscores, CPU id first, then caps the result at 255
        /// characters by cutting the end, so a long computer name is shortened first; for example
        /// "C1", "B2" and "HOST" give "C1_B2_HOST". A null part becomes empty in the concatenation.
        /// </summary>
        public static string buildMachineId(string cpu_id, string bios_serial, string computer_name)
        {
            string machine_id = cpu_id + "_" + bios_serial + "_" + computer_name;
            if (machine_id.Length > 255)
            {
                machine_id = machine_id.Substring(0, 255);
            }
            return machine_id;
        }

        public static string dateTimeToString(DateTime time)
        {
            // Two-digit year and abbreviated month name, for example "3-Mar-24 14:05:09", in the
            // invariant culture so that any machine reads it.
            return time.ToString("d-MMM-yy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static int[] ServerUDPPorts
        {
            get
            {
                return _licence_server_udp_ports;
            }
        }

        /// <summary>
        /// Produces four space-separated fields: the MESSAGE_CLIENT_MANAGER tag, the request
        /// number, the computer name, and the CPU id and BIOS serial joined by an underscore. For
        /// example, REQUEST_TCP on host PC1 gives "&lt;tag&gt; 2 PC1 &lt;cpu&gt;_&lt;bios&gt;". The
        /// header is not truncated, and its identity part omits the computer name that
        /// buildMachineId appends.
        /// </summary>
        public static string createManagerMessageHeader(MANAGER_REQUEST request_type)
        {
            int out_req = (int)request_type;

            string message_header = MESSAGE_CLIENT_MANAGER + " "
                                    + out_req.ToString()
                                    + " " + Systeminfo.ComputerName
                                    + " " + Systeminfo.CPUId + "_" + Systeminfo.BiosSerial;

            return message_header;
        }
    }
}
