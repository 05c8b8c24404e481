/*
 * Element carrying the Url used for a machine power-off request; both Clone methods return a new
 * MachinePowerOffDto with the same Url.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class MachinePowerOffDto : UrlTypeDto, ICloneable
    {
        public new MachinePowerOffDto Clone()
        {
            return new MachinePowerOffDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new MachinePowerOffDto { Url = Url };
        }
    }
}
