// Stand-in for the concurrent licence server, a separate product that is not available here. It answers
// on this machine only: a manager's login with its own server details, a request for licence details
// over TCP with its (empty) permissions, and every client's licence request with a refusal, never
// LICENCE_SUCCESS. Usage: LicenceServerStandIn.exe [udp port, default 777] [refusal code, default
// LICENCE_NOT_REGISTERED]. Each reply is signed with SHA-1 of its text and the key string of the listener
// that reads it, as SocketListener.cs and ClientListener.cs hold them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Command_Console;

namespace LicenceServerStandIn
{
    static class Program
    {
        const string CLIENT_KEY = "<UDP_SECRET_KEY>";
        const string MANAGER_KEY = "SECRET_KEY_PLACEHOLDER";
        static readonly DateTime _started = DateTime.Now;
        static List<Socket> _tcp_clients = new List<Socket>();
        static int _tcp_port;

        static string Sign(string text, string key)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in new SHA1Managed().ComputeHash(Encoding.ASCII.GetBytes(text + key)))
            {
                hex.Append(b.ToString("x2"));
            }
            return text + " " + hex;
        }

        static string Time(DateTime time)
        {
            return time.ToString("d-MMM-yy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        static int Main(string[] args)
        {
            int udp_port = args.Length > 0 ? int.Parse(args[0]) : 777;
            QSClient.LICENCE_RETURN refusal = args.Length > 1
                ? (QSClient.LICENCE_RETURN)Enum.Parse(typeof(QSClient.LICENCE_RETURN), args[1])
                : QSClient.LICENCE_RETURN.LICENCE_NOT_REGISTERED;
            if (refusal == QSClient.LICENCE_RETURN.LICENCE_SUCCESS)
            {
                refusal = QSClient.LICENCE_RETURN.LICENCE_NOT_REGISTERED;
            }

            TcpListener listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            _tcp_port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(delegate()
            {
                while (true)
                {
                    Socket client = listener.AcceptSocket();
                    lock (_tcp_clients) { _tcp_clients.Add(client); }
                }
            }) { IsBackground = true }.Start();

            UdpClient udp = new UdpClient(udp_port);
            udp.EnableBroadcast = true;
            Console.WriteLine("Licence server stand-in on UDP " + udp_port + ", TCP " + _tcp_port);
            while (true)
            {
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                string message = Encoding.ASCII.GetString(udp.Receive(ref sender));
                try
                {
                    Answer(udp, udp_port, sender.Address, message, refusal);
                }
                catch (Exception err)
                {
                    Console.WriteLine("Ignored " + message + ": " + err.Message);
                }
            }
        }

        static void Answer(UdpClient udp, int udp_port, IPAddress sender, string message, QSClient.LICENCE_RETURN refusal)
        {
            string[] parts = message.Split(' ');
            string body = message.Substring(0, message.LastIndexOf(' '));
            IPEndPoint reply_to = new IPEndPoint(sender, int.Parse(parts[0]));
            string reply = null;

            if (parts[1] == "QsLicenceClient" && Sign(body, CLIENT_KEY) == message)
            {
                // port, tag, product, version, key, computer, user, profile, request
                if (parts[8] == ((int)QSClient.LICENCE_REQUEST.REQUEST_LICENCE).ToString())
                {
                    reply = Sign(udp_port + " QsLicenceServer " + parts[4] + " " + (int)refusal, CLIENT_KEY);
                }
            }
            else if (parts[1] == "QsLicenceManager" && Sign(body, MANAGER_KEY) == message)
            {
                switch (int.Parse(parts[2]))
                {
                    case 0: // LOGIN
                        reply = Sign(udp_port + " QsLicenceServer " + ServerInfo(), MANAGER_KEY);
                        break;
                    case 3: // REQUEST_LICENCE_DETAILS
                        SendLicenceDetails();
                        break;
                }
            }
            if (reply != null)
            {
                byte[] data = Encoding.ASCII.GetBytes(reply);
                udp.Send(data, data.Length, reply_to);
                Console.WriteLine("Answered " + reply_to + ": " + reply);
            }
        }

        static string ServerInfo()
        {
            return "<?xml version=\"1.0\"?><qslicenceserver><serverinfo><appversion>1.0</appversion><startuptime>" + Time(_started)
                + "</startuptime><currenttime>" + Time(DateTime.Now) + "</currenttime><computername>" + Dns.GetHostName()
                + "</computername><biosserial>stand-in</biosserial><cpuid>stand-in</cpuid><harddrive>stand-in</harddrive><port>"
                + _tcp_port + "</port></serverinfo></qslicenceserver>";
        }

        /// <summary>No licence is registered: every product has none, and none is issued.</summary>
        static void SendLicenceDetails()
        {
            XmlDocument doc = new XmlDocument();
            StringBuilder general = new StringBuilder("<?xml version=\"1.0\"?><qslicenceserver><messagedata type=\"generalLicence\">");
            StringBuilder detail = new StringBuilder("<?xml version=\"1.0\"?><qslicenceserver><messagedata type=\"detailLicence\">");
            foreach (QSClient.QSPRODUCT product in Enum.GetValues(typeof(QSClient.QSPRODUCT)))
            {
                LicencePermissions none = new LicencePermissions(product, 0, 0, "", DateTime.Today, LicencePermissions.DEFAULT_PERSISTENCE, false);
                general.Append("<licenceinfo>" + none.encodeXML(doc).OuterXml + "<numissued>0</numissued></licenceinfo>");
                detail.Append("<productclients type=\"" + product + "\"></productclients>");
            }
            byte[] data = Encoding.ASCII.GetBytes(general + "</messagedata></qslicenceserver>" + detail + "</messagedata></qslicenceserver>\0");
            lock (_tcp_clients)
            {
                foreach (Socket client in _tcp_clients.ToArray())
                {
                    try
                    {
                        client.Send(data);
                    }
                    catch (SocketException)
                    {
                        _tcp_clients.Remove(client);
                    }
                }
            }
        }
    }
}
