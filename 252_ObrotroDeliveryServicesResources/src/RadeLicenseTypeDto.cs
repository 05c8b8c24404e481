/*
 * License kinds, online or offline, each also in a streaming form; XML names are lowercase and
 * hyphenated, and values run 1 to 4.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum RadeLicenseTypeDto
    {
        [XmlEnum(Name = "online")]
        Online = 1,
        
        [XmlEnum(Name = "offline")]
        Offline,
        
        [XmlEnum(Name = "online-streaming")]
        OnlineStreaming,
        
        [XmlEnum(Name = "offline-streaming")]
        OfflineStreaming
    }
}
