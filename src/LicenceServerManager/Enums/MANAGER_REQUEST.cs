namespace SyneRio.LicenceServerManager.Enums
{
    // Requests the manager sends to the licence server
    public enum MANAGER_REQUEST
    {
        /// <summary>
        /// Values are positional, so the server must use the same order.
        /// </summary>
        LOGIN,
        LOGOUT,
        REQUEST_TCP,
        REQUEST_LICENCE_DETAILS,
        RELOAD_LICENCES
    }
}
