using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Feature.Data
{
    /// <summary>
    /// Plain stored data of a feature instance, read without loading the instance's class.
    /// </summary>
    public class FeatureInstanceData
    {
        public FeatureInstanceData(Guid id, Guid classId, Guid tenantId, bool deployed, Dictionary<string, string> dataItems)
        {
            Id = id;
            ClassId = classId;
            TenantId = tenantId;
            Deployed = deployed;
            DataItems = dataItems ?? new Dictionary<string, string>();
        }

        public Guid Id { get; private set; }

        public Guid ClassId { get; private set; }

        public Guid TenantId { get; private set; }

        public bool Deployed { get; private set; }

        public Dictionary<string, string> DataItems { get; private set; }
    }
}
