// The cmdlets import these namespaces and use no type of theirs; declared here so the imports resolve.
namespace Obrotro.DeliveryServices.Framework.Commands.Utilities { }
namespace Obrotro.DeliveryServices.Framework.FileSystem { }
namespace Obrotro.DeliveryServices.Framework.Diagnostics.Attributes { }
