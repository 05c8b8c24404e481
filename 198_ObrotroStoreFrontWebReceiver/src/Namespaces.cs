// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace Obrotro.DeliveryServices.Framework.Commands.Utilities { }
namespace Obrotro.DeliveryServices.Framework.Logging.CmdletLogging { }
namespace Obrotro.StoreFront.Common.Utilities { }
namespace Obrotro.StoreFront.Configuration { }
namespace Obrotro.StoreFront.ConfigurationManager.Deployment.Web { }
namespace Obrotro.StoreFront.Model.Stores { }
namespace Obrotro.StoreFront.PowerShellHelp.Utilities { }
