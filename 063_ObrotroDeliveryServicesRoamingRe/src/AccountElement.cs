/*
 * Maps one account between its configuration markup and the roaming model's Account object. The
 * element exposes the account's id, name, description, published flag, two enum settings and two
 * nested child elements as configuration properties stored in the base class's property bag. Set
 * copies a model Account into those properties and hands the nested service records and metadata
 * to the child elements' own Set. Get reverses the path: it builds a new Account and fills its
 * nested parts from the children's Get results. Enum values cross between the configuration and
 * model enum types by member name.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class AccountElement : ConfigurationElement, IConfigManagement
    {
        #region T_PropertyNames

        /// <summary>
        /// These names are the attribute and element names in the configuration markup and also the
        /// keys into the base indexer, so renaming a constant changes the file format the element
        /// reads and writes.
        /// </summary>
        private const string IdAttributeName = "id";
        private const string NameElementName = "name";
        private const string PublishedElementName = "published";
        private const string DescriptionElementName = "description";
        private const string UpdaterTypeElementName = "updaterType";
        private const string RemoteAccessTypeElementName = "remoteAccessType";
        private const string AnnotatedServicesElementName = "annotatedServices";
        private const string MetadataElementName = "metadata";

        #endregion

        #region T_PublicProperties

        /// <summary>
        /// Id is the key attribute and is required; Name below is also required but is not part of
        /// the key.
        /// </summary>
        [ConfigurationProperty(IdAttributeName, IsKey = true, IsRequired = true, DefaultValue = "1"), PathNameProperty]
        public string Id
        {
            get { return (string)this[IdAttributeName]; }
            set { this[IdAttributeName] = value; }
        }

        [ConfigurationProperty(NameElementName, IsKey = false, IsRequired = true, DefaultValue = "_"), PathNameProperty]
        public string Name
        {
            get { return (string)this[NameElementName]; }
            set { this[NameElementName] = value; }
        }

        [ConfigurationProperty(DescriptionElementName, IsRequired = false, DefaultValue = "")]
        public string Description
        {
            get { return (string)this[DescriptionElementName]; }
            set { this[DescriptionElementName] = value; }
        }

        [ConfigurationProperty(PublishedElementName, IsRequired = false, DefaultValue = "true")]
        public bool Published
        {
            get { return (bool)this[PublishedElementName]; }
            set { this[PublishedElementName] = value; }
        }

        [ConfigurationProperty(UpdaterTypeElementName, IsRequired = false, DefaultValue = "None"), EnumValidator(typeof(UpdaterType))]
        public UpdaterType UpdaterType
        {
            get { return (UpdaterType)this[UpdaterTypeElementName]; }
            set { this[UpdaterTypeElementName] = value; }
        }

        [ConfigurationProperty(RemoteAccessTypeElementName, IsRequired = false, DefaultValue = "None"), EnumValidator(typeof(RemoteAccessType))]
        public RemoteAccessType RemoteAccessType
        {
            get { return (RemoteAccessType)this[RemoteAccessTypeElementName]; }
            set { this[RemoteAccessTypeElementName] = value; }
        }

        [ConfigurationProperty(AnnotatedServicesElementName, IsDefaultCollection = false, IsRequired = false)]
        public AnnotatedServiceRecordElementCollection AnnotatedServices
        {
            get { return (AnnotatedServiceRecordElementCollection)this[AnnotatedServicesElementName]; }
            set { this[AnnotatedServicesElementName] = value; }
        }

        [ConfigurationProperty(MetadataElementName, IsKey = false, IsRequired = false)]
        public MetadataElement Metadata
        {
            // Reads with as rather than a cast, so a stored value of another type yields null
            // instead of an exception.
            get { return this[MetadataElementName] as MetadataElement; }
            set { this[MetadataElementName] = value; }
        }

        #endregion

        #region T_PublicMethods
        /// <summary>
        /// Overwrites every property from an Account model. A null input throws
        /// ArgumentNullException, and a non-null object of any other type throws
        /// NullReferenceException with the message Account.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var configuration = configurationObject as Account;
            if (configuration == null)
            {
                throw new NullReferenceException("Account");
            }

            Id = configuration.Id;
            Name = configuration.Name;
            Description = configuration.Description;
            // The enum crosses types by name: ToString gives the model member's name, and
            // Enum.Parse looks up that name in the configuration enum. A name missing from the
            // target enum makes Parse throw.
            RemoteAccessType = (RemoteAccessType)(Enum.Parse(typeof(RemoteAccessType), configuration.RemoteAccessType.ToString()));
            UpdaterType = (UpdaterType)(Enum.Parse(typeof(UpdaterType), configuration.UpdaterType.ToString()));
            Published = configuration.Published;
            // Nested parts are not replaced here; each child element copies its own slice of the
            // model through its own Set.
            AnnotatedServices.Set(configuration.AnnotatedServiceRecords);
            Metadata.Set(configuration.Metadata);
        }

        /// <summary>
        /// Builds a fresh Account on each call. Enum values return through the same name-based
        /// parse used in Set, and the children's Get results are cast to the model types, so a
        /// different result type throws InvalidCastException.
        /// </summary>
        public IConfigObject Get()
        {
            var account = new Account(Id)
                {
                    Name = Name,
                    Description = Description,
                    Published = Published,
                    UpdaterType = (StoreFront.Model.Roaming.UpdaterType)Enum.Parse(typeof(StoreFront.Model.Roaming.UpdaterType), UpdaterType.ToString()),
                    RemoteAccessType = (StoreFront.Model.Roaming.RemoteAccessType)Enum.Parse(typeof(StoreFront.Model.Roaming.RemoteAccessType), RemoteAccessType.ToString()),
                    AnnotatedServiceRecords = (AnnotatedServiceRecords)AnnotatedServices.Get(),
                    Metadata = (Metadata)Metadata.Get()
                };

            return account;
        }

        #endregion
    }
}
