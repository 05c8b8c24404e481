// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace Obrotro.StoreFrontConfiguration.Metrics { }
namespace Obrotro.DeliveryServices.Framework.Web.Type { }
