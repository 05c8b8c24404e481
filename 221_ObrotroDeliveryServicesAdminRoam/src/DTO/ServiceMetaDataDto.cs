using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// Represents Metadata about a service
    /// </summary>
    public class ServiceMetaDataDto
    {
        /// <summary>
        /// All three lists start empty so a new instance can be filled without null checks; the
        /// public setters can still replace them with null.
        /// </summary>
        public ServiceMetaDataDto()
        {
            Plugins = new List<string>();
            TrustSettings = new List<TrustSettingDto>();
            SimpleProperties = new List<SimplePropertyDto>();
        }

        public List<string> Plugins { get; set; }
        public List<TrustSettingDto> TrustSettings { get; set; }

        public List<SimplePropertyDto> SimpleProperties { get; set; }
    }

    public class TrustSettingDto
    {
        public string Name { get; set; }
        public TrustValueDto Value { get; set; }
    }

    public class SimplePropertyDto
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Represents a Service that contains meta data as well as a reference Id to the 
    /// published sdk service
    /// </summary>
    public class AnnotatedServiceDto
    {     
        /// <summary>
        /// MetaData starts as an empty ServiceMetaDataDto, so its lists are non-null too.
        /// </summary>
        public AnnotatedServiceDto()
        {          
            MetaData = new ServiceMetaDataDto();
        }

        public string ServiceRef { get; set; }
        public ServiceMetaDataDto MetaData { get; set; }        
    }
}
