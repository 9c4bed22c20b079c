/*
 * Keeps a client-side picture of one remote licence server: its address, UDP port, server details,
 * per-product licence permissions, issue counts and connected-client lists. After ConnectTCP
 * succeeds, incoming TCP blocks are collected as ASCII text until a block containing a zero byte
 * arrives. The text is then cut at each XML declaration, and each document is decoded in turn.
 * Server-header documents send general licence messages into the permission arrays and detailed
 * messages into the per-product client dictionaries. Each load raises the matching event, so
 * subscribers can re-read the state through the getters. All per-product storage is indexed by the
 * QSPRODUCT value cast to int and is sized to four in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Net;

using Command_Console;

namespace SyneRio.LicenceServerManager
{
    public class RemoteLicenceServer
    {
        /// <summary>
        /// Signature shared by the three update events; the handler receives this instance and
        /// reads whatever changed through its public getters.
        /// </summary>
        public delegate void delegateServerUpdate(RemoteLicenceServer server);
        /// <summary>
        /// Marker used to cut the accumulated TCP text into separate XML documents.
        /// </summary>
        const string XML_START_TEXT = "<?xml";

        /// <summary>
        /// One dictionary per product, indexed by (int)QSPRODUCT and keyed by
        /// QSClient.DictionaryKey; the constructor creates exactly four, and the loaders check the
        /// index against Count before touching one.
        /// </summary>
        private List<Dictionary<string, QSClient>> _connection_list = new List<Dictionary<string, QSClient>>();
        /// <summary>
        /// Parallel to _permissions_issue_count: slot i holds the permissions for the product whose
        /// enum value is i, and both slots are written together in updateLicencePermissions.
        /// </summary>
        private LicencePermissions[] _licencePermissions;
        private int[] _permissions_issue_count;
        public int _udp_port;

        public IPAddress _server_address;
        private ServerDetails _server_details;

        public event delegateServerUpdate _generalLicenceInfo;
        public event delegateServerUpdate _detailedLicenceInfo;
        public event delegateServerUpdate _serverDetailsChanged;

        public TCPClient _tcpClient = new TCPClient();

        /// <summary>
        /// Connected means the client reports CONNECTED and the link is still alive;
        /// tcpConnectionDropped covers the other case, where the status still says CONNECTED but
        /// the link is gone.
        /// </summary>
        public bool isTCPConnected { get { return _tcpClient.ConnectStatus == TCPClient.CONNECT_STATUS.CONNECTED && _tcpClient.IsStillConnected; } }
        public bool tcpConnectionDropped { get { return _tcpClient.ConnectStatus == TCPClient.CONNECT_STATUS.CONNECTED && !_tcpClient.IsStillConnected; } }

        public bool ConnectTCP()
        {
            // The port comes from whichever ServerDetails was stored last, whether by the
            // constructor, updateServerDetails or a decoded info header.
            bool connect_tcp = _tcpClient.connect(_server_address, _server_details.TCPPort);

            if (connect_tcp)
            {
                // The handler is attached only on success, and each successful call adds one more
                // subscription, so every block is handled once per successful call.
                _tcpClient._dataReceived += new TCPClient.delegateReceiveData(_tcpClient__dataReceived);
            }

            return connect_tcp;
        }

        /// <summary>
        /// Text received so far for the current batch; only _tcpClient__dataReceived appends to it,
        /// and it is reset to empty after a final block has been decoded.
        /// </summary>
        string _tcp_string_accum = "";

        /// <summary>
        /// Parses one XML document; text that fails to load, or has a different root, is dropped
        /// without notice because every exception is caught at the bottom.
        /// </summary>
        void decodeXmlDoc(string xml_string)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps LoadXml from fetching external DTDs or entities while
                // parsing server text.
                xmlDoc.XmlResolver = null;

                xmlDoc.LoadXml(xml_string);

                XmlElement rootNode = xmlDoc.DocumentElement;
                string rootNodeName = rootNode.Name;

                // Only documents whose root is the server header are processed, and their child
                // elements are handled in document order.
                if (string.Equals(rootNodeName, LicenceClientManagerInterface.SERVER_HEADER_ROOT))
                {

                    foreach (XmlElement node in rootNode)
                    {
                        rootNodeName = node.Name;
                        switch (rootNodeName)
                        {
                            case ServerDetails.INFO_HEADER:
                                ServerDetails pc_info = ServerDetails.createFromXml(node);

                                if (_server_details != pc_info)
                                {
                                    return;
                                }

                                _server_details = pc_info;

                                break;

                            // Message children are routed by their type attribute and unknown
                            // types are ignored; an exception inside one message is caught here,
                            // so later siblings are still processed.
                            case LicenceClientManagerInterface.MESSAGE_DATA:
                                try
                                {
                                    string messageNodeType = node.GetAttribute(LicenceClientManagerInterface.MESSAGE_DATA_TYPE);

                                    switch (messageNodeType)
                                    {
                                        case LicenceClientManagerInterface.GENERAL_LICENCE_TYPE: loadGeneralLicenceInfo(node); break;

                                        case LicenceClientManagerInterface.DETAIL_LICENCE_TYPE: loadDetailedLicenceInfo(node); break;
                                    }
                                }
                                catch (Exception err)
                                {
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Runs once for each TCP block. Blocks are appended until one containing a zero byte marks
        /// the end of a batch, and only then is the batch split and decoded.
        /// </summary>
        void _tcpClient__dataReceived(byte[] data)
        {
            try
            {

                // The zero byte only marks the end of the batch; the whole block, including that
                // byte, is still converted and appended.
                bool final_block = data.Contains<byte>(0);

                // Trim removes leading and trailing whitespace from each block before it is
                // appended, so whitespace at block edges never reaches the XML parser.
                string rec_string = Encoding.ASCII.GetString(data).Trim();
                _tcp_string_accum += rec_string;

                if (final_block)
                {
                    // Searching from index 1 skips the declaration at position 0, so the hit is
                    // the start of the next document. For "<?xml..A<?xml..B" the loop decodes the
                    // A document and keeps the B document, and it ends when only one declaration
                    // is left.
                    int xml_start = _tcp_string_accum.IndexOf(XML_START_TEXT, 1);

                    while (xml_start > 0)
                    {
                        string xml_string = _tcp_string_accum.Substring(0, xml_start);
                        decodeXmlDoc(xml_string);
                        _tcp_string_accum = _tcp_string_accum.Substring(xml_start);
                        xml_start = _tcp_string_accum.IndexOf(XML_START_TEXT, 1);
                    }

                    // The last (or only) document is decoded after the loop, and the accumulator
                    // is cleared so the next batch starts empty.
                    decodeXmlDoc(_tcp_string_accum.Trim());
                    _tcp_string_accum = "";
                }
            }
            catch (Exception err)
            {
            }
        }

        public int UDPPort { get { return _udp_port; } }
        public LicencePermissions[] getLicencePermissions { get { return _licencePermissions; } }
        public IPAddress ServerIpAddress { get { return _server_address; } }
        public ServerDetails ServerId { get { return _server_details; } }


        /// <summary>
        /// Falls back to a fixed text whenever building the description throws, for example when
        /// the details or the address is null.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return _server_details.ComputerName + " " + this.ServerIpAddress.ToString() + " UDP: " + UDPPort.ToString() + " TCP:" + _server_details.TCPPort.ToString();
            }
            catch
            {
                return "RemoteLicenceServer - Unknown";
            }
        }

        /// <summary>
        /// Always replaces the stored details, but raises _serverDetailsChanged only when the TCP
        /// port differs, so changes to other fields are stored silently; the current details must
        /// not be null.
        /// </summary>
        public void updateServerDetails(ServerDetails server_details)
        {
            bool change_tcp_port = (_server_details.TCPPort != server_details.TCPPort);
            _server_details = server_details;

            if (change_tcp_port && _serverDetailsChanged != null)
            {
                _serverDetailsChanged(this);
            }
        }

        /// <summary>
        /// Seeds four products with blank permissions (zero counts, empty text, the current time,
        /// default persistence) and empty client dictionaries, so indexes 0 to 3 never hold null.
        /// </summary>
        public RemoteLicenceServer(IPAddress server_address, int remote_port, ServerDetails server_details)
        {
            _udp_port = remote_port;
            _server_address = server_address;
            _server_details = server_details;
            _licencePermissions = new LicencePermissions[4];
            _permissions_issue_count = new int[4];

            for (int loop = 0; loop < 4; loop++)
            {
                _permissions_issue_count[loop] = 0;
                Dictionary<string, QSClient> new_list = new Dictionary<string, QSClient>();
                _connection_list.Add(new_list);

                // The loop index is cast straight to QSPRODUCT, so entry i describes the product
                // whose enum value is i.
                _licencePermissions[loop] = new LicencePermissions((QSClient.QSPRODUCT)loop, 0, 0, "", DateTime.Now, LicencePermissions.DEFAULT_PERSISTENCE,true);
            }
        }

        /// <summary>
        /// Equal means CompareTo returns zero; the ordering that CompareTo defines belongs to
        /// ServerDetails.
        /// </summary>
        public bool compareServer(ServerDetails test_server_details)
        {
            return (_server_details.CompareTo(test_server_details) == 0);
        }


        #region manageLicencePermissions

        /// <summary>
        /// Null permissions are ignored, and so are products whose index falls past the array: a
        /// product with value 5 leaves both arrays unchanged.
        /// </summary>
        void updateLicencePermissions(LicencePermissions new_permissions, int num_issued)
        {
            if (new_permissions == null)
            {
                return;
            }

            int index = (int)new_permissions.Product;

            if (index < _licencePermissions.Length)
            {
                _licencePermissions[index] = new_permissions;
                _permissions_issue_count[index] = num_issued;
            }
        }

        /// <summary>
        /// An out-of-range product gives 0, because the index exception is caught.
        /// </summary>
        public int numLicencesIssued(QSClient.QSPRODUCT product)
        {
            int num_issued = 0;

            try
            {
                num_issued = _permissions_issue_count[(int)product];
            }
            catch
            {
            }

            return num_issued;
        }

        /// <summary>
        /// Reads one licenceinfo element. The last "permission" child wins, and a missing
        /// "numissued" stores a count of 0. If numissued fails to parse, the catch skips the update
        /// entirely, so permissions and count are never stored half-changed.
        /// </summary>
        void loadLicenceInfo(XmlElement message_node)
        {
            LicencePermissions new_permissions = null;
            int num_issued = 0;

            try
            {
                foreach (XmlElement node in message_node)
                {
                    switch (node.Name)
                    {
                        case "permission":
                            new_permissions = LicencePermissions.generateFromXML(node);
                            break;

                        case "numissued":
                            num_issued = int.Parse(node.InnerText);
                            break;
                    }
                }

                if (new_permissions != null)
                {
                    updateLicencePermissions(new_permissions, num_issued);
                }
            }
            catch { }
        }


        #endregion

        #region manageLicenceDetails
        /// <summary>
        /// Returns a new array holding the dictionary's values in enumeration order, so callers can
        /// keep it while later messages rebuild the list. The product value must be below four,
        /// because _connection_list is indexed without a check.
        /// </summary>
        public QSClient[] getClients(QSClient.QSPRODUCT product)
        {
            int product_index = (int)product;
            Dictionary<string, QSClient> dic = _connection_list[product_index];

            QSClient[] clients = new QSClient[dic.Count];
            int disSel = 0;

            foreach (KeyValuePair<string, QSClient> pair in dic)
            {
                clients[disSel] = pair.Value;
                disSel++;
            }

            return clients;
        }

        /// <summary>
        /// A client that fails to decode (null) is ignored. Existing keys are overwritten, so
        /// duplicate DictionaryKeys collapse to the latest client.
        /// </summary>
        void addClientToConnectedList(XmlElement node)
        {
            QSClient client = QSClient.decodeXML(node);

            if (client != null)
            {
                int product_index = (int)client.Product;

                if (product_index < _connection_list.Count)
                {
                    Dictionary<string, QSClient> dic = _connection_list[product_index];
                    if (dic.ContainsKey(client.DictionaryKey))
                    {
                        dic[client.DictionaryKey] = client;
                    }
                    else
                    {
                        dic.Add(client.DictionaryKey, client);
                    }
                    
                    _connection_list[product_index] = dic;
                }
            }
        }

        /// <summary>
        /// Clears the product's list first, so each message fully replaces it and clients absent
        /// from the message disappear. Only "clientdetail" children are added, and each one goes
        /// into the list of its own decoded product.
        /// </summary>
        void reloadConnectedProductList(XmlElement nodes, QSClient.QSPRODUCT product_type)
        {
            int index = (int)product_type;

            if (index < _connection_list.Count)
            {
                _connection_list[index].Clear();

                foreach (XmlElement node in nodes)
                {
                    string nodeName = node.Name;

                    switch (nodeName)
                    {
                        case "clientdetail":
                            addClientToConnectedList(node);
                            break;
                    }
                }
            }
        }
 
        /// <summary>
        /// Each product-clients child rebuilds one product's list. The event fires once after all
        /// children, even when none matched.
        /// </summary>
        public void loadDetailedLicenceInfo(XmlElement message_node)
        {
            foreach (XmlElement node in message_node)
            {
                string nodeName = node.Name;
                switch (nodeName)
                {
                    case LicenceClientManagerInterface.PRODUCT_CLIENTS_TYPE:
                        string attributeName = node.GetAttribute(LicenceClientManagerInterface.MESSAGE_DATA_TYPE);
                        QSClient.QSPRODUCT product_type = QSClient.getProductType(attributeName);

                        reloadConnectedProductList(node, product_type);
                        break;
                }
            }

            if (_detailedLicenceInfo != null)
            {
                _detailedLicenceInfo(this);
            }
        }

        /// <summary>
        /// The event fires after each licenceinfo child, so a message with three entries raises
        /// _generalLicenceInfo three times.
        /// </summary>
        public void loadGeneralLicenceInfo(XmlElement message_node)
        {
            foreach (XmlElement node in message_node)
            {
                string nodeName = node.Name;
                switch (nodeName)
                {
                    case "licenceinfo":
                        loadLicenceInfo(node);

                        if (_generalLicenceInfo != null)
                        {
                            _generalLicenceInfo(this);
                        }
                        break;
                }
            }
        }

        #endregion


    }
}
