using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// Class representing the dependent attributes of a feature.
    /// </summary>
    [Serializable]
    public class FeatureDependency
    {
        /// <summary>
        /// The element name on the XML indicating whether this dependency 
        /// on the specified feature instance is direct or indirect.
        /// </summary>
        public const string IsDirectAttributeName = "isDirect";
        
        /// <summary>
        /// The element name for the dependency feature instance.
        /// </summary>
        public const string DependentIdElementName = "id";

        /// <summary>
        /// Gets or sets the Id of the feature.
        /// </summary>
        /// <value>The id.</value>
        [XmlElement(DependentIdElementName, IsNullable = false)]
        public Guid DependentId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this the dependency on the specified feature instance is direct or indirect.
        /// </summary>
        /// <value><c>true</c> if this instance is direct; otherwise, <c>false</c>.</value>
        [XmlElement(IsDirectAttributeName, IsNullable = false)]
        public bool IsDirect { get; set; }
    }
}
