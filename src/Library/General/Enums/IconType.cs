/*
 * Three folder icon states, numbered 0 to 2 in declaration order.
 */
namespace SyneRio.Library.General.Enums
{
    // Folder icon states
    public enum IconType
    {
        ClosedFolder,
        OpenFolder,
        SelectedFolder
    }
}
