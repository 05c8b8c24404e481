/*
 * Three DTOs that each carry only the inherited Url, with typed and ICloneable Clone methods that
 * build a new object holding the same Url.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class AccessOneTimeTicketDto : UrlTypeDto, ICloneable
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

    [Serializable]
    public class FollowMeDataAccessDto : UrlTypeDto, ICloneable
    {
        public new FollowMeDataAccessDto Clone()
        {
            return new FollowMeDataAccessDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new FollowMeDataAccessDto { Url = Url };
        }
    }

    /// <summary>
    /// Like FollowMeDataAccessDto, both Clone methods return a new instance of this same type.
    /// </summary>
    [Serializable]
    public class AssignDesktopDto : UrlTypeDto, ICloneable
    {
        public new AssignDesktopDto Clone()
        {
            return new AssignDesktopDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new AssignDesktopDto { Url = Url };
        }
    }
}
