using System.Runtime.CompilerServices;

// The authentication service's configuration (107) reads and writes a protocol choice's internal
// RelativeUrl and Path.
[assembly: InternalsVisibleTo("Obrotro.DeliveryServices.Authentication.Services.Configuration")]
