/*
 * Wraps one IPv4 TCP socket in an asynchronous connect-and-receive loop and reports through three
 * events. connect starts BeginConnect, and OnConnect completes it, sets the status and posts the
 * first receive. Each OnReceive passes the buffer to _dataReceived, then posts the next receive.
 * _connect_status, _clientSocket and _byteData are shared between the caller's thread and the
 * socket callbacks, and every error goes only to _udpMessageLog.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace SyneRio.LicenceServerManager
{
	/// <summary>
	/// Asynchronous TCP client used to talk to the licence server.
	/// </summary>
	public class TCPClient
	{
		private Socket _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		private const int BYTE_DATA_LEN = 65536;
		/// <summary>
		/// A new array is assigned before each receive, so a handler that keeps the array it was
		/// given is not overwritten by the next read.
		/// </summary>
		private byte[] _byteData = new byte[BYTE_DATA_LEN];
		public delegate void delegateLogMessage(string message);
		public delegate void delegateReceiveData(byte[] data);
		public delegate void delegateConnected(bool success);
		public enum CONNECT_STATUS { DISCONNECTED, CONNECTING, CONNECTED };
		private CONNECT_STATUS _connect_status;
		private IPEndPoint	_ipEndPoint;

		public event delegateLogMessage _udpMessageLog;
		public event delegateReceiveData _dataReceived;
		public event delegateConnected _tcpConnected;

		public CONNECT_STATUS ConnectStatus{ get{ return _connect_status; } }
		public bool hasUDPLogConnected{ get{ return _udpMessageLog != null; } }

		public bool connect( IPAddress address, int port )
		{
			bool started = false;

			// A new attempt starts only when the status is DISCONNECTED or the poll finds the link
			// closed. While a live socket is CONNECTING or CONNECTED, this returns false.
			if ( ((_connect_status == CONNECT_STATUS.DISCONNECTED) || (!IsStillConnected)) )
			{
				try
				{
					// Passing true keeps the socket usable for the BeginConnect below; any
					// exception here is ignored.
					_clientSocket.Disconnect(true);
				}
				catch{}
				try
				{
					_ipEndPoint = new IPEndPoint( address, port );
					// Status is set before BeginConnect, so a fast OnConnect on another thread sets
					// CONNECTED after it.
					_connect_status = CONNECT_STATUS.CONNECTING;
					_clientSocket.BeginConnect( _ipEndPoint, new AsyncCallback(OnConnect), null );
					started = true;
				}
				catch ( Exception e )
				{
					if ( _udpMessageLog != null )
						_udpMessageLog( "TCP Client Connect error " + address +" Port "+port+" "+  e.Message );
				}
			}
			// True means only that an attempt began; whether it connected arrives later through
			// _tcpConnected.
			return started;
		}       
		
		public bool IsStillConnected
		{
			get 
			{
				bool isConnected = true;
				try 
				{
					// A 1-microsecond poll that reports readable while Available is 0 means the
					// peer closed. A socket error also counts as disconnected.
					bool streamClosed = _clientSocket.Poll(1, SelectMode.SelectRead);
        
					//ready for reading and socket is empty, connection is closed.
					if( streamClosed && _clientSocket.Available == 0)
						isConnected = false;
				}
				catch(SocketException e)
				{
					isConnected = false;
				}

				return isConnected;
			}
		}

		
		private void OnConnect( IAsyncResult ar )
		{
			try
			{
				_clientSocket.EndConnect( ar );
				_connect_status = CONNECT_STATUS.CONNECTED;
				if ( _udpMessageLog != null )
					_udpMessageLog( "TCP Client Connected" );
		
				_byteData = new byte[BYTE_DATA_LEN];
				_clientSocket.BeginReceive( _byteData, 0, _byteData.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
				if ( _tcpConnected != null )
					_tcpConnected(true);
			}
			catch ( Exception e )
			{
				if ( _udpMessageLog != null )
					_udpMessageLog( "TCP Client On Connect error " + _ipEndPoint.Address.ToString() +" Port "+_ipEndPoint.Port.ToString()+" "+  e.Message );
				// Resetting to DISCONNECTED lets the next connect call try again without waiting
				// for a poll.
				_connect_status = CONNECT_STATUS.DISCONNECTED;
				if ( _tcpConnected != null )
					_tcpConnected(false);
			}
		}

		private void OnReceive( IAsyncResult ar )
		{
			try
			{
				// Handlers get the whole 65536-byte buffer with zeros after the data, which marks
				// the end of a message for them. A zero-length read means the peer closed: no
				// event is raised and no receive is posted.
				if ( _clientSocket.EndReceive( ar ) == 0 )
					return;
				if ( _dataReceived != null )
					_dataReceived( _byteData );
				if ( _udpMessageLog != null )
				{
					// The whole buffer is decoded for the log, including the unused zeros after
					// the data.
					string recv = Encoding.ASCII.GetString( _byteData );
					_udpMessageLog ("TCP data received " + recv.Trim() );
				}
				_byteData = new byte[BYTE_DATA_LEN];
				// Only one receive is outstanding at a time, because the next is posted only after
				// the previous one completes.
				_clientSocket.BeginReceive( _byteData, 0, _byteData.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
			}
			catch ( ObjectDisposedException e )
			{
			}
			catch ( Exception e )
			{
				if ( _udpMessageLog != null )
					_udpMessageLog( "TCP receive error " + e.Message );
			}
		}

		/// <summary>
		/// Ends a send started elsewhere. A send on a closed socket raises ObjectDisposedException,
		/// which is dropped without logging.
		/// </summary>
		private void OnSend( IAsyncResult ar )
		{
			try
			{
				_clientSocket.EndSend( ar );
			}
			catch ( ObjectDisposedException e )
			{
			}
			catch ( Exception e )
			{
				if ( _udpMessageLog != null )
					_udpMessageLog( "TCP Send error " + e.Message );
			}
		}
	}
}
