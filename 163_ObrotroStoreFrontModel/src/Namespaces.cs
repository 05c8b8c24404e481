// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace Obrotro.StoreFrontConfiguration.Resources { }
namespace Obrotro.StoreFrontConfiguration.Providers { }
namespace Obrotro.StoreFrontConfiguration.Common { }
namespace Obrotro.StoreFrontConfiguration.Logging { }
namespace Obrotro.DeliveryServices.MessageBroker.ReceiverAdminService.DataContracts { }
namespace Obrotro.DeliveryServices.Framework.ExceptionService { }
