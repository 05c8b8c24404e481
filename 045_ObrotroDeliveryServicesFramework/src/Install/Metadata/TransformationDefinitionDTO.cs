/*
 * XML-serializable record naming a target file, a transform file, a from version and a to version,
 * all kept as plain strings.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable]
    public class TransformationDefinitionDTO
    {
        /// <summary>
        /// All four start empty rather than null, so serialization writes every attribute even when
        /// unset.
        /// </summary>
        public TransformationDefinitionDTO()
        {
            TargetFile = string.Empty;
            TransformFile = string.Empty;
            FromVersion = string.Empty;
            ToVersion = string.Empty;
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName="targetFile")]
        public string TargetFile { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName="transformFile")]
        public string TransformFile { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName="fromVersion")]
        public string FromVersion { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName="toVersion")]
        public string ToVersion { get; set; }
    }
}
