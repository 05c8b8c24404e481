using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// Each implementer lists its own handlers for elements and attributes; a serializer walks
    /// these lists rather than reflecting over members.
    /// </summary>
    public interface IXmlComponent
    {
        /// <summary>
        /// Returns a list of Element handlers for an object implementing this interface
        /// </summary>
        /// <returns>List of elementhandlerinfo</returns>
        List<ElementHandlerInfo> GetElementHandlers();

        /// <summary>
        /// Returns a list of Attribute handlers for an object implementing this interface
        /// </summary>
        /// <returns>List of attribute handlerinfo</returns>
        List<AttributeHandlerInfo> GetAttributeHandlers();
    }
}
