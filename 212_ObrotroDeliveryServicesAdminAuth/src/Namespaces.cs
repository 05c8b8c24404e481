// Namespaces that using directives in this part name, though none of their types is used here:
// declaring them lets those directives resolve.
namespace Obrotro.DeliveryServices.Admin.Authentication.Interfaces.Extensions { }
namespace Obrotro.DeliveryServices.Admin.Authentication.Interfaces.PowerShell { }
namespace Obrotro.DeliveryServices.Admin.Authentication.Model.PackagesToDeploy { }
namespace Obrotro.DeliveryServices.Admin.Authentication.Model.Tasks { }
namespace Obrotro.DeliveryServices.Admin.Wing.Interfaces { }
