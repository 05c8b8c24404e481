using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// A class representing a single GenericApplication, has a name, a client type, a source and a transform.
    /// </summary>
    public class GenericApplicationElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// These are the XML names, so renaming one breaks existing files.
        /// </summary>
        private const string NameAttributeName = @"name";
        private const string ClientTypeAttributeName = @"clientType";
        private const string SourceElementName = @"source";
        private const string TransformElementName = @"transform";

        /// <summary>
        /// The Application's name
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(NameAttributeName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            // Name is marked as the key, so it identifies the application within the collection.
            // The "_" default keeps the required key from being empty.
            get { return this[NameAttributeName] as string; }
            set { this[NameAttributeName] = value; }
        }

        /// <summary>
        /// The client type
        /// </summary>
        [ConfigurationProperty(ClientTypeAttributeName, IsRequired = true, DefaultValue = "_")]
        public string ClientType
        {
            get
            {
                return this[ClientTypeAttributeName] as string;
            }
            set
            {
                this[ClientTypeAttributeName] = value;
            }
        }

        /// <summary>
        /// An element that has instructions to get the code for each application to publish and its properties
        /// </summary>
        [ConfigurationProperty(SourceElementName, IsRequired = false)]
        public GenericApplicationSourceElement Source
        {
            get
            {
                // Source and Transform are optional in the XML, but the framework creates default
                // elements when they are absent, so these getters return an element even then.
                return (GenericApplicationSourceElement)this[SourceElementName];
            }
            set
            {
                this[SourceElementName] = value;
            }
        }

        /// <summary>
        /// Element that has instructions to detect whether published and remove published code
        /// </summary>
        [ConfigurationProperty(TransformElementName, IsRequired = false)]
        public GenericApplicationTransformElement Transform
        {
            get
            {
                return (GenericApplicationTransformElement)this[TransformElementName];
            }
            set
            {
                this[TransformElementName] = value;
            }
        }

        #region IConfigManagement Members

        /// <summary>
        /// Takes a Generic Applications object and stores it in the configuration.
        /// </summary>
        /// <param name="configurationObject">
        /// A Generic Applications object to be stored in the configuration.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            GotoApplication gotoApp = configurationObject as GotoApplication;

            if (gotoApp == null)
            {
                throw new NullReferenceException("GotoApplication");
            }

            Name = gotoApp.Name;
            ClientType = gotoApp.Client;
            // Name and ClientType are already assigned when Source.Set or Transform.Set throws on
            // a null or wrong-typed part.
            Source.Set(gotoApp.Source);
            Transform.Set(gotoApp.Transform);
        }

        /// <summary>
        /// Returns a Config Object describing the application.
        /// </summary>
        public IConfigObject Get()
        {
            // If the XML omits <source>, the model receives a source built from defaults: Enabled
            // false and ResourceId "_".
            return new GotoApplication(Name)
                {
                    Client = ClientType,
                    Source = (GotoApplicationSource)Source.Get(),
                    Transform = (GotoApplicationTransform)Transform.Get()
                };
        }
        #endregion
    }
}
