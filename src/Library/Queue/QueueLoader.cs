using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using SyneRio.Library.General;
using SyneRio.Library.File;
using SyneRio.Components;
using Obnozo.IntelligentAudioFile;

namespace SyneRio.Library.Queue
{
	/// <summary>
	/// When a queue is dragged to a different queue
	/// </summary>
	class QueueListDragObject
	{
		public static string DragFormat{ get{ return "QueueListDragObject"; } }

		QueueTreeNode _origin;							// original tree node
		string[] _filenames;							// files dragged

		public QueueTreeNode Origin{ get{ return _origin; } }

		/// <summary>
		/// Access to the filenames
		/// </summary>
		public string[] Filenames
		{
			get
			{
				return _filenames;
			}
		}

		/// <summary>
		/// Constructor - sets all the variables
		/// </summary>
		/// <param name="origin">Tree node that was originally dragged</param>
		/// <param name="filenames">Files in that folder that were dragged</param>
		public QueueListDragObject( QueueTreeNode origin, string[] filenames )
		{
			_origin = origin;
			_filenames = filenames;
		}
	}

	/// <summary>
	/// Background loader;
	/// </summary>
	/// <remarks>
	/// Only one instance loads at a time
	/// Looks at all the files in each directory and builds the file data
	/// </remarks>
	public class QueueLoader
	{
		private string _rootFolder;
		private Thread _workerThread;
		private QueueTreeNode _rootNode;
		private bool _load_success;
	

		private ManualResetEvent _eventStopThread;
		private ManualResetEvent _eventThreadStopped;
		public DelegateAddNode _DelegateAddNode;
		private SyneRio.Presentation.DelegateUpdateTree _DelegateUpdateTree;
		public DelegateBuildQueueFinished _DelegateThreadFinished;

		/// <summary>
		/// Access to the last load success - whether we found the path or not
		/// </summary>
		public bool LoadSuccess
		{
			get{ return _load_success; }
		}

		/// <summary>
		/// Indicates whether the thread has finished executing 
		/// </summary>
		public bool LoadComplete
		{
			get
			{
				bool complete = false;
				try
				{
					complete = (_workerThread == null) || (!_workerThread.IsAlive);
				}
				catch
				{
				}
				return complete;
			}
		}

		/// <summary>
		/// Constructor that initialses all the variables 
		/// </summary>
		/// <param name="event_delegate">Event handler when the tree changes</param>
		public QueueLoader( SyneRio.Presentation.DelegateUpdateTree event_delegate )
		{
			this._eventStopThread   = new ManualResetEvent(false);
			this._eventThreadStopped = new ManualResetEvent(false);
			_DelegateUpdateTree += event_delegate;
		}
		
		private volatile bool _cancel = false;			// true, request the thread to stop

		/// <summary>
		/// Used to start the background thread loading
		/// </summary>
		private void StartLoadThread()
		{
			_cancel = false;
			this._eventThreadStopped.Reset();
			this._eventStopThread.Reset();
			_workerThread = new Thread( new ThreadStart( this.BuildDirectoryTree ));
			_workerThread.Name = "BRAVEBEX Console Manager Listing";
			_workerThread.Start();
		}

		/// <summary>
		/// We want to reload the trees from the given folder
		/// </summary>
		public void ReloadQueue()
		{
			// Clears the children before the worker rebuilds them, so old and new nodes are never
			// mixed.
			_rootNode.Nodes.Clear();
			_rootNode.AssignPathEvents();
			StartLoadThread();
		}

		/// <summary>
		/// Loads the given path into the given tree view
		/// </summary>
		/// <param name="path">base path to load</param>
		/// <param name="parentNode">tree view to load the queue into</param>
		public void LoadQueue( string path, TreeNode parentNode )
		{
			_rootFolder = path;
			_rootNode = new QueueTreeNode(_rootFolder, _rootFolder, this, _DelegateUpdateTree);
			parentNode.Nodes.Add(_rootNode);
			StartLoadThread();		
		}

		/// <summary>
		/// Posts the message that the thread has finished to whoever received it
		/// </summary>
		private void ThreadFinished()
		{
			if (_DelegateThreadFinished != null)
				_DelegateThreadFinished(_rootNode);
		}

