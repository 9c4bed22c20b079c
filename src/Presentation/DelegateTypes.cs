/*
 * Delegate types for presentation callbacks that add file list items, set a queue tree node's
 * icon, text or colour, refresh a grid row and change a control's cursor.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using SyneRio.Library.File;
using SyneRio.Library.General.Enums;
using SyneRio.Library.Queue;
using SyneRio.Components;


namespace SyneRio.Presentation
{
    public delegate void DelegateAddFilename(FileListItem list_item);
    /// <summary>
    /// Takes the target grid as well as the item, so one delegate can fill more than one grid.
    /// </summary>
    public delegate void DelegateAddGridViewFilename(GridViewFileList gridView, FileListItem list_item);
    public delegate void DelegateDisplayText(String text);
    public delegate void DelegateThreadFinished();
    public delegate void DelegateUpdateIcon(QueueTreeNode node);
    public delegate void DelegateSetIconText(QueueTreeNode node, String text);
    /// <summary>
    /// The colour is a FileDueStatus, from imgClear (-1) up to imgTransparent (6).
    /// </summary>
    public delegate void DelegateSetIconColour(QueueTreeNode node, FileDueStatus colour);
    public delegate void DelegateUpdateTree();
    public delegate void DelegateRefreshGridRow(DataGridViewRow row);
    public delegate void DelegateSetControlCursor(Control target, Cursor new_cursor);
}
