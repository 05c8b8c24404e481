/*
 * Typed get and set for the enumeration attribute in a ResourcesDto's Attributes map, with the
 * EnumerationResultTypeDto? value stored as object.
 */
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public static class BaseResourcesAttributeExtensions
    {
        public static readonly string EnumerationAttribute = "enumeration";

        public static EnumerationResultTypeDto? GetEnumerationResultType(
            this ResourcesDto resourcesDto)
        {
            // Reads through GetOrDefault rather than the indexer, and the nullable cast turns a
            // null result into a null value.
            return (EnumerationResultTypeDto?)resourcesDto.Attributes.GetOrDefault(
                BaseResourcesAttributeExtensions.EnumerationAttribute);
        }

        public static void SetEnumerationResultType(
            this ResourcesDto resourcesDto,
            EnumerationResultTypeDto? value)
        {
            resourcesDto.Attributes[BaseResourcesAttributeExtensions.EnumerationAttribute] = (object)value;
        }
    }
}
