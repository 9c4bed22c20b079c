/*
 * Declares delegate signatures for callbacks that update the queue tree, file lists, grid rows,
 * cursors and text display, or that signal thread, queue-build and drag completion. They hold no
 * state and only fix the parameter lists shared by callers and handlers.
 */
using System;
using System.Windows.Forms;

namespace SyneRio
{
	public delegate void DelegateBuildQueueFinished(QueueTreeNode parent);

  public delegate void DelegateThreadFinished();

	public delegate void DelegateDisplayText(string text);

	public delegate void DelegateAddNode(QueueTreeNode parentNode, QueueTreeNode child_node);

	public delegate void DelegateUpdateIcon(QueueTreeNode node);
	
	public delegate void DelegateUpdateTree();

	/// <summary>
	/// Delegate used to set one of the icons in the TreeView
	/// </summary>
	public delegate void DelegateSetIconColour(QueueTreeNode node, IconImageDriver.FileDueStatus colour);

  public delegate void DelegateSetIconText(QueueTreeNode node, String text);

	public delegate void DelegateAddFilename(FileListItem list_item);

  public delegate void DelegateAddGridViewFilename(GridViewFileList gridView, FileListItem list_item);


}

namespace SyneRio
{ 
  /// <summary>
  /// Takes the target control as a parameter, so one handler can serve any control.
  /// </summary>
  public delegate void DelegateSetControlCursor(Control target, Cursor new_cursor);

  public delegate void DelegateRefreshGridRow(DataGridViewRow row);

	public delegate void DelegateSearchListDragObjectComplete(SearchListDragObject sender, bool success);
}
