/*
 * Drives the main form's licence handling against two licence-server processes that run on this
 * machine, started fresh for each test. One refuses logins as not registered and the other as
 * expired. The constructor starts both servers and waits until each has written its first line,
 * and only then creates the form, so the form's first search for servers finds both listening. It
 * also records how long the companion log is, so later checks look only at lines this form caused.
 * Dispose closes the form before killing the servers, which frees their ports for the next test.
 * LicenceLinkTests checks reply parsing and the TCP client without any form.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Command_Console;
using SyneRio.Library.General;
using SyneRio.LicenceServerManager;
using SyneRio.Presentation;
using Xunit;

namespace SyneRio.Tests
{
    /// <summary>
    /// Two licence-server stand-ins on this machine: one refuses as not registered, one as
    /// expired. The program starts behind the refused licence.
    /// </summary>
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// Holds the not-registered server (port 777) and the expired server (port 778). Dispose
        /// kills both.
        /// </summary>
        Process[] _servers;
        frmMain _form;
        /// <summary>
        /// Filled by the message answerer that the constructor installs. It stays null until the
        /// form shows a message.
        /// </summary>
        string _expired_message;
        /// <summary>
        /// The companion log's line count before the form started. Skip(_logged) limits every log
        /// check to lines written after that point.
        /// </summary>
        int _logged;

        /// <summary>
        /// Starts one server under mono and blocks on ReadLine until the process writes its first
        /// output line. When that returns, the server has started; if the process ends without
        /// writing, ReadLine returns null and the method still returns.
        /// </summary>
        static Process Server(int port, string refusal)
        {
            // The path is resolved from the test binary folder: four levels up, then into the
            // stubs tree.
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../stubs/LicenceServerStandIn/bin/LicenceServerStandIn.exe"));
            // Quoting the path keeps it as one argument if it contains spaces. The port and the
            // refusal reason follow it as separate arguments.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " " + refusal);
            // Shell execution must be off for standard output to be redirected, and ReadLine below
            // needs that redirect.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            Process server = Process.Start(start);
            server.StandardOutput.ReadLine();
            return server;
        }

        public LicenceTests()
        {
            TestEnv.ResetSettings();
            // Both servers must be running before frmMain is built, because the form looks for
            // them as soon as it starts.
            _servers = new[] { Server(777, "LICENCE_NOT_REGISTERED"), Server(778, "LICENCE_EXPIRED") };
            _logged = TestEnv.CompanionLog().Length;
            // Installed before the form exists, because the expired refusal can raise its message
            // during startup.
            TestEnv.AnswerMessage(text => _expired_message = text);
            _form = new frmMain();
            _form.Show();
            // The registration program the start launched has ended before a test looks for it
            // among the running processes.
            Assert.True(TestEnv.Pump(() => TestEnv.CompanionLog().Skip(_logged).Any(line => line.StartsWith("QSRegistration.exe"))));
            // The condition is never true, so this call only returns once its 1000 limit is used
            // up. That gives queued form events time to settle before a test begins.
            TestEnv.Pump(() => false, 1000);
        }

        public void Dispose()
        {
            // The form closes first, so no server dies while the form is still talking to it.
            _form.Close();
            foreach (Process server in _servers)
            {
                server.Kill();
            }
        }

        ToolStripMenuItem Menu(string name)
        {
            return TestEnv.Get<ToolStripMenuItem>(_form, name);
        }

        void AssertUnlicensed()
        {
            // While no licence is granted, the paths, search and admin menus and the queue tree
            // all stay disabled.
            Assert.False(Menu("toolStripMenuItemPaths").Enabled);
            Assert.False(Menu("searchToolStripMenuItem").Enabled);
            Assert.False(Menu("toolsAdminMenuItem").Enabled);
            Assert.False(TestEnv.Get<TreeView>(_form, "DirectorytreeView").Enabled);
        }

        [Fact]
        public void RefusedLoginsAreHandledAndTheServerIsListed()
        {
            // Waits for three things together: the expired message, one entry under the servers
            // menu, and one unlicensed entry under the register menu.
            Assert.True(TestEnv.Pump(() => _expired_message != null && Menu("concurrentLicenceServersToolStripMenuItem").DropDownItems.Count == 1
                && Menu("registerToolStripMenuItem").DropDownItems.Count == 1));
            Assert.Equal("Your current licence has expired", _expired_message);
            // The licence poll timer is stopped after the expired refusal.
            Assert.False(TestEnv.Get<System.Timers.Timer>(_form, "_licence_poll_timer").Enabled);
            AssertUnlicensed();
            // Both stand-ins report the same machine, so they are one server, listed once.
            Assert.Matches("^" + Dns.GetHostName() + " 127.0.0.1 UDP: 77[78] TCP:[0-9]+$", Menu("concurrentLicenceServersToolStripMenuItem").DropDownItems[0].Text);
            // The registration program's logged command line ends with a space after the version,
            // so the line is matched exactly.
            Assert.Contains("QSRegistration.exe QSManager 1.0 ", TestEnv.CompanionLog().Skip(_logged));
        }

        [Fact]
        public void ChosenServerShowsItsLicenceDetails()
        {
            ToolStripMenuItem servers = Menu("concurrentLicenceServersToolStripMenuItem");
            Assert.True(TestEnv.Pump(() => servers.DropDownItems.Count == 1));
            // Calls the opening handler first, just as the menu would before one of its items can
            // be clicked.
            TestEnv.Call(_form, "concurrentLicenceServersToolStripMenuItem_DropDownOpening", null, EventArgs.Empty);
            TestEnv.Call(_form, "server_menu_Click", servers.DropDownItems[0], EventArgs.Empty);
            // Single throws if no window, or more than one, has a title starting "Licence Server
            // ".
            Form window = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith("Licence Server "));
            // The window's first control gets its text after the server answers, so the test pumps
            // until the text shows the product with 0 licences.
            Assert.True(TestEnv.Pump(() => window.Controls[0].Text.Contains("QSManager: 0 licences")));
            Assert.Contains("Computer: " + Dns.GetHostName(), window.Controls[0].Text);
            Assert.Contains("Issued: 0", window.Controls[0].Text);
            window.Close();
            // Looking at a server's details grants no licence.
            AssertUnlicensed();
        }

        [Fact]
        public void HelpRegisterStartsTheRegistrationProgramAndAServerRefusesRegistration()
        {
            string message = null;
            // Replaces the constructor's answerer, so this test sees only messages raised from
            // here on.
            TestEnv.AnswerMessage(text => message = text);
            int logged = TestEnv.CompanionLog().Length;
            TestEnv.Call(_form, "registerToolStripMenuItem_Click", null, EventArgs.Empty);
            // A successful launch is logged and raises no message.
            Assert.True(TestEnv.Pump(() => TestEnv.CompanionLog().Skip(logged).Contains("QSRegistration.exe QSManager 1.0 ")));
            Assert.Null(message);
            // Pumps for the full limit so the launched program finishes before its executable is
            // moved.
            TestEnv.Pump(() => false, 1000);

            // Without the registration program the message is the answer.
            string exe = Path.Combine(Shell.GetPathForApplicationShell(), Shell.CLASS_LIB_REGO_APP_NAME);
            // With the executable renamed, the launch fails. The finally block restores it even if
            // the click throws, so later tests still find it.
            File.Move(exe, exe + ".away");
            try
            {
                TestEnv.Call(_form, "registerToolStripMenuItem_Click", null, EventArgs.Empty);
            }
            finally
            {
                File.Move(exe + ".away", exe);
            }
            Assert.Equal("Unable to launch online registration", message);

            ToolStripMenuItem register = Menu("registerToolStripMenuItem");
            Assert.True(TestEnv.Pump(() => register.DropDownItems.Count == 1));
            // Queues Cancel for the window that opens when an unlicensed server entry is clicked.
            // Unanswered being 0 afterwards proves that window was shown.
            TestEnv.Answer("LicenceDatabaseInterface", DialogResult.Cancel);
            TestEnv.Call(_form, "unlicenced_server_menu_Click", register.DropDownItems[0], EventArgs.Empty);
            Assert.Equal(0, TestEnv.Unanswered);
            AssertUnlicensed();
        }

        [Fact]
        public void LicenceLogHandlersReceiveTheListenersMessages()
        {
            Assert.True(TestEnv.Pump(() => Menu("registerToolStripMenuItem").DropDownItems.Count == 1));
            // Read only after a server entry appears, so the UDP listener has already logged
            // replies by then.
            string log = File.ReadAllText(SyneRio.Library.ConsoleSetting.ConsoleSettings.LogFileName);
            Assert.Contains("_udpListener__udpMessageLogReceive UDP", log);
            // The log writer drops a line that another thread is writing at the same moment, so the
            // controller's message is one written before any server replies.
            Assert.Contains("_licenceServerController__udpMessageLogManager listening on UDP", log);
        }
    }

    /// <summary>The manager's link to a licence server: its replies and its TCP connection.</summary>
    public class LicenceLinkTests
    {
        [Fact]
        public void ServerRepliesAreReadInAnyCultureAndABadReplyAddsNoServer()
        {
            // A controller with no form. TestEnv.Call invokes its serverReply by name, passing the
            // sender's endpoint and the raw reply text.
            LicenceServerManagerController controller = new LicenceServerManagerController();
            RemoteLicenceServer found = null;
            controller._addServerToList += delegate(RemoteLicenceServer server) { found = server; };
            IPEndPoint endpoint = new IPEndPoint(IPAddress.Loopback, 777);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under German formatting the expected string still uses an English month abbreviation
            // and colon separators, so dateTimeToString does not follow the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("3-Dec-26 14:05:09", LicenceClientManagerInterface.dateTimeToString(new DateTime(2026, 12, 3, 14, 5, 9)));
                // A reply is the port, the server type and an XML document. With a numeric port,
                // one server is passed to _addServerToList and its TCP port (5000) is read from
                // the XML.
                TestEnv.Call(controller, "serverReply", endpoint, "777 QsLicenceServer <qslicenceserver><serverinfo><computername>A</computername>"
                    + "<startuptime>3-Dec-26 14:05:09</startuptime><port>5000</port></serverinfo></qslicenceserver>");
                Assert.Equal(5000, found.ServerId.TCPPort);
                // Reset here, so the null check below reflects only the second reply.
                found = null;
                // The port "none" is not a number, so this reply must not add a server.
                TestEnv.Call(controller, "serverReply", endpoint, "777 QsLicenceServer <qslicenceserver><serverinfo><computername>B</computername>"
                    + "<port>none</port></serverinfo></qslicenceserver>");
                Assert.Null(found);
            }
            finally
            {
                // Restored in finally, so a failed assertion cannot leave German formatting on
                // this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AClosedConnectionEndsTheReceiving()
        {
            // Port 0 lets the system pick a free port. LocalEndpoint gives the real port after
            // Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TCPClient client = new TCPClient();
            int received = 0;
            // The counter is incremented with Interlocked, so the read below sees increments made
            // from whichever thread raises the event.
            client._dataReceived += delegate(byte[] data) { Interlocked.Increment(ref received); };
            Assert.True(client.connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port));
            Socket server = listener.AcceptSocket();
            server.Send(System.Text.Encoding.ASCII.GetBytes("<?xml version=\"1.0\"?><qslicenceserver/>"));
            // The pause lets the one document arrive as a single receive before the socket closes.
            Thread.Sleep(200);
            server.Close();
            listener.Stop();
            // Gives the client time to see the closed connection and stop receiving. It then
            // reports IsStillConnected false, with exactly one data event counted.
            Thread.Sleep(500);
            Assert.Equal(1, received);
            Assert.False(client.IsStillConnected);
        }
    }
}
