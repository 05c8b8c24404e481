/*
 * Element for an ICA launch link, carrying only the inherited Url; both Clone methods return a new
 * LaunchIcaDto with the same Url.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class LaunchIcaDto : UrlTypeDto, ICloneable
    {
        public new LaunchIcaDto Clone()
        {
            return new LaunchIcaDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new LaunchIcaDto { Url = Url };
        }
    }
}
