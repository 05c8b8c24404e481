/*
 * Shared string constants for writing service record XML: the XML Schema instance namespace and
 * attribute name, the record namespace, schema location hints, the version and the Service element
 * name.
 */
namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO
{
    public static class Constants
    {
        // ReSharper disable InconsistentNaming
        internal const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        internal const string XsiSchemaLocationAttributeName = "schemaLocation";
        internal const string ServiceRecordNamespace = "http://www.obrotro.com/ServiceRecord";
        /// <summary>
        /// A schemaLocation value pairs a namespace URI with a schema file name, separated by a
        /// single space.
        /// </summary>
        internal const string ServiceRecordSchemaLocation = "http://www.obrotro.com/ServiceRecord ServiceRecord.xsd";
        internal const string DiscoverySchemaLocation = "http://www.obrotro.com/ServiceRecord Discovery.xsd";
        internal const string ServiceRecordVersion = "1.0";
        internal const string ServiceElementName = "Service";
        // ReSharper restore InconsistentNaming
    }
}
