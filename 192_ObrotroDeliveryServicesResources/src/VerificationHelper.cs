namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;

    using Obrotro.DeliveryServices.DazzleResources.Schema;

    using Obrotro.DeliveryServices.ResourcesCommon.Schema;

    /// <summary>
    /// Quick access methods to the object model and schemas
    /// </summary>
    public static class VerificationHelper
    {
        /// <summary>
        /// Map of schemas loaded up for use in validating current xml solutions. Simple cache for efficiency
        /// </summary>
        private static readonly XmlSchemaSet SchemaSet;

        /// <summary>
        /// Initializes static members of the <see cref="VerificationHelper"/> class.
        /// </summary>
        static VerificationHelper()
        {
            // Runs once per AppDomain. If a schema stream cannot be read or the set fails to
            // compile, the type initializer fails and every later use of this class throws
            // TypeInitializationException.
            var resources = XmlSchema.Read(DazzleResourcesSchemaAccessor.GetSubscriptionsSchemaStream(), null);
            var core = XmlSchema.Read(ResourcesCoreSchemaAccessor.GetResourceSchemaStream(), null);
            var session = XmlSchema.Read(ResourcesCoreSchemaAccessor.GetSessionStateSchemaStream(), null);

            SchemaSet = new XmlSchemaSet();
            SchemaSet.Add(resources);
            SchemaSet.Add(core);
            SchemaSet.Add(session);
            // Compile resolves references between the three schemas, so it must come after all
            // three are added.
            SchemaSet.Compile();
        }

        /// <summary>
        /// Validates an Session State XML Blob against the schema.
        /// </summary>
        /// <param name="enumerationXml">The session state XML to validate.</param>
        public static void ValidateXmlAgainstSchema(string enumerationXml)
        {
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    IgnoreWhitespace = true, //these settings are so that only important stuff is parsed as an element
                    //though comments and stuff in element are just checked 
                    IgnoreComments = true,
                    Schemas = SchemaSet,
                    ValidationType = ValidationType.Schema
                };
                // The handler throws on the first problem, so validation stops at the first
                // reported error.
                settings.ValidationEventHandler += XmlValidationHandler;

                using (StringReader returnedXmlStream = new StringReader(enumerationXml))
                using (XmlReader reader = XmlReader.Create(returnedXmlStream, settings))
                using (XmlReader validatingReader = XmlReader.Create(reader, settings))
                {
                    // Reading to the end is what drives validation; the empty loop body is
                    // intended.
                    while (validatingReader.Read())
                    {
                    }
                }

            }
            catch (Exception e)
            {
                // Every failure reaches the caller wrapped in this one ValidationException,
                // including one thrown from the handler and a null input.
                throw new ValidationException("Validation against schema failed", e);
            }
        }

        /// <summary>
        /// Called when an validation event is raised from an XML Reader event during the verification of an XML against a schema.
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The arguments for the ValidationEvent</param>
        private static void XmlValidationHandler(object sender, ValidationEventArgs e)
        {
            // Warnings fail validation the same way errors do.
            if (e.Severity == XmlSeverityType.Error || e.Severity == XmlSeverityType.Warning)
            {
                // The line and position are logged before throwing, so the trace records where
                // validation stopped.
                ModifierTrace.Tracer.WriteWarning("Line: {0}, Position: {1} '{2}'", e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message);
                throw new ValidationException("XML validation against schema failed.", e.Exception);
            }
        }
    }
}
