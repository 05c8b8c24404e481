/*
 * Identifies the module a trace comes from, by name and by GUID string.
 */
namespace Obrotro.Diagnostics.Tracing
{
    public interface ITraceProviderInfo
    {
        string ModuleName { get; }
        string ModuleGuid { get; }
    }
}
