/*
 * Flags for the internal beacon source; UserDefined is zero, meaning no flag is set.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    [Flags]
    public enum InternalBeacon
    {
        UserDefined = 0x0,
        ServiceUrl = 0x1
    }
}
