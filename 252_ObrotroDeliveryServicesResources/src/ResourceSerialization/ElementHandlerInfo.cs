namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// Maps one child element of a resource to the key it is stored under and the handler that
    /// reads and writes its value.
    /// </summary>
    public class ElementHandlerInfo
    {
        public string ElementName { get; set; }

        public string NameSpace { get; set; }

        public string PropertyName { get; set; }

        public IXmlValueHandler ValueHandler { get; set; }
    }
}
