namespace SyneRio.Library.File.Enums
{
    // Used for file status display capability
    public enum FILE_STATUS
    {
        UNLOCKED,
        LOCKED,
        COMPLETE,
        /// <summary>
        /// Count of real states, not a state itself.
        /// </summary>
        MAX_STATUS
    }
}
