/*
 * Describes an expected attribute by its name and three boolean flags.
 */
namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public interface IXmlModifierAttribute
    {
        string Name { get; }
        bool Optional { get; }
        bool CanBeEmpty { get; }
        bool IsXpath { get; }
    }
}
