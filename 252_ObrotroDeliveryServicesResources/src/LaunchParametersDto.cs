/*
 * Holds client launch settings that XmlSerializer writes as a launchparams element in its own
 * namespace, with every setting as an optional child element. Each setting has a get-only,
 * XmlIgnore'd ...Specified property that is true only when the value is non-null. Unset settings
 * are therefore left out of the output entirely, rather than written empty or as xsi:nil. Null on
 * any property means the setting is not requested.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The root name and namespace are the internal constants below, which other code in the
    /// assembly can also reference.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = ROOT_ELEMENT, Namespace = LAUNCH_PARAMETERS_NAMESPACE)]
    public class LaunchParametersDto : IClientParameters
    {
        internal const string LAUNCH_PARAMETERS_NAMESPACE = "http://obrotro.com/delivery-services/1-0/launchparams";

        internal const string ROOT_ELEMENT = "launchparams";

        [XmlElement(ElementName = "deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// XmlSerializer treats a public bool named after a member plus "Specified" as that
        /// member's presence flag. With no setter it is consulted only when writing, and XmlIgnore
        /// stops it from being serialized as an element of its own.
        /// </summary>
        [XmlIgnore]
        public bool DeviceIdSpecified
        {
            get
            {
                return DeviceId != null;
            }
        }

        [XmlElement(ElementName = "clientName")]
        public string ClientName { get; set; }

        [XmlIgnore]
        public bool ClientNameSpecified
        {
            get
            {
                return ClientName != null;
            }
        }

        [XmlElement(ElementName = "clientAddress")]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified
        {
            get
            {
                return ClientAddress != null;
            }
        }

        /// <summary>
        /// Nullable enum: when it is null, AudioTypeSpecified is false and no audio element
        /// appears; when it is set, the value is written using the enum's XML name.
        /// </summary>
        [XmlElement(ElementName = "audio")]
        public AudioTypeDto? AudioType { get; set; }

        [XmlIgnore]
        public bool AudioTypeSpecified
        {
            get
            {
                return AudioType.HasValue;
            }
        }

        [XmlElement(ElementName = "colorDepth")]
        public ColorDepthTypeDto? ColorDepth { get; set; }

        [XmlIgnore]
        public bool ColorDepthSpecified
        {
            get
            {
                return ColorDepth.HasValue;
            }
        }

        [XmlElement(ElementName = "display")]
        public DisplayTypeDto? Display { get; set; }

        [XmlIgnore]
        public bool DisplaySpecified
        {
            get
            {
                return Display.HasValue;
            }
        }

        /// <summary>
        /// Written as an integer element. Nothing here links displayPercent with display or
        /// displayAbsolute, so any combination of them may be present.
        /// </summary>
        [XmlElement(ElementName = "displayPercent")]
        public Int32? DisplayPercent { get; set; }

        [XmlIgnore]
        public bool DisplayPercentSpecified
        {
            get
            {
                return DisplayPercent.HasValue;
            }
        }

        /// <summary>
        /// Complex type: when set, it is written as a nested displayAbsolute element holding width
        /// and then height, as Size2DDto defines.
        /// </summary>
        [XmlElement(ElementName = "displayAbsolute")]
        public Size2DDto DisplayAbsolute { get; set; }

        [XmlIgnore]
        public bool DisplayAbsoluteSpecified
        {
            get
            {
                return DisplayAbsolute != null;
            }
        }

        [XmlElement(ElementName = "transparentKeyPassthrough")]
        public TransparentKeyTypeDto? TransparentKeyPassthrough { get; set; }

        [XmlIgnore]
        public bool TransparentKeyPassthroughSpecified
        {
            get
            {
                return TransparentKeyPassthrough.HasValue;
            }
        }

        /// <summary>
        /// Boolean? settings are written as "true" or "false" text, and only when set.
        /// </summary>
        [XmlElement(ElementName = "specialFolderRedirection")]
        public Boolean? SpecialFolderRedirection { get; set; }

        [XmlIgnore]
        public bool SpecialFolderRedirectionSpecified
        {
            get
            {
                return SpecialFolderRedirection.HasValue;
            }
        }

        [XmlElement(ElementName = "clearTypeRemoting")]
        public Boolean? ClearTypeRemoting { get; set; }

        [XmlIgnore]
        public bool ClearTypeRemotingSpecified
        {
            get
            {
                return ClearTypeRemoting.HasValue;
            }
        }

        [XmlElement(ElementName = "virtualComPort")]
        public Boolean? VirtualComPort { get; set; }

        [XmlIgnore]
        public bool VirtualComPortSpecified
        {
            get
            {
                return VirtualComPort.HasValue;
            }
        }

        [XmlElement(ElementName = "comPortMapping")]
        public Boolean? ComPortMapping { get; set; }

        [XmlIgnore]
        public bool ComPortMappingSpecified
        {
            get
            {
                return ComPortMapping.HasValue;
            }
        }

        [XmlElement(ElementName = "clientPrinter")]
        public Boolean? ClientPrinter { get; set; }

        [XmlIgnore]
        public bool ClientPrinterSpecified
        {
            get
            {
                return ClientPrinter.HasValue;
            }
        }

        [XmlElement(ElementName = "showDesktopViewer")]
        public Boolean? ShowDesktopViewer { get; set; }

        [XmlIgnore]
        public bool ShowDesktopViewerSpecified
        {
            get
            {
                return ShowDesktopViewer.HasValue;
            }
        }

        /// <summary>
        /// String settings are checked against null rather than with IsNullOrEmpty, so an empty
        /// string is still written as an empty element.
        /// </summary>
        [XmlElement(ElementName = "launcher")]
        public string Launcher { get; set; }

        [XmlIgnore]
        public bool LauncherSpecified
        {
            get
            {
                return Launcher != null;
            }
        }

        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlIgnore]
        public bool TitleSpecified
        {
            get
            {
                return Title != null;
            }
        }

        [XmlElement(ElementName = "template")]
        public string Template { get; set; }

        [XmlIgnore]
        public bool TemplateSpecified
        {
            get
            {
                return Template != null;
            }
        }

        [XmlElement(ElementName = "createFileFetchTicket")]
        public bool? CreateFileFetchTicket { get; set; }

        [XmlIgnore]
        public bool CreateFileFetchTicketSpecified
        {
            get
            {
                return CreateFileFetchTicket.HasValue;
            }
        }

        /// <summary>
        /// The XML name startSCD differs in casing from the property, and only the attribute's name
        /// is what appears on the wire.
        /// </summary>
        [XmlElement(ElementName = "startSCD")]
        public long? StartScd { get; set; }

        [XmlIgnore]
        public bool StartScdSpecified
        {
            get
            {
                return StartScd.HasValue;
            }
        }

        [XmlElement(ElementName = "startIFDCD")]
        public long? StartIfdcd { get; set; }

        [XmlIgnore]
        public bool StartIfdcdSpecified
        {
            get
            {
                return StartIfdcd.HasValue;
            }
        }

        [XmlElement(ElementName = "shareFileData")]
        public string ShareFileData { get; set; }

        [XmlIgnore]
        public bool ShareFileDataSpecified
        {
            get
            {
                return ShareFileData != null;
            }
        }

        /// <summary>
        /// Unlike the other elements, IncludeCasData and IncludeCasDsAuth have XML names that start
        /// with a capital letter, and renaming them changes the wire format.
        /// </summary>
        [XmlElement(ElementName = "IncludeCasData")]
        public bool? IncludeCasData { get; set; }

        [XmlIgnore]
        public bool IncludeCasDataSpecified
        {
            get
            {
                return IncludeCasData.HasValue;
            }
        }

        [XmlElement(ElementName = "IncludeCasDsAuth")]
        public bool? IncludeCasDsAuth { get; set; }

        [XmlIgnore]
        public bool IncludeCasDsAuthSpecified
        {
            get
            {
                return IncludeCasDsAuth.HasValue;
            }
        }
    }
}
