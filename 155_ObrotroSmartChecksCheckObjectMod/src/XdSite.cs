/*
 * Models a site entity identified by up to three Guids (id, configId and brokerId) plus an
 * optional name, each held in a property container registered with the Entity base. The
 * constructor requires at least one of the three Guids to be present and non-empty. Only then does
 * it register the containers and assign the values through the public setters. After construction
 * those setters accept any value, including null, so the at-least-one rule is checked only at
 * creation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using System.Runtime.Serialization.Json;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class XdSite : Entity
    {
        private GuidPropertyContainer mIdPropertyContainer;
        private NonWhiteSpaceStringPropertyContainer mNamePropertyContainer;
        private GuidPropertyContainer mConfigIdPropertyContainer;
        private GuidPropertyContainer mBrokerIdPropertyContainer;

        private const string PROPERTY_NAME_ID = "id";
        private const string PROPERTY_NAME_NAME = "name";
        private const string PROPERTY_NAME_CONFIGID = "configId";
        private const string PROPERTY_NAME_BROKERID = "brokerId";
        
        public XdSite(Guid? id, Guid? configId, Guid? brokerId)
        {
            // For example, (null, Guid.Empty, null) throws, while (null, null, someGuid) passes
            // and leaves Id and ConfigId null.
            if ((!id.HasValue || id.Value == default(Guid)) && (!configId.HasValue || configId.Value == default(Guid)) && (!brokerId.HasValue || brokerId == default(Guid)))
            {
                throw new ArgumentException("None of the parameters 'id', 'configId' and 'brokerId' has a valid value");
            }

            // Registration must precede the assignments below, since each setter writes through
            // the container field set here.
            this.AddProperty(PROPERTY_NAME_ID, mIdPropertyContainer = new GuidPropertyContainer(), true, false);
            this.AddProperty(PROPERTY_NAME_CONFIGID, mConfigIdPropertyContainer = new GuidPropertyContainer(), true, false);
            this.AddProperty(PROPERTY_NAME_BROKERID, mBrokerIdPropertyContainer = new GuidPropertyContainer(), true, false);
            this.AddProperty(PROPERTY_NAME_NAME, mNamePropertyContainer = new NonWhiteSpaceStringPropertyContainer(), false, false);
            
            // Values that passed the combined check are stored as given, so a null or empty id
            // sits alongside a valid configId or brokerId.
            Id = id;
            ConfigId = configId;
            BrokerId = brokerId;
        }

        public Guid? Id
        {
            get
            {
                return mIdPropertyContainer.Value;
            }
            set
            {
                mIdPropertyContainer.Value = value;
            }
        }

        public Guid? ConfigId
        {
            get
            {
                return mConfigIdPropertyContainer.Value;
            }
            set
            {
                mConfigIdPropertyContainer.Value = value;
            }
        }

        public Guid? BrokerId
        {
            get
            {
                return mBrokerIdPropertyContainer.Value;
            }
            set
            {
                mBrokerIdPropertyContainer.Value = value;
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
    }
}
