/*
 * Groups a configuration object with a trace provider's info for passing together.
 */
namespace Obrotro.Diagnostics.Tracing
{
    public class SettingGetterContext
    {
        public System.Configuration.Configuration Configuration { get; set; }
        public ITraceProviderInfo Provider { get; set; }
    }
}
