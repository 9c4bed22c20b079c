/*
 * Exchanges signed UDP text datagrams with licence clients. Every outgoing packet has the form
 * "<listen port> <body> <hash>". The hash is the lowercase SHA1 hex of "<listen port> <body>" with
 * SECRET_KEY appended, and incoming packets are checked the same way. listen must be called first:
 * it opens the receiving UdpClient, records the bound port that the send methods embed, and starts
 * a receive loop in which recv rearms itself after every datagram. Verified messages go to the
 * _delegateDisplayConnection subscriber, and traffic and errors go to _udpMessageLog.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using System.Data;

namespace LicenceServer
{
    /// <summary>
    /// Работа с клиентами (главным образом не авторизованными), подключающимися по UDP
    /// </summary>
    public class ClientListener
    {
        #region Private Members

        public const string MESSAGE_CLIENT = "QsLicenceClient";
        private const string SECRET_KEY = "<SECRET_KEY>";
        /// <summary>
        /// Set only by a successful listen and never cleared here, so a second listen call returns
        /// true without opening another socket.
        /// </summary>
        private bool _connected = false;
        private int _listen_port;
        private int _server_tcp_port; // internal port
        private UdpClient _usck = null;
        /// <summary>
        /// Outgoing packets leave from this socket rather than from _usck, so their source port is
        /// not the listening port. Receivers therefore take the reply port from the first word of
        /// the text instead.
        /// </summary>
        private Socket _sending_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        
        /// <summary>
        /// Both events are raised synchronously, on the caller's thread for sends and on the
        /// receive callback thread for incoming packets; every call site checks for a subscriber
        /// first.
        /// </summary>
        public event delegateLogMessage _udpMessageLog;
        public event delegateDisplayConnection _delegateDisplayConnection;

        #endregion

        #region Public Properties
        /// <summary>
        /// Порт прослушивания
        /// </summary>
        public int ListenPort { get { return _listen_port; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Класс обработки порта прослушки клиентов
        /// </summary>
        /// <param name="tcp_port"></param>
        public ClientListener(int tcp_port)
        {
            // Set the vars
            _server_tcp_port = tcp_port;

            // Set up the sending socket
            _sending_socket.EnableBroadcast = true; // Make sure we are able to broadcast
            _sending_socket.DontFragment = true; // Set the don't fragment bit so messages aren't fragmented
        }
        /// <summary>
        /// Функция формирования сообщения для клиента
        /// </summary>
        /// <param name="sending_end_point"></param>
        /// <param name="message"></param>
        public void clientSendMessage(IPEndPoint sending_end_point, String message)
        {
            // Any exception from encoding, hashing or sending is only logged; the caller gets
            // neither a return value nor an exception.
            try
            {
                //формирование сообщения
                System.String sendMessage = _listen_port.ToString() + " " + message;
                // The hash covers the port and body but not the space added before the hash, which
                // recv removes with Trim before recomputing. Example: port 5000 and message "OK"
                // give the text "5000 OK" and the packet "5000 OK" plus a space and 40 hex
                // characters.
                System.String sendMessageHash = GetSHA1(sendMessage + SECRET_KEY);
                // ASCII encoding turns any non-ASCII character into '?'. GetSHA1 hashes the same
                // ASCII bytes, so such a packet still verifies, but the receiver sees the altered
                // text.
                int sendCount = _sending_socket.SendTo(Encoding.ASCII.GetBytes(sendMessage + " " + sendMessageHash), sending_end_point);
                
                // Log the message
                if (_udpMessageLog != null)
                    _udpMessageLog("clientSendMessage result = " + sendCount.ToString() + " " + sendMessage + " " + sending_end_point.Address + " " + sending_end_point.Port.ToString());
            }

            catch (Exception x)
            {
                if (_udpMessageLog != null)
                    _udpMessageLog("clientSendMessage error " + x.Message);
            }
        }
        /// <summary>
        /// Отправка сообщения без префикса сервера
        /// </summary>
        /// <param name="sending_end_point"></param>
        /// <param name="message"></param>
        public void sendUnheadedMessage(IPEndPoint sending_end_point, String message)
        {
            try
            {
                // Builds exactly the same packet as clientSendMessage; only the log line differs,
                // which here also includes the hash.
                System.String sendMessage = _listen_port.ToString() + " " + message;
                System.String sendMessageHash = GetSHA1(sendMessage + SECRET_KEY);
                int sendCount = _sending_socket.SendTo(Encoding.ASCII.GetBytes(sendMessage + " " + sendMessageHash), sending_end_point);
                // Log the message
                if (_udpMessageLog != null)
                    _udpMessageLog("SendMessage send result = " + sendCount.ToString() + " " + sendMessage + " " + sendMessageHash + " " + sending_end_point.Address + " " + sending_end_point.Port.ToString());
            }

            catch (Exception x)
            {
                if (_udpMessageLog != null)
                    _udpMessageLog("SendMessage error " + x.Message);
            }
        }
        /// <summary>
        /// Формирование сообщения для клиента
        /// </summary>
        public void sendMessage(IPEndPoint sending_end_point, String message)
        {
               
            try
            {
                //формирование сообщения
                System.String sendMessage = _listen_port.ToString() + " QsLicenceServer " + message;
                // The word QsLicenceServer sits between the port and the body, so it is covered by
                // the hash and appears at the start of the message text the receiver gets.
                System.String sendMessageHash = GetSHA1(sendMessage + SECRET_KEY);
                int sendCount = _sending_socket.SendTo(Encoding.ASCII.GetBytes(sendMessage + " " + sendMessageHash), sending_end_point);
                // Log the message
                if (_udpMessageLog != null)
                    _udpMessageLog("SendMessage send result = " + sendCount.ToString() + " " + sendMessage + " " + sendMessageHash + " " + sending_end_point.Address + " " + sending_end_point.Port.ToString());
            }
            catch (Exception x)
            { 
                if (_udpMessageLog != null)
                    _udpMessageLog("SendMessage error " + x.Message);
            }
        }
        /// <summary>
        /// Формирование сообщения и получение информации от/для клиента
        /// </summary>
        /// <param name="res"></param>
        void recv(IAsyncResult res)
        {
            // EndReceive overwrites this with the datagram's real source address and port; only
            // the address is used for the reply endpoint.
            IPEndPoint clientIP = new IPEndPoint(IPAddress.Any, 0);

            // Every failure, including int.Parse on a non-numeric first word, lands in the catch
            // below, and the loop is still rearmed afterwards.
            try
            {
                // получение данных 
                byte[] recData = _usck.EndReceive(res, ref clientIP);

                // формирование информации для обработки
                string RecMessage = Encoding.ASCII.GetString(recData);
                // обработка получаемых от клиента данных
                string[] ReceivedData = RecMessage.Split(' ');

                // логирование
                if (_udpMessageLog != null)
                    _udpMessageLog("Receive UDP " + RecMessage);
                // Split the data string
                int UDP_Port = 0;                       // порт
                string Message = "";                    // данные присланные клиентом 
                string RecHash = "";                    // hash сообщения
                // Only packets with at least three space-separated words (port, body, hash) are
                // checked. Message is the received text minus the last word, trimmed, so it still
                // starts with the port, which is what the sender hashed. The hash comparison
                // ignores case.
                string LocalHash = "";                  // locale hash сообщения
                // разделение сообщения
                if (ReceivedData.Length > 2)
                {
                    // определение порта
                    UDP_Port = int.Parse(ReceivedData[0]);
                    // определение hash
                    RecHash = ReceivedData[ReceivedData.Length - 1];
                    // отделение данных клиента 
                    Message = RecMessage.Substring(0, RecMessage.Length - RecHash.Length).Trim();
                    // генерация локального hash сообщения
                    LocalHash = GetSHA1(Message + SECRET_KEY);
                    // сравнение двух hash 
                    if (0 == string.Compare(LocalHash, RecHash, true))
                    {
                        // вывод информации выхода в сетк клиента
                        IPEndPoint RemoteClientIP = new IPEndPoint(clientIP.Address, UDP_Port);
                        //тут запуск делегата, который получает сеть клиента, его порт и его код
                        if (_delegateDisplayConnection != null)
                            _delegateDisplayConnection(RemoteClientIP, Message);

                    }
                    else
                        if (_udpMessageLog != null)
                            _udpMessageLog("Invalid Hash " + LocalHash + " " + RecHash);
                }

            }
            catch (Exception x)
            {
                // Falls through after logging so that BeginReceive below runs even after a
                // malformed packet.
                if (_udpMessageLog != null)
                    _udpMessageLog("Receve error " + x.Message);
            }
            // Repeat the process
            _usck.BeginReceive(new AsyncCallback(recv), null);
        }
        /// <summary>
        /// хеширование сообщений
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GetSHA1(string text)
        {
            byte[] hashValue;
            byte[] message = Encoding.ASCII.GetBytes(text);

            // A new hasher is created on each call, so the receive callback and the send methods
            // share no hasher state.
            SHA1Managed hashString = new SHA1Managed();
            string hex = "";

            hashValue = hashString.ComputeHash(message);
            foreach (byte x in hashValue)
            {
                // Each of the 20 hash bytes becomes two lowercase hex digits, for example 0x0A
                // becomes "0a", giving a 40-character string.
                hex += String.Format("{0:x2}", x);
            }
            return hex;

        }
        /// <summary>
        /// отработка прослушивания порта
        /// </summary>
        public bool listen(int udp_port)
        {
            // Skips socket creation entirely once listening, so a different udp_port on a later
            // call is ignored.
            if (!_connected)
                try
                {
                    // Create the listening socket...

                    _usck = new UdpClient(udp_port);
                    _usck.BeginReceive(new AsyncCallback(recv), null);
                    // Reads the port back from the bound socket, so passing 0 records the port the
                    // OS chose, which the send methods then embed in every packet.
                    _listen_port = (_usck.Client.LocalEndPoint as IPEndPoint).Port;
                    _connected = true;
                }
                catch (Exception)
                {
                }
            // Returns false when the UdpClient could not be created, for example when the port is
            // taken; the exception is discarded without logging.
            return _connected;
        }
        #endregion
    }

}
