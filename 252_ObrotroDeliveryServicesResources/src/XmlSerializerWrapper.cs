// Declares the namespace that AssignDesktopParametersDto, MachinePowerOffParametersDto and
// BaseResourcesXmlComponent import; none of their members come from it.
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.XmlSerializerWrapper
{
}
