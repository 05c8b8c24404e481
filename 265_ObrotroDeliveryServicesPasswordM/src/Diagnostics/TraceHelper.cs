using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Diagnostics
{
    /// <summary>
    /// Provides access to the password manager component's tracer so it can be referenced easily.
    /// </summary>
    public static class TraceHelper
    {
        static TraceHelper()
        {
            // Runs once, before the first access to Tracer. The tracer name is the shared prefix
            // plus "PasswordManager".
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "PasswordManager");
        }

        public static Tracer Tracer
        {
            get; 
            private set;
        }
    }
}
