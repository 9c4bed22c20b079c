/*
 * Declares licence-server callback signatures for showing connections, logging, licence
 * registration (every value a string except the lease flag), page-load completion and killing a
 * product's licence.
 */
using System;

namespace LicenceServer
{
	public delegate void delegateDisplayConnection(System.Net.IPEndPoint endpoint, String message);
	public delegate void delegateLogMessage(String message);
	public delegate void delegateLicenceRegistration(string num_licences, string product, string version, string maint_date, 
		string licence_number, String client_name, String persistence_time, bool leased_licence);
	public delegate void delegatePageLoadComplete();
	public delegate void delegateLicenceKill(string product);
}
