/*
 * Relative weights per action: collection 60, upload 30, token 10, summing to 100.
 */
namespace Telemetry
{
    public enum ActionEffort
    {
        GetUploadToken = 10,
        Collection = 60,
        Upload = 30
    }
}
