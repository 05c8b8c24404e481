/*
 * Maps one gateway reference between its configuration form (the refId attribute inherited from
 * RefElement plus an optional default flag) and the ServiceRecordGateway model object. Set copies
 * the model's Default and Reference onto the element. Get builds a new ServiceRecordGateway from
 * RefId and carries Default across, so Set followed by Get returns both values unchanged.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using StoreFront.Model.Roaming;
    using StoreFrontConfiguration.Interfaces;

    public class GatewayRefElement : RefElement,IConfigManagement
    {
        private const string DefaultAttributeName = "default";

        [ConfigurationProperty(DefaultAttributeName, IsRequired = false, DefaultValue = "false")]
        public bool Default
        {
            get { return (bool)base[DefaultAttributeName]; }
            set { base[DefaultAttributeName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var serviceProperties = configurationObject as ServiceRecordGateway;

            if (serviceProperties == null)
            {
                // A non-null object of any other model type is rejected here, before Default or
                // RefId is written.
                throw new NullReferenceException("ServiceRecordGateway");
            }

            this.Default = serviceProperties.Default;
            this.RefId = serviceProperties.Reference;
        }

        public IConfigObject Get()
        {
            return (new ServiceRecordGateway(this.RefId)
                        {
                            Default = this.Default
                        });
        }
    }
}
