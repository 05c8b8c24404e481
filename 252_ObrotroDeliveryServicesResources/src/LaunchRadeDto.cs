/*
 * Element for a RADE launch link, carrying only the inherited Url; both Clone methods return a new
 * LaunchRadeDto with it.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class LaunchRadeDto : UrlTypeDto, ICloneable
    {
        public new LaunchRadeDto Clone()
        {
            return new LaunchRadeDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new LaunchRadeDto{Url = Url};
        }
    }
}
