namespace SyneRio.Library.QSRockey.Enums
{
    // Start index of each product's licence data on the dongle
    internal enum ROCKEY_LICENCE_INDEX
    {
        /// <summary>
        /// Entries are 100 apart, so each product has 100 slots at most.
        /// </summary>
        ROCK_QSR = 0,
        ROCK_QSP = 100,
        ROCK_OMINA = 200,
        ROCK_MANAGER = 300
    }
}
