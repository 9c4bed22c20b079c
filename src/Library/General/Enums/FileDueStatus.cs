namespace SyneRio.Library.General.Enums
{
    // Due state of a file, also the index of the matching image
    public enum FileDueStatus
    {
        /// <summary>
        /// -1 means no image at all; the other values index into the image list.
        /// </summary>
        imgClear = -1,
        imgQueueEmpty = 0,
        imgNoPriority = 1,
        imgOverdue = 2,
        imgUrgent = 3,
        imgRequiredToday = 4,
        imgRequired4Hours = 5,
        imgTransparent = 6,
        /// <summary>
        /// Count of the entries, not an image index.
        /// </summary>
        MAX_COLOURS = 7
    }
}
