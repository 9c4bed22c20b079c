namespace SyneRio.Library.Search.Enums
{
    /// <summary>
    /// Available search operators
    /// </summary>
    public enum SearchOperatorTypes
    {
        IS,
        LESS,
        GREATER,
        IS_NOT,
        /// <summary>
        /// Operators are kept in declared order, since values may be stored by position.
        /// </summary>
        CONTAINS
    };


}
