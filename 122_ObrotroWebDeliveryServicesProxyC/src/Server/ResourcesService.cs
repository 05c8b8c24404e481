/*
 * Binds the resources service section of the configuration file to the ResourcesService model.
 * Four settings pass between the element and the model through Set and Get: the icon cache flag,
 * the ICA file cache expiry, the icon size and the desktop viewer flag. The URL is handled
 * separately: it is read from the configuration once and then held in a private field.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class ResourcesService : ConfigurationElement,IConfigManagement
    {
        private const string UrlAttribute = "url";
        private const string PersistentIconCacheAttribute = "persistentIconCacheEnabled";
        private const string IcaFileCacheExpiryAttribute = "icaFileCacheExpiry";
        private const string IconSizeAttribute = "iconSize";
        private const string ShowDesktopViewerAttribute = "showDesktopViewer";
        private const string EnableMemoryOptimizationsAttribute = "enableMemoryOptimizations";

        /// <summary>
        /// Cache behind Url; null means the attribute has not been read yet or the cache was
        /// cleared.
        /// </summary>
        private string _url;
        [ConfigurationProperty(UrlAttribute, IsRequired = false, IsKey = false, DefaultValue = null)]
        public string Url
        {
            // The first read loads the attribute into _url, and later reads return the cached
            // value. If the attribute is absent, the result stays null and the attribute is read
            // again on the next call.
            get { return _url ?? (_url = (string) this[UrlAttribute]); }
            // Writes only the cache field and not the configuration attribute, so the value lasts
            // for this instance only. Setting null makes the next read fall back to the attribute.
            set {  _url = value; }
        }

        [ConfigurationProperty(PersistentIconCacheAttribute, IsRequired = true, IsKey = false, DefaultValue = true)]
        public bool PersistentIconCacheEnabled
        {
            get { return (bool) this[PersistentIconCacheAttribute]; }
            set { this[PersistentIconCacheAttribute] = value; }
        }

        [ConfigurationProperty(IcaFileCacheExpiryAttribute, IsRequired = true, IsKey = false, DefaultValue = 60)]
        public int IcaFileCacheExpiry
        {
            get { return (int)this[IcaFileCacheExpiryAttribute]; }
            set { this[IcaFileCacheExpiryAttribute]= value; }
        }

        [ConfigurationProperty(IconSizeAttribute, IsRequired = true, IsKey = false, DefaultValue = 48)]
        public int IconSize
        {
            get { return (int)this[IconSizeAttribute]; }
            set { this[IconSizeAttribute] = value; }
        }
        [ConfigurationProperty(ShowDesktopViewerAttribute, IsRequired = true, IsKey = false, DefaultValue = true)]
        public bool ShowDesktopViewer
        {
            get { return (bool)this[ShowDesktopViewerAttribute]; }
            set { this[ShowDesktopViewerAttribute] = value; }
        }

        [ConfigurationProperty(EnableMemoryOptimizationsAttribute, IsRequired = false, IsKey = false, DefaultValue = true)]
        public bool EnableMemoryOptimizations
        {
            get { return (bool)this[EnableMemoryOptimizationsAttribute]; }
            set { this[EnableMemoryOptimizationsAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            // The model type is named in full because it shares this class's name; any other type
            // ends in a NullReferenceException.
            var resourceService = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.ResourcesService;
            if (resourceService == null) throw new NullReferenceException("ResourcesService");
            this.PersistentIconCacheEnabled = resourceService.PersistentIconCacheEnabled;
            this.IcaFileCacheExpiry = resourceService.IcaFileCacheExpiry;
            this.IconSize = resourceService.IconSize;
            this.ShowDesktopViewer = resourceService.ShowDesktopViewer;
        }

        public IConfigObject Get()
        {
            // Returns a new model on each call, with the four settings copied from the element.
            return new Obrotro.StoreFront.Model.ReceiverForWeb.ResourcesService()
                   {
                       IcaFileCacheExpiry = this.IcaFileCacheExpiry,
                       IconSize = this.IconSize,
                       PersistentIconCacheEnabled = this.PersistentIconCacheEnabled,
                       ShowDesktopViewer = this.ShowDesktopViewer
                   };
        }
    }
}
