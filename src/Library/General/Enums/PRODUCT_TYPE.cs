namespace SyneRio.Library.General.Enums
{
    // Identifies the new product names in obnozo 4.0
    public enum PRODUCT_TYPE { QSRecorder, QSPlayer, QSViewer, MAX_PRODUCT_NAME }
}
