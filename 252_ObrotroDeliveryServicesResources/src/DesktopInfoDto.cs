using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Data Transfer Object representing desktop information.
    /// </summary>
    [Serializable]
    public class DesktopInfoDto
    {
        /// <summary>
        /// The class does not declare ICloneable, even though it has this Clone method. Both fields
        /// are copied directly, since a string is immutable and a nullable enum is a value.
        /// </summary>
        public  Object Clone()
        {
            return new DesktopInfoDto
                {
                    Hostname = Hostname,
                    AssignmentType = AssignmentType
                };
        }

        /// <summary>
        /// Gets or sets the hostname.
        /// </summary>
        /// <value>
        /// The hostname.
        /// </value>
        [XmlElement("hostname", Order = 1)]
        public string Hostname { get; set; }

        /// <summary>
        /// Determines if the Hostname is specified or not.
        /// </summary>
        [XmlIgnore]
        public bool HostnameSpecified
        {
            // A null Hostname leaves out the hostname element, while an empty string still writes
            // one.
            get { return (Hostname != null); }
        }

        /// <summary>
        /// Gets or sets the type of the assignment.
        /// </summary>
        /// <value>
        /// The type of the assignment.
        /// </value>
        [XmlElement("assignmenttype", Order = 2)]
        public DesktopAssignmentTypeDto? AssignmentType { get; set; }

        /// <summary>
        /// Determines if the AssignmentType is specified or not.
        /// </summary>
        [XmlIgnore]
        public bool AssignmentTypeSpecified
        {
            // The nullable type together with this flag lets an absent assignment type be told
            // apart from the enum's default value.
            get { return AssignmentType != null; }
        }
    }
}
