/*
 * Two collection kinds, CallHome with value 0 and Ceip with value 1.
 */
namespace Telemetry
{
    public enum CollectTypeEnum
    {
        CallHome = 0,
        Ceip = 1
    }
}
