namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// Maps one attribute of the resources element to the key it is stored under and the handler
    /// that converts its text.
    /// </summary>
    public class AttributeHandlerInfo
    {
        public string AttributeName { get; set; }

        public string NameSpace { get; set; }

        public string PropertyName { get; set; }

        public IAttributeValueHandler ValueHandler { get; set; }
    }
}
