namespace SyneRio.Library.Search.Enums
{
    /// <summary>
    /// Date fields available to work with
    /// </summary>
    public enum DateFields
    {
        DateCreated,
        DateSent,
        DateModified,
        DateRequired,
        /// <summary>
        /// The order is kept as declared, since values may be stored by position.
        /// </summary>
        DateCompleted
    }
}
