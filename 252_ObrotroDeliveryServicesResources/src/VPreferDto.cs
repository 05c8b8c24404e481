/*
 * Carries an AppLimit attribute and three optional string child elements named after their
 * properties. Clone returns a new instance with all four values copied. The class does not
 * implement ICloneable, so Clone can only be called through this type.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class VPreferDto
    {
        private const string AppLimitAttribute = "AppLimit";

        public object Clone()
        {
            return new VPreferDto {AppLimit = AppLimit, Path = Path, CommandLineArgument = CommandLineArgument, WorkingDirectory = WorkingDirectory};
        }

        [XmlAttribute(AppLimitAttribute)]
        public bool AppLimit { get; set; }

        [XmlElement]
        public string Path { get; set; }

        [XmlElement]
        public string CommandLineArgument { get; set; }

        [XmlElement]
        public string WorkingDirectory { get; set; }
    }
}
