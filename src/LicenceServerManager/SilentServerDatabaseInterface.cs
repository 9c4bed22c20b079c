/*
 * Polls an online registration database over HTTP and turns its XML reply into licence
 * registration and deregistration events. checkOnlineLicence builds a query URL from the machine
 * id, drive serial and user id, a fresh GUID seed and a digest of those ids, then downloads and
 * parses the reply. It walks the children of the licenceserver root in order. A server node is
 * checked against the stored ids and a seeded hash, and a failed check stops processing.
 * Registration or deregistration nodes placed before the server node have already raised their
 * events by then. Static helpers classify web product codes and read the leading numeric code from
 * a licence string.
 */
using System;
using System.Net;

using System.Xml;

using SyneRio.LicenceServerManager;

namespace SyneRio.LicenceServerManager
{
    public class SilentServerDatabaseInterface
    {

        #region CODE_FOR_REGISTRATION_COMPATIBILITY

        /// <summary>
        /// Licence strings begin with one of these numeric codes, and ExtractProductFromLicence
        /// results are cast straight to this enum, so the values must match those codes.
        /// </summary>
        public enum WEB_PRODUCT_TYPES
        {
        	WEB_PRODUCT_QSP				=1,
            WEB_PRODUCT_QSR				=2,
            WEB_PRODUCT_QSTutor			=3,
            WEB_PRODUCT_QSP_Maint		=4,
            WEB_PRODUCT_QSR_Maint		=5,
            WEB_PRODUCT_QSTutor_Maint   =6,
            WEB_PRODUCT_TEST			=7,
            WEB_PRODUCT_QSPDeluxe		=8,
            WEB_PRODUCT_QSPDeluxeMaint	=9,
            WEB_PRODUCT_SpanTel			=10,
            WEB_PRODUCT_Omina_full		=11,
            WEB_PRODUCT_QSR_ANNUAL_LEASE	=12,
            WEB_PRODUCT_QSR_MONTHLY_LEASE	=13,
            WEB_PRODUCT_QSP_ANNUAL_LEASE	=14,
            WEB_PRODUCT_QSP_MONTHLY_LEASE	=15,
            WEB_PRODUCT_Omina_ANNUAL_LEASE	=16,
            WEB_PRODUCT_Omina_MONTHLY_LEASE	=17,
            WEB_PRODUCT_Manager_MONTHLY_LEASE = 18,
        };

        /// <summary>
        /// True only for codes 12, 14 and 16; every other value, including casts of numbers that
        /// are not members, gives false.
        /// </summary>
        public static bool IsAnnualLicence(WEB_PRODUCT_TYPES product_type)
        {
            bool is_annual = false;

            switch (product_type)
            {
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_QSR_ANNUAL_LEASE:
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_QSP_ANNUAL_LEASE:
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_Omina_ANNUAL_LEASE:
                    is_annual = true;
                    break;
            }

            return is_annual;
        }

        /// <summary>
        /// True only for codes 13, 15, 17 and 18; every other value gives false.
        /// </summary>
        public static bool IsMonthlyLicence(WEB_PRODUCT_TYPES product_type)
        {
            bool is_monthly = false;

            switch (product_type)
            {
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_QSR_MONTHLY_LEASE:
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_QSP_MONTHLY_LEASE:
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_Omina_MONTHLY_LEASE:
                case WEB_PRODUCT_TYPES.WEB_PRODUCT_Manager_MONTHLY_LEASE:
                    is_monthly = true;
                    break;
            }

            return is_monthly;
        }

        /// <summary>
        /// Parses the text before the first hyphen, so "14-ABC" gives 14. With no hyphen IndexOf
        /// returns -1 and Substring throws, and a non-numeric prefix also throws; both end in 0,
        /// which is not a member, so both classifiers return false.
        /// </summary>
        public static int ExtractProductFromLicence(string licence)
        {
            int maint_code = 0;

            try
            {
                int hyphen_pos = licence.IndexOf("-");
                maint_code = int.Parse(licence.Substring(0, hyphen_pos));
            }
            catch { }

            return maint_code;
        }

