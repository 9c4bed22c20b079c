/*
 * Licensed product kinds; NUM_KEYS comes last, so its value 4 is the count.
 */
namespace SyneRio.Library.License.Enums
{
    public enum ProductTypes 
    { 
        IAF, 
        Audio, 
        AudioStreaming, 
        HandControl, 
        NUM_KEYS 
    }
}