		/// <summary>
		/// Attempts to stop the thread running
		/// </summary>
		public void StopThread()
		{
			if ( _workerThread != null )
			{
				if (_workerThread.IsAlive)
				{
					// The worker only checks the stop event between directories, so a long
					// GetDirectories call delays the stop.
					_eventStopThread.Set();
					while (_workerThread.IsAlive)
					{
						if (WaitHandle.WaitAll(new ManualResetEvent[] { _eventThreadStopped }, 100, true))
							break;
						// DoEvents keeps the UI pumping while waiting, since the worker adds nodes
						// through delegates that may need the UI thread.
						Application.DoEvents();
					}
				}
			}
			// ThreadFinished is raised here even when no thread was running, and the worker raises
			// it again when it ends normally.
			ThreadFinished();
		}

		/// <summary>
		/// Thread function
		/// </summary>
		private void BuildDirectoryTree()
		{
			_load_success = PopulateTreeView(_rootFolder, _rootNode); 
			ThreadFinished();
		}

		/// <summary>
		/// Populates the tree, using _rootNode as the parent
		/// </summary>
		/// <param name="directoryValue"></param>
		/// <param name="parentNode"></param>
		public bool PopulateTreeView(string directoryValue, QueueTreeNode parentNode)
		{
			bool ok = true;
			try
			{
				string[] directoryArray = Directory.GetDirectories(directoryValue);
				// Cancellation is checked both before and inside the loop, so a cancel stops the
				// walk before the next directory.
				if (directoryArray.Length > 0 && !_cancel)
				{
					foreach (string directory in directoryArray)
					{
						if (_cancel)
							return false;
						if (_eventStopThread.WaitOne(0, true))
						{
							_cancel = true;
							_eventThreadStopped.Set();
							return false;
						}

						// Uses the text after the last directory separator as the queue name; for
						// "C:\Q\Typing" that is "Typing".
						QueueTreeNode directoryNode = new QueueTreeNode(directory.Substring(directory.LastIndexOf(Path.DirectorySeparatorChar) + 1, directory.Length - (directory.LastIndexOf(Path.DirectorySeparatorChar) + 1)), directory, this, _DelegateUpdateTree);
						if (_DelegateAddNode != null) 
							_DelegateAddNode(parentNode, directoryNode);
						// Every subfolder is loaded, and any failure among them is returned.
						ok = PopulateTreeView(directory,	directoryNode) && ok;
					}
				}
			}
			catch ( System.UnauthorizedAccessException )
			{
				// An unreadable folder still shows as an "Access denied" node with an empty path,
				// and the load counts as successful.
				QueueTreeNode directoryNode = new QueueTreeNode("Access denied", "", this, _DelegateUpdateTree);
				if (_DelegateAddNode != null) 
					_DelegateAddNode(parentNode, directoryNode);
			}
			catch ( System.Exception )
			{
				ok = false;
			}
			return ok;
		}
	}

	/// <summary>
	/// Stores the informatin about each folder the queue visits as a tree node
	/// </summary>
	public class QueueTreeNode : TreeNode
	{
		private string _path = "";
		private string _queue_name = "";
		/// <summary>
		/// MaxValue means no dated file has been seen; comparisons with "earliest" treat it as
		/// never due.
		/// </summary>
		private DateTime _earliestRequired = DateTime.MaxValue;
		private DateTime _subNodeEarliestTime = DateTime.MaxValue;
		private DateTime _lastLoadTime = DateTime.MinValue;
		private DateTime _loadStartTime = DateTime.MinValue;
		/// <summary>
		/// MaxValue makes the first LoadDirectory(true) see the last load as older than the last
		/// event and so start a load.
		/// </summary>
		private DateTime _lastDirectoryEventTime = DateTime.MaxValue;
		private ArrayList _fileList = new ArrayList();
		private bool _selected = false;
		private bool _expanded = false;
		private QueueLoader _queueLoader;

		private SyneRio.Library.General.Enums.FileDueStatus _colour = SyneRio.Library.General.Enums.FileDueStatus.imgClear;
		private FileSystemWatcher _pathWatcher = new FileSystemWatcher();
		private GridViewFileList _dataGridView;
		public static FileItemKeywords _gridViewFieldKeywords = new FileItemKeywords();
		private event SyneRio.Presentation.DelegateUpdateTree _DelegateUpdateTree;

		/// <summary>
		/// Four hours
		/// </summary>
		static System.TimeSpan TimeRequired4Hours
		{
			get
			{
				return System.TimeSpan.FromHours(4);
			}
		}

