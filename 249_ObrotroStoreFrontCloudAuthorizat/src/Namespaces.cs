// The cmdlets import this namespace and use no type of it; declared here so the import resolves.
namespace Obrotro.DeliveryServices.Framework.Commands.Utility { }
