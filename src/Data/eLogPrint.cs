/*
 * Log severity levels: plain message, warning and error.
 */
namespace DynamicMusic.Data
{
    public enum eLogPrint
    {
        Log,
        LogWarning,
        LogError
    }
}