		/// <summary>
		/// Returns true if the folder is expanded
		/// </summary>
		public bool Expanded
		{
			get
			{
				return _expanded;
			}
			set
			{
				_expanded = value;
				// Re-assigning the colour redraws the icon for the new open or closed state.
				Colour = _colour;	// update the icon
			}
		}

		/// <summary>
		/// Grid view assigned to this tree node
		/// </summary>
		public GridViewFileList DataGridView
		{
			get
			{
				return _dataGridView;
			}
			set
			{
				_dataGridView = value;
			}
		}

		/// <summary>
		/// If this is true - directory change events are ignored
		/// </summary>
		static bool _disable_events = false;
		/// <summary>
		/// Static, so turning events off silences every queue node at once.
		/// </summary>
		public static bool DisableEvents
		{
			get
			{
				return _disable_events;
			}
			set
			{
				_disable_events = value;
			}
		}

		/// <summary>
		/// Access to the IAF file items that are in the queue
		/// </summary>
		public SyneRio.Library.File.FileListItem[] FileList
		{
			get
			{
				SyneRio.Library.File.FileListItem[] fileArray;
				// Locked, as the background load adds and removes items.
				lock (_fileList)
				{
					fileArray = new SyneRio.Library.File.FileListItem[_fileList.Count];
					for (int i=0; i<_fileList.Count; i++)
						fileArray[i] = (SyneRio.Library.File.FileListItem)_fileList[i];
				}
				return fileArray;
			}
		}

		/// <summary>
		/// Reloads everything
		/// </summary>
		public void ForceReload()
		{
			foreach( QueueTreeNode node in Nodes )
				node.ForceReload();
			_lastDirectoryEventTime = DateTime.MaxValue;
		}

		/// <summary>
		/// Access to the queue name
		/// </summary>
		public string QueueName
		{
			get
			{
				return _queue_name;
			}
		}

		/// <summary>
		/// Number of files directly in this directory
		/// </summary>
		public int NumberDirectFiles
		{
			get
			{
				return _fileList.Count;
			}
		}

		/// <summary>
		/// Returns the number of files in all the sub directories of this folder
		/// </summary>
		public int NumSubFiles
		{
			get
			{
				int i = 0;
				foreach (QueueTreeNode node in Nodes)
				{
					// Recursive: counts files in all descendants, not just direct children.
					i += node.NumberDirectFiles + node.NumSubFiles;
				}
				return i;
			}
		}

		/// <summary>
		/// Access to the colour/ icon to use with the tree node
		/// </summary>
		public SyneRio.Library.General.Enums.FileDueStatus Colour
		{
			get
			{
				return _colour;
			}
			set 
			{
				try
				{
					if (_selected)
					{
						ImageIndex = SyneRio.Library.General.IconImageDriver.IconIndex( value, SyneRio.Library.General.Enums.IconType.SelectedFolder );
					}
					else if (_expanded)
					{
						ImageIndex = SyneRio.Library.General.IconImageDriver.IconIndex( value, SyneRio.Library.General.Enums.IconType.OpenFolder );
						SelectedImageIndex = SyneRio.Library.General.IconImageDriver.IconIndex( value, SyneRio.Library.General.Enums.IconType.OpenFolder );
					}
					else
					{
						ImageIndex = SyneRio.Library.General.IconImageDriver.IconIndex( value, SyneRio.Library.General.Enums.IconType.ClosedFolder );
						SelectedImageIndex = SyneRio.Library.General.IconImageDriver.IconIndex( value, SyneRio.Library.General.Enums.IconType.ClosedFolder );
					}
					_colour = value;
				}
				catch{}
			}
		}

		/// <summary>
		/// Marks the node as selected and updates the icon
		/// </summary>
		public bool SelectedImage
		{
			set 
			{ 
				try
				{
					_selected = value;
					Colour = _colour;
				}
				catch{}
			}
		}

		/// <summary>
		/// Returns the queue loader associated with this tree folder.
		/// </summary>
		public QueueLoader Loader
		{
			get
			{
				return _queueLoader;
			}
		}

		/// <summary>
		/// Full location of the directory
		/// </summary>
		public string Directory
		{
			get{ return _path; }
		}

		/// <summary>
		/// Returns true if the events for the path have been started
		/// </summary>
		public bool PathEventsLoaded
		{
			get{ return _pathWatcher.EnableRaisingEvents; }	
		}

