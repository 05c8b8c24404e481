// Namespaces that the cmdlet files name only in using lines (no type of them is used); declared so those lines compile.
namespace Obrotro.DeliveryServices.Logging.Commands {}
namespace Obrotro.StoreFront.Model.Validation {}
namespace Obrotro.StoreFront.PowerShellHelp.HelpClasses {}
namespace Obrotro.StoreFront.Configuration.Stores {}
namespace Obrotro.StoreFront.Roaming.Common {}
namespace Obrotro.StoreFront.ConfigurationManager.Client {}
namespace Obrotro.DeliveryServices.Configuration.Automation {}
namespace Obrotro.StoreFront.AdminApi {}
