/*
 * Declares the installer for the in-memory trace module and a System trace module. SmsProvider
 * reports its own write errors to that System module, which writes them to the debugger.
 */
namespace Obrotro.Diagnostics.Tracing
{
    [TraceModule("Diagnostics.Tracing.InMemory", "d69f5129-ac3b-5800-fbf9-570be5f6f5cd")]
    class InMemoryTraceModuleInstaller : TraceModuleInstaller
    {
        public InMemoryTraceModuleInstaller() { }
    }

    static class TraceModules
    {
        public static readonly TraceModule System = new TraceModule(OutputDebugStringProvider.Create("Diagnostics.Tracing.System"));
    }
}
