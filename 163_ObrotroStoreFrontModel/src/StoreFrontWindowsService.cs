using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model
{
    // StoreFrontWindowsService model class
    // This is auto generated from the respective config file defintion 'StoreFrontWindowsService.Config.xml'

    // You may make updates to this class, however any changes will be overwritten 
    // whenever the class is generated from the config definition file.

    public class StoreFrontWindowsService : ConfigBasedFeature
    {
        /// <summary>
        /// Initialise an instance of StoreFrontWindowsService.
        /// 
        /// This initialization method will create a model and populate it from the respective config file.
        /// </summary>
        /// <param name="tenantId">The tenant Id</param>
        /// <param name="featureInstanceId">The feature instance Id</param>
        /// <param name="configuration">Web config being initialized</param>
        public StoreFrontWindowsService(Configuration configuration, Guid tenantId, Guid featureInstanceId) :
            base(configuration, tenantId, featureInstanceId, true)
        {
        }


        /// <summary>
        /// Initialise an instance of the StoreFrontWindowsService class for Cloning.
        /// </summary>        
        /// <param name="tenantId">The tenant Id</param>
        protected StoreFrontWindowsService(Guid tenantId)
            : base(tenantId)
        {
        }

    }    
}
