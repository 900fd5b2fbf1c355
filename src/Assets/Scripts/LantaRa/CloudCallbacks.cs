/*
 * Callback types for cloud loading and saving; both report success as a bool, and loading also
 * passes the data as bytes.
 */
namespace LantaRa
{
    public delegate void CloudLoadCallback(bool bSuccess, byte[] oData);

    public delegate void CloudSaveCallback(bool bSuccess);
}
