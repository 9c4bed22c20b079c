namespace SyneRio.Library.Search
{
    /// <summary>
    /// Callback event for when drag object has finished.
    /// </summary>
    /// <returns>True if drop was successful</returns>
    public delegate void DelegateSearchListDragObjectComplete(SearchListDragObject sender, bool success);
}
