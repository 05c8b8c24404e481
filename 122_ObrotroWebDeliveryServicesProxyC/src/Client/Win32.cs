/*
 * Maps the single path attribute between this configuration element and the ReceiverForWeb Win32
 * model, through Set and Get.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class Win32 : ConfigurationElement, IConfigManagement
    {
        private const string PathAttribute = "path";


        /// <summary>
        /// Required, yet reads as an empty string when the attribute is omitted.
        /// </summary>
        [ConfigurationProperty(PathAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string Path
        {
            get { return (string)this[PathAttribute]; }
            set { this[PathAttribute] = value; }
        }


        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any other type makes the cast yield null and raises NullReferenceException.
            var win32 = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.Win32;
            if (win32 == null)
            {
                throw new NullReferenceException("Win32");
            }

            this.Path = win32.Path;
        }

        public IConfigObject Get()
        {
            // A new model is returned on each call, holding the path stored at that moment.
            var win32 = new Obrotro.StoreFront.Model.ReceiverForWeb.Win32
                {
                    Path = this.Path
                };

            return win32;
        }


    }
}
