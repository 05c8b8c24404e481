// The suite's SettingInfo (Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract, held by no part): a replicated
// setting's payload, serialized, with the name of the serializer that reads it back.
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System;

    [Serializable]
    public class SettingInfo
    {
        public string PayloadSerializer { get; set; }

        public string PayloadData { get; set; }
    }
}