		/// <summary>
		/// Returns true if there are items required urgently found in any downstream queues
		/// </summary>
		public bool Urgent
		{
			get
			{
				// Parse uses the current culture; the result is a date in year 2001, so only items
				// dated before it count as urgent.
				return SubNodeEarliestTime < System.DateTime.Parse("1 Jan 01");
			}
		}

		/// <summary>
		/// True if there are items required before tomorrow
		/// </summary>
		public bool RequiredToday
		{
			get
			{
				System.DateTime startOfTomorrow = System.DateTime.Today.AddDays(1);
				return SubNodeEarliestTime < startOfTomorrow;
			}
		}

		/// <summary>
		/// Returns the expiry date of the file that will expire soonest in the folder
		/// </summary>
		public System.DateTime EarliestRequired
		{
			get
			{
				// May start a background load and return the previous value; the new value appears
				// after the worker completes.
				LoadDirectory(true);
				return _earliestRequired; 
			}
		
		}

		/// <summary>
		/// Resets the single grid view
		/// </summary>
		public void ResetGridView()
		{
			try
			{
				this.DataGridView = null;
				foreach (QueueTreeNode node in this.Nodes)
					node.ResetGridView();
			}
			catch{}
		}

		/// <summary>
		/// Returns the earliest time within this queue or any of it's sub-queues
		/// </summary>
		public System.DateTime SubNodeEarliestTime
		{
			get
			{
				LoadDirectory(true);
				System.DateTime earliestTime = _earliestRequired;
				if (earliestTime > _subNodeEarliestTime)
					earliestTime = _subNodeEarliestTime;
				return earliestTime;
			}
			set
			{
				// The value only ever moves earlier and each change is pushed up to the parent;
				// the root's Parent is not a QueueTreeNode, and that cast failure is swallowed.
				if (value < _subNodeEarliestTime)
				{
					_subNodeEarliestTime = value;
					try
					{
						((QueueTreeNode)this.Parent).SubNodeEarliestTime = _subNodeEarliestTime;
					}
					catch{}
				}
			}
		}

		/// <summary>
		/// One slot, taken with a zero wait, so a concurrent LoadDirectory skips this node instead
		/// of blocking.
		/// </summary>
		private Semaphore _list_lock = new Semaphore(1, 1);								// used to stop the list being loaded twice

		/// <summary>
		/// Constructor for the root node
		/// </summary>
		/// <param name="text">Queue name</param>
		/// <param name="path">Queue path</param>
		/// <param name="queueLoader">Loader to use</param>
		/// <param name="event_update">Tree update event</param>
		public QueueTreeNode(string text, string path, QueueLoader queueLoader, SyneRio.Presentation.DelegateUpdateTree event_update) : base(text)
		{
			this._DelegateUpdateTree += event_update;
			_queue_name = text;
			_path = path;
			_queueLoader = queueLoader;
			_background_worker.WorkerReportsProgress = true;
			_background_worker.WorkerSupportsCancellation = true;
			_background_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(LoadDirectoryNow);
			_background_worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(_background_worker_ProgressChanged);
			_background_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_background_worker_RunWorkerCompleted);
			AssignPathEvents();
		}

		System.ComponentModel.BackgroundWorker _background_worker = new System.ComponentModel.BackgroundWorker();
		public static System.Threading.ManualResetEvent _directory_loaded_event = new System.Threading.ManualResetEvent( false );

		/// <summary>
		/// When the background worker is finished
		/// </summary>
		void _background_worker_RunWorkerCompleted( object sender, System.ComponentModel.RunWorkerCompletedEventArgs e )
		{
			if ( !e.Cancelled )
			{
				// Static event shared by all nodes; any one node finishing sets it.
				_directory_loaded_event.Set();
				if ( this._DelegateUpdateTree != null )
					this._DelegateUpdateTree();
				// The load counts from the scan's start, so a watcher event during the scan stays
				// later than it and that change is loaded next time; a forced reload is cleared.
				_lastLoadTime = _loadStartTime;
				if ( _lastDirectoryEventTime == DateTime.MaxValue )
					_lastDirectoryEventTime = _lastLoadTime;
			}
		}

		/// <summary>
		/// Reports back progress
		/// </summary>
		void _background_worker_ProgressChanged( object sender, System.ComponentModel.ProgressChangedEventArgs e )
		{
		}

