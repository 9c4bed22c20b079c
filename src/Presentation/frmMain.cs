/*
 * Runs the main window: a tree of typing-queue folders on the left and a grid of audio files for
 * the selected queue on the right, coloured by due status, plus licensing, admin, report and
 * settings menus. The constructor wires delegates, workers, licence sockets and timers. Load
 * restores window size, extra columns and saved queues, each loaded by a QueueLoader that adds
 * nodes back through Invoke. Selecting a node builds its grid on a first visit or refreshes the
 * cached one; file-system changes and the icon timer refresh it too, and workers touch rows only
 * through Invoke. Licence state comes from a local check, a grace rule and a concurrent-licence
 * socket whose callbacks run off the UI thread; closing saves queues, layout and settings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Obnozo.IntelligentAudioFile;
using System.Collections;
using Microsoft.Win32;
using Command_Console;
using SyneRio.Components;
using SyneRio.Library.ConsoleSetting;
using SyneRio.Library.File;
using SyneRio.Library.General;
using SyneRio.Library.General.Enums;
using SyneRio.Library.License;
using SyneRio.Library.License.Enums;
using SyneRio.Library.Queue;
using SyneRio.Library.Search;
using SyneRio.LicenceServerManager;

namespace SyneRio.Presentation
{
    public partial class frmMain : Form
    {

        /// <summary>
        /// These are written from timer and socket threads and read on the UI thread.
        /// </summary>
        volatile bool _licence_valid = false;
        /// <summary>
        /// Set true only after a concurrent server reports success. It switches the Help menu item
        /// to "Licence Info", and makes registerToolStripMenuItem_Click show licence details
        /// instead of launching registration.
        /// </summary>
        volatile bool _concurrent_licence = false;
        /// <summary>
        /// Cleared when the 30-minute expiry fires or the server refuses a licence. Together with
        /// _licence_valid it decides which menus are enabled.
        /// </summary>
        volatile bool _temp_licence = false;
        /// <summary>
        /// This number and _concurrent_maintenance are filled in on concurrent success and shown by
        /// registerToolStripMenuItem_Click.
        /// </summary>
        string _concurrent_licence_number = "";
        DateTime _concurrent_maintenance = DateTime.MinValue;

        /// <summary>
        /// Sends logins and logouts on the licence UDP ports. Its connection and message callbacks
        /// arrive off the UI thread, so the handlers reach controls only through Invoke.
        /// </summary>
        SocketListener _concurrentLicence = null;

        /// <summary>
        /// This 4-hour window is shared by row and icon colouring and matches the "Required 4
        /// Hours" legend.
        /// </summary>
        TimeSpan TimeRequired4Hours = TimeSpan.FromHours(4);

        /// <summary>
        /// Finds licence servers and reports each one through _addServerToList. The constructor
        /// hooks that event twice, so every server fills two menus.
        /// </summary>
        LicenceServerManagerController _licenceServerController = new LicenceServerManagerController();

        /// <summary>
        /// The right-click menu for grid rows, built once in the constructor with Move To, status
        /// and open-with entries. dataGridView_CellMouseUp refreshes its parts before each show.
        /// </summary>
        ContextMenu _grid_cell_popup = new ContextMenu();

        /// <summary>
        /// These wrap the two menu-adding methods so controller callbacks can marshal them to the
        /// UI thread with Invoke.
        /// </summary>
        LicenceServerManagerController.delegateAddServerToList _delegateAddServerToList;
        LicenceServerManagerController.delegateAddServerToList _delegateAddUnlicencedServerToList;

        OpenWithMenuItem _open_with_menu;
        /// <summary>
        /// Lists the queues under _rootNode as Move To targets. It is reloaded before each popup
        /// and after a queue is deleted, so the list follows the tree.
        /// </summary>
        QueueMenuItem _directory_menu;

        /// <summary>
        /// All of these are created in the constructor before any worker or loader starts.
        /// Background code passes them to Invoke, so a null one would throw on first use.
        /// </summary>
        DelegateAddNode _DelegateAddNode = null;
        DelegateAddGridViewFilename _DelegateAddFilename = null;
        DelegateSetIconColour _DelegateSetIconColour = null;
        DelegateSetIconText _DelegateSetIconText = null;
        DelegateUpdateTree _DelegateUpdateTree = null;
        DelegateUpdateIcon _DelegateRebuildNode = null;
        DelegateSetControlCursor _DelegateSetControlCursor = null;
        DelegateRefreshGridRow _DelegateRefreshGridRow = null;
        DelegateUpdateTree _delegateHideProgressBars = null;
        DelegateUpdateTree _delegateUpdateLicence = null;
        DelegateDisplayText _delegateDisplayConcurrentMessage = null;

        /// <summary>
        /// _load_listing_background_worker fills a grid the first time its node is shown, and
        /// _refresh_background_worker brings a grid up to date. StopThread cancels both;
        /// StartFileRefresh restarts only the refresh worker.
        /// </summary>
        BackgroundWorker _load_listing_background_worker = new BackgroundWorker();
        BackgroundWorker _refresh_background_worker = new BackgroundWorker();

        /// <summary>
        /// Top-level queues are direct children of this root. Several checks use Parent ==
        /// _rootNode to tell a top-level queue from a subfolder.
        /// </summary>
        QueueTreeNode _rootNode = new QueueTreeNode("Typing Queues");
        
        string _title_bar_prefix = "";
        string _rootFolder = "";

        /// <summary>
        /// Follows the folder of the node on show. Raising stays off until a first listing
        /// completes or a cached grid is shown, and it is turned off again before every switch.
        /// </summary>
        FileSystemWatcher _pathWatcher = new FileSystemWatcher();
        /// <summary>
        /// The node that shows the drop highlight. At most one is highlighted, and each drag
        /// handler clears it when the pointer moves away or the drag ends.
        /// </summary>
        QueueTreeNode _last_dragnode = null;
        /// <summary>
        /// Set on every tree selection and null until the first one. Watcher events, the refresh
        /// timers, the column dialog and the row menus all act on this node.
        /// </summary>
        QueueTreeNode _last_selected_node;
        ImageList _treeImages = new ImageList();

        /// <summary>
        /// This is null when nothing is selected or the selected node has no grid yet.
        /// </summary>
        GridViewFileList SelectedGridView
        {
            get
            {
                GridViewFileList grid_view = null;
                try
                {
                    if (_last_selected_node != null)
                    {
                        grid_view = _last_selected_node.DataGridView;
                    }
                }
                catch { }

                return grid_view;
            }
        }


        /// <summary>
        /// Lock and Unlock are shown in turn, so exactly one of them is visible.
        /// </summary>
        void EnableAdminTools(bool enable)
        {
            // Locked tools are disabled, not hidden. Change Password is shown only while the tools
            // are unlocked.
            installScriptsToolStripMenuItem.Enabled = enable;
            QSRecorderProfilesToolStripMenuItem.Enabled = enable;
            qSPlayerProfilesToolStripMenuItem.Enabled = enable;

            mnuFieldnameSettings.Enabled = enable;
            concurrentLicenceServersToolStripMenuItem.Enabled = enable;

            AdminToolsLock.Visible = enable;
            AdminToolsUnlock.Visible = !enable;

            changePasswordToolStripMenuItem.Visible = enable;
        }

        void DisplayExeVersions()
        {
            string path;
            FileVersionInfo fileversion;

            foreach(string filename in Shell.AppNames)
            {
                // Each application name is looked for beside this executable first, then in the
                // shell application path. A file found in either place has its version logged;
                // otherwise a warning is logged.
                path = Application.StartupPath + Path.DirectorySeparatorChar + filename;
                if (!File.Exists(path)) path = Path.Combine(Shell.GetPathForApplicationShell(), filename);
                if(File.Exists(path))
                {
                    fileversion = FileVersionInfo.GetVersionInfo(path);
                    LogWriter.ApplicationLog.WriteText(filename + " " + fileversion.FileVersion);

                }
                else
                {
                    LogWriter.ApplicationLog.WriteText("Warning! " + filename + " Does not exist in application directory");
                }
            }

        }

        /// <summary>
        /// A copy of either DLL next to the executable or in the system folder is logged as a
        /// warning with its version. Only the shared-folder copy is logged plainly, and its absence
        /// is warned.
        /// </summary>
        void TestFileVersions()
        {
            try
            {

                // Each of these two names is looked for in three places: beside the executable, in
                // the system folder and in the shared folder.
                string[] reporting_paths = new string[] {
                    "qsfformat.dll",
                    "filecontrollerdll.dll"
                };

                foreach (string system_file in reporting_paths)
                {

                    string App_Directory = Application.StartupPath + Path.DirectorySeparatorChar + system_file;
                    if (File.Exists(App_Directory))
                    {
                        FileVersionInfo fileversionInfo = FileVersionInfo.GetVersionInfo(App_Directory);
                        LogWriter.ApplicationLog.WriteText("Warning - File is not in install directory " + App_Directory + " " + fileversionInfo.FileVersion);
                    }


                    // The system-folder copy is checked whether or not a copy was found beside the
                    // executable, so one DLL can log two warnings.
                    string StandaloneInstallFolder = Environment.GetFolderPath(Environment.SpecialFolder.System) + Path.DirectorySeparatorChar + system_file;

                    if (File.Exists(StandaloneInstallFolder))
                    {
                        FileVersionInfo fileversionInfo = FileVersionInfo.GetVersionInfo(StandaloneInstallFolder);
                        LogWriter.ApplicationLog.WriteText("Warning - File is not in install directory " + StandaloneInstallFolder + " " + fileversionInfo.FileVersion);
                    }

                    // The shared folder is read from ConsoleSettings each time, so it reflects
                    // whatever LoadRegKeys loaded.
                    string LanInstallFolder = ConsoleSettings.QSSharedFolder + Path.DirectorySeparatorChar + system_file ;
                    if (File.Exists(LanInstallFolder))
                    {
                        FileVersionInfo fileversionInfo = FileVersionInfo.GetVersionInfo(LanInstallFolder);
                        LogWriter.ApplicationLog.WriteText(system_file + " " + fileversionInfo.FileVersion);
                    }
                    else
                    {
                        LogWriter.ApplicationLog.WriteText("Warning - " + LanInstallFolder + " is not in install directory ");
                    }


                }
                
            }
            catch (Exception testingDllsException)
            {

                LogWriter.ApplicationLog.WriteText("Error testing dll versions " + testingDllsException.Message);
            }            
        }

        /// <summary>
        /// Invoke puts the menu change on the UI thread and blocks the caller until it is done.
        /// </summary>
        private void _licenceServerController__AddServerToList(RemoteLicenceServer server)
        {
            Invoke(_delegateAddServerToList, new object[] { server });
        }

        private void _licenceServerController__AddServerToUnlicencedList(RemoteLicenceServer server)
        {
            // Like the handler above, this blocks the controller thread until the Register menu
            // has its new item.
            Invoke(_delegateAddUnlicencedServerToList, new object[] { server });
        }

        /// <summary>
        /// One menu item is added per reported server. Its Tag keeps the server object so a click
        /// can hand it back to the controller.
        /// </summary>
        private void addLicenceServerToList(RemoteLicenceServer server)
        {
            ToolStripMenuItem menu_item = new ToolStripMenuItem(server.ToString());
            menu_item.Tag = server;
            menu_item.Click += new EventHandler(server_menu_Click);

            concurrentLicenceServersToolStripMenuItem.DropDownItems.Add(menu_item);
        }

        void server_menu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;

            // The Tag set in addLicenceServerToList gives back the server this item was created
            // for.
            _licenceServerController.displayRemoteServer((RemoteLicenceServer)menu.Tag);
        }

        void displayConcurrentLicenceMessage(string message)
        {
            // Reached only through Invoke, so the dialog is owned by the UI thread even when a
            // socket or timer thread raised it.
            MessageBox.Show(message);
        }

        void setLicencedMenus()
        {

            // Menus open for a temporary or a full licence, but Register is hidden only by a full
            // one.
            bool valid = _temp_licence || _licence_valid;

            // Register shows only while there is no full licence, and Licence Info/Deregister only
            // while there is one. This runs again after every licence change.
            registerToolStripMenuItem.Visible = !_licence_valid;
            // The caption changes only for a concurrent licence; the click handler then shows
            // details instead of deregistering.
            if (_concurrent_licence)
            {
                licenceInfoDeregisterToolStripMenuItem.Text = "Licence Info";
            }
            licenceInfoDeregisterToolStripMenuItem.Visible = _licence_valid;

            searchToolStripMenuItem.Enabled = valid;
            toolStripMenuItemPaths.Enabled = valid;
            toolsAdminMenuItem.Enabled = valid;

            toolStripMenuItemPaths.Enabled = valid;
            DirectorytreeView.Enabled = valid;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public frmMain()
        {
            InitializeComponent();

            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;

            // Major.minor of this assembly, e.g. 4.2, is the version sent to the licence server.
            _concurrentLicence = new SocketListener(QSClient.QSPRODUCT.QSManager, LicenceClientManagerInterface.LicenceUdpPorts, version);
            // A null value means no server is preset in the environment, and the listener keeps
            // its default target.
            string licence_server = LicenceClientManagerInterface.EnvironmentLicenceServer;
            
            if (licence_server != null)
            {
                // A name that cannot be resolved only shows a message; startup goes on, and the
                // login is still sent on all ports.
                if (!_concurrentLicence.setRemoteServer(licence_server))
                {
                    MessageBox.Show("Unable to obtain IP address of " + licence_server);
                }
            }

            // The connection callback handles success. The message-return callback handles
            // refusals and unregistered replies.
            _concurrentLicence._delegateDisplayConnection += new SocketListener.delegateDisplayConnection(_concurrentLicence__delegateDisplayConnection);
            _concurrentLicence._delegateDisplayLicenceMessageReturn += new SocketListener.delegateDisplayLicenceMessageReturn(_concurrentLicence__delegateDisplayLicenceMessageReturn);

            _delegateAddServerToList = new LicenceServerManagerController.delegateAddServerToList(addLicenceServerToList);
            _delegateAddUnlicencedServerToList = new LicenceServerManagerController.delegateAddServerToList(addServerToUnlicencedList);

            // Both handlers hang off the same event, so every reported server goes into both the
            // admin servers menu and the Register menu.
            _licenceServerController._addServerToList += new LicenceServerManagerController.delegateAddServerToList(_licenceServerController__AddServerToList);
            _licenceServerController._addServerToList += new LicenceServerManagerController.delegateAddServerToList(_licenceServerController__AddServerToUnlicencedList);
            // Both UDP logs go to the application log, each entry with a separator line and the
            // source name.
            _licenceServerController._udpMessageLog += new delegateLogMessage(_licenceServerController__udpMessageLog);
            _licenceServerController._udpListener._udpMessageLog += new delegateLogMessage(_udpListener__udpMessageLog);

            // Both data folders are created, if missing, before any settings or log files are read
            // or written.
            if (!Directory.Exists(ConsoleSettings.ApplicationDataPath))
            {
                Directory.CreateDirectory(ConsoleSettings.ApplicationDataPath);               
            }

            if (!Directory.Exists(ConsoleSettings.LocalApplicationDataPath))
            {
                Directory.CreateDirectory(ConsoleSettings.LocalApplicationDataPath);
            }

            // Settings must be loaded before the log is created and before any other
            // ConsoleSettings value is read below.
            ConsoleSettings.LoadRegKeys();

            // The menu tick shows the stored setting; its click handler writes the setting back.
            enableDetailedLogToolStripMenuItem.Checked = ConsoleSettings.EnableDetailedLog;

            // The log is created only after LoadRegKeys because its file name and detail setting
            // come from ConsoleSettings.
            LogWriter.ApplicationLog = new LogWriter(ConsoleSettings.LogFileName);
            LogWriter.ApplicationLog.EnableTimestamp = true;

            // With detailed logging on, Initialise is not called for either log.
            if (!ConsoleSettings.EnableDetailedLog)
            {
                LogWriter.ApplicationLog.Initialise("Log Created ");
            }

            // Start-up logging writes the shared folder path and the versions of the expected DLLs
            // and programs.
            LogWriter.ApplicationLog.WriteText("QSManager Starting");

            LogWriter.ApplicationLog.WriteText("Test " + ConsoleSettings.QSSharedFolder);
            TestFileVersions();
            DisplayExeVersions();

            // Copies of the default keywords become global item keywords before any grid or item
            // is built, so every item gets them.
            StoreFileListItemKeywords(FileItemKeywords.DefaultKeywords);


            // The 500 ms interval is how long the right button must be held before a grid drag
            // starts.
            _drag_timer.Enabled = false;
            _drag_timer.Interval = 500;
            _drag_timer.Tick += new EventHandler(_drag_timer_Tick);


            // A grid with no node is put in the right panel so the panel is not empty before the
            // first selection. Load later replaces it when it shows the root node.
            AddGridViewEvents(new GridViewFileList());


            //setup cell right click menu
            MenuItem move_to_menu = new MenuItem("Move To");

            _grid_cell_popup.MenuItems.Add(move_to_menu);

            // The chosen status is applied to the selected rows by status_menu_MenuClicked.
            ChangeStatusMenuItem status_menu = new ChangeStatusMenuItem();
            status_menu.MenuClicked += new ChangeStatusMenuItem.DelegateStatusMenuClicked(status_menu_MenuClicked);
            _grid_cell_popup.MenuItems.Add(status_menu);

            // The Move To submenu lists the queues from _rootNode. A click moves the selected
            // files to that queue.
            _directory_menu = new QueueMenuItem(_rootNode);
            move_to_menu.MenuItems.Add(_directory_menu);
            _directory_menu.MenuClicked += new QueueMenuItem.DelegateQueueMenuClicked(_directory_menu_MenuClicked);

            _open_with_menu = new OpenWithMenuItem();

            _grid_cell_popup.MenuItems.Add(_open_with_menu);
            _open_with_menu.MenuClicked += new OpenWithMenuItem.DelegateOpenWithMenuClicked(_open_with_menu_MenuClicked);

            // Each delegate is bound to the UI-thread method that background code asks Invoke to
            // run.
            _DelegateAddNode = new DelegateAddNode(AddTreeViewNode);
            _DelegateAddFilename = new DelegateAddGridViewFilename(AddFullFileName);
            _DelegateSetIconColour = new DelegateSetIconColour(SetIconColour);
            _DelegateUpdateTree = new DelegateUpdateTree(UpdateTree);
            _DelegateSetControlCursor = new DelegateSetControlCursor(SetControlCursor);
            _DelegateRebuildNode = new DelegateUpdateIcon(RebuildTreeNode);
            _DelegateRefreshGridRow = new DelegateRefreshGridRow(RefreshGridRow);
            _delegateHideProgressBars = new DelegateUpdateTree(HideProgressBar);
            _DelegateSetIconText = new DelegateSetIconText(SetIconText);

            // Both workers report progress and accept cancellation. StartFileRefresh and
            // StopThread depend on that.
            _refresh_background_worker.WorkerReportsProgress = true;
            _refresh_background_worker.WorkerSupportsCancellation = true;
            _refresh_background_worker.DoWork += new DoWorkEventHandler(_refresh_background_worker_DoWork);
            _refresh_background_worker.ProgressChanged += new ProgressChangedEventHandler(_refresh_background_worker_ProgressChanged);
            _refresh_background_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_refresh_background_worker_RunWorkerCompleted);

            _load_listing_background_worker.WorkerReportsProgress = true;
            _load_listing_background_worker.WorkerSupportsCancellation = true;
            _load_listing_background_worker.DoWork += new DoWorkEventHandler(_load_listing_background_worker_DoWork);
            _load_listing_background_worker.ProgressChanged += new ProgressChangedEventHandler(_load_listing_background_worker_ProgressChanged);
            _load_listing_background_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_load_listing_background_worker_RunWorkerCompleted);

            // AfterSelect drives grid loading. AfterExpand and AfterCollapse only copy the
            // expanded state onto the node.
            DirectorytreeView.AfterSelect += new TreeViewEventHandler(DirectorytreeView_AfterSelect);
            DirectorytreeView.AfterExpand += new TreeViewEventHandler(DirectorytreeView_AfterExpand);
            DirectorytreeView.AfterCollapse += new TreeViewEventHandler(DirectorytreeView_AfterCollapse);

            // Created, Deleted and Renamed share one handler. Changed is not subscribed, so edits
            // to an existing file do not start a refresh.
            _pathWatcher.EnableRaisingEvents = false;
            _pathWatcher.Created += new FileSystemEventHandler(_pathWatcher_PathChanged);
            _pathWatcher.Deleted += new FileSystemEventHandler(_pathWatcher_PathChanged);
            _pathWatcher.Renamed += new RenamedEventHandler(_pathWatcher_PathChanged);
            
            // The image list is attached only if loading succeeds. The legend lookups below read
            // DirectorytreeView.ImageList and throw if it was never set.
            if (IconImageDriver.LoadImageList(_treeImages))
            {
                DirectorytreeView.ImageList = _treeImages;
            }

            DirectorytreeView.Nodes.Add(_rootNode);
            // The root starts with the empty-queue colour until UpdateIconDetails works out a real
            // one.
            _rootNode.Colour = FileDueStatus.imgQueueEmpty;

            // Each legend label shows the closed-folder icon for its status, taken from the same
            // index scheme the tree uses.
            lblUrgent.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(FileDueStatus.imgUrgent, IconType.ClosedFolder)];
            lblOverdue.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(FileDueStatus.imgOverdue, IconType.ClosedFolder)];
            lblNormal.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(FileDueStatus.imgNoPriority, IconType.ClosedFolder)];
            lblQueueEmpty.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(FileDueStatus.imgQueueEmpty, IconType.ClosedFolder)];
            lblTime1.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(FileDueStatus.imgRequired4Hours, IconType.ClosedFolder)];
            lblTime2.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(FileDueStatus.imgRequiredToday, IconType.ClosedFolder)];

            // The title uses the full four-part assembly version. LoadNodeDirectory adds the
            // current folder after it.
            _title_bar_prefix = "QS Enterprise Manager " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            this.Text = _title_bar_prefix;

            // Licence settings are loaded before the maintenance and last-load dates are read from
            // them.
            QSLicenceInterface.LoadRegKeys();
            DateTime maintenance_date = QSLicenceInterface.GetMaintenanceDate();
            DateTime app_load_date = QSLicenceInterface.GetLastAppLoadDate();

            QSLicenceGenerator.ProductName = "QSManager";
            QSLicenceGenerator.ProductVersion = "1.0";
            QSLicenceGenerator.RegistrationAppName = Shell.CLASS_LIB_REGO_APP_NAME;

            QSLicenceGenerator.SetPasskey("YOUR_PASSKEY");

            _IafGenerator = new QSLicenceGenerator(0);

            // The registration log follows the same rule as the application log: Initialise is
            // skipped when detailed logging is on.
            _IafGenerator.RegoLogWriter = new LogWriter(ConsoleSettings.IAFRegistrationLogFile);
            if (!ConsoleSettings.EnableDetailedLog)
            {
                _IafGenerator.RegoLogWriter.Initialise("IAF Registration Module");
            }

            UnlockIaf();
            

            // These delegates are created before any licence callback or timer can fire, because
            // those handlers pass them to Invoke.
            _delegateUpdateLicence = new DelegateUpdateTree(setLicencedMenus);
            _delegateDisplayConcurrentMessage = new DelegateDisplayText(displayConcurrentLicenceMessage);

            // The stored licence is checked first. The grace rule below is tried only if it fails.
            _licence_valid = _IafGenerator.CheckLicence(false);

            // Grace path: with no valid licence, the app still runs while the last load date is
            // before the maintenance date, GetManageDate is false and the licence has not been
            // uninstalled. SetManagerDate is recorded when this path is taken.
            if (!_licence_valid)
            {
                //Maintenance date not outdated and the only time registered was after maintenence date
                //than must no licence is uninstalled
                if ((app_load_date < maintenance_date) && !QSLicenceInterface.GetManageDate()
                      && (!QSLicenceInterface.LicenceUninstalled))
                {
                    _licence_valid = true;
                    QSLicenceInterface.SetManagerDate();
                }
            }
	        else
	        {
		        // A valid licence clears the stored manager time.
		        QSLicenceInterface.ClearManagerTime();
	        }

            // Once the day or retry limit is reached, the registration app is started at once.
            // Otherwise this start counts as one more retry, and the licence server is given 30
            // minutes before the temporary licence lapses. A successful concurrent licence resets
            // the count to 0.
            if (ConcurrentRegistration.MaxDaysExpired || ConcurrentRegistration.MaxRetriesExpired)
            {
                startSilentLicenceRefresh();
            }
            else
            {
                ConcurrentRegistration.numberConcurrentRetries++;
                _licence_expired_timer = new System.Timers.Timer(THIRTY_MINUTES);
                _licence_expired_timer.Elapsed += new System.Timers.ElapsedEventHandler(_licence_expired_timer_Elapsed);
                _licence_expired_timer.Enabled = true;
            }

            // Menus are set once here. Later licence changes reach them only through
            // _delegateUpdateLicence.
            setLicencedMenus();

            // Polling starts even when a licence is already valid. Only a refusal status or the
            // 30-minute expiry turns it off.
            _licence_poll_timer.Elapsed += new System.Timers.ElapsedEventHandler(_licence_poll_timer_Elapsed);
            _licence_poll_timer.Enabled = true;

            // Admin tools start unlocked exactly when no admin password is stored.
            EnableAdminTools(String.IsNullOrEmpty(ConsoleSettings.AdminPassword));


            // The entries are built so that the index equals minutes. Index 0 is "Disabled", then
            // "1 Minute", "2 Minutes" up to "20 Minutes".
            UpdateTimetoolStripComboBox.Items.Add("Disabled");

            for (int i = 1; i <= 20; i++)
            {
                string minutes = i.ToString() + " Minute";

                if (i > 1)
                {
                    minutes += "s";
                }

                UpdateTimetoolStripComboBox.Items.Add(minutes);
            }

            // Setting SelectedIndex raises SelectedIndexChanged, which starts the refresh timer. A
            // stored value outside 0–20 throws and falls back to Disabled.
            try
            {
                UpdateTimetoolStripComboBox.SelectedIndex = ConsoleSettings.UpdateTime;
            }
            catch
            {
                UpdateTimetoolStripComboBox.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// The node's own Expanded flag copies the tree state. A node that is not a QueueTreeNode
        /// fails the cast, and the catch skips it.
        /// </summary>
        void DirectorytreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            try
            {
                QueueTreeNode node = (QueueTreeNode)e.Node;
                node.Expanded = false;
            }
            catch { }
        }

        void DirectorytreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                QueueTreeNode node = (QueueTreeNode)e.Node;
                node.Expanded = true;
            }
            catch { }
        }

        /// <summary>
        /// Created only when neither registration limit has been reached. It stays null when the
        /// registration app was started instead.
        /// </summary>
        System.Timers.Timer _licence_expired_timer;

        /// <summary>
        /// Initial and maximum count are both 1, so it acts as a lock that any thread can release.
        /// UpdateTree is its only user.
        /// </summary>
        System.Threading.Semaphore _treeUpdateSem = new System.Threading.Semaphore(1, 1);

        /// <summary>
        /// Every minute until a failure status or the 30-minute expiry turns polling off, a login
        /// is sent on all licence ports.
        /// </summary>
        void _licence_poll_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a pool thread. Replies come back through the _concurrentLicence callbacks,
            // not here.
            _concurrentLicence.callLoginAllPorts();
        }

        /// <summary>
        /// This runs once on a pool thread. Disabling first stops the auto-resetting timer from
        /// firing again. It ends the temporary licence and stops polling, and tells the user only
        /// for the two statuses below; any other status gives an empty message and no dialog.
        /// </summary>
        void _licence_expired_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _licence_expired_timer.Enabled = false;
            _temp_licence = false;
            // Menus are updated first, so features close even when no dialog follows.
            Invoke(_delegateUpdateLicence);

            _licence_poll_timer.Enabled = false;

            //if we don't have a valid licence at this point
            //we need to notify the user
            string message = "";
            if (!_licence_valid)
            {
                switch (_concurrentLicence.LicenceStatus)
                {
                    case QSClient.LICENCE_RETURN.LICENCE_INVALID_REQUEST:
                        message = "We have been unable to connect to the Obnozo Licence server. You will need to restart the product to continue";
                        break;
                    case QSClient.LICENCE_RETURN.LICENCE_NOT_REGISTERED:
                        message = "We have been unable obtain a licence from the Obnozo Licence server. You will need to restart the product to continue";
                        break;
                }

                if (!String.IsNullOrEmpty(message))
                {
                    Invoke(_delegateDisplayConcurrentMessage, new object[] { message });
                }
            }
        }

        #region _concurrentLicence events
        /// <summary>
        /// Callback using concurrentLicence object to send and receive data for obtaining a licence
        /// Only handles error messages from concurrent licence server
        /// </summary>
        /// <param name="endpoint">The remote IP address of the Concurrent licence server</param>
        /// <param name="status">status from the QSClient method obtainLicence</param>
        void _concurrentLicence__delegateDisplayLicenceMessageReturn(System.Net.IPEndPoint endpoint, QSClient.LICENCE_RETURN status)
        {
            //Other exceptions will not be displayed to the user 
	        string message = "";
            // Only NOT_REGISTERED opens a connection to the replying server, and it shows no
            // message. The other three failures also drop the temporary licence and stop polling.
            // The menu state is refreshed for every status, including ones not listed.
            switch (status)
            {
                case QSClient.LICENCE_RETURN.LICENCE_NOT_REGISTERED:
                    _licenceServerController.connect(endpoint);
                    break;
                case QSClient.LICENCE_RETURN.LICENCE_NUM_EXCEEDED:
		            _temp_licence = false;
		            message = "You have exceeded the number of licences that can be obtained";
                    _licence_poll_timer.Enabled = false;
                    break;
                case QSClient.LICENCE_RETURN.LICENCE_INVALID_VERSION:
		            _temp_licence = false;
		            message = "You cannot run this version of software with the current licence";
                    _licence_poll_timer.Enabled = false;
                    break;
                case QSClient.LICENCE_RETURN.LICENCE_EXPIRED:
		            _temp_licence = false;
		            message = "Your current licence has expired";
                    _licence_poll_timer.Enabled = false;
                    break;
            }


            // Invoke blocks this socket thread until the menus are updated and any dialog below is
            // dismissed.
            Invoke(_delegateUpdateLicence);
            if (!String.IsNullOrEmpty(message))
            {
                //just stop the person from progressing if we've exceeded 
                //the number of logons or the number of days to poll the server for a licence
                Invoke(_delegateDisplayConcurrentMessage, new object[] { message });
            }
        }

        /// <summary>
        /// call back function to obtain a connection from the concurrent licence server
        /// </summary>
        /// <param name="endpoint">The Server IP address</param>
        /// <param name="message">The message from the serverdoes not get used here</param>
        void _concurrentLicence__delegateDisplayConnection(System.Net.IPEndPoint endpoint, string message)
        {
            
            QSClient.LICENCE_RETURN status = _concurrentLicence.LicenceStatus;

            // Only a success changes licence state; any other status is left to the message
            // callback.
            if (status != QSClient.LICENCE_RETURN.LICENCE_SUCCESS)
            {
                return;
            }

            // The number and maintenance date are kept for the Licence Info dialog.
            _concurrent_licence_number = _concurrentLicence.LicenceNumber;
            _concurrent_maintenance = _concurrentLicence.MaintenanceDate;
            _licence_valid = true;
            _concurrent_licence = true;
            // Success stamps the date and zeroes the retry count that the constructor checks
            // against its limits. It then closes the registration app, which is no longer needed.
            ConcurrentRegistration.LastConcurrentDate = DateTime.Now;
            ConcurrentRegistration.numberConcurrentRetries = 0;

            Shell.TerminateRegoApp();
            Invoke(_delegateUpdateLicence);

        }
        #endregion

        /// <summary>
        /// Resetting to 0 makes the next run start from an empty bar.
        /// </summary>
        void HideProgressBar()
        {
            progressBarLoad.Visible = false;
            progressBarLoad.Value = 0;
        }

        void _load_listing_background_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Completion is raised on the thread that started the worker, normally the UI thread,
            // where Invoke runs the delegate at once.
            Invoke(_delegateHideProgressBars);
        }

        void _load_listing_background_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // A value the bar rejects is swallowed, so a bad progress report cannot end the
                // run.
                progressBarLoad.Value = e.ProgressPercentage;
                progressBarLoad.Visible = true;
            }
            catch { }
        }

        /// <summary>
        /// This loads a node's grid for the first time on a worker thread. Each row is added
        /// through Invoke because grid rows may only be touched on the UI thread.
        /// </summary>
        void _load_listing_background_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The node arrives as the worker argument. LoadNodeDirectory has already given it
                // its grid, which is read here.
                QueueTreeNode node = (QueueTreeNode)e.Argument;
                GridViewFileList grid_view = node.DataGridView;

                // The node's icon is recoloured before rows appear, so the tree reflects the
                // folder while the grid fills.
                UpdateIconDetails(node);
                DirectoryInfo info = new DirectoryInfo(node.Directory);

                // The listing is read once. Files added during the run are picked up later by the
                // refresh worker.
                FileListItem[] file_list = node.FileList;
                int num_files = file_list.Length;
                int num_processed = 0;

                foreach (FileListItem item in file_list)
                {
                    if (_load_listing_background_worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Files that vanished since the listing was taken are skipped and not counted,
                    // so progress can end below 100.
                    if (File.Exists(item.FullPath))
                    {
                        //assign the default keywords that and display
			            for(int i=0; i<QueueTreeNode._gridViewFieldKeywords.Keywords.Count; i++)
			            {
				            KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)QueueTreeNode._gridViewFieldKeywords.Keywords[i];
                            // Each item gets its own copy of every grid keyword, so values read
                            // for one file never show up on another.
                            item.AddKeyword(new KeywordFieldNameAssociation(keyword));
			            }

                        num_processed++;

                        //calculate % progress
                        int progress = num_processed * 100;
                        // For example, with 4 listed files the second one found gives 200 / 4 =
                        // 50.
                        progress /= num_files;

                        if (progress > 100)
                        {
                            progress = 100;
                        }

                        _load_listing_background_worker.ReportProgress(progress);

                        // Invoke blocks until the row exists, so rows appear in listing order.
                        Invoke(_DelegateAddFilename, new object[] { grid_view, item });
                    }
                }
            }
            catch { }

            // The watcher is enabled only after a full pass. Cancellation returns earlier and
            // leaves it off, so a half-built grid does not trigger refreshes.
            try
            {
                _pathWatcher.EnableRaisingEvents = true;            
            }
            catch { }
            
        }

        /// <summary>
        /// The watcher path always follows the node on show, so any change refreshes the grid on
        /// screen.
        /// </summary>
        void _pathWatcher_PathChanged(object sender, FileSystemEventArgs e)
        {
            StartFileRefresh(_last_selected_node);
        }


        void _refresh_background_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Invoke(_delegateHideProgressBars);
        }

        void _refresh_background_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                progressBarLoad.Value = e.ProgressPercentage;
                progressBarLoad.Visible = true;
            }
            catch { }
        }

        /// <summary>
        /// The refresh runs on a worker thread and compares the grid rows with the audio files now
        /// in the folder. Rows whose file is gone are removed. Rows whose file reports new
        /// information are redrawn. Files with no row yet are added.
        /// </summary>
        void _refresh_background_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A node whose grid was never built has nothing to refresh and falls through.
                QueueTreeNode node = (QueueTreeNode)e.Argument;
                
                GridViewFileList grid_view = node.DataGridView;
                if (grid_view != null)
                {
                    // The progress denominator is the larger of row count and file count. For
                    // example, 10 rows and 12 files give 12, so each step adds 100/12 ≈ 8%. Adds
                    // plus redraws can exceed it, hence the clamp below. The value can only be 0
                    // when both loops below are empty, so the division is never reached with it.
                    int num_rows = grid_view.Rows.Count;
                    int num_processed = 0;

                    DirectoryInfo info = new DirectoryInfo(node.Directory);
                    // Only files matching the IAF search pattern count, directly in this folder.
                    FileInfo[] files = info.GetFiles(IAFFileExtensions.SearchPattern);

                    if (files.Length > num_rows)
                    {
                        num_rows = files.Length;
                    }


                    ArrayList new_files = new ArrayList();
                    ArrayList rows_to_delete = new ArrayList();

                    foreach (FileInfo file in files)
                    {
                        // New files start as the full folder listing. Paths already in the grid
                        // are struck out below.
                        new_files.Add(file.FullName);
                    }

                    //figure out if there are any files in the directory 
                    //that have
                    //1. Not been recognised 


                    foreach (DataGridViewRow row in grid_view.Rows)
                    {
                        try
                        {
                            if (_refresh_background_worker.CancellationPending)
                            {
                                e.Cancel = true;
                                // Returning on cancel also skips node.ForceReload at the end.
                                return;
                            }

                            FileListItem item = null;
                            try
                            {
                                // A Tag that is not a FileListItem fails the cast and leaves item
                                // null, so the row is queued for removal.
                                if(row.Tag != null)
                                {
                                    item = (FileListItem)row.Tag;
                               }
                            }
                            catch { }

                            // rows_to_delete holds both removals and redraws. RefreshGridRow tells
                            // them apart by Tag: a null Tag removes the row, and a live item
                            // re-renders it.
                            if (item == null)
                            {
                                // A row with no item still has a null Tag, which RefreshGridRow
                                // reads as removal.
                                rows_to_delete.Add(row);
                            }
                            else
                                if (!item.FileExists)
                                {
                                    // Clearing the Tag is what makes RefreshGridRow delete this
                                    // row instead of redrawing it.
                                    row.Tag = null;
                                    rows_to_delete.Add(row);
                                }
                                else
                                    if (item.ReadUpdateInformation(true))
                                    {
                                        // A true result means the file has changed, so its row is
                                        // queued for a redraw with the new values.
                                        rows_to_delete.Add(row);
                                    }
                            
                            // Every path already in the grid is struck from the new-file list, so
                            // only unseen files get rows. The match is an exact string compare
                            // against FileInfo.FullName.
                            if (item != null)
                            {
                                new_files.Remove(item.FullPath);
                            }
                        }
                        catch { }
                    }

                    try
                    {
                        //now we add any new files
                        foreach (string filename in new_files)
                        {
                            if (_refresh_background_worker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // A file the node already knows reuses its stored item. Only a file
                            // never seen gets a fresh item with the grid keywords attached before
                            // its path is set.
                            FileListItem item = node.StoredFileListItem(filename);
                            // A null result means the node has never seen this path.
                            if (item == null)
                            {
                                item = new FileListItem();
                                //assign the default keywords that and display
                                for (int i = 0; i < QueueTreeNode._gridViewFieldKeywords.Keywords.Count; i++)
                                {
                                    KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)QueueTreeNode._gridViewFieldKeywords.Keywords[i];
                                    item.AddKeyword(new KeywordFieldNameAssociation(keyword));
                                }
                                item.FullPath = filename;
                            }

                            try
                            {
                                // One counter serves both adds and redraws, so they share the
                                // 0–100 range.
                                num_processed++;

                                //calculate % progress
                                int progress = num_processed * 100;
                                progress /= num_rows;

                                if (progress > 100)
                                {
                                    progress = 100;
                                }

                                _refresh_background_worker.ReportProgress(progress);
                            }
                            catch { }

                            // Invoke makes each row on the UI thread and waits, so the grid never
                            // changes under this loop.
                            Invoke(_DelegateAddFilename, new object[] { grid_view, item });
                        }            

                        //delete any outdated files
                        foreach (DataGridViewRow row in rows_to_delete)
                        {
                            try
                            {
                                num_processed++;

                                //calculate % progress
                                int progress = num_processed * 100;
                                progress /= num_rows;

                                if (progress > 100)
                                {
                                    progress = 100;
                                }

                                _refresh_background_worker.ReportProgress(progress);
                            }
                            catch { }
                            // RefreshGridRow either removes the row or redraws it, depending on
                            // whether its Tag was cleared above.
                            Invoke(_DelegateRefreshGridRow, new object[] { row });
                        }
                    }
                    catch { }

                    node.ForceReload();
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Only the first selected file is opened.
        /// </summary>
        void _open_with_menu_MenuClicked(PRODUCT_TYPE product_type)
        {
            
            try
            {
                // An empty selection makes Filenames[0] throw, and the catch swallows it, so
                // nothing opens.
                OpenWithQSProduct open_with_product = new OpenWithQSProduct(product_type);
                SearchListDragObject selected_filenames = _last_selected_node.DataGridView.SelectedItems;

                open_with_product.OpenFile(selected_filenames.Filenames[0]);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// The chosen status is applied to every selected row.
        /// </summary>
        void status_menu_MenuClicked(int status)
        {
            
            try
            {
                // An empty or null selection is left to SetObjectStatus. Any exception it throws
                // is swallowed.
                FileListItem.SetObjectStatus(_last_selected_node.DataGridView.SelectedItems, status);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null Tag is the removal signal used by the refresh worker. Any other row is recoloured
        /// with the same priority as queue icons, minus the empty state, then every column is
        /// refilled.
        /// </summary>
        void RefreshGridRow(DataGridViewRow row)
        {
            if (row.Tag == null)
            {
                row.DataGridView.Rows.Remove(row);
                return;
            }

            FileListItem item = (FileListItem)row.Tag;
            
            // Set color of text for this row
            Color color = Color.Black;
            // For example, with due at 10:00 and now 07:00 the row is not overdue, and 10:00 <
            // 11:00 gives the 4-hour colour. An item that meets no test stays black.
            if (item.Urgent)
            {
                color = IconImageDriver.getIconColour(FileDueStatus.imgUrgent);
            }
            else
                if (item.DateRequired < DateTime.Now)
                {
                    color = IconImageDriver.getIconColour(FileDueStatus.imgOverdue);
                }
                else
                    if (item.DateRequired < (DateTime.Now + TimeRequired4Hours))
                    {
                        color = IconImageDriver.getIconColour(FileDueStatus.imgRequired4Hours);
                    }
                    else
                        if (item.RequiredToday)
                        {
                            color = IconImageDriver.getIconColour(FileDueStatus.imgRequiredToday);
                        }
                                
            row.DefaultCellStyle.ForeColor = color;

            foreach (DataGridViewColumn column in row.DataGridView.Columns)
            {
                string column_name = column.Name;
                int column_index = column.Index;
                string element = "";

                // The fixed column names are tested first. A keyword column with one of these
                // names would show the fixed value.
                if (column_name == "FileName")
                {
                    element = item.Filename;
                }
                else
                if (column_name == "FilePath")
                {
                    element = Path.GetDirectoryName(item.FullPath);
                }
                else
                if (column_name == "Required")
                {
                    element = item.RequiredByText;
                }
                else
                if (column_name == "AudioDuration")
                {
                    element = item.AudioDuration.ToString();
                }
                else
                if (column_name == "Status")
                {
                    element = item.StatusText;
                }
                else
                if (column_name == "F_Addendum")
                {
                    element = item.AddendumText;
                }
                else
                if (column_name == "LastModified")
                {
                    DateTime date = item.DateModified;
                    element = date.ToString();
                }
                else
                if (column_name == "Percentage")
                {
                    element = item.Percentage.ToString();
                }
                else
                if (column_name == "DateSent")
                {
                    DateTime date = item.DateSent;
                    element = date.ToString();
                }
                else
                    if (column_name == "DateCreated")
                    {
                       element = item.DateCreated.ToString();
                    }
                    else //look for keywords
                    {
                        // Keyword columns match either the raw field name or the name with spaces
                        // made underscores. AddGridViewEvents names columns the second way and the
                        // column-settings dialog the first. A column matching neither is left
                        // blank.
                        bool column_found = false;
                        for (int keyword_num = 0; keyword_num < item.NumKeywords && !column_found; keyword_num++)
                        {
                            KeywordFieldNameAssociation keyword = item.GetKeyword(keyword_num);
                            string underscore_key = keyword.FieldName.Replace(' ', '_');

                            if (column_name == keyword.FieldName || column_name == underscore_key)
                            {
                                // The value is read by the raw FieldName whichever name form the
                                // column used.
                                element = item.GetKeywordValue(keyword.FieldName);
                            }
                        }
                    }

                // Every column is written each time, blank where nothing matched, so stale values
                // from an earlier draw are replaced.
                row.Cells[column_index].Value = element;
            }

            
        }

        /// <summary>
        /// Text is measured inside a 1000 × 1000 box, and the right edge plus 1 is truncated, e.g.
        /// 57.4 gives 58.
        /// </summary>
        public static Int32 MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            StringFormat format = new StringFormat();
            RectangleF rect = new RectangleF(0, 0, 1000, 1000);
            CharacterRange[] ranges ={ new CharacterRange(0, text.Length) };

            format.SetMeasurableCharacterRanges(ranges);
            Region[] regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);

            return (int)(rect.Right + 1.0f);
        }

        /// <summary>
        /// Unlocks the IAF so that we can process IAFs
        /// </summary>
        bool UnlockIaf()
        {
            bool unlock_succeeded = false;

            // The engine's question is sent, and the answer comes back through the same ref
            // variable.
            string keyword = Obnozo.IntelligentAudioFile.Engine.UnlockQuestion;

            //We need the keyword because this function will throw an "Internal COM Exception" 
            //if another application working with IAFs is running. This is true for QS legacy dll too.
            System.DateTime unlock_until = DateTime.Now + TimeSpan.FromDays(10);

            Application.DoEvents();
            // Only a VALID_PROFILE answer goes on to Engine.Unlock, and the keyword handed over is
            // the answer returned by the call.
            if ((REGISTRATION_RESULT)_IafGenerator.GetPassphraseAnswer(ref keyword, unlock_until, false) == REGISTRATION_RESULT.VALID_PROFILE)
            {
                LICENCE_RETURN_VALUES iaf_return = (LICENCE_RETURN_VALUES)Engine.Unlock(keyword);
                if (iaf_return == LICENCE_RETURN_VALUES.LICENCE_SUCCESS)
                {
                    unlock_succeeded = true;
                }
            }

            return unlock_succeeded;
        }

        /// <summary>
        /// The row starts with two provisional cells that RefreshGridRow overwrites. It is left
        /// unselected so menu and drag actions act only on rows the user picked.
        /// </summary>
        private void AddFullFileName(GridViewFileList grid_view, FileListItem item)
        {

            grid_view.Rows.Add(new string[] { item.Filename, item.RequiredByText });
            DataGridViewRow new_row = grid_view.Rows[grid_view.RowCount - 1];
            new_row.Tag = item;

            RefreshGridRow(new_row);

            new_row.Selected = false;
        }

        private void AddTreeViewNodeEvent(TreeNode parentNode, TreeNode child_node)
        {
            // Loader threads call this. Invoke runs AddTreeViewNode on the UI thread and waits for
            // it.
            Invoke(_DelegateAddNode, new object[] { parentNode, child_node });
        }
        
        private void AddTreeViewNode(QueueTreeNode parentNode, QueueTreeNode child_node)
        {
            parentNode.Nodes.Add(child_node);
            // The parent takes the new child's earliest time as it stands. UpdateTree later
            // recalculates these times from the root.
            parentNode.SubNodeEarliestTime = child_node.SubNodeEarliestTime;
        }

        /// <summary>
        /// The whole tree is recoloured after each queue finishes, because its counts feed the
        /// parent totals.
        /// </summary>
        private void BuildQueueFinished(QueueTreeNode node)
        {
            try
            {
                LogWriter.ApplicationLog.WriteText("Load Queue Path Complete - " + node.FullPath);
            }
            catch
            { }
            // This runs on whatever thread finished the loader. UpdateIconDetails changes the tree
            // only through Invoke.
            UpdateIconDetails(_rootNode);
        }

        private void SetIconColour(QueueTreeNode node, FileDueStatus colour)
        {
            // Run through Invoke from UpdateIconDetails. QueueTreeNode turns the colour into an
            // icon.
            node.Colour = colour;
        }
        private void SetIconText(QueueTreeNode node, string text)
        {
            node.Text = text;
        }

        /// <summary>
        /// The running refresh is cancelled, then messages are pumped up to 10 times so its
        /// completion and pending Invoke calls can run on the UI thread. If it is still busy after
        /// that, this refresh request is dropped, not queued.
        /// </summary>
        private void StartFileRefresh(QueueTreeNode selected_node)
        {
            // A null node, meaning nothing is selected yet, is ignored.
            if (selected_node != null)
            {
                try
                {
                    //stop the current refresh
                    if (_refresh_background_worker.IsBusy)
                    {
                        _refresh_background_worker.CancelAsync();
                        // DoEvents lets the cancelled worker's completion run on this thread.
                        for (int i = 0; (i < 10) && _refresh_background_worker.IsBusy; i++)
                        {
                            Application.DoEvents();
                        }
                    }
                    //restart the refresh
                    if (!_refresh_background_worker.IsBusy)
                    {
                        // The node is the worker argument that DoWork casts back.
                        _refresh_background_worker.RunWorkerAsync(selected_node);
                    }
                }
                catch
                {
                }
            }
        }

        private void UpdateTree()
        {
            // The semaphore allows one tree update at a time. A caller that cannot get it within 1
            // s skips this update instead of waiting longer.
            if (_treeUpdateSem.WaitOne(1000, false))
            {
                QueueTreeNode._directory_loaded_event.Reset();
                // Earliest times are recalculated across the whole tree before recolouring, so
                // every colour reads fresh values.
                _rootNode.CalculateEarliestRequired();
                UpdateIconDetails(_rootNode);
                // Release happens only on the path that acquired the semaphore, and must stay
                // paired with WaitOne.
                _treeUpdateSem.Release();
            }
            
        }

        /// <summary>
        /// The icon colour goes in strict priority: urgent, overdue, due within TimeRequired4Hours,
        /// required today, any due time below DateTime.MaxValue (no priority), else empty. For
        /// example, with the earliest due 10:00 and now 08:00, 10:00 &lt; 12:00 gives the 4-hour
        /// colour. MaxValue stands for "no files".
        /// </summary>
        private void UpdateIconDetails(QueueTreeNode node)
        {
            try
            {

                // The empty colour stays when no test below matches, i.e. when SubNodeEarliestTime
                // is DateTime.MaxValue.
                FileDueStatus colour = FileDueStatus.imgQueueEmpty;

                // A queue whose path events are not loaded shows transparent and is rebuilt. The
                // root is exempt because it has no loader of its own.
                if ((!node.PathEventsLoaded) && node != _rootNode)
                {
                    colour = FileDueStatus.imgTransparent;
                    // Rebuilding goes through Invoke so that clearing nodes happens on the UI
                    // thread.
                    Invoke(_DelegateRebuildNode, new object[] {node});
                }
                else
                {
                    if (node.Urgent)
                    {
                        colour = FileDueStatus.imgUrgent;
                    }
                    else
                        if (node.SubNodeEarliestTime < DateTime.Now)
                        {
                            colour = FileDueStatus.imgOverdue;
                        }
                        else
                            if (node.SubNodeEarliestTime < (DateTime.Now + TimeRequired4Hours))
                            {
                                colour = FileDueStatus.imgRequired4Hours;
                            }
                            else
                                if (node.RequiredToday)
                                {
                                    colour = FileDueStatus.imgRequiredToday;
                                }
                                else
                                    if (node.SubNodeEarliestTime < DateTime.MaxValue)
                                    {
                                        colour = FileDueStatus.imgNoPriority;
                                    }
                }
                // The colour and text are set through Invoke only when they change, which avoids a
                // redraw per node on every pass.
                if (node.Colour != colour)
                {
                    try
                    {
                        Invoke(_DelegateSetIconColour, new object[] { node, colour });
                    }
                    catch { }
                }

                //build the new text
                string newText = node.QueueName;
                // Text format is "Name - direct count", with " (sub count)" added only when
                // subfolders hold files, e.g. "Ward A - 3 (5)".
                newText = newText + @" - " + node.NumberDirectFiles.ToString();
                if (node.NumSubFiles > 0)
                {
                    newText += " (" + node.NumSubFiles.ToString() + ")";
                }

                if (node.Text != newText)
                {
                    Invoke(_DelegateSetIconText, new object[] { node, newText });
                }

                // The recursion is depth-first. Each call has its own try, so a failure on one
                // child does not stop its siblings.
                foreach (QueueTreeNode child_node in node.Nodes)
                {
                    UpdateIconDetails(child_node);
                }
            }
            catch { }
        }

        private void LoadQueuePath(string path)
        {
            LogWriter.ApplicationLog.WriteText("Load Queue Path " + path);
            // The loader is given the tree-update delegate. Nodes come back through
            // AddTreeViewNodeEvent, and completion through BuildQueueFinished.
            QueueLoader loader = new QueueLoader(_DelegateUpdateTree);
            loader._DelegateAddNode += new DelegateAddNode(AddTreeViewNodeEvent);
            loader._DelegateThreadFinished += new DelegateBuildQueueFinished(BuildQueueFinished);
            loader.LoadQueue(path, _rootNode);
        }

        private void toolStripMenuItemSetPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Select Queue Path";

            try
            {
                // The folder last added is preselected. A failed read leaves the dialog's default.
                string lanPath = (string)ConsoleSettings.GetRegKey(ConsoleSettings.REG_LAN_PATH, "");
                fbd.SelectedPath = lanPath;
            }
            catch { }

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                string queue_folder = fbd.SelectedPath;

                // The stored path is replaced by each new choice. The queue list itself is saved
                // only by SaveTypingQueues.
                ConsoleSettings.SetRegKey(ConsoleSettings.REG_LAN_PATH, fbd.SelectedPath);

                LoadQueuePath(queue_folder);

                _rootNode.Expand();

                // Marks the queue list as changed, so closing asks whether to save.
                _typing_queues_modified = true;
            }
        }

        private void StoreFileListItemKeywords(FileItemKeywords keyword_set)
        {
            for (int i = 0; i < keyword_set.Keywords.Count; i++)
            {
                KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)keyword_set.Keywords[i];
                // Copies are added, so the global set shares no instances with the keyword set it
                // came from.
                FileListItem.AddGlobalKeyword(new KeywordFieldNameAssociation(keyword));
            }
        }

        /// <summary>
        /// The new grid replaces whatever is in the right panel. Saved column names are matched to
        /// keyword display text, and names with no matching keyword are dropped. With no saved
        /// list, every keyword becomes a column. Column names replace spaces with underscores,
        /// which RefreshGridRow relies on.
        /// </summary>
        private void AddGridViewEvents(GridViewFileList data_grid)
        {

            // Anything already in the right panel is removed, so only this grid is shown.
            splitContainer1.Panel2.Controls.Clear();
            splitContainer1.Panel2.Controls.Add(data_grid);
            
            data_grid.CellContentDoubleClick += new DataGridViewCellEventHandler(dataGridView_CellContentDoubleClick);
            data_grid.CellMouseDown += new DataGridViewCellMouseEventHandler(dataGridView_CellMouseDown);
            data_grid.CellMouseUp += new DataGridViewCellMouseEventHandler(dataGridView_CellMouseUp);
            data_grid.DragComplete += new DelegateSearchListDragObjectComplete(dataGridView_DragComplete);
            data_grid.Dock = DockStyle.Fill;

            data_grid.Columns.Clear();

            int num_columns = ColumnDisplays.NumberColumns;
            if (num_columns > 0)
            {
                for (int i = 0; i < num_columns; i++)
                {
                    string field_name = ColumnDisplays.GetColumnName(i);

                    bool entry_found = false;
                    for (int keyword_index = 0; (keyword_index < QueueTreeNode._gridViewFieldKeywords.Keywords.Count) && !entry_found; keyword_index++)
                    {
                        KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)QueueTreeNode._gridViewFieldKeywords.Keywords[keyword_index];
                        if (keyword.Text == field_name)
                        {
                            entry_found = true;
                            // For example, a keyword with Text "Author" and FieldName "Doc Author"
                            // gives a column named "Doc_Author" headed "Author".
                            data_grid.Columns.Add(keyword.FieldName.Replace(" ", "_"), keyword.Text);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < QueueTreeNode._gridViewFieldKeywords.Keywords.Count; i++)
                {
                    KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)QueueTreeNode._gridViewFieldKeywords.Keywords[i];

                    data_grid.Columns.Add(keyword.FieldName.Replace(" ", "_"), keyword.Text);
                }
            }

            // Stored widths are applied last, once the columns exist.
            SetGridColumnWidths(data_grid);
        }

        /// <summary>
        /// Widths are stored by column position, not name, so they follow whatever column sits at
        /// each index.
        /// </summary>
        private void SaveGridColumnWidths(GridViewFileList grid_view)
        {
            try
            {
                // A null grid skips saving, so nothing is written when no grid has been shown.
                if (grid_view != null)
                {
                    int num_columns = grid_view.Columns.Count;

                    //Save column widths to Registry
                    for (int i = 0; i < num_columns; i++)
                    {
                        ConsoleSettings.SetColumnWidth(
                            i,
                            _last_selected_node.DataGridView.Columns[i].Width
                        );
                    }
                }
            }
            catch { }
        }
        private void SetGridColumnWidths(GridViewFileList grid_view)
        {
            int num_columns = grid_view.Columns.Count;

            for (int i = 0; i < num_columns; i++)
            {
                // Widths are looked up by column position, to match how they were saved.
                int width = ConsoleSettings.GetColumnWidth(i);

                // A stored width of 0 or less keeps the grid's default width.
                if (width > 0)
                {
                    grid_view.Columns[i].Width = width;
                }
            }
        }

        /// <summary>
        /// Workers and the watcher are stopped before the watcher is retargeted, so no event fires
        /// for the old folder. On a first visit the grid is built and loaded in the background, and
        /// the worker re-enables the watcher. On later visits the cached grid is shown and only
        /// refreshed.
        /// </summary>
        private void LoadNodeDirectory(QueueTreeNode selected)
        {
            //File system watcher loading
            //stop any changes and then reload
            StopThread();
            // Events stop before the path changes, so nothing fires while the watcher is
            // retargeted.
            _pathWatcher.EnableRaisingEvents = false;
            try
            {
                // A path that does not exist makes the setter throw. The catch leaves the previous
                // path in place.
                _pathWatcher.Path = selected.Directory;
            }
            catch { }
            

            GridViewFileList grid_view = selected.DataGridView;

            // An empty Directory is the root node, shown with the bare title.
            if (selected.Directory.Length > 0)
            {
                this.Text = _title_bar_prefix + " - " + selected.Directory;
            }
            else
            {
                this.Text = _title_bar_prefix;
            }

            if (grid_view == null)
            {
                grid_view = new GridViewFileList();
                // The grid is stored on the node before the worker starts, because DoWork reads it
                // from the node.
                selected.DataGridView = grid_view;

                AddGridViewEvents(grid_view);

                // _rootFolder records the directory on show, and AfterSelect uses it to skip
                // reloading the same folder.
                _rootFolder = selected.Directory;
                _load_listing_background_worker.RunWorkerAsync(selected);
            }
            else
            {
                _rootFolder = selected.Directory;

                // The cached grid replaces whatever is in the right panel, and its stored widths
                // are applied again.
                splitContainer1.Panel2.Controls.Clear();
                splitContainer1.Panel2.Controls.Add(grid_view);

                SetGridColumnWidths(grid_view);

                grid_view.Dock = DockStyle.Fill;

                _pathWatcher.EnableRaisingEvents = true;
                // The refresh brings the cached rows up to date with files that changed while the
                // node was hidden.
                StartFileRefresh(selected);
            }
        }

        private void DirectorytreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // The outgoing grid's widths are saved before the selection switches to another
                // grid.
                SaveGridColumnWidths(SelectedGridView);


                QueueTreeNode selected = (QueueTreeNode)e.Node;
                _last_selected_node = selected;

                // Selecting a node with the same folder as the one on show does not reload the
                // grid.
                if (_rootFolder != selected.Directory)
                {
                    LoadNodeDirectory(selected);
                }
            }
            catch (Exception)
            {
            }

            // Only top-level queues can be deleted.
            deleteTypingQueueToolStripMenuItem.Enabled = (e.Node.Parent == _rootNode);
        }

        private void LoadFileListing(QueueTreeNode selected)
        {

        }

        private void SetControlCursor(Control target, Cursor new_cursor)
        {
            target.Cursor = new_cursor;
        }

        /// <summary>
        /// Restores the idle state after work stops: the Paths menu follows the licence, Cancel is
        /// disabled and the tree cursor is reset.
        /// </summary>
        private void ThreadFinished()
        {
            try
            {
                toolStripMenuItemPaths.Enabled = _licence_valid || _temp_licence;
                btnCancel.Enabled = false;

                // When already on the UI thread, Invoke runs SetControlCursor at once.
                Invoke(_DelegateSetControlCursor, new object[] { DirectorytreeView, Cursors.Default });
            }
            catch { }
        }

        /// <summary>
        /// Both workers are asked to cancel, then the UI waits in 100 ms sleeps, pumping messages
        /// so their Invoke calls and completion events can run.
        /// </summary>
        private void StopThread()
        {
            if (_refresh_background_worker.IsBusy || _load_listing_background_worker.IsBusy)
            {
                if (_load_listing_background_worker.IsBusy)
                {
                    _load_listing_background_worker.CancelAsync();
                }
                if (_refresh_background_worker.IsBusy)
                {
                    _refresh_background_worker.CancelAsync();
                }
                Application.DoEvents();

                // The wait lasts about one second at most (10 × 100 ms). A worker still busy after
                // that keeps running, and ThreadFinished is still called.
                for (int i = 0; (i < 10) && (_refresh_background_worker.IsBusy || _load_listing_background_worker.IsBusy); i++)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                }
            }
            ThreadFinished();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            StopThread();
        }

        /// <summary>
        /// Choosing Cancel aborts the close before anything is shut down. Otherwise the licence is
        /// released on all ports before loaders and workers stop and settings are written.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_typing_queues_modified)
            {
                DialogResult result = MessageBox.Show("Typing queues have been modified. Do you want to save your changes?", "Typing Queues Changed", MessageBoxButtons.YesNoCancel);

                if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }

                // No skips the save and goes on closing, so the changes are lost.
                if (result == DialogResult.Yes)
                {
                    SaveTypingQueues();
                }
            }

            // The licence is given back before any long stop below, so the seat is freed even if a
            // stop hangs.
            _concurrentLicence.callLogoutAllPorts();
            CancelTreeLoading();
            StopThread();
            _rootNode.CancelLoad();

            // These are read back by frmMain_Load. A value of 0 or less there keeps the designer
            // size.
            ConsoleSettings.FormHeight = this.Height;
            ConsoleSettings.FormWidth = this.Width;
            ConsoleSettings.PanelWidth = splitContainer1.SplitterDistance;

            try
            {
                // With nothing selected or no grid yet this throws, and the catch skips the
                // widths.
                int num_columns = _last_selected_node.DataGridView.Columns.Count;
                for (int i = 0; i < num_columns; i++)
                {
                    ConsoleSettings.SetColumnWidth(i, _last_selected_node.DataGridView.Columns[i].Width);
                }
            }
            catch { }

            Shell.TerminateRegoApp();
            ConsoleSettings.SaveRegKeys();
            // Both stores are written last, so they include every change made during closing.
            QSLicenceInterface.SaveRegKeys();
        }

        private void CancelTreeLoading()
        {
            try
            {
                // One exception stops the loop, because the catch wraps the whole loop, not each
                // node.
                foreach (QueueTreeNode node in _rootNode.Nodes)
                {
                    node.Loader.StopThread();
                }
            }
            catch { }
        }

        /// <summary>
        /// Set by adding or deleting a queue and cleared only by a complete SaveTypingQueues.
        /// Closing asks to save while it is true.
        /// </summary>
        bool _typing_queues_modified = false;
        /// <summary>
        /// Holds the designer timers and the queue context menu, and is disposed with the form.
        /// </summary>
        IContainer components;
        /// <summary>
        /// Created in the constructor. It handles the local licence check and the engine unlock.
        /// </summary>
        QSLicenceGenerator _IafGenerator;

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView DirectorytreeView;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPaths;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolStripMenuItem addTypingQueueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveQueuesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteTypingQueueToolStripMenuItem;
        private System.Windows.Forms.Timer tmrIconUpdate;
        private System.Windows.Forms.GroupBox grpLegend;
        private System.Windows.Forms.Label lblUrgent;
        private System.Windows.Forms.Label lblOverdue;
        private System.Windows.Forms.Label lblNormal;
        private System.Windows.Forms.Label lblQueueEmpty;
        private System.Windows.Forms.Label lblTime2;
        private System.Windows.Forms.Label lblTime1;
        private System.Windows.Forms.ToolStripMenuItem QSRecorderProfilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem qSPlayerProfilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startProfileEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startFrontEndDataEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem registerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenceInfoDeregisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolsAdminMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buildDatabasesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportReportsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startPlayerProfileEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem installScriptsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateQSRInstallScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateQSPInstallScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AdminToolsLock;
        private System.Windows.Forms.ToolStripMenuItem AdminToolsUnlock;
        private System.Windows.Forms.ToolStripMenuItem changePasswordToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAutoUpdate;
        private System.Windows.Forms.ToolStripComboBox UpdateTimetoolStripComboBox;
        private System.Windows.Forms.ToolStripMenuItem dPMProfileEditorToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripQueuePopup;
        private System.Windows.Forms.ToolStripMenuItem refreshQueueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addQueueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteQueueToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorQueuePopup;
        private System.Windows.Forms.ToolStripMenuItem rebuildQueueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enableDetailedLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuFieldnameSettings;
        private System.Windows.Forms.ToolStripMenuItem SetFilePropertyColumnsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private System.Windows.Forms.ProgressBar progressBarLoad;
        private System.Windows.Forms.Timer tmrRefreshGrid;
        private System.Windows.Forms.ToolStripMenuItem mobileDictationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExportSettings;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLoadSettings;
        private System.Windows.Forms.ToolStripMenuItem checkForLatestVersionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRequestTechnicalSupport;
        private System.Windows.Forms.ToolStripMenuItem concurrentLicenceServersToolStripMenuItem;

        /// <summary>
        /// Only the designer container is disposed here. The disposing flag keeps managed cleanup
        /// off the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout and event wiring. Every handler named in it must exist on this
        /// class, and the fields it assigns are declared above.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.DirectorytreeView = new System.Windows.Forms.TreeView();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.progressBarLoad = new System.Windows.Forms.ProgressBar();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItemPaths = new System.Windows.Forms.ToolStripMenuItem();
            this.addTypingQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteTypingQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveQueuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SetFilePropertyColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemLoadSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExportSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemAutoUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.UpdateTimetoolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsAdminMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AdminToolsUnlock = new System.Windows.Forms.ToolStripMenuItem();
            this.installScriptsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateQSRInstallScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateQSPInstallScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.QSRecorderProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startProfileEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dPMProfileEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startFrontEndDataEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.qSPlayerProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startPlayerProfileEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldnameSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.AdminToolsLock = new System.Windows.Forms.ToolStripMenuItem();
            this.changePasswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mobileDictationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.concurrentLicenceServersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buildDatabasesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForLatestVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenceInfoDeregisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRequestTechnicalSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.logToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableDetailedLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.grpLegend = new System.Windows.Forms.GroupBox();
            this.lblTime2 = new System.Windows.Forms.Label();
            this.lblTime1 = new System.Windows.Forms.Label();
            this.lblQueueEmpty = new System.Windows.Forms.Label();
            this.lblNormal = new System.Windows.Forms.Label();
            this.lblOverdue = new System.Windows.Forms.Label();
            this.lblUrgent = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrIconUpdate = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStripQueuePopup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rebuildQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorQueuePopup = new System.Windows.Forms.ToolStripSeparator();
            this.addQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrRefreshGrid = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.grpLegend.SuspendLayout();
            this.contextMenuStripQueuePopup.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 36);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.DirectorytreeView);
            this.splitContainer1.Size = new System.Drawing.Size(899, 447);
            this.splitContainer1.SplitterDistance = 224;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;
            // 
            // DirectorytreeView
            // 
            this.DirectorytreeView.AllowDrop = true;
            this.DirectorytreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DirectorytreeView.Location = new System.Drawing.Point(0, 0);
            this.DirectorytreeView.Margin = new System.Windows.Forms.Padding(4);
            this.DirectorytreeView.Name = "DirectorytreeView";
            this.DirectorytreeView.Size = new System.Drawing.Size(220, 443);
            this.DirectorytreeView.TabIndex = 0;
            this.DirectorytreeView.DragLeave += new System.EventHandler(this.DirectorytreeView_DragLeave);
            this.DirectorytreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.DirectorytreeView_DragDrop);
            this.DirectorytreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DirectorytreeView_MouseDown);
            this.DirectorytreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.DirectorytreeView_DragEnter);
            this.DirectorytreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.DirectorytreeView_DragOver);
            // 
            // pnlTop
            // 
            this.pnlTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlTop.Controls.Add(this.progressBarLoad);
            this.pnlTop.Controls.Add(this.menuStrip1);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(4);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(896, 30);
            this.pnlTop.TabIndex = 5;
            // 
            // progressBarLoad
            // 
            this.progressBarLoad.Location = new System.Drawing.Point(516, 0);
            this.progressBarLoad.Margin = new System.Windows.Forms.Padding(4);
            this.progressBarLoad.Name = "progressBarLoad";
            this.progressBarLoad.Size = new System.Drawing.Size(137, 27);
            this.progressBarLoad.TabIndex = 9;
            this.progressBarLoad.Visible = false;
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemPaths,
            this.searchToolStripMenuItem,
            this.toolsAdminMenuItem,
            this.reportsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(892, 29);
            this.menuStrip1.Stretch = false;
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "&File";
            // 
            // toolStripMenuItemPaths
            // 
            this.toolStripMenuItemPaths.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addTypingQueueToolStripMenuItem,
            this.deleteTypingQueueToolStripMenuItem,
            this.saveQueuesToolStripMenuItem,
            this.SetFilePropertyColumnsToolStripMenuItem,
            this.toolStripMenuItemLoadSettings,
            this.toolStripMenuItemExportSettings,
            this.toolStripSeparator1,
            this.toolStripMenuItemAutoUpdate,
            this.refreshToolStripMenuItem});
            this.toolStripMenuItemPaths.Name = "toolStripMenuItemPaths";
            this.toolStripMenuItemPaths.Size = new System.Drawing.Size(174, 25);
            this.toolStripMenuItemPaths.Text = "File Monitor Settings";
            // 
            // addTypingQueueToolStripMenuItem
            // 
            this.addTypingQueueToolStripMenuItem.Name = "addTypingQueueToolStripMenuItem";
            this.addTypingQueueToolStripMenuItem.Size = new System.Drawing.Size(287, 26);
            this.addTypingQueueToolStripMenuItem.Text = "Add Typing Queue";
            this.addTypingQueueToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItemSetPath_Click);
            // 
            // deleteTypingQueueToolStripMenuItem
            // 
            this.deleteTypingQueueToolStripMenuItem.Name = "deleteTypingQueueToolStripMenuItem";
            this.deleteTypingQueueToolStripMenuItem.Size = new System.Drawing.Size(287, 26);
            this.deleteTypingQueueToolStripMenuItem.Text = "Delete Typing Queue";
            this.deleteTypingQueueToolStripMenuItem.Click += new System.EventHandler(this.deleteTypingQueueToolStripMenuItem_Click);
            // 
            // saveQueuesToolStripMenuItem
            // 
            this.saveQueuesToolStripMenuItem.Name = "saveQueuesToolStripMenuItem";
            this.saveQueuesToolStripMenuItem.Size = new System.Drawing.Size(287, 26);
            this.saveQueuesToolStripMenuItem.Text = "Save Queues";
            this.saveQueuesToolStripMenuItem.Click += new System.EventHandler(this.saveQueuesToolStripMenuItem_Click);
            // 
            // SetFilePropertyColumnsToolStripMenuItem
            // 
            this.SetFilePropertyColumnsToolStripMenuItem.Name = "SetFilePropertyColumnsToolStripMenuItem";
            this.SetFilePropertyColumnsToolStripMenuItem.Size = new System.Drawing.Size(287, 26);
            this.SetFilePropertyColumnsToolStripMenuItem.Text = "Set File Property Columns";
            this.SetFilePropertyColumnsToolStripMenuItem.Click += new System.EventHandler(this.SetFilePropertyColumnsToolStripMenuItem_Click);
            // 
            // toolStripMenuItemLoadSettings
            // 
            this.toolStripMenuItemLoadSettings.Name = "toolStripMenuItemLoadSettings";
            this.toolStripMenuItemLoadSettings.Size = new System.Drawing.Size(287, 26);
            this.toolStripMenuItemLoadSettings.Text = "Load Settings";
            this.toolStripMenuItemLoadSettings.Click += new System.EventHandler(this.toolStripMenuItemLoadSettings_Click);
            // 
            // toolStripMenuItemExportSettings
            // 
            this.toolStripMenuItemExportSettings.Name = "toolStripMenuItemExportSettings";
            this.toolStripMenuItemExportSettings.Size = new System.Drawing.Size(287, 26);
            this.toolStripMenuItemExportSettings.Text = "Export Settings";
            this.toolStripMenuItemExportSettings.Click += new System.EventHandler(this.toolStripMenuItemExportSettings_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(284, 6);
            // 
            // toolStripMenuItemAutoUpdate
            // 
            this.toolStripMenuItemAutoUpdate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItemAutoUpdate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UpdateTimetoolStripComboBox});
            this.toolStripMenuItemAutoUpdate.Name = "toolStripMenuItemAutoUpdate";
            this.toolStripMenuItemAutoUpdate.Size = new System.Drawing.Size(287, 26);
            this.toolStripMenuItemAutoUpdate.Text = "Refresh Time";
            // 
            // UpdateTimetoolStripComboBox
            // 
            this.UpdateTimetoolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UpdateTimetoolStripComboBox.Name = "UpdateTimetoolStripComboBox";
            this.UpdateTimetoolStripComboBox.Size = new System.Drawing.Size(121, 29);
            this.UpdateTimetoolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.UpdateTimetoolStripComboBox_SelectedIndexChanged);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(287, 26);
            this.refreshToolStripMenuItem.Text = "Refresh Now";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(72, 25);
            this.searchToolStripMenuItem.Text = "Search";
            this.searchToolStripMenuItem.Click += new System.EventHandler(this.searchToolStripMenuItem_Click);
            // 
            // toolsAdminMenuItem
            // 
            this.toolsAdminMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AdminToolsUnlock,
            this.installScriptsToolStripMenuItem,
            this.QSRecorderProfilesToolStripMenuItem,
            this.qSPlayerProfilesToolStripMenuItem,
            this.mnuFieldnameSettings,
            this.AdminToolsLock,
            this.changePasswordToolStripMenuItem,
            this.mobileDictationToolStripMenuItem,
            this.concurrentLicenceServersToolStripMenuItem});
            this.toolsAdminMenuItem.Name = "toolsAdminMenuItem";
            this.toolsAdminMenuItem.Size = new System.Drawing.Size(114, 25);
            this.toolsAdminMenuItem.Text = "Admin Tools";
            this.toolsAdminMenuItem.DropDownOpened += new System.EventHandler(this.toolsAdminMenuItem_DropDownOpened);
            // 
            // AdminToolsUnlock
            // 
            this.AdminToolsUnlock.Name = "AdminToolsUnlock";
            this.AdminToolsUnlock.Size = new System.Drawing.Size(298, 26);
            this.AdminToolsUnlock.Text = "Unlock Admin Tools";
            this.AdminToolsUnlock.Click += new System.EventHandler(this.AdminToolsUnlock_Click);
            // 
            // installScriptsToolStripMenuItem
            // 
            this.installScriptsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateQSRInstallScriptToolStripMenuItem,
            this.generateQSPInstallScriptToolStripMenuItem});
            this.installScriptsToolStripMenuItem.Name = "installScriptsToolStripMenuItem";
            this.installScriptsToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
            this.installScriptsToolStripMenuItem.Text = "Install Scripts";
            // 
            // generateQSRInstallScriptToolStripMenuItem
            // 
            this.generateQSRInstallScriptToolStripMenuItem.Name = "generateQSRInstallScriptToolStripMenuItem";
            this.generateQSRInstallScriptToolStripMenuItem.Size = new System.Drawing.Size(300, 26);
            this.generateQSRInstallScriptToolStripMenuItem.Text = "Generate QSR Install Script";
            this.generateQSRInstallScriptToolStripMenuItem.Click += new System.EventHandler(this.generateQSRInstallScriptToolStripMenuItem_Click);
            // 
            // generateQSPInstallScriptToolStripMenuItem
            // 
            this.generateQSPInstallScriptToolStripMenuItem.Name = "generateQSPInstallScriptToolStripMenuItem";
            this.generateQSPInstallScriptToolStripMenuItem.Size = new System.Drawing.Size(300, 26);
            this.generateQSPInstallScriptToolStripMenuItem.Text = "Generate QSP Install Script";
            this.generateQSPInstallScriptToolStripMenuItem.Click += new System.EventHandler(this.generateQSPInstallScriptToolStripMenuItem_Click);
            // 
            // QSRecorderProfilesToolStripMenuItem
            // 
            this.QSRecorderProfilesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startProfileEditorToolStripMenuItem,
            this.dPMProfileEditorToolStripMenuItem,
            this.startFrontEndDataEditorToolStripMenuItem});
            this.QSRecorderProfilesToolStripMenuItem.Name = "QSRecorderProfilesToolStripMenuItem";
            this.QSRecorderProfilesToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
            this.QSRecorderProfilesToolStripMenuItem.Text = "QS Recorder Profiles";
            // 
            // startProfileEditorToolStripMenuItem
            // 
            this.startProfileEditorToolStripMenuItem.Name = "startProfileEditorToolStripMenuItem";
            this.startProfileEditorToolStripMenuItem.Size = new System.Drawing.Size(327, 26);
            this.startProfileEditorToolStripMenuItem.Text = "Start QSR Profile Editor";
            this.startProfileEditorToolStripMenuItem.Click += new System.EventHandler(this.startProfileEditorToolStripMenuItem_Click);
            // 
            // dPMProfileEditorToolStripMenuItem
            // 
            this.dPMProfileEditorToolStripMenuItem.Name = "dPMProfileEditorToolStripMenuItem";
            this.dPMProfileEditorToolStripMenuItem.Size = new System.Drawing.Size(327, 26);
            this.dPMProfileEditorToolStripMenuItem.Text = "Start Downloader Profile Editor";
            this.dPMProfileEditorToolStripMenuItem.Click += new System.EventHandler(this.dPMProfileEditorToolStripMenuItem_Click);
            // 
            // startFrontEndDataEditorToolStripMenuItem
            // 
            this.startFrontEndDataEditorToolStripMenuItem.Enabled = false;
            this.startFrontEndDataEditorToolStripMenuItem.Name = "startFrontEndDataEditorToolStripMenuItem";
            this.startFrontEndDataEditorToolStripMenuItem.Size = new System.Drawing.Size(327, 26);
            this.startFrontEndDataEditorToolStripMenuItem.Text = "Start Front-End Data Editor";
            // 
            // qSPlayerProfilesToolStripMenuItem
            // 
            this.qSPlayerProfilesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startPlayerProfileEditorToolStripMenuItem});
            this.qSPlayerProfilesToolStripMenuItem.Name = "qSPlayerProfilesToolStripMenuItem";
            this.qSPlayerProfilesToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
            this.qSPlayerProfilesToolStripMenuItem.Text = "QS Player Profiles";
            // 
            // startPlayerProfileEditorToolStripMenuItem
            // 
            this.startPlayerProfileEditorToolStripMenuItem.Name = "startPlayerProfileEditorToolStripMenuItem";
            this.startPlayerProfileEditorToolStripMenuItem.Size = new System.Drawing.Size(233, 26);
            this.startPlayerProfileEditorToolStripMenuItem.Text = "Start Profile Editor";
            this.startPlayerProfileEditorToolStripMenuItem.Click += new System.EventHandler(this.startPlayerProfileEditorToolStripMenuItem_Click);
            // 
            // mnuFieldnameSettings
            // 
            this.mnuFieldnameSettings.Name = "mnuFieldnameSettings";
            this.mnuFieldnameSettings.Size = new System.Drawing.Size(298, 26);
            this.mnuFieldnameSettings.Text = "Field Name Settings";
            this.mnuFieldnameSettings.Click += new System.EventHandler(this.mnuFieldnameSettings_Click);
            // 
            // AdminToolsLock
            // 
            this.AdminToolsLock.Name = "AdminToolsLock";
            this.AdminToolsLock.Size = new System.Drawing.Size(298, 26);
            this.AdminToolsLock.Text = "Lock Tools";
            this.AdminToolsLock.Click += new System.EventHandler(this.AdminToolsLock_Click);
            // 
            // changePasswordToolStripMenuItem
            // 
            this.changePasswordToolStripMenuItem.Name = "changePasswordToolStripMenuItem";
            this.changePasswordToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
            this.changePasswordToolStripMenuItem.Text = "Change Password";
            this.changePasswordToolStripMenuItem.Click += new System.EventHandler(this.changePasswordToolStripMenuItem_Click);
            // 
            // mobileDictationToolStripMenuItem
            // 
            this.mobileDictationToolStripMenuItem.Name = "mobileDictationToolStripMenuItem";
            this.mobileDictationToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
            this.mobileDictationToolStripMenuItem.Text = "Mobile Dictation";
            this.mobileDictationToolStripMenuItem.Click += new System.EventHandler(this.mobileDictationToolStripMenuItem_Click);
            // 
            // concurrentLicenceServersToolStripMenuItem
            // 
            this.concurrentLicenceServersToolStripMenuItem.Name = "concurrentLicenceServersToolStripMenuItem";
            this.concurrentLicenceServersToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
            this.concurrentLicenceServersToolStripMenuItem.Text = "Concurrent Licence Servers";
            this.concurrentLicenceServersToolStripMenuItem.DropDownOpening += new System.EventHandler(this.concurrentLicenceServersToolStripMenuItem_DropDownOpening);
            // 
            // reportsToolStripMenuItem
            // 
            this.reportsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buildDatabasesToolStripMenuItem,
            this.exportReportsToolStripMenuItem});
            this.reportsToolStripMenuItem.Name = "reportsToolStripMenuItem";
            this.reportsToolStripMenuItem.Size = new System.Drawing.Size(80, 25);
            this.reportsToolStripMenuItem.Text = "Reports";
            // 
            // buildDatabasesToolStripMenuItem
            // 
            this.buildDatabasesToolStripMenuItem.Name = "buildDatabasesToolStripMenuItem";
            this.buildDatabasesToolStripMenuItem.Size = new System.Drawing.Size(217, 26);
            this.buildDatabasesToolStripMenuItem.Text = "Build Databases";
            this.buildDatabasesToolStripMenuItem.Click += new System.EventHandler(this.buildDatabasesToolStripMenuItem_Click);
            // 
            // exportReportsToolStripMenuItem
            // 
            this.exportReportsToolStripMenuItem.Name = "exportReportsToolStripMenuItem";
            this.exportReportsToolStripMenuItem.Size = new System.Drawing.Size(217, 26);
            this.exportReportsToolStripMenuItem.Text = "Export Reports";
            this.exportReportsToolStripMenuItem.Click += new System.EventHandler(this.exportReportsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1,
            this.checkForLatestVersionToolStripMenuItem,
            this.registerToolStripMenuItem,
            this.licenceInfoDeregisterToolStripMenuItem,
            this.toolStripMenuItemRequestTechnicalSupport,
            this.logToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(55, 25);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(295, 26);
            this.helpToolStripMenuItem1.Text = "Help";
            this.helpToolStripMenuItem1.Click += new System.EventHandler(this.helpToolStripMenuItem1_Click);
            // 
            // checkForLatestVersionToolStripMenuItem
            // 
            this.checkForLatestVersionToolStripMenuItem.Name = "checkForLatestVersionToolStripMenuItem";
            this.checkForLatestVersionToolStripMenuItem.Size = new System.Drawing.Size(295, 26);
            this.checkForLatestVersionToolStripMenuItem.Text = "Check For Latest Version";
            this.checkForLatestVersionToolStripMenuItem.Click += new System.EventHandler(this.checkForLatestVersionToolStripMenuItem_Click);
            // 
            // registerToolStripMenuItem
            // 
            this.registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            this.registerToolStripMenuItem.Size = new System.Drawing.Size(295, 26);
            this.registerToolStripMenuItem.Text = "Register";
            this.registerToolStripMenuItem.Click += new System.EventHandler(this.registerToolStripMenuItem_Click);
            // 
            // licenceInfoDeregisterToolStripMenuItem
            // 
            this.licenceInfoDeregisterToolStripMenuItem.Name = "licenceInfoDeregisterToolStripMenuItem";
            this.licenceInfoDeregisterToolStripMenuItem.Size = new System.Drawing.Size(295, 26);
            this.licenceInfoDeregisterToolStripMenuItem.Text = "Licence Info / Deregister";
            this.licenceInfoDeregisterToolStripMenuItem.Click += new System.EventHandler(this.registerToolStripMenuItem_Click);
            // 
            // toolStripMenuItemRequestTechnicalSupport
            // 
            this.toolStripMenuItemRequestTechnicalSupport.Name = "toolStripMenuItemRequestTechnicalSupport";
            this.toolStripMenuItemRequestTechnicalSupport.Size = new System.Drawing.Size(295, 26);
            this.toolStripMenuItemRequestTechnicalSupport.Text = "Request Technical Support";
            this.toolStripMenuItemRequestTechnicalSupport.Click += new System.EventHandler(this.toolStripMenuItemRequestTechnicalSupport_Click);
            // 
            // logToolStripMenuItem
            // 
            this.logToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enableDetailedLogToolStripMenuItem,
            this.viewLogToolStripMenuItem});
            this.logToolStripMenuItem.Name = "logToolStripMenuItem";
            this.logToolStripMenuItem.Size = new System.Drawing.Size(295, 26);
            this.logToolStripMenuItem.Text = "Log";
            // 
            // enableDetailedLogToolStripMenuItem
            // 
            this.enableDetailedLogToolStripMenuItem.Name = "enableDetailedLogToolStripMenuItem";
            this.enableDetailedLogToolStripMenuItem.Size = new System.Drawing.Size(245, 26);
            this.enableDetailedLogToolStripMenuItem.Text = "Enable Detailed Log";
            this.enableDetailedLogToolStripMenuItem.Click += new System.EventHandler(this.enableDetailedLogToolStripMenuItem_Click);
            // 
            // viewLogToolStripMenuItem
            // 
            this.viewLogToolStripMenuItem.Name = "viewLogToolStripMenuItem";
            this.viewLogToolStripMenuItem.Size = new System.Drawing.Size(245, 26);
            this.viewLogToolStripMenuItem.Text = "View Log";
            this.viewLogToolStripMenuItem.Click += new System.EventHandler(this.viewLogToolStripMenuItem_Click);
            // 
            // pnlBottom
            // 
            this.pnlBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlBottom.Controls.Add(this.grpLegend);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 488);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(4);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(896, 88);
            this.pnlBottom.TabIndex = 6;
            // 
            // grpLegend
            // 
            this.grpLegend.Controls.Add(this.lblTime2);
            this.grpLegend.Controls.Add(this.lblTime1);
            this.grpLegend.Controls.Add(this.lblQueueEmpty);
            this.grpLegend.Controls.Add(this.lblNormal);
            this.grpLegend.Controls.Add(this.lblOverdue);
            this.grpLegend.Controls.Add(this.lblUrgent);
            this.grpLegend.Location = new System.Drawing.Point(4, 0);
            this.grpLegend.Margin = new System.Windows.Forms.Padding(4);
            this.grpLegend.Name = "grpLegend";
            this.grpLegend.Padding = new System.Windows.Forms.Padding(4);
            this.grpLegend.Size = new System.Drawing.Size(416, 79);
            this.grpLegend.TabIndex = 7;
            this.grpLegend.TabStop = false;
            this.grpLegend.Text = "Legend";
            // 
            // lblTime2
            // 
            this.lblTime2.Image = ((System.Drawing.Image)(resources.GetObject("lblTime2.Image")));
            this.lblTime2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTime2.Location = new System.Drawing.Point(121, 43);
            this.lblTime2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTime2.Name = "lblTime2";
            this.lblTime2.Size = new System.Drawing.Size(144, 30);
            this.lblTime2.TabIndex = 13;
            this.lblTime2.Text = "Required Today";
            this.lblTime2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTime2.UseCompatibleTextRendering = true;
            this.lblTime2.Click += new System.EventHandler(this.lblTime2_Click);
            // 
            // lblTime1
            // 
            this.lblTime1.Image = ((System.Drawing.Image)(resources.GetObject("lblTime1.Image")));
            this.lblTime1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTime1.Location = new System.Drawing.Point(121, 20);
            this.lblTime1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTime1.Name = "lblTime1";
            this.lblTime1.Size = new System.Drawing.Size(155, 30);
            this.lblTime1.TabIndex = 12;
            this.lblTime1.Text = "Required 4 Hours";
            this.lblTime1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTime1.UseCompatibleTextRendering = true;
            this.lblTime1.Click += new System.EventHandler(this.lblTime1_Click);
            // 
            // lblQueueEmpty
            // 
            this.lblQueueEmpty.Image = ((System.Drawing.Image)(resources.GetObject("lblQueueEmpty.Image")));
            this.lblQueueEmpty.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblQueueEmpty.Location = new System.Drawing.Point(292, 43);
            this.lblQueueEmpty.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblQueueEmpty.Name = "lblQueueEmpty";
            this.lblQueueEmpty.Size = new System.Drawing.Size(120, 30);
            this.lblQueueEmpty.TabIndex = 11;
            this.lblQueueEmpty.Text = "Queue Empty";
            this.lblQueueEmpty.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblQueueEmpty.UseCompatibleTextRendering = true;
            this.lblQueueEmpty.Click += new System.EventHandler(this.lblQueueEmpty_Click);
            // 
            // lblNormal
            // 
            this.lblNormal.Image = ((System.Drawing.Image)(resources.GetObject("lblNormal.Image")));
            this.lblNormal.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblNormal.Location = new System.Drawing.Point(292, 20);
            this.lblNormal.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNormal.Name = "lblNormal";
            this.lblNormal.Size = new System.Drawing.Size(99, 30);
            this.lblNormal.TabIndex = 10;
            this.lblNormal.Text = "No Priority";
            this.lblNormal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblNormal.UseCompatibleTextRendering = true;
            this.lblNormal.Click += new System.EventHandler(this.lblNormal_Click);
            // 
            // lblOverdue
            // 
            this.lblOverdue.Image = ((System.Drawing.Image)(resources.GetObject("lblOverdue.Image")));
            this.lblOverdue.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblOverdue.Location = new System.Drawing.Point(9, 43);
            this.lblOverdue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOverdue.Name = "lblOverdue";
            this.lblOverdue.Size = new System.Drawing.Size(85, 30);
            this.lblOverdue.TabIndex = 9;
            this.lblOverdue.Text = "Overdue";
            this.lblOverdue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblOverdue.UseCompatibleTextRendering = true;
            this.lblOverdue.Click += new System.EventHandler(this.lblOverdue_Click);
            // 
            // lblUrgent
            // 
            this.lblUrgent.Image = ((System.Drawing.Image)(resources.GetObject("lblUrgent.Image")));
            this.lblUrgent.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblUrgent.Location = new System.Drawing.Point(9, 20);
            this.lblUrgent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUrgent.Name = "lblUrgent";
            this.lblUrgent.Size = new System.Drawing.Size(72, 30);
            this.lblUrgent.TabIndex = 8;
            this.lblUrgent.Text = "Urgent";
            this.lblUrgent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblUrgent.UseCompatibleTextRendering = true;
            this.lblUrgent.Click += new System.EventHandler(this.lblUrgent_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(789, 46);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 33);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tmrIconUpdate
            // 
            this.tmrIconUpdate.Interval = 60000;
            this.tmrIconUpdate.Tick += new System.EventHandler(this.tmrIconUpdate_Tick);
            // 
            // contextMenuStripQueuePopup
            // 
            this.contextMenuStripQueuePopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshQueueToolStripMenuItem,
            this.rebuildQueueToolStripMenuItem,
            this.toolStripSeparatorQueuePopup,
            this.addQueueToolStripMenuItem,
            this.deleteQueueToolStripMenuItem});
            this.contextMenuStripQueuePopup.Name = "contextMenuStripQueuePopup";
            this.contextMenuStripQueuePopup.Size = new System.Drawing.Size(208, 114);
            // 
            // refreshQueueToolStripMenuItem
            // 
            this.refreshQueueToolStripMenuItem.Name = "refreshQueueToolStripMenuItem";
            this.refreshQueueToolStripMenuItem.Size = new System.Drawing.Size(207, 26);
            this.refreshQueueToolStripMenuItem.Text = "Refresh Queue";
            this.refreshQueueToolStripMenuItem.Click += new System.EventHandler(this.refreshQueueToolStripMenuItem_Click);
            // 
            // rebuildQueueToolStripMenuItem
            // 
            this.rebuildQueueToolStripMenuItem.Name = "rebuildQueueToolStripMenuItem";
            this.rebuildQueueToolStripMenuItem.Size = new System.Drawing.Size(207, 26);
            this.rebuildQueueToolStripMenuItem.Text = "Rebuild Queue";
            this.rebuildQueueToolStripMenuItem.Click += new System.EventHandler(this.rebuildQueueToolStripMenuItem_Click);
            // 
            // toolStripSeparatorQueuePopup
            // 
            this.toolStripSeparatorQueuePopup.Name = "toolStripSeparatorQueuePopup";
            this.toolStripSeparatorQueuePopup.Size = new System.Drawing.Size(204, 6);
            // 
            // addQueueToolStripMenuItem
            // 
            this.addQueueToolStripMenuItem.Name = "addQueueToolStripMenuItem";
            this.addQueueToolStripMenuItem.Size = new System.Drawing.Size(207, 26);
            this.addQueueToolStripMenuItem.Text = "Add Queue";
            this.addQueueToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItemSetPath_Click);
            // 
            // deleteQueueToolStripMenuItem
            // 
            this.deleteQueueToolStripMenuItem.Name = "deleteQueueToolStripMenuItem";
            this.deleteQueueToolStripMenuItem.Size = new System.Drawing.Size(207, 26);
            this.deleteQueueToolStripMenuItem.Text = "Delete Queue";
            this.deleteQueueToolStripMenuItem.Click += new System.EventHandler(this.deleteTypingQueueToolStripMenuItem_Click);
            // 
            // tmrRefreshGrid
            // 
            this.tmrRefreshGrid.Interval = 5000;
            this.tmrRefreshGrid.Tick += new System.EventHandler(this.tmrRefreshGrid_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(896, 576);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmMain";
            this.Text = "QS Enterprise Manager";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Resize += new System.EventHandler(this.frmMain_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.grpLegend.ResumeLayout(false);
            this.contextMenuStripQueuePopup.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// This fills the space between the top and bottom panels.
        /// </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            try
            {
                splitContainer1.Top = pnlTop.Top + pnlTop.Height;
                splitContainer1.Height = pnlBottom.Top - splitContainer1.Top;
                // The width copies the form's outer width, not its client width.
                splitContainer1.Width = this.Width;
            }
            catch { }
        }

        /// <summary>
        /// Queues are stored as a count plus one path per index in tree order. The modified flag is
        /// cleared only if every path was stored.
        /// </summary>
        private void SaveTypingQueues()
        {
            try
            {
                int num_queues = _rootNode.Nodes.Count;
                // The count is written first, and Load reads exactly that many indexed paths back.
                ConsoleSettings.NumQueues = num_queues;
                
                for (int i = 0; i < num_queues; i++)
                {
                    QueueTreeNode node = (QueueTreeNode)_rootNode.Nodes[i];
                    // Index i follows tree order, so queues reload in the order they appear.
                    ConsoleSettings.SetQueuePath(i, node.Directory);
                }

                _typing_queues_modified = false;
            }
            catch { }
            
        }

        private void saveQueuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveTypingQueues();
        }

        /// <summary>
        /// UNC paths, and paths that match no local drive root, count as Network.
        /// </summary>
        private static System.IO.DriveType getDriveType(string path)
        {
            // For example, "C:\Data" matching the "C:\" root returns that drive's type. A
            // "\\host\share" path, or a letter with no local drive, stays Network.
            System.IO.DriveType result = System.IO.DriveType.Network;

            string UNC_PATH = @"\\";
            if (!path.StartsWith(UNC_PATH))
            {
                bool found = false;

                DriveInfo[] drives = DriveInfo.GetDrives();
                for (int i = 0; (i < drives.Length) && !found; i++)
                {
                    DriveInfo drive = drives[i];
                    if (path.StartsWith(drive.Name))
                    {
                        found = true;
                        result = drive.DriveType;
                    }
                }
            }
            return result;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {

            string licence_server = LicenceClientManagerInterface.EnvironmentLicenceServer;
            if (licence_server != null)
            {
                // A preset server is added to the controller list so it is queried along with the
                // servers it finds.
                _licenceServerController.addServer(licence_server);
            }

            //Get server details for use in the servers menu
            _licenceServerController.openPorts();
            _licenceServerController.connect();

            // A login is sent at once only when neither the local check nor the grace rule gave a
            // licence.
            if (!_licence_valid)
            {
                _concurrentLicence.callLoginAllPorts();
            }

            //Size of main window
            try
            {
                int height = ConsoleSettings.FormHeight;
                int width = ConsoleSettings.FormWidth;
                int panelWidth = ConsoleSettings.PanelWidth;

                // Each stored size is applied only when it is positive, so unset values keep the
                // designer layout.
                if (height > 0)
                {
                    this.Height = height;
                }

                if (width > 0)
                {
                    this.Width = width;
                }

                if (panelWidth > 0)
                {
                    splitContainer1.SplitterDistance = ConsoleSettings.PanelWidth;
                }
            }
            catch (Exception gex)
            {
                MessageBox.Show(gex.ToString());
            }

            //Get value of number of queues we have to load
            int num_queues = ConsoleSettings.NumQueues;

            // Grid keywords start from the defaults. Extra configured columns are added on top
            // below.
            QueueTreeNode._gridViewFieldKeywords = FileItemKeywords.DefaultKeywords;


            // Configured columns with no default keyword are added to both the grid keyword set
            // and the global item keywords, so new items carry a value for every shown column.
            int num_columns = ColumnDisplays.NumberColumns;
            if (num_columns > 0)
            {
                for (int i = 0; i < num_columns; i++)
                {
                    string field_name = ColumnDisplays.GetColumnName(i);
                    // The IAF field name stored for the column becomes the tag of any keyword
                    // added for it.
                    string field_tag = ColumnDisplays.GetColumnIAFFieldName(i);

                    bool entry_found = false;
                    for (int keyword_index = 0; (keyword_index < QueueTreeNode._gridViewFieldKeywords.Keywords.Count) && !entry_found; keyword_index++)
                    {
                        KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)QueueTreeNode._gridViewFieldKeywords.Keywords[keyword_index];
                        if (keyword.Text == field_name)
                        {
                            entry_found = true;
                        }
                    }
                    if (!entry_found)
                    {
                        QueueTreeNode._gridViewFieldKeywords.AddKeyword(field_name, field_tag);
                        FileListItem.AddGlobalKeyword(new KeywordFieldNameAssociation(field_name, field_tag));
                    }
                }
            }

            //Load queues in order if any exist
            try
            {
                for (int i = 0; i < num_queues; i++)
                {
                    string queue_folder = ConsoleSettings.GetQueuePath(i);

                    DriveType drive = getDriveType(queue_folder);

                    // A missing network folder is retried through its UNC name. If that also
                    // fails, a message is shown and the original path is still loaded.
                    if ((!Directory.Exists(queue_folder)) && (drive == DriveType.Network))
                    {
                        string unc_path = ConsoleSettings.getUncPathName(queue_folder);

                        if (!String.IsNullOrEmpty(unc_path))
                        {
                            if (Directory.Exists(unc_path))
                            {
                                queue_folder = unc_path;
                            }
                            else
                            {
                                MessageBox.Show("Unable to Load " + unc_path);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Unable to Load " + queue_folder);
                        }
                    }

                    LoadQueuePath(queue_folder);

                    // The root is expanded after each queue starts, so nodes show up as the
                    // loaders add them.
                    _rootNode.Expand();
                }

                // The root listing is shown once all queues have been started.
                LoadNodeDirectory(_rootNode);


                
            }
            catch
            {
            }
        }

        private void _licenceServerController__udpMessageLog(string message)
        {
            // Each controller message is set off in the log by a star separator line and the
            // handler name.
            LogWriter.ApplicationLog.WriteLineBreak("*");
            LogWriter.ApplicationLog.WriteText("_licenceServerController__udpMessageLog" + message);
        }

        private void _udpListener__udpMessageLog(string message)
        {
            // Listener messages are logged the same way, under their own source name.
            LogWriter.ApplicationLog.WriteLineBreak("*");
            LogWriter.ApplicationLog.WriteText("_udpListener__udpMessageLog" + message);
        }

        private void deleteTypingQueueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                QueueTreeNode node = (QueueTreeNode)DirectorytreeView.SelectedNode;

                // The loader is stopped before the node leaves the tree, and Move To is reloaded
                // so it no longer offers the queue.
                node.Loader.StopThread();
                node.Remove();
                _directory_menu.Reload();

                _typing_queues_modified = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to delete queue \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// The whole refresh is skipped while any queue is still loading. It also runs directly,
        /// with null arguments, after drops and Refresh Now.
        /// </summary>
        private void tmrIconUpdate_Tick(object sender, EventArgs e)
        {
            foreach (QueueTreeNode node in _rootNode.Nodes)
            {
                //check if the root node is still loading
                if (!node.Loader.LoadComplete)
                {
                    //Skip the reload if we're still loading
                    return;
                }
            }
            // Node data is reloaded before the tree is recoloured, so colours come from current
            // counts. The grid on show is then refreshed.
            _rootNode.ForceReload();
            UpdateTree();
            StartFileRefresh(_last_selected_node);
        }

        /// <summary>
        /// This takes screen coordinates from the drag event, converts them to tree coordinates and
        /// finds the node under the pointer. Only loaded nodes that accept the dragged files get
        /// Move. At most one node is highlighted at a time. It returns true only when Move was
        /// granted, and DragDrop uses that to re-check before dropping.
        /// </summary>
        private bool SearchFormAllowDrag(object sender, DragEventArgs e)
        {
            bool allow_drag = false;
            try
            {

                if (e.Data.GetDataPresent(SearchListDragObject.DragFormat))
                {
                    SearchListDragObject drag_object = (SearchListDragObject)e.Data.GetData(SearchListDragObject.DragFormat);

                    // Set the drop point based on the drag position

                    Point p = new Point();
                    p.X = e.X;
                    p.Y = e.Y;
                    // Drag events give screen coordinates. GetNodeAt needs tree-client
                    // coordinates.
                    p = DirectorytreeView.PointToClient(p);
                    QueueTreeNode nodeAtPoint = (QueueTreeNode)DirectorytreeView.GetNodeAt(p);

                    if (nodeAtPoint != null && nodeAtPoint.PathEventsLoaded)
                    {
                        bool enable_drag = nodeAtPoint.EnableDrag(drag_object);

                        //removed the previous dragover node
                        if (_last_dragnode != null && (_last_dragnode != nodeAtPoint))
                        {
                            // Leaving one node for another removes the first node's highlight
                            // before the new one gets its own.
                            _last_dragnode.SelectedImage = false;
                            _last_dragnode = null;
                        }

                        if (enable_drag)
                        {
                            e.Effect = DragDropEffects.Move;
                            _last_dragnode = nodeAtPoint;
                            nodeAtPoint.SelectedImage = true;
                            allow_drag = true;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;

                        if (_last_dragnode != null)
                        {
                            _last_dragnode.SelectedImage = false;
                            _last_dragnode = null;
                        }
                    }

                }
            }
            catch { }
            return allow_drag;
        }

        private void DirectorytreeView_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Entering the tree applies the same rules as dragging over it.
                SearchFormAllowDrag(sender, e);
            }
            catch { }
        }


        /// <summary>
        /// The queues are reloaded and recoloured right after the move so counts and colours show
        /// the new location.
        /// </summary>
        private void DragDropSearchItems(object sender, DragEventArgs e)
        {
            DirectorytreeView.Cursor = Cursors.WaitCursor;

            SearchListDragObject drag_object = (SearchListDragObject)e.Data.GetData(SearchListDragObject.DragFormat);

            // Set the drop point based on the drag position
            Point p = new Point();
            p.X = e.X;
            p.Y = e.Y;
            p = DirectorytreeView.PointToClient(p);

            QueueTreeNode nodeAtPoint = (QueueTreeNode)DirectorytreeView.GetNodeAt(p);

            // DragDrop has just checked this node with SearchFormAllowDrag, so a node is under the
            // pointer.
            nodeAtPoint.DropFiles(drag_object);

            _rootNode.ForceReload();

            DirectorytreeView.Cursor = Cursors.Default;

            tmrIconUpdate_Tick(null, null);

        }

        private void DirectorytreeView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (SearchFormAllowDrag(sender, e))
                {
                    DragDropSearchItems(sender, e);

                    DirectorytreeView.Cursor = Cursors.Default;

                    if (_last_dragnode != null)
                    {
                        // The target queue is reloaded and its highlight cleared once the drop is
                        // finished.
                        _last_dragnode.ForceReload();
                        _last_dragnode.SelectedImage = false;
                        _last_dragnode = null;

                    }

                    // Called directly, not through Invoke, because drag events run on the UI
                    // thread.
                    _DelegateUpdateTree();
                }
            }
            catch { }
        }

        private void DirectorytreeView_DragOver(object sender, DragEventArgs e)
        {
            // Runs on every mouse move during a drag, so the effect and the highlight follow the
            // pointer.
            SearchFormAllowDrag(sender, e);
        }

        private void DirectorytreeView_DragLeave(object sender, EventArgs e)
        {
            // The highlight is cleared when the drag leaves the tree without dropping.
            if (_last_dragnode != null)
            {
                _last_dragnode.SelectedImage = false;
                _last_dragnode = null;
            }
        }


        private void startProfileEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Shell.StartQSRProfileProgram();

            }
            catch { }
        }

        /// <summary>
        /// A concurrent licence shows its number and maintenance date instead of launching
        /// registration. The date is formatted as day, abbreviated month and four-digit year.
        /// </summary>
        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A running registration app is closed first, whichever branch follows.
            Shell.TerminateRegoApp();

            if (_concurrent_licence)
            {
               string message = "Licence Number: " + _concurrent_licence_number + Environment.NewLine + "Maintenance Date: " + _concurrent_maintenance.ToString("dd-MMM-yyyy");
               MessageBox.Show(message, "Concurrent Licence Details");
            }
            else
            {
                // A false return means the registration app could not be started.
                if (!QSLicenceGenerator.LaunchRegistrationApplication())
                {
                    MessageBox.Show("Unable to launch online registration");
                }
            }
        }

        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and can start DoDragDrop directly.
        /// </summary>
        System.Windows.Forms.Timer _drag_timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Holding the right button for 500 ms turns into a drag of the selected rows. A release
        /// before then stops the timer in CellMouseUp and shows the context menu instead.
        /// </summary>
        private void _drag_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabled first, so one press starts at most one drag.
                _drag_timer.Enabled = false;
                _drag_timer.Stop();
                GridViewFileList grid_view = SelectedGridView;

                if (grid_view != null)
                {
                    SearchListDragObject filenames = grid_view.SelectedItems;
                    if (filenames != null)
                    {
                        // DoDragDrop blocks until the drop ends. The tree's DragDrop handler does
                        // the move.
                        grid_view.DoDragDrop(new DataObject(SearchListDragObject.DragFormat, filenames), DragDropEffects.Move);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The popup is built fresh each time because queues and the selection change. It opens at
        /// the top-right corner of the clicked cell.
        /// </summary>
        private void dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Any button release stops a pending drag. Only a right-button release goes on to
                // show the menu.
                _drag_timer.Enabled = false;
                _drag_timer.Stop();

                if (e.Button == MouseButtons.Right)
                {
                    GridViewFileList grid_view = (GridViewFileList)sender;

                    if (grid_view != null)
                    {
                        SearchListDragObject filenames = grid_view.SelectedItems;
                        if (filenames != null)
                        {
                            Rectangle rctRectangle = grid_view.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                            // Open With is enabled for the selection, and Move To is reloaded and
                            // limited to queues that accept these files.
                            _open_with_menu.EnableMenu(filenames);
                            _directory_menu.Reload();
                            _directory_menu.EnableDragNode(filenames);
                            _grid_cell_popup.Show(grid_view, new Point(rctRectangle.Right, rctRectangle.Top));
                        }
                    }
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void _directory_menu_MenuClicked(QueueTreeNode node)
        {
            try
            {
                GridViewFileList grid_view = SelectedGridView;
                if (grid_view != null)
                {
                    // The selected files move to the chosen queue. The tree is not recoloured
                    // here; the next timer tick or refresh shows the move.
                    node.DropFiles(grid_view.SelectedItems);
                }
            }
            catch { }
        }

        /// <summary>
        /// A successful drag recolours the tree now and refreshes the grid 5 s later through the
        /// one-shot tmrRefreshGrid.
        /// </summary>
        private void dataGridView_DragComplete(SearchListDragObject sender, bool success)
        {
            if (success)
            {
                tmrIconUpdate_Tick(null, null);
                // The grid refresh is delayed by tmrRefreshGrid's 5-second interval; its Tick
                // stops it after one run.
                tmrRefreshGrid.Start();
            }
        }

        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    // Holding the right button arms the drag; CellMouseUp stops the timer if the
                    // button comes up first.
                    _drag_timer.Enabled = true;
                    _drag_timer.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                GridViewFileList grid_view = (GridViewFileList)sender;

                if (grid_view != null)
                {
                    DataGridViewRow grid_row = grid_view.Rows[e.RowIndex];
                    // A row without an item opens no dialog.
                    FileListItem file_list_item = (FileListItem)grid_row.Tag;

                    if (file_list_item != null)
                    {
                        FilePropertiesForm file_properties = new FilePropertiesForm(file_list_item);
                        file_properties.ShowDialog(this);

                        // The row is redrawn after the dialog closes, because the properties may
                        // have changed there.
                        Invoke(_DelegateRefreshGridRow, new object[] { grid_row });
                        file_properties.Dispose();
                    }
                }
            }
            catch { }
        }

        private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                string url = "http://www.dictation-help.example/qsmhelp.html";
                // The help page opens in the default handler for the address. A failure to start
                // it is ignored.
                System.Diagnostics.Process.Start(url);
            }
            catch { }
        }

        private void searchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The search form gets the whole tree plus the selected node, which may be null.
            SearchFilesForm search_files = new SearchFilesForm(_rootNode, (QueueTreeNode)DirectorytreeView.SelectedNode);
            search_files.Show();
        }

        private void buildDatabasesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opened without an owner, so several report forms can be open at once.
            ReportsForm reportsForm = new ReportsForm();
            reportsForm.Show();
        }

        private void exportReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportDataForm exportDataForm = new ExportDataForm();

            exportDataForm.Show();
        }

        private void startPlayerProfileEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Shell.StartQSPProfileProgram();
            }
            catch { }
        }

        /// <summary>
        /// Any running registration app is closed first, so only one instance runs.
        /// </summary>
        void startSilentLicenceRefresh()
        {
            try
            {
                Shell.TerminateRegoApp();
                Shell.StartRegistrationProgram();
            }
            catch { }
        }

        private void generateQSRInstallScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each script dialog is modal and disposed once it closes.
            QSRScript scriptForm = new QSRScript();

            scriptForm.ShowDialog();
            scriptForm.Dispose();
        }

        private void generateQSPInstallScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            QSPScript scriptForm = new QSPScript();

            scriptForm.ShowDialog();
            scriptForm.Dispose();
        }

        /// <summary>
        /// With no password set, Lock asks for a new one twice and stores it only if both entries
        /// match. Admin tools stay enabled exactly while the stored password is empty.
        /// </summary>
        private void AdminToolsLock_Click(object sender, EventArgs e)
        {
            string password = ConsoleSettings.AdminPassword;
            if (String.IsNullOrEmpty(password))
            {
                string password_attempt = "";
                string password_confirm = "";

                Password passwordDlg = new Password();
                passwordDlg.Instructions = "Enter Password";

                if (passwordDlg.ShowDialog() == DialogResult.OK)
                {
                    password_attempt = passwordDlg.EnteredPassword;
                    passwordDlg.Instructions = "Confirm Password";
                    if (passwordDlg.ShowDialog() == DialogResult.OK)
                    {
                        password_confirm = passwordDlg.EnteredPassword;
                        passwordDlg.Instructions = "Confirm Password";

                        if (password_attempt == password_confirm)
                        {
                            // The password is stored only when both entries match exactly; an
                            // empty entry stores nothing usable and leaves the tools unlocked.
                            ConsoleSettings.AdminPassword = password_attempt;
                        }
                        else
                        {
                            MessageBox.Show("Passwords do not match");
                        }
                    }
                    passwordDlg.Dispose();
                }
            }

            EnableAdminTools(String.IsNullOrEmpty(ConsoleSettings.AdminPassword));
        }

        
        /// <summary>
        /// The entry is checked against the stored password hash.
        /// </summary>
        private void AdminToolsUnlock_Click(object sender, EventArgs e)
        {
            Password passwordDlg = new Password();
            passwordDlg.Instructions = "Enter Password";

            if (passwordDlg.ShowDialog() == DialogResult.OK)
            {
                string password_attempt = passwordDlg.EnteredPassword;

                // A wrong password leaves the tools locked and shows a message.
                if (ConsoleSettings.IsAdminPassword(password_attempt))
                {
                    EnableAdminTools(true);
                }
                else
                {
                    MessageBox.Show("Incorrect Password");
                }
            }

            passwordDlg.Dispose();
        }

        /// <summary>
        /// The old password must match before a new one is asked for twice.
        /// </summary>
        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Password passwordDlg = new Password();
            passwordDlg.Instructions = "Enter Old Password";

            if (passwordDlg.ShowDialog() == DialogResult.OK)
            {
                string password_attempt = passwordDlg.EnteredPassword;

                // Nothing changes unless the old password matches.
                if (ConsoleSettings.IsAdminPassword(password_attempt))
                {
                    string password_new = "";
                    string password_confirm = "";

                    passwordDlg.Instructions = "Enter New Password";
                    if (passwordDlg.ShowDialog() == DialogResult.OK)
                    {
                        password_new = passwordDlg.EnteredPassword;

                        passwordDlg.Instructions = "Confirm Password";
                        if (passwordDlg.ShowDialog() == DialogResult.OK)
                        {
                            password_confirm = passwordDlg.EnteredPassword;

                            passwordDlg.Instructions = "Confirm Password";

                            // A mismatch leaves the old password in place.
                            if (password_new == password_confirm)
                            {
                                ConsoleSettings.AdminPassword = password_new;
                            }
                            else
                            {
                                MessageBox.Show("Passwords do not match");
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Incorrect Password");
                }
                passwordDlg.Dispose();
            }
        }

        /// <summary>
        /// Index 0 means disabled and leaves the timer stopped. Index n means n minutes, e.g. 5
        /// gives 300,000 ms.
        /// </summary>
        private void UpdateTimetoolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so a new interval starts a full period from now.
                tmrIconUpdate.Stop();
                if (UpdateTimetoolStripComboBox.SelectedIndex > 0)
                {
                    tmrIconUpdate.Enabled = true;

                    tmrIconUpdate.Interval = (int)TimeSpan.FromMinutes(UpdateTimetoolStripComboBox.SelectedIndex).TotalMilliseconds;
                    tmrIconUpdate.Start();
                }

                // The index is stored, and the constructor restores it through SelectedIndex.
                ConsoleSettings.UpdateTime = UpdateTimetoolStripComboBox.SelectedIndex;
            }
            catch { }
        }

        

        private void dPMProfileEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Shell.StartQSDownloaderProfileEditorProgram();
            }
            catch { }
        }

        /// <summary>
        /// The menu acts on the selected node, not necessarily the one under the cursor. Add shows
        /// only on the root; delete and rebuild show only on top-level queues. The separator shows
        /// whenever either group is visible.
        /// </summary>
        private void DirectorytreeView_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    QueueTreeNode node = (QueueTreeNode)DirectorytreeView.SelectedNode;

                    // The clicked node is kept in the menu's Tag for the menu handlers.
                    contextMenuStripQueuePopup.Tag = node;
                    addQueueToolStripMenuItem.Visible = (node == _rootNode);
                    
                    deleteQueueToolStripMenuItem.Visible = (node.Parent == _rootNode);

                    rebuildQueueToolStripMenuItem.Visible = (node.Parent == _rootNode);
                    try
                    {
                        // Rebuild is offered only once the queue has finished loading.
                        rebuildQueueToolStripMenuItem.Enabled = node.Loader.LoadComplete;
                    }
                    catch { }

                    toolStripSeparatorQueuePopup.Visible = (node == _rootNode) || (node.Parent == _rootNode);

                    // The menu opens at the pointer's screen position.
                    contextMenuStripQueuePopup.Show(Cursor.Position);
                }
            }
            catch { }
        }

        private void refreshQueueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                QueueTreeNode node = (QueueTreeNode)DirectorytreeView.SelectedNode;
                // The node reloads its data, and the tree is then recoloured directly on the UI
                // thread.
                node.ForceReload();
                
                _DelegateUpdateTree();
            }
            catch { }
        }

        /// <summary>
        /// The rebuild happens only after the loader finishes, so a queue is never loaded twice at
        /// once.
        /// </summary>
        private void RebuildTreeNode(QueueTreeNode node)
        {
            try
            {
                QueueLoader loader = node.Loader;
                if (loader.LoadComplete)
                {
                    // Old child nodes are cleared before the loader adds them again, so no node
                    // appears twice.
                    node.Nodes.Clear();
                    loader.ReloadQueue();
                }
            }
            catch { }
        }

        private void rebuildQueueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                QueueTreeNode node = (QueueTreeNode)DirectorytreeView.SelectedNode;

                // The selected node is used, not the one under the pointer.
                RebuildTreeNode(node);
            }
            catch { }
        }

        /// <summary>
        /// This flips from the current tick state. It affects log initialisation only on the next
        /// start.
        /// </summary>
        private void enableDetailedLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The new value is stored at once. The tick is then set from the stored value, so both
            // always agree.
            ConsoleSettings.EnableDetailedLog = !enableDetailedLogToolStripMenuItem.Checked;
            enableDetailedLogToolStripMenuItem.Checked = ConsoleSettings.EnableDetailedLog;
        }

        private void viewLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Shell.StartLogFileViewer();
            }
            catch { }
        }

        private void mnuFieldnameSettings_Click(object sender, EventArgs e)
        {
            FieldnameSettings fieldnameSettings = new FieldnameSettings();

            if (fieldnameSettings.ShowDialog() == DialogResult.OK)
            {
                // New field names take effect only after a restart.
                MessageBox.Show("Please restart application to load new settings");
            }
            fieldnameSettings.Dispose();
        }

        /// <summary>
        /// Every node's grid is reset except the one on show, which is kept and rebuilt in place.
        /// New columns use the raw field name, which is why RefreshGridRow accepts both name forms.
        /// The settings are stored by column index.
        /// </summary>
        private void SetFilePropertyColumnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FieldDisplayOptions fieldOptions = new FieldDisplayOptions();
            GridViewFileList grid_view = SelectedGridView;

            if (grid_view != null)
            {
                for (int i = 0; i < grid_view.Columns.Count; i++)
                {
                    // The current columns are handed to the dialog as keywords, using header text
                    // and column name.
                    KeywordFieldNameAssociation keyword = new KeywordFieldNameAssociation(grid_view.Columns[i].HeaderText, grid_view.Columns[i].Name);
                    fieldOptions.AddKeyword(keyword);
                }
                // LoadNonSelectedFields is called after the current columns are added, so it can
                // list every other field.
                fieldOptions.LoadNonSelectedFields();

                if (fieldOptions.ShowDialog() == DialogResult.OK)
                {

                    try
                    {
                        _rootNode.ResetGridView();
                        // ResetGridView clears every node's grid, so the grid on show is put back
                        // on the selected node.
                        _last_selected_node.DataGridView = grid_view;
                    }
                    catch { }
                    

                    FileItemKeywords keywords = fieldOptions.SelectedItems;
                    grid_view.Columns.Clear();

                    // The count is stored before the names, which are written by index.
                    ColumnDisplays.NumberColumns = keywords.Keywords.Count;
                    for (int i = 0; i < keywords.Keywords.Count; i++)
                    {
                        KeywordFieldNameAssociation keyword = (KeywordFieldNameAssociation)keywords.Keywords[i];
                        grid_view.Columns.Add(keyword.FieldName, keyword.Text);

                        //if we don't have a global keyword for this 
                        //column we need to add one
                        QueueTreeNode._gridViewFieldKeywords.AddKeyword(keyword);
                        FileListItem.AddGlobalKeyword(keyword);
                        ColumnDisplays.SetColumnName(i, keyword.Text);
                        ColumnDisplays.SetIAFColumnName(i, keyword.FieldName);
                    }

                    // Columns are rebuilt empty; the refresh redraws rows so the new columns get
                    // values.
                    StartFileRefresh(_last_selected_node);
                }
            }
        }

		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Refresh Now runs the same steps as the icon timer.
            tmrIconUpdate_Tick(sender, e);
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
        
        }

        /// <summary>
        /// Stopping first makes this timer fire once per Start.
        /// </summary>
        private void tmrRefreshGrid_Tick(object sender, EventArgs e)
        {
            try
            {
                tmrRefreshGrid.Stop();
            }
            catch { }
            StartFileRefresh(_last_selected_node);
        }

        private void mobileDictationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MobileDownloadForm form = new MobileDownloadForm();
            // Modal, and disposed once it closes.
            form.ShowDialog();
            form.Dispose();
        }

        private void toolStripMenuItemExportSettings_Click(object sender, EventArgs e)
        {
            SaveFileDialog profile_dialog = new SaveFileDialog();
            // The extension is added when the user leaves it off.
            profile_dialog.Filter = "Quikscibe Manager Profile (*.pfm)|*.pfm";
            profile_dialog.DefaultExt = ".pfm";
            profile_dialog.AddExtension = true;

            if (profile_dialog.ShowDialog() == DialogResult.OK)
            {
                string message;
                // SaveProfile reports success, and the message shown depends on it.
                if (ConsoleSettings.SaveProfile(profile_dialog.FileName))
                {
                    message = "Saved " + profile_dialog.FileName;
                }
                else
                {
                    message = "Unable to save " + profile_dialog.FileName;
                }
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// A loaded profile takes effect only after a restart.
        /// </summary>
        private void toolStripMenuItemLoadSettings_Click(object sender, EventArgs e)
        {
            OpenFileDialog profile_dialog = new OpenFileDialog();
            profile_dialog.Filter = "Quikscibe Manager Profile (*.pfm)|*.pfm";
            profile_dialog.DefaultExt = ".pfm";

            if (profile_dialog.ShowDialog() == DialogResult.OK)
            {
                string message;
                // A loaded profile is written to settings, and the message asks for a restart.
                if (ConsoleSettings.LoadProfile(profile_dialog.FileName))
                {
                    message = "You need to restart the Obnozo manager for the new settings to take effect";
                }
                else
                {
                    message = "Unable to load " + profile_dialog.FileName;
                }

                MessageBox.Show(message);
            }
        }

        private void checkForLatestVersionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CheckLatest check_latest = new CheckLatest();
            // Modal, so the main window waits until the check closes.
            check_latest.ShowDialog();
        }

        private void toolStripMenuItemRequestTechnicalSupport_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure to start the reporter is ignored.
                Shell.StartBugReporterProgram();
            }
            catch { }        
        }

        private void toolsAdminMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            LogWriter.ApplicationLog.WriteLineBreak("+");
            LogWriter.ApplicationLog.WriteText("toolsAdminMenuItem_DropDownOpened");
            // The server list is refreshed each time the admin menu opens. The log lines mark
            // where the call starts and ends.
            _licenceServerController.connect();
            LogWriter.ApplicationLog.WriteLineBreak("-");

        }

        void addServerToUnlicencedList(RemoteLicenceServer server)
        {
            // Each server becomes a Register submenu item, with the server kept in Tag for the
            // click.
            ToolStripMenuItem menu_item = new ToolStripMenuItem(server.ToString());
            menu_item.Tag = server;
            menu_item.Click += new EventHandler(unlicenced_server_menu_Click);

            registerToolStripMenuItem.DropDownItems.Add(menu_item);
        }

        /// <summary>
        /// The registration dialog is modal. After it closes, login is retried only if no licence
        /// was obtained.
        /// </summary>
        void unlicenced_server_menu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;
            RemoteLicenceServer server = (RemoteLicenceServer)menu.Tag;

            // The machine ID is built from the server's CPU id, BIOS serial and computer name, not
            // from this machine.
            LicenceDatabaseInterface licence_form = new LicenceDatabaseInterface(
                LicenceClientManagerInterface.buildMachineId(server.ServerId.CPUId, server.ServerId.BiosSerial, server.ServerId.ComputerName),
                server.ServerId.HardDriveSerial, server.ServerId.ComputerName);
            licence_form.ManagerOnly = true;
            licence_form.LicenceServer = server;
            licence_form._delegateLicenceServerPageComplete += new LicenceDatabaseInterface.delegateLicenceServerPageComplete(licence_form__delegateLicenceServerPageComplete);
            licence_form.ShowDialog();

            if (!_licence_valid)
            {
                _concurrentLicence.callLoginAllPorts();
            }
        }

        /// <summary>
        /// Once a server's licence page completes, the server is told to reload its licences.
        /// </summary>
        void licence_form__delegateLicenceServerPageComplete(RemoteLicenceServer server)
        {
            // The reload request goes to the server's own address and UDP port.
            System.Net.IPEndPoint server_end_point = new System.Net.IPEndPoint(server.ServerIpAddress, server.UDPPort);
            string message = LicenceClientManagerInterface.createManagerMessageHeader(LicenceClientManagerInterface.MANAGER_REQUEST.RELOAD_LICENCES);

            _licenceServerController._udpListener.sendUnheadedMessage(server_end_point, message);
        }

        void reloadImageList()
        {
            // The old images are cleared before loading, so indices start again from 0.
            _treeImages.Images.Clear();
            if (IconImageDriver.LoadImageList(_treeImages))
            {
                DirectorytreeView.ImageList = _treeImages;
            }
        }

        /// <summary>
        /// The whole image list is rebuilt so every icon picks up the new colour. The legend label
        /// and the tree are then refreshed.
        /// </summary>
        private void changeQueueColour(Label queue, FileDueStatus status)
        {
            Color current_colour = IconImageDriver.getIconColour(status);

            ColorDialog colour_dlg = new ColorDialog();
            colour_dlg.Color = current_colour;

            if (colour_dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The colour is stored by the status's integer value before the images are rebuilt
                // from it.
                FileDueColours.setDueColour((int)status, colour_dlg.Color);
                reloadImageList();
                queue.Image = DirectorytreeView.ImageList.Images[IconImageDriver.IconIndex(status, IconType.ClosedFolder)];
                // Refresh Now reloads and recolours the tree with the new images.
                refreshToolStripMenuItem_Click(null, null);
            }
        }

        private void lblUrgent_Click(object sender, EventArgs e)
        {
            // Each legend label edits the colour of its own status and then updates its own image.
            changeQueueColour(lblUrgent, FileDueStatus.imgUrgent);
        }

        private void lblOverdue_Click(object sender, EventArgs e)
        {
            changeQueueColour(lblOverdue, FileDueStatus.imgOverdue);
        }

        private void lblTime1_Click(object sender, EventArgs e)
        {
            changeQueueColour(lblTime1, FileDueStatus.imgRequired4Hours);
        }

        private void lblTime2_Click(object sender, EventArgs e)
        {
            changeQueueColour(lblTime2, FileDueStatus.imgRequiredToday);
        }

        private void lblNormal_Click(object sender, EventArgs e)
        {
            changeQueueColour(lblNormal, FileDueStatus.imgNoPriority);
        }

        private void lblQueueEmpty_Click(object sender, EventArgs e)
        {
            changeQueueColour(lblQueueEmpty, FileDueStatus.imgQueueEmpty);
        }

        /// <summary>
        /// Server details can change after the item was added, so each caption is re-read from
        /// ToString whenever the menu opens.
        /// </summary>
        private void concurrentLicenceServersToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            for (int i = 0; i < concurrentLicenceServersToolStripMenuItem.DropDownItems.Count; i++)
            {
                try
                {
                    // An item whose Tag is not a server fails the cast and is skipped.
                    ToolStripMenuItem menu_item = (ToolStripMenuItem)concurrentLicenceServersToolStripMenuItem.DropDownItems[i];
                    RemoteLicenceServer server = (RemoteLicenceServer)menu_item.Tag;
                    menu_item.Text = server.ToString();
                }
                catch { }
            }
        }

        /// <summary>
        /// 30 × 600,000,000 ticks ÷ 10,000 ticks per ms = 1,800,000 ms. The product is computed as
        /// a long and only the quotient is cast, so it fits in an int. ONE_MINUTE works out to
        /// 60,000 ms the same way.
        /// </summary>
        private const int THIRTY_MINUTES = (int)(30 * TimeSpan.TicksPerMinute / TimeSpan.TicksPerMillisecond);
        /// <summary>
        /// 600,000,000 ticks ÷ 10,000 gives 60,000 ms, the poll interval used below.
        /// </summary>
        private const int ONE_MINUTE = (int)(TimeSpan.TicksPerMinute / TimeSpan.TicksPerMillisecond);

        /// <summary>
        /// This is a System.Timers.Timer with no synchronising object, so Elapsed runs on a
        /// thread-pool thread. That is why the licence handlers reach the UI only through Invoke.
        /// </summary>
        private System.Timers.Timer _licence_poll_timer = new System.Timers.Timer(ONE_MINUTE);
    }
}
