namespace SyneRio.Library.License.Enums
{
    // Used to signify the return state of licence check
    public enum LICENCE_RETURN_VALUES
    {
        /// <summary>
        /// Only LICENCE_SUCCESS means the check passed.
        /// </summary>
        LICENCE_CORRUPT,
        LICENCE_EXPIRED,
        LICENCE_REQUIRED,
        LICENCE_INVALID_MACHINE,
        LICENCE_SUCCESS,
        LICENCE_MESSAGE
    };
}
