/*
 * Name and value pair that WrapperBase.GetPSProperty returns for one property.
 */
using System;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class Property
    {
        public string Name
        {
            get;
            set;
        }
        public Object Value
        {
            get;
            set;
        }
    }
}
