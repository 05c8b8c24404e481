/*
 * Result of a machine power-off request, serialized as a machinepoweroff element. Its status
 * attribute holds success or failure, and its errorid child is present only when ErrorId is
 * non-null. The two factory methods build these two cases, and only the failure case sets an error
 * id.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot(ElementName = "machinepoweroff", Namespace = Namespace)]
    public class MachinePowerOffResultDto
    {
        internal const string Namespace = "http://obrotro.com/delivery-services/1-0/machinepoweroff";

        public static MachinePowerOffResultDto CreateSuccessfulPowerOffResult()
        {
            return new MachinePowerOffResultDto { Status = MachinePowerOffStatus.Success };
        }

        public static MachinePowerOffResultDto CreateFailedPowerOffResult(string errorId)
        {
            return new MachinePowerOffResultDto { Status = MachinePowerOffStatus.Failure, ErrorId = errorId };
        }

        [XmlAttribute(AttributeName = "status")]
        public MachinePowerOffStatus Status { get; set; }

        [XmlElement(ElementName = "errorid")]
        public string ErrorId { get; set; }

        [XmlIgnore]
        public bool ErrorIdSpecified
        {
            get
            {
                return ErrorId != null;
            }
        }

        /// <summary>
        /// The members start at 1, so a default-constructed result has Status 0, which is neither
        /// member and has no XmlEnum name.
        /// </summary>
        [Serializable]
        public enum MachinePowerOffStatus
        {
            [XmlEnum(Name = "success")]
            Success = 1,
            
            [XmlEnum(Name = "failure")]
            Failure = 2
        }
    }
}
