// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace Obrotro.DeliveryServices.ConfigurationReplication.Framework { }
namespace Obrotro.DeliveryServices.Framework.Abstractions.Exceptions { }
namespace Obrotro.DeliveryServices.Framework.DatabaseProvider { }
namespace Obrotro.DeliveryServices.Framework.Logging { }
namespace Obrotro.DeliveryServices.Framework.Security { }
namespace Obrotro.DeliveryServices.Framework.Serialization { }
namespace Obrotro.DeliveryServices.Utilities { }
namespace Obrotro.DeliveryServices.Web.Framework { }
namespace Obrotro.DeliveryServices.Web.IISAbstractions { }
namespace Obrotro.StoreFront.Common { }
namespace Obrotro.StoreFront.Configuration { }
namespace Obrotro.StoreFront.Custom { }
namespace Obrotro.StoreFront.RootSite { }
namespace Obrotro.StoreFront.Utilities { }
namespace Obrotro.StoreFront.WebHost { }
namespace Obrotro.DeliveryServices.Framework.Feature.Configuration.Interfaces { }
namespace Obrotro.StoreFront.ConfigurationManager.Firewall { }
namespace Obrotro.StoreFront.ConfigurationManager.IIS { }
namespace Obrotro.StoreFront.ConfigurationManager.Metadata { }
