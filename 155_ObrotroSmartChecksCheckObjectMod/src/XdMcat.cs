/*
 * Models an entity with a required, non-empty Guid id, an optional name and three optional Guid
 * links. Each value is held in its own property container, registered with the Entity base under a
 * fixed key. The constructor must register every container before assigning Id, because the setter
 * writes through the container field. The public properties read and write straight through the
 * containers, so any further validation is whatever each container type applies.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using System.Runtime.Serialization.Json;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class XdMcat : Entity
    {
        private GuidPropertyContainer mIdPropertyContainer;
        private NonWhiteSpaceStringPropertyContainer mNamePropertyContainer;
        private GuidPropertyContainer mXdSiteIdPropertyContainer;
        private GuidPropertyContainer mXdSiteConfigIdPropertyContainer;
        private GuidPropertyContainer mXdSiteBrokerIdPropertyContainer;

        /// <summary>
        /// These strings are the keys the containers are registered under in the Entity base;
        /// changing one changes the key by which that property is known.
        /// </summary>
        private const string PROPERTY_NAME_ID = "id";
        private const string PROPERTY_NAME_NAME = "name";
        private const string PROPERTY_NAME_XDSITEID = "xdSiteId";
        private const string PROPERTY_NAME_XDSITECONFIGID = "xdSiteConfigId";
        private const string PROPERTY_NAME_XDSITEBROKERID = "xdSiteBrokerId";
        
        public XdMcat(Guid id)
        {
            // Each container is created inside the AddProperty call and also kept in a field, so
            // the typed accessors and the base Entity work on the same instance.
            this.AddProperty(PROPERTY_NAME_ID, mIdPropertyContainer = new GuidPropertyContainer(), true, false);
            this.AddProperty(PROPERTY_NAME_NAME, mNamePropertyContainer = new NonWhiteSpaceStringPropertyContainer(), false, false);
            this.AddProperty(PROPERTY_NAME_XDSITEID, mXdSiteIdPropertyContainer = new GuidPropertyContainer(), false, false);
            this.AddProperty(PROPERTY_NAME_XDSITECONFIGID, mXdSiteConfigIdPropertyContainer = new GuidPropertyContainer(), false, false);
            this.AddProperty(PROPERTY_NAME_XDSITEBROKERID, mXdSiteBrokerIdPropertyContainer = new GuidPropertyContainer(), false, false);
            
            // Assigned only after registration; a Guid.Empty id makes the private setter throw, so
            // construction fails.
            Id = (Guid)id;
        }

        public Guid Id
        {
            get
            {
                // The container holds a nullable Guid and the second .Value unwraps it; the
                // constructor always assigns a non-empty id before any read can happen.
                return mIdPropertyContainer.Value.Value;
            }
            private set
            {
                // Guid.Empty is rejected, so new XdMcat(Guid.Empty) throws an ArgumentException
                // naming the parameter "value".
                if (value == default(Guid))
                {
                    throw new ArgumentException("Value cannot be default(Guid)", "value");
                }
                mIdPropertyContainer.Value = (Guid)value;
            }
        }

        public string Name
        {
            get
            {
                return mNamePropertyContainer.Value;
            }
            set
            {
                mNamePropertyContainer.Value = value;
            }
        }

        /// <summary>
        /// The three site links are not checked here; null or any Guid is passed straight to the
        /// container.
        /// </summary>
        public Guid? XdSiteId
        {
            get
            {
                return mXdSiteIdPropertyContainer.Value;
            }
            set
            {
                mXdSiteIdPropertyContainer.Value = value;
            }
        }

        public Guid? XdSiteConfigId
        {
            get
            {
                return mXdSiteConfigIdPropertyContainer.Value;
            }
            set
            {
                mXdSiteConfigIdPropertyContainer.Value = value;
            }
        }

        public Guid? XdSiteBrokerId
        {
            get
            {
                return mXdSiteBrokerIdPropertyContainer.Value;
            }
            set
            {
                mXdSiteBrokerIdPropertyContainer.Value = value;
            }
        }
    }
}