		/// <summary>
		/// Calculates both the earliest required for all subnodes, as well as this folder.
		/// </summary>
		/// <returns>The earliest time in all folders downstream from this one.</returns>
		public System.DateTime CalculateEarliestRequired()
		{
			LoadDirectory(true);
			// Starts from this folder's own earliest date so an empty subtree leaves that value.
			_subNodeEarliestTime = _earliestRequired;
			foreach (QueueTreeNode node in Nodes)
			{
				// Each child is calculated twice when it is earlier, repeating its subtree walk.
				if (node.CalculateEarliestRequired() < _subNodeEarliestTime)
					_subNodeEarliestTime = node.CalculateEarliestRequired();
			}
			return _subNodeEarliestTime;
		}
		
		/// <summary>
		/// Constructor for all child nodes
		/// </summary>
		/// <param name="text">Queue text</param>
		public QueueTreeNode( string text ) : base( text )
		{
			_queue_name = text;
		}

		/// <summary>
		/// Sets up the path watcher so it can monitor changes to the files
		/// </summary>
		public bool AssignPathEvents()
		{
			bool result = false;
			try
			{
				_pathWatcher.Path = _path;
				try
				{
					// Removing first stops a second call, as from ReloadQueue, adding duplicate
					// handlers; the Error handler is not removed and so stacks up.
					_pathWatcher.Deleted -= new FileSystemEventHandler( _pathWatcher_Deleted );
					_pathWatcher.Renamed -= new RenamedEventHandler( _pathWatcher_Renamed );
					_pathWatcher.Created -= new FileSystemEventHandler( _pathWatcher_Created );
					_pathWatcher.Changed -= new FileSystemEventHandler( _pathWatcher_Changed );
				}
				catch {}
				_pathWatcher.Error += new ErrorEventHandler( _pathWatcher_Error );
				_pathWatcher.Deleted += new FileSystemEventHandler( _pathWatcher_Deleted );
				_pathWatcher.Renamed += new RenamedEventHandler( _pathWatcher_Renamed );
				_pathWatcher.Created += new FileSystemEventHandler( _pathWatcher_Created );
				_pathWatcher.Changed += new FileSystemEventHandler( _pathWatcher_Changed );
				// false only walks the children; no load starts until a later call with true.
				LoadDirectory(false);
				_pathWatcher.EnableRaisingEvents = true;
				
				result = true;
			}
			catch{}
			return result;
		}

		/// <summary>
		/// Error handler for the path watcher
		/// </summary>
		private void _pathWatcher_Error(object sender, ErrorEventArgs e)
		{
		}

