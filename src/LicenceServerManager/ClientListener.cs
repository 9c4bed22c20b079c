/*
 * Exchanges signed UDP datagrams. Outgoing text is prefixed with the local listen port and
 * followed by a SHA-1 hex digest of that text plus a shared key, then sent through one
 * broadcast-enabled socket. listen binds a UdpClient and starts an asynchronous receive loop. In
 * that loop, recv recomputes the digest and, when it matches, raises _delegateDisplayConnection
 * with the sender's address and the port named in the message. Call listen before sending, because
 * the port prefix stays 0 until then; failures are reported only through _udpMessageLog, never
 * thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace SyneRio.LicenceServerManager
{
    public class ClientListener
    {
        public const string MESSAGE_CLIENT = "QsLicenceClient";
        bool _connected = false;
        const string SECRET_KEY = "SECRET_KEY_PLACEHOLDER";
        int _listen_port = 0;

        public event delegateLogMessage _udpMessageLog;
        public event delegateDisplayConnection _delegateDisplayConnection;
        
           
        UdpClient _usck = null;
        public int ListenPort
        {
            get { return _listen_port; }
        }

        int _server_tcp_port;

        /// <summary>
        /// One send socket shared by all three send methods; broadcast is enabled in the
        /// constructor, so sending_end_point may be a broadcast address.
        /// </summary>
        Socket _sending_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        public ClientListener(int tcp_port)
        {
            _server_tcp_port = tcp_port;
            _sending_socket.EnableBroadcast = true;
            // Sets the IP don't-fragment flag on every datagram this socket sends.
            _sending_socket.DontFragment = true; 
        }

        public void clientSendMessage(IPEndPoint sending_end_point, string message)
        {

            try
            {
                // The wire format is "<listen port> <message> <hash>": with port 5000 and message
                // "ping", the text "5000 ping" plus the key is hashed and "5000 ping <40 hex
                // chars>" is sent.
                string result = _listen_port.ToString() + " "  + message;

                string hash = GetSHA1(result + SECRET_KEY);
                int send_res = _sending_socket.SendTo(Encoding.ASCII.GetBytes(result + " " + hash),
                    sending_end_point);
                if (_udpMessageLog != null)
                {
                    _udpMessageLog("clientSendMessage result = " + send_res.ToString() + " " + result + " " + sending_end_point.Address + " " + sending_end_point.Port.ToString());
                }
            }
            catch (Exception ex)
            {
                if (_udpMessageLog != null)
                {
                    _udpMessageLog("clientSendMessage error " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds and sends exactly what clientSendMessage does; only the log line differs, adding
        /// the hash.
        /// </summary>
        public void sendUnheadedMessage(IPEndPoint sending_end_point, string message)
        {

            try
            {
                string result = _listen_port.ToString() + " " + message;

                string hash = GetSHA1(result + SECRET_KEY);
                int send_res = _sending_socket.SendTo(Encoding.ASCII.GetBytes(result + " " + hash),
                    sending_end_point);
                if (_udpMessageLog != null)
                {
                    _udpMessageLog("SendMessage send result = " + send_res.ToString() + " " + result + " " + hash + " " + sending_end_point.Address + " " + sending_end_point.Port.ToString());
                }
            }
            catch (Exception ex)
            {
                if (_udpMessageLog != null)
                {
                    _udpMessageLog("SendMessage error " + ex.Message);
                }
            }
        }


        
        public void sendMessage(IPEndPoint sending_end_point, string message)
        {
            
            try
            {
                // Same format as the other senders, but QsLicenceServer is inserted after the
                // port, so the hash covers that token too.
                string result = _listen_port.ToString() + " QsLicenceServer " + message;

                string hash = GetSHA1(result + SECRET_KEY);
               int send_res =  _sending_socket.SendTo(Encoding.ASCII.GetBytes(result + " " + hash),
                    sending_end_point);
               if (_udpMessageLog != null) {
                   _udpMessageLog("SendMessage send result = " + send_res.ToString() + " " + result + " " + hash + " " + sending_end_point.Address + " " + sending_end_point.Port.ToString());
               }
            }
            catch (Exception ex) {
                if (_udpMessageLog != null) {
                    _udpMessageLog("SendMessage error " + ex.Message);
                }
            }
        }

        void  recv(IAsyncResult res) {

            // Starting endpoint only; EndReceive replaces it with the datagram's source address.
            IPEndPoint ip_endpoint = new IPEndPoint(IPAddress.Any , 0);

            try
            {
                byte[] data = _usck.EndReceive(res, ref ip_endpoint);
                    
                string message = Encoding.ASCII.GetString(data);
                string address_str = ip_endpoint.Address.ToString();

                string stat = address_str + ": " + message;

                string[] parts = message.Split(' ');
                if (_udpMessageLog != null) {
                    _udpMessageLog("Receive UDP " + message);
                }
                int tcp_port = 0;
                string str_hash = "";

                string result_message = "";
                // Needs at least a port, one word and a hash, so shorter datagrams are dropped
                // without a log entry; a non-numeric first field makes int.Parse throw, which the
                // catch logs.
                if (parts.Length > 2)
                {
                    tcp_port = int.Parse(parts[0]);
                    str_hash = parts[parts.Length - 1];
                    // Cuts off the trailing hash and trims the separating space, rebuilding
                    // exactly the text the sender hashed.
                    result_message = message.Substring(0, message.Length - str_hash.Length).Trim();
                    string hash_result = GetSHA1(result_message + SECRET_KEY);
                    // The comparison ignores case, so digests in upper- or lower-case hex both
                    // match.
                    if (string.Compare(hash_result, str_hash, true) == 0)
                    {
                        // Pairs the datagram's source IP with the port the sender wrote in its
                        // first field, not with the UDP source port.
                        IPEndPoint endPoint = new IPEndPoint(ip_endpoint.Address, tcp_port);
                        if (_delegateDisplayConnection != null)
                        {
                            _delegateDisplayConnection(endPoint, result_message);
                        }
                    }
                    else {
                        if (_udpMessageLog != null) {
                            _udpMessageLog("Invalid Hash " + hash_result + " " + str_hash);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                if (_udpMessageLog != null) { 
                    _udpMessageLog("Receve error " + ex.Message);
                }
            }
            // Re-arms the receive outside the try, so a malformed datagram or a parse error does
            // not end the loop.
            _usck.BeginReceive(new AsyncCallback(recv), null);
            
        }

        /// <summary>
        /// Returns 40 lowercase hex characters, two per digest byte, formatted with x2.
        /// </summary>
        public static string GetSHA1(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            SHA1Managed sha1 = new SHA1Managed();
            string signature = "";
            foreach (byte b in sha1.ComputeHash(bytes))
            {
                signature += string.Format("{0:x2}", b);
            }
            return signature;
        }


        public bool listen(int udp_port)
        {
            // Only the first successful call binds; later calls return true without rebinding, and
            // after a failed bind _connected stays false so a retry can try again.
            if (!_connected )
            {
                try
                {
                    _usck = new UdpClient(udp_port);
                    _usck.BeginReceive(new AsyncCallback(recv), null);

                    // Read back from the bound socket, because passing udp_port 0 lets the
                    // operating system pick a free port.
                    _listen_port = ((IPEndPoint)_usck.Client.LocalEndPoint).Port;

                    _connected = true;
                }
                catch (Exception)
                {

                }
            }
            return _connected;
        }

    }
}
