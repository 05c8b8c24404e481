using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Obrotro.DeliveryServices.ResourcesCommon.Customization")]
