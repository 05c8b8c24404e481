using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Obrotro.DeliveryServices.Cloud.Authorization.Configuration")]
