/*
 * Exposes a configuration section with two required child elements, a route table and a
 * common-data collection, and maps it to and from a StoreResources model. Set copies the model's
 * common data into the collection, and Get builds a fresh StoreResources from the collection's
 * current contents. SectionName reports the name the section is registered under.
 */
using System;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model.Common;
using Configuration = System.Configuration;

namespace Obrotro.DeliveryServices.DazzleResources.Configuration
{
    public class DazzleResourcesSectionHandler : Configuration::ConfigurationSection,
        IRouteTableElementProvider,
        IConfigManagementSection
    {
        #region Constants

        private const string RouteTableAttribute = "routeTable";
        private const string CommonDataAttribute = "commonData";

        #endregion

        #region Properties

        [Configuration::ConfigurationProperty(RouteTableAttribute, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            // The as cast yields null instead of throwing when the stored element is not a
            // RouteTableElement.
            get { return this[RouteTableAttribute] as RouteTableElement; }
            set { this[RouteTableAttribute] = value; }
        }

        [Configuration::ConfigurationProperty(CommonDataAttribute, IsKey = false, IsRequired = true)]
        public ObjectCollection CommonData
        {
            get { return this[CommonDataAttribute] as ObjectCollection; }
            set { this[CommonDataAttribute] = value; }
        }

        #endregion

        #region Methods

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var model = configurationObject as StoreResources;

            // Any object that is not a StoreResources is rejected here with a
            // NullReferenceException.
            if (model == null)
            {
                throw new NullReferenceException("StoreResources");
            }

            // Only common data is transferred; the route table is left unchanged by both Set and
            // Get.
            CommonData.Set(model.CommonData);
        }

        public IConfigObject Get()
        {
            var configObject = new StoreResources
                                    {
                CommonData = (ObjectDatas)CommonData.Get()
                                    };

            return configObject;
        }

        #endregion

        #region IConfigManagementSection Members

        public string SectionName
        {
            get { return SectionInformation.Name; }
        }

        #endregion
    }
}