        #endregion

        /// <summary>
        /// Set once in the constructor and used in the URL, the digest and the server-node checks.
        /// </summary>
        private string _machine_id = "";
        private string _drive_serial = "";
        private string _user_id = "";

        private const string _URL = "http://registrations.example/server_concurrent.php?";
        private const string ROOT_NODE_NAME = "licenceserver";
        private const string SERVER_NODE_NAME = "server";
        private const string SERVER_MACHINE_ID_NAME = "machineid";
        private const string SERVER_DRIVE_SERIAL_NAME = "driveserial";
        private const string SERVER_USER_ID_NAME = "userid";
        private const string SERVER_HASH_NAME = "hash";

        /// <summary>
        /// The seed varies per call, but the hash parameter is the digest of the three ids and is
        /// the same on every call.
        /// </summary>
        string getDatabaseUrl(string seed_hash)
        {
            string hash = this.digest;

            return _URL
                        + "Machine=" + _machine_id
                        + "&drive=" + _drive_serial
                        + "&user_id=" + _user_id
                        + "&seed=" + seed_hash
                        + "&hash=" + hash;
        }

        /// <summary>
        /// The reply hash must equal the SHA-1 of seed + digest + salt as an exact, case-sensitive
        /// string match.
        /// </summary>
        private bool compareHash(string seed, string ret_hash)
        {
            return String.Equals(BroadcastListener.ClientListener.GetSHA1(seed + this.digest + "<HASH_SALT>"), ret_hash);
        }

        /// <summary>
        /// Recomputed from the three ids on every access.
        /// </summary>
        string digest { get { return BroadcastListener.ClientListener.GetSHA1(_machine_id + _drive_serial + _user_id + "<HASH_SALT>"); } }

        public SilentServerDatabaseInterface(string machine_id, string drive_serial, string user_id)
        {
            _machine_id = machine_id;
            _drive_serial = drive_serial;
            _user_id = user_id;
        }

        /// <summary>
        /// Any id child that differs returns false at once, and the hash child sets the result, so
        /// the node passes only when a matching hash is present and no listed id differs. Id
        /// children that are absent are not required, and if several hash children appear the last
        /// one decides.
        /// </summary>
        bool processServerDetails(XmlElement server_node, string hash_seed)
        {
            bool server_ok = false;

            foreach (XmlElement node in server_node)
            {
                string nodeName = node.Name;
                string nodeVal = node.InnerText;
                switch (nodeName)
                {
                    // The break leaves the switch and moves to the next child, while the else
                    // returns false immediately.
                    case SERVER_MACHINE_ID_NAME: if (String.Equals(_machine_id, nodeVal)) break; else return false;
                    case SERVER_DRIVE_SERIAL_NAME: if (String.Equals(_drive_serial, nodeVal)) break; else return false; 
                    case SERVER_USER_ID_NAME: if (String.Equals(_user_id, nodeVal))break; else return false; 
                    case SERVER_HASH_NAME: server_ok = compareHash(hash_seed, nodeVal);  break; 
                }
            }

            return server_ok;
        }

        #region registration/deregistration
        //to handle licences
        public delegate void delegateLicenceRegistration(string num_licences, string product_id, string qsp_version, string maintenance, string licence, string client_name, string persistence, bool is_annual);

        /// <summary>
        /// Raised once per registration node with the collected strings; the last argument is true
        /// for annual or monthly lease codes.
        /// </summary>
        public event delegateLicenceRegistration _licence_event;

        const string REGISTRATION_ID = "registration";

        const string PRODUCT_ID = "product";
        const string LICENCE_ID = "licence";
        const string COMPUTER_ID = "computer_id";
        const string VERSION_ID = "version";
        const string NUM_LICENCE_ID = "num_licence";
        const string CLIENT_NAME_ID = "client";
        const string MAINTENANCE_ID = "maintenance";
        const string PERSISTENCE_ID = "persistence";
        const string DEREGISTRATION_ID = "deregistration";

