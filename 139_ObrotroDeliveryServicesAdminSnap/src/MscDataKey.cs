/*
 * Serializable keys for console custom data. The enum currently has a single key.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    [Serializable]
    public enum MscDataKey
    {
        RalveVanSideBySideDeploymentProperty
    }
}
