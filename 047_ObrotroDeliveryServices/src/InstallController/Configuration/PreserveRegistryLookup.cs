using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.InstallController.Constants;
using System.IO;
using System.Configuration;
using System.Web.Configuration;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    /// <summary>
    /// PreserveRegistryLookup - class derived from List<> container class. This particular list
    /// specializes in XML based registry paths which customers may wish to have preserved through
    /// an installation.
    /// </summary>
    public class PreserveRegistryLookup : List<PreserveRegistryLookupEntry>
    {
        /// <summary>
        /// Constructor. Base class handles all functionality
        /// </summary>
        public PreserveRegistryLookup()
            : base()
        {
        }

        /// <summary>
        /// This is a utility function for generating the ability to persist this lookup to XML.
        /// </summary>
        public string GetSerializedList()
        {
            // Serializes the whole list with this type as root, so each entry becomes a child
            // element.
            XmlSerializer serializer = new XmlSerializer(typeof(PreserveRegistryLookup));
            StringWriter sw = new StringWriter();

            // Remove the default namespaces
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Registering an empty prefix for the empty namespace drops the default xsi and xsd
            // declarations from the output.
            ns.Add(string.Empty, string.Empty);

            serializer.Serialize(sw, this, ns);

            return sw.ToString();
        }
    }


    /// <summary>
    /// This class represents an entry of the generic PreserveRegistryLookup container type
    /// Each entry may have a name attribute specified which operates as follows:
    /// Name          - If null or empty then ALL subkey/containers with that path will be preserved.
    /// Name          - If specified then only the specified name will be preserved
    /// Name          - If the specified name contains a '*' then a single wildcard is present in the container
    ///                 e.g.  'Trusted*'. The wildcard represents any number of tokens.
    /// </summary>
    public class PreserveRegistryLookupEntry
    {
        /// <summary>
        /// Fully qualified registry key path to be preserved.
        /// </summary>
        public string RegistryKey{ get; set; }

        /// <summary>
        /// Name of item to be preserved - optional parameters, see class for details.
        /// </summary>
        public string Name {get;set;}
        /// <summary>
        /// Not set by either constructor.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Parameterless constructor is required by XmlSerializer to create entries on
        /// deserialization.
        /// </summary>
        public PreserveRegistryLookupEntry()
        {
        }

        public PreserveRegistryLookupEntry(string registryKey, string name)
        {
            RegistryKey = registryKey;
            Name = name;
        }

    }
}
