using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    /// <summary>
    /// What a launch gave: the ICA file (with its protected logon tickets and file fetch ticket),
    /// the RADE file, when to retry, or the error with remedy hints. Unset values are not written;
    /// the lists read back empty when absent.
    /// </summary>
    [Serializable]
    public class LaunchResultDetailDto
    {
        public enum DetailTypeEnum
        {
            None,
            IcaLaunchResultDetail,
            RadeLaunchResultDetail,
            RetryLaunchResultDetail,
            ErrorLaunchResultDetail
        }

        [XmlIgnore]
        public DetailTypeEnum DetailType
        {
            get
            {
                return Ica != null ? DetailTypeEnum.IcaLaunchResultDetail
                    : Rade != null ? DetailTypeEnum.RadeLaunchResultDetail
                    : Retry != null ? DetailTypeEnum.RetryLaunchResultDetail
                    : Error != null ? DetailTypeEnum.ErrorLaunchResultDetail
                    : DetailTypeEnum.None;
            }
        }

        [XmlElement(ElementName = "ica")]
        public string Ica { get; set; }

        [XmlArray(ElementName = "logonTickets")]
        [XmlArrayItem(ElementName = "ticket")]
        public List<string> LogonTickets { get; set; } = new List<string>();

        [XmlElement(ElementName = "fileFetchTicket")]
        public string FileFetchTicket { get; set; }

        [XmlElement(ElementName = "fileFetchStaTicket")]
        public string FileFetchStaTicket { get; set; }

        [XmlElement(ElementName = "fileFetchUrl")]
        public string FileFetchUrl { get; set; }

        [XmlElement(ElementName = "rade")]
        public string Rade { get; set; }

        [XmlElement(ElementName = "retry")]
        public RetryDetail Retry { get; set; }

        [XmlElement(ElementName = "error")]
        public ErrorDetail Error { get; set; }

        [XmlArray(ElementName = "remedyHints")]
        [XmlArrayItem(ElementName = "hint")]
        public List<string> RemedyHints { get; set; } = new List<string>();

        [XmlIgnore]
        public bool LogonTicketsSpecified
        {
            get { return LogonTickets != null && LogonTickets.Count > 0; }
        }

        [XmlIgnore]
        public bool RemedyHintsSpecified
        {
            get { return RemedyHints != null && RemedyHints.Count > 0; }
        }
    }

    /// <summary>
    /// A delayed launch: try again at Url after the given number of seconds.
    /// </summary>
    [Serializable]
    public class RetryDetail
    {
        [XmlAttribute(AttributeName = "after")]
        public int After { get; set; }

        [XmlAttribute(AttributeName = "reason")]
        public string Reason { get; set; }

        [XmlAttribute(AttributeName = "url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// A failed launch, named by its error id.
    /// </summary>
    [Serializable]
    public class ErrorDetail
    {
        public ErrorDetail()
        {
        }

        public ErrorDetail(string id)
        {
            Id = id;
        }

        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }
}
