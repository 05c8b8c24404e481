/*
 * Management model for the two-factor settings; Clone copies all three values into a new instance,
 * and because bool and TimeSpan are value types the copy shares no state with the source.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model
{
    public class TwoFactorModel : IConfigObject
    {
        public bool Enabled { get; set; }
        public TimeSpan WaitForReissue { get; set; }
        public bool TestMode { get; set; }

        public IConfigObject Clone()
        {
            return new TwoFactorModel
                   {
                       Enabled = this.Enabled,
                       WaitForReissue = this.WaitForReissue,
                       TestMode = this.TestMode
                   };
        }

    }
}
