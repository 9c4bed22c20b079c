/*
 * Declares the callback signature for sending a text message to a network endpoint.
 */
using System.Net;
using System.Net.Sockets;

namespace LicenceClientManager
{
	public delegate void delegateSendServerMessage(IPEndPoint target, string message);
}
