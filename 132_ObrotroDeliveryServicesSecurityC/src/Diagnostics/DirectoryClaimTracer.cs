/*
 * Provides one shared tracer for directory claim code. It is created once in the static
 * constructor, under a name built from the common prefix.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics
{
   
    [Localizable(false)]
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
    public static class DirectoryClaimTracer
    {
        public static readonly string DirectoryClaimTracerName;

        static readonly Tracer InternalTracer;

        static DirectoryClaimTracer()
        {
            // The name is TracerManager's prefix followed by ClaimSpecializations.Directory.
            DirectoryClaimTracerName =
                TracerManager.OBROTRO_PREFIX + "ClaimSpecializations." + "Directory";
            InternalTracer = TracerManager.GetTracer(DirectoryClaimTracerName);
        }

        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }
    }
}
