/*
 * Delegate signatures for the tracing code; ChangeCategoryFilter matches
 * DebugTraceSource.ChangeCategoryFilter, which it hands to listeners.
 */
namespace Obrotro.Diagnostics.Tracing
{
    public delegate bool CloseAndReopenAction();

    public delegate void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds category);

    public delegate void InitCategoryFilter(TraceCategoryIds category);
    
    public delegate ITraceProvider ExternalProviderLoader(string providerTypeString, string moduleName);
    
}
