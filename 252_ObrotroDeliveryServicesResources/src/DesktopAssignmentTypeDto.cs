/*
 * Desktop assignment modes, serialized under XML names such as assign-on-first-use; values start
 * at 1, so 0 names no member.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum DesktopAssignmentTypeDto
    {
        [XmlEnum(Name = "shared")]
        Shared = 1,
        
        [XmlEnum(Name = "assigned")]
        Assigned,
        
        [XmlEnum(Name = "assign-on-first-use")]
        AssignOnFirstUse
    }
}
