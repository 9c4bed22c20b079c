/*
 * Delegate types for licence server monitor events, passing plain strings or an IPEndPoint instead
 * of parsed values.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using SyneRio.LicenceServerManager.Enums;

namespace SyneRio.LicenceServerManager
{
    // Prototypes for licence server monitor events
    public delegate void delegateSendServerMessage(IPEndPoint target, String message);
    public delegate void delegateLogMessage(String message);
    public delegate void delegatePageLoadComplete();
    /// <summary>
    /// Counts, versions and dates all arrive as strings, and only leased_licence is typed, so a
    /// handler parses them itself.
    /// </summary>
    public delegate void delegateLicenceRegistration(String num_licences, String product, String version, String maint_date, String licence_number, String client_name, String persistence_time, bool leased_licence);

    public delegate void delegateDisplayConnection(IPEndPoint endpoint, String message);
    public delegate void delegateLicenceKill(String product);
}