        //To handle licence kill requests
        public delegate void delegateLicenceKill(string licence);
        /// <summary>
        /// Raised once for each "product" child of a deregistration node.
        /// </summary>
        public event delegateLicenceKill _licence_kill_event;

        /// <summary>
        /// Passes each "product" child's inner text to _licence_kill_event and ignores all other
        /// children; nothing happens when no handler is subscribed.
        /// </summary>
        void processDeregistrationNode(XmlElement registration_node)
        {

            foreach (XmlElement node in registration_node)
            {
                string nodeName = node.Name;
                string nodeVal = node.InnerText;

                if (nodeName == PRODUCT_ID)
                {
                    if (_licence_kill_event != null)
                    {
                        _licence_kill_event(nodeVal);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the known children, keeping the last one where a name repeats; missing children
        /// stay empty strings.
        /// </summary>
        void processRegistrationNode(XmlElement registration_node)
        {
            string num_licences = "";
            string product_id = "";
            string qsp_version = "";
            string maintenance = "";
            string licence = "";
            string client_name = "";
            string persistence = "";

            foreach (XmlElement node in registration_node)
            {
                string nodeName = node.Name;
                string nodeval = node.InnerText;

                switch (node.Name)
                {
                    case PRODUCT_ID: product_id = nodeval; break;
                    case LICENCE_ID: licence = nodeval; break;
                    case VERSION_ID: qsp_version = nodeval; break;
                    case NUM_LICENCE_ID: num_licences = nodeval; break;
                    case CLIENT_NAME_ID: client_name = nodeval; break;
                    case MAINTENANCE_ID: maintenance = nodeval; break;
                    case PERSISTENCE_ID: persistence = nodeval; break;
                }
            }

            if (_licence_event != null)
            {
                int product = ExtractProductFromLicence(licence);

                // For example, licence "16-..." gives 16, an annual code, so the flag is true; a
                // licence with no hyphen gives 0 and the flag is false.
                bool is_tentant_licence = IsAnnualLicence((WEB_PRODUCT_TYPES)product) || IsMonthlyLicence((WEB_PRODUCT_TYPES)product);

                _licence_event(num_licences, product_id, qsp_version, maintenance, licence, client_name, persistence, is_tentant_licence);
            }
        }

        /// <summary>
        /// Any failure, whether network, XML or a handler exception, is swallowed, so a failed poll
        /// raises nothing and reports nothing.
        /// </summary>
        public void checkOnlineLicence()
        {
            try
            {
                WebClient data_client = new WebClient();
                string hash_seed = Guid.NewGuid().ToString(); //new key for each call

                // A fresh seed means a reply hash computed for one request does not match the next
                // request.
                string database_url = getDatabaseUrl(hash_seed);

                string ret_string = data_client.DownloadString(database_url);

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps the parser from fetching external DTDs or entities named
                // in the downloaded reply.
                xmlDoc.XmlResolver = null;

                xmlDoc.LoadXml(ret_string);

                XmlElement rootNode = xmlDoc.DocumentElement;
                string rootNodeName = rootNode.Name;

                // Replies with any other root are ignored entirely.
                if (String.Equals(ROOT_NODE_NAME, rootNodeName))
                {
                    foreach (XmlElement node in rootNode)
                    {
                        rootNodeName = node.Name;
                        switch (rootNodeName)
                        {
                            case SERVER_NODE_NAME:
                                // A failed server check returns at once, skipping all remaining
                                // children of the reply.
                                if (!processServerDetails(node, hash_seed))
                                {
                                    return;
                                } break;
                            case REGISTRATION_ID: processRegistrationNode(node); break;
                            case DEREGISTRATION_ID: processDeregistrationNode(node); break;
                        }
                    }
                }
            }
            catch (Exception err)
            {

            }
        }
        #endregion
    }
}
