// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace Obrotro.DeliveryServices.Diagnostics.TraceAdapters { }
namespace Obrotro.StoreFront.Configuration { }
