/*
 * Finds licence servers over UDP. A login request goes to every host added by name and to
 * broadcast, on every server port. Replies come back through the listener callback, and
 * serverReply parses their XML server-details block. Each distinct server gets one
 * RemoteLicenceServer in a list shared under a lock, and later replies only refresh its address,
 * port and details. displayRemoteServer opens a window that asks for licence details once TCP is
 * up, and redraws it whenever the server raises its update events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Command_Console;

namespace SyneRio.LicenceServerManager
{
    /// <summary>
    /// Finds the licence servers that answer the manager's login, keeps one RemoteLicenceServer for
    /// each, and shows the licence details a server reports.
    /// </summary>
    public class LicenceServerManagerController
    {
        /// <summary>
        /// Raised only when a server is seen for the first time, never when a known server is
        /// updated.
        /// </summary>
        public delegate void delegateAddServerToList(RemoteLicenceServer server);
        public event delegateAddServerToList _addServerToList;
        /// <summary>
        /// Optional log sink; log is a no-op while nothing is subscribed.
        /// </summary>
        public event delegateLogMessage _udpMessageLog;

        /// <summary>
        /// One listener is used both for sending requests and for receiving every reply.
        /// </summary>
        public ClientListener _udpListener = new ClientListener(0);

        /// <summary>
        /// Holds distinct resolved addresses; addServer never adds a null or repeated address.
        /// </summary>
        private List<IPAddress> _hosts = new List<IPAddress>();
        /// <summary>
        /// Read and changed only inside lock(_servers) in serverReply.
        /// </summary>
        private List<RemoteLicenceServer> _servers = new List<RemoteLicenceServer>();

        public LicenceServerManagerController()
        {
            // Subscribed in the constructor so replies to the first connect already reach
            // serverReply.
            _udpListener._delegateDisplayConnection += new delegateDisplayConnection(serverReply);
        }

        void log(string message)
        {
            if (_udpMessageLog != null)
            {
                _udpMessageLog(message);
            }
        }

        public void addServer(string hostname)
        {
            // A hostname that does not resolve gives null and is skipped; adding the same host
            // twice stores it once.
            IPAddress address = SocketListener.getIpAddressFromHostname(hostname);
            if (address != null && !_hosts.Contains(address))
            {
                _hosts.Add(address);
            }
        }

        public bool openPorts()
        {
            // Listens on 0 and logs the resulting ListenPort together with whether listening
            // succeeded.
            bool listening = _udpListener.listen(0);
            log("Manager listening on UDP " + _udpListener.ListenPort + " " + listening);
            return listening;
        }

        /// <summary>
        /// Sends the login to every added host and to broadcast, on each licence server port.
        /// </summary>
        public void connect()
        {
            // For each port, each named host is contacted and then broadcast; for example 2 ports
            // and 3 hosts send 2 × (3 + 1) = 8 logins.
            foreach (int port in LicenceClientManagerInterface.ServerUDPPorts)
            {
                foreach (IPAddress host in _hosts)
                {
                    connect(new IPEndPoint(host, port));
                }
                // Broadcast also reaches servers that were never added by name. A server may then
                // answer twice, and compareServer in serverReply folds those replies into one
                // entry.
                connect(new IPEndPoint(IPAddress.Broadcast, port));
            }
        }

        public void connect(IPEndPoint server_endpoint)
        {
            // The login is only the manager message header carrying the LOGIN request, with no
            // further body.
            _udpListener.sendUnheadedMessage(server_endpoint,
                LicenceClientManagerInterface.createManagerMessageHeader(LicenceClientManagerInterface.MANAGER_REQUEST.LOGIN));
        }

        /// <summary>
        /// A reply that carries the server's details adds that server, or updates it when it is
        /// already known.
        /// </summary>
        void serverReply(IPEndPoint endpoint, string message)
        {
            // The XML is taken from the first '<' on, so anything before it is skipped; a reply
            // with no '<' carries no details and is dropped.
            int xml_start = message.IndexOf('<');
            if (xml_start < 0)
            {
                return;
            }

            ServerDetails details = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, DTDs or external entities named in the reply are not fetched
                // while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(message.Substring(xml_start));
                // A reply whose root has no INFO_HEADER child leaves details null and is ignored
                // below.
                XmlElement info = doc.DocumentElement[ServerDetails.INFO_HEADER];
                if (info != null)
                {
                    details = ServerDetails.createFromXml(info);
                }
            }
            catch (XmlException err)
            {
                // Only malformed XML is caught here; it is logged and the reply dropped.
                log("Invalid server reply " + err.Message);
            }
            if (details == null)
            {
                return;
            }

            RemoteLicenceServer server = null;
            lock (_servers)
            {
                // Servers are matched on their reported details, not on endpoint. A known server
                // answering from a new address or port is therefore updated in place to that
                // latest endpoint.
                server = _servers.Find(delegate(RemoteLicenceServer known) { return known.compareServer(details); });
                if (server != null)
                {
                    server._server_address = endpoint.Address;
                    server._udp_port = endpoint.Port;
                    server.updateServerDetails(details);
                    // Returning while still in the lock means an update is neither logged nor
                    // passed to _addServerToList.
                    return;
                }
                server = new RemoteLicenceServer(endpoint.Address, endpoint.Port, details);
                _servers.Add(server);
            }

            // Logging and the event run after the lock is released, so subscribers never hold it.
            log("Licence server found " + server);
            if (_addServerToList != null)
            {
                _addServerToList(server);
            }
        }

        void requestLicenceDetails(RemoteLicenceServer server)
        {
            // Sent by UDP to the address and port of the server's most recent reply.
            _udpListener.sendUnheadedMessage(new IPEndPoint(server.ServerIpAddress, server.UDPPort),
                LicenceClientManagerInterface.createManagerMessageHeader(LicenceClientManagerInterface.MANAGER_REQUEST.REQUEST_LICENCE_DETAILS));
        }

        /// <summary>
        /// Opens a window with the server's details; once the TCP link is up, the licence details
        /// are asked for and the window shows them as they arrive.
        /// </summary>
        public void displayRemoteServer(RemoteLicenceServer server)
        {
            Form window = new Form();
            window.Text = "Licence Server " + server.ServerId.ComputerName;
            window.Size = new Size(520, 420);
            TextBox details = new TextBox();
            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = ScrollBars.Both;
            details.Dock = DockStyle.Fill;
            details.Text = describeServer(server);
            window.Controls.Add(details);

            // One handler serves both info events. BeginInvoke moves the redraw onto the window's
            // thread, and the InvalidOperationException it throws when the window has no handle,
            // such as after closing, is ignored.
            RemoteLicenceServer.delegateServerUpdate update = delegate(RemoteLicenceServer changed)
            {
                try
                {
                    window.BeginInvoke(new MethodInvoker(delegate { details.Text = describeServer(changed); }));
                }
                catch (InvalidOperationException)
                {
                }
            };
            // Licence details are requested only when the TCP connect reports success.
            TCPClient.delegateConnected connected = delegate(bool success)
            {
                log("TCP connect to " + server + " " + success);
                if (success)
                {
                    requestLicenceDetails(server);
                }
            };
            server._generalLicenceInfo += update;
            server._detailedLicenceInfo += update;
            server._tcpClient._tcpConnected += connected;
            // Unsubscribing on close stops the server from updating a closed window or requesting
            // details for it later.
            window.FormClosed += delegate
            {
                server._generalLicenceInfo -= update;
                server._detailedLicenceInfo -= update;
                server._tcpClient._tcpConnected -= connected;
            };
            // Handlers are attached and the window shown before any request, so an early reply or
            // connect is not missed.
            window.Show();

            // An existing connection raises no connected event, so the request is sent directly
            // instead of after ConnectTCP.
            if (server.isTCPConnected)
            {
                requestLicenceDetails(server);
            }
            else
            {
                server.ConnectTCP();
            }
        }

        /// <summary>
        /// The server's identity and ports, then each product's permissions, issued count and
        /// clients.
        /// </summary>
        public static string describeServer(RemoteLicenceServer server)
        {
            // Three identity lines come first. Each permission then adds a blank line, its text,
            // an "Issued:" count and one indented line per client, so two products with one client
            // each give 3 + 2 × 4 = 11 lines.
            StringBuilder text = new StringBuilder();
            ServerDetails id = server.ServerId;
            text.AppendLine("Computer: " + id.ComputerName);
            text.AppendLine("Address: " + server.ServerIpAddress + "  UDP: " + server.UDPPort + "  TCP: " + id.TCPPort);
            text.AppendLine("CPU: " + id.CPUId + "  BIOS: " + id.BiosSerial + "  Hard drive: " + id.HardDriveSerial);
            foreach (LicencePermissions permission in server.getLicencePermissions)
            {
                text.AppendLine();
                text.AppendLine(permission.ToString());
                text.AppendLine("Issued: " + server.numLicencesIssued(permission.Product));
                foreach (QSClient client in server.getClients(permission.Product))
                {
                    text.AppendLine("    " + client);
                }
            }
            return text.ToString();
        }
    }
}