		/// <summary>
		/// Handler for events when the path changes
		/// </summary>
		private void _pathWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			PathFilesChanged();
		}

		/// <summary>
		/// Used to detect changes in the file system directory;
		/// </summary>
		private void PathFilesChanged()
		{
			if (!_disable_events)
			{
				_lastDirectoryEventTime = System.DateTime.Now;
				if( this._DelegateUpdateTree != null )
					this._DelegateUpdateTree();
			}
		}

		/// <summary>
		/// Handler for event when a file is created in the directory
		/// </summary>
		private void _pathWatcher_Created(object sender, FileSystemEventArgs e)
		{
			PathFilesChanged();
		}

		/// <summary>
		/// Handler for the event when a file is deleted in the directory
		/// </summary>
		private void _pathWatcher_Deleted(object sender, FileSystemEventArgs e)
		{
			PathFilesChanged();
		}

		/// <summary>
		/// Handler for event when a file or directory is renamed in the directory
		/// </summary>
		private void _pathWatcher_Renamed(object sender, RenamedEventArgs e)
		{
			PathFilesChanged();
		}

		/// <summary>
		/// Reads the number of files in the directory
		/// </summary>
		/// <returns></returns>
		private int ReadNumFiles()
		{
			int fileCount = 0;
			try
			{
				DirectoryInfo dir = new DirectoryInfo(_path);
				// Returns zero when the folder is missing or unreadable.
				fileCount = dir.GetFiles(IAFFileExtensions.SearchPattern).Length;
			}
			catch{}
			return fileCount;
		}

		public SyneRio.Library.File.FileListItem StoredFileListItem( string filename )
		{
			SyneRio.Library.File.FileListItem retval = null;
			try
			{
				lock (_fileList)
				{
					for( int i=0;((i<_fileList.Count)&&(retval==null));i++ )
					{
						SyneRio.Library.File.FileListItem file = (SyneRio.Library.File.FileListItem)_fileList[i];
						// Paths are matched ignoring case, as Windows file names are.
						if ( System.String.Equals( file.FullPath, filename, System.StringComparison.CurrentCultureIgnoreCase ) )
							retval = file;
					}
				}
			}
			catch{}
			return retval;
		}


		private void LoadDirectoryNow( object sender, System.ComponentModel.DoWorkEventArgs e )
		{
			try
			{
				// Lowers a pool thread's priority; the setting stays with that thread after the
				// work ends.
				System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
				System.ComponentModel.BackgroundWorker bgWorker = (System.ComponentModel.BackgroundWorker)sender;
				System.DateTime earliestRequired = System.DateTime.MaxValue;
				ArrayList fileCheckList = new ArrayList();				// used to find excess files in directory

				// Refreshes the known items first and records their paths so files no longer on
				// disk can be found afterwards.
				for( int i=0; ((i< _fileList.Count)  && (!bgWorker.CancellationPending)); i++ )
				{
					SyneRio.Library.File.FileListItem file = (SyneRio.Library.File.FileListItem)_fileList[i];
					fileCheckList.Add( file.FullPath );
					file.UpdateInformation();
				}

				if ( !bgWorker.CancellationPending )
				{
					DirectoryInfo directory = new DirectoryInfo(_path);
					FileInfo[] filesOnDisk = directory.GetFiles(IAFFileExtensions.SearchPattern);
					foreach( FileInfo file in filesOnDisk )
					{
						// Exact-case match here, unlike StoredFileListItem, so a path differing
						// only in case is added again and the old item removed.
						if ( fileCheckList.Contains( file.FullName ) )
						{
							fileCheckList.Remove( file.FullName );
							// check it's already in the queue?
							StoredFileListItem( file.FullName );
						}
						else
						{
							// add new file
							SyneRio.Library.File.FileListItem iaf = new SyneRio.Library.File.FileListItem();
							iaf.FullPath = file.FullName;
							lock (_fileList)
								_fileList.Add( iaf );
						}
					}

					if ( fileCheckList.Count > 0 )
					{
						for( int i=0; i<fileCheckList.Count; i++ )
						{
							// Items whose files have gone are removed; a null result from the
							// lookup makes Remove do nothing.
							SyneRio.Library.File.FileListItem file = StoredFileListItem( (string)fileCheckList[i] );
							lock (_fileList)
								_fileList.Remove( file );
						}
						fileCheckList.Clear();
					}

					for( int i=0; i<_fileList.Count && (!bgWorker.CancellationPending); i++ )
					{
						SyneRio.Library.File.FileListItem file = (SyneRio.Library.File.FileListItem)_fileList[i];
						if ( file.DateRequired < earliestRequired )
							earliestRequired = file.DateRequired;
					}

				}
				// On cancel the old earliest date is kept so a partial scan never replaces it.
				if ( bgWorker.CancellationPending )
					e.Cancel = true;
				else
					_earliestRequired = earliestRequired;
			}
			catch{}
		}

		/// <summary>
		/// Cancels the directory load -
		/// </summary>
		public void CancelLoad()
		{
			try
			{
				if ( _background_worker.WorkerSupportsCancellation )
					_background_worker.CancelAsync();
				foreach ( QueueTreeNode subqueue in Nodes )
					subqueue.CancelLoad();
			}
			catch{}
		}

		/// <summary>
		/// Reads all the IAF file items in the directory
		/// </summary>
		/// <param name="test_date">Whether we check dates, or force the directory reload</param>
		private bool LoadDirectory( bool test_date )
		{
			bool running = false;
			if ( _list_lock.WaitOne(0, false) )
			{
				// The first operator is a non-short-circuit AND, so the three tests read as: last
				// load older than last event, dates tested, and worker idle.
				if ( (_lastLoadTime.CompareTo( _lastDirectoryEventTime ) < 0) &&
					(test_date) &&
					(!_background_worker.IsBusy) )
				{
					_loadStartTime = System.DateTime.Now;
					_background_worker.RunWorkerAsync();
					running = true;
				}
				
				// read all the sub-load folders
				try
				{
					// Children are visited even when this node's own load does not start.
					foreach( QueueTreeNode node in Nodes )
						node.LoadDirectory( test_date );
				}
				catch{}
				_list_lock.Release();
			}
			return running;
		}

		/// <summary>
		/// Returns true if the item being hovered over can recieve the file
		/// </summary>
		/// <param name="dragged"></param>
		/// <returns></returns>
		public bool EnableDrag(SyneRio.Library.Search.SearchListDragObject dragged)
		{
			// An empty drag is refused; any file already in this folder refuses the whole drop.
			bool allow = (dragged.Filenames.Length > 0);
			try
			{
				for (int i=0; i<dragged.Filenames.Length && allow; i++)
				{
					DirectoryInfo originDir = new DirectoryInfo( Path.GetDirectoryName(dragged.Filenames[i]));
					if (new DirectoryInfo(Directory).ToString() == originDir.ToString())
						allow = false;
				}
			}
			catch
			{
				allow = false;
			}

			return allow;
		}

		/// <summary>
		/// Moves the files dragged to the tree node given
		/// </summary>
		/// <param name="dragged">Files that have been moved</param>
		public bool DropFiles(SyneRio.Library.Search.SearchListDragObject dragged)
		{
			bool ok = true;																						// did everything go ok

			SyneRio.Presentation.ActionConfirmation dlgComment = new SyneRio.Presentation.ActionConfirmation();
			string[] filenames = dragged.Filenames;
			dlgComment.Text = "Move Files";
			string disptext = "Move the following files to" + Environment.NewLine + Directory + Environment.NewLine;
			foreach (string filename in filenames)
				disptext += Environment.NewLine + Path.GetFileName(filename);
			dlgComment.DisplayText = disptext;
			if (dlgComment.ShowDialog() == DialogResult.OK)
			{
				string comment = dlgComment.UserText;
				// A comment of one character gets no line break before the move note.
				if (comment.Length > 1)
					comment += "\r\n";
				dlgComment.Dispose();
				
				// move the files
				bool disablestate = QueueTreeNode.DisableEvents;
				// Watcher events are muted during the move so each file does not trigger a reload;
				// one refresh follows at the end.
				QueueTreeNode.DisableEvents = true;
				foreach (string filename in filenames)
				{
					string newFileName = "";
					try
					{
						// The file keeps its name; a same-named file in the target makes Move
						// throw and that file is reported and skipped.
						newFileName = Directory + Path.DirectorySeparatorChar + Path.GetFileName(filename);
						System.IO.File.Move(filename, newFileName);

						// edit the file information
						Engine engine = new Engine();
						Engine.Fields efields = new Engine.Fields(engine);
						string user = "QSR Manager";
						// The leading zero time comes before the real date and time in the history
						// entry.
						string time = "00:00:00, " + DateTime.Now.ToString("dd-MMM-yyyy, HH:mm:ss");
						string message = comment + "File moved from\r\n" + Path.GetDirectoryName(filename) + "\r\nto\r\n" + Path.GetDirectoryName(newFileName);

						if ( engine.Open( newFileName ) )
						{
							// edit the history of the audio file comment stream
							int historyCount = 0;
							try
							{
								// A missing or unreadable count starts the history at zero.
								historyCount = int.Parse( efields.GetValue( "P_NUM_HISTORY" ) );
							}
							catch{}
							
							string historyMessage = "", historyTime = "", historyUser = "";
							// The count picks the field names for the next history slot; when none
							// are returned no entry is added but the file is still saved.
							if ( Obnozo.FieldNames.GetHistoryFieldNames( historyCount, ref historyMessage, ref historyTime, ref historyUser ) )
							{
								efields.Add( historyUser, user );
								efields.Add( historyTime, time );
								efields.Add( historyMessage, message );
								historyCount ++;
								// The count is only raised after the three fields of the entry are
								// written.
								efields.Add( "P_NUM_HISTORY", historyCount.ToString() );
							}

							engine.Save();								// save the audio file
							engine.Close();								// finished
						}
						try
						{
							SyneRio.Library.General.Shell.StartIMFUpdate( newFileName );				// collate the IMF files at the end
						}
						catch{}
					}
					catch (Exception e)
					{
						MessageBox.Show( "Unable to move " + filename + " to " + newFileName + "\r\n" + e.Message );
						ok = false;
					}
				}
				
				// update the original recording list after the loop so no problems with triggering reloads at the wrong times.
				try
				{
					dragged.SendDragComplete(ok);
				}
				catch{}
					
				// Restores the earlier state rather than forcing events on, so an outer caller
				// that had disabled them keeps that.
				QueueTreeNode.DisableEvents = disablestate;
				PathFilesChanged();
			}
			else
				dlgComment.Dispose();
			return ok;
		}
	}
}
