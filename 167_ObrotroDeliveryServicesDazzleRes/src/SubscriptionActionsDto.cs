/*
 * A subscription actions link built on the shared URL type; both Clone methods copy Url into a new
 * instance.
 */
using System;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public class SubscriptionActionsDto : Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.UrlTypeDto, ICloneable
    {
        public SubscriptionActionsDto Clone()
        {
            return new SubscriptionActionsDto
            {
                Url = Url
            };
        }

        #region ICloneable Members

        /// <summary>
        /// The explicit ICloneable form builds the same copy as the typed Clone, so both calls give
        /// equal results.
        /// </summary>
        object ICloneable.Clone()
        {
            return new SubscriptionActionsDto
            {
                Url = Url
            };
        }

        #endregion
    }
}
