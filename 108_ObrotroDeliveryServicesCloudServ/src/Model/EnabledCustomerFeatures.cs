namespace Obrotro.DeliveryServices.CloudServices.Interfaces.Model
{
    using System.Collections.Generic;
    //DaaS change for feature toggle Service start
    public class EnabledCustomerFeatures
    {
        /// <summary>
        /// Names of features enabled for one customer; may be null if never set.
        /// </summary>
        public IEnumerable<string> Features { get; set; }
    }
    //DaaS change for feature toggle Service end
}
