// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace com.obrotro.pnagent.helpers { }
namespace com.obrotro.security.token { }
namespace com.obrotro.wing.exceptions { }
namespace Obrotro.DeliveryServices.CoreUtilities.Http { }
namespace Obrotro.DeliveryServices.CoreUtilities.Security { }
namespace Obrotro.DeliveryServices.DazzleResources.Common.RequestExceptions { }
namespace Obrotro.DeliveryServices.DazzleResources.Security { }
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.DataTransferObjects { }
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.ApplicationInstances { }
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Monitoring { }
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Utilities { }
namespace Obrotro.DeliveryServices.Security.ObneZo.Core { }
namespace Obrotro.DeliveryServices.ServiceLocator.ServiceContainerExtension { }
namespace Obrotro.StoreFront.Configuration { }
