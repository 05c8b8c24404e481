/*
 * Maps one application's source settings between the configuration file and a
 * GotoApplicationSource object. Set copies the scalar attributes and rebuilds the keyword and
 * property collections from the object. Get builds a new object from the stored attributes,
 * turning the property collection into a dictionary of value lists and the keyword collection into
 * plain strings. Enabled and ResourceId also feed the duplicate check in the collection validator,
 * which only considers enabled sources.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    public class GenericApplicationSourceElement : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttributeName = @"enabled";
        private const string ResourceIdAttributeName = @"resourceId";
        private const string TitleAttributeName = @"title";
        private const string SummaryAttributeName = @"summary";
        private const string PropertiesElementName = "properties";
        private const string KeywordsElementName = "keywords";
        private const string ImageLocationAttributeName = @"imageLocation";

        #region Public members

        /// <summary>
        /// Indicates whether publishing is enabled or not
        /// </summary>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = true, DefaultValue = false)]
        public bool Enabled
        {
            // Defaults to false; while false, this source's resourceId is skipped by the duplicate
            // check.
            get { return (bool)this[EnabledAttributeName]; }
            set { this[EnabledAttributeName] = value; }
        }

        /// <summary>
        /// The application metadata string
        /// </summary>
        [ConfigurationProperty(ResourceIdAttributeName, IsRequired = true, DefaultValue = "_")]
        [StringValidator(MinLength = 1)]
        public string ResourceId
        {
            get
            {
                return this[ResourceIdAttributeName] as string;
            }
            set
            {
                this[ResourceIdAttributeName] = value;
            }
        }

        /// <summary>
        /// Title for the application
        /// </summary>
        [ConfigurationProperty(TitleAttributeName, IsRequired = true, DefaultValue = "")]
        public string Title
        {
            // Defaults to an empty string when the attribute is absent, and Summary below behaves
            // the same way.
            get
            {
                return this[TitleAttributeName] as string;
            }
            set
            {
                this[TitleAttributeName] = value;
            }
        }

        /// <summary>
        /// Summary property for the application
        /// </summary>
        [ConfigurationProperty(SummaryAttributeName, IsRequired = true, DefaultValue = "")]
        public string Summary
        {
            get
            {
                return this[SummaryAttributeName] as string;
            }
            set
            {
                this[SummaryAttributeName] = value;
            }
        }


        /// <summary>
        /// Keywords property for the application
        /// </summary>
        [ConfigurationProperty(KeywordsElementName, IsRequired = false)]
        public PropertyValueElementCollection Keywords
        {
            get
            {
                // Each PropertyValueElement in this collection holds one keyword string.
                return (PropertyValueElementCollection)this[KeywordsElementName];
            }
            set
            {
                this[KeywordsElementName] = value;
            }
        }

        /// <summary>
        /// Property values for the application
        /// </summary>
        [ConfigurationProperty(PropertiesElementName, IsRequired = false)]
        public PropertyElementCollection PropertyValues
        {
            get
            {
                // Each PropertyElement here pairs one key with its own collection of values.
                return (PropertyElementCollection)this[PropertiesElementName];
            }
            set
            {
                this[PropertiesElementName] = value;
            }
        }

        /// <summary>
        /// URL for the application's icon
        /// </summary>
        [ConfigurationProperty(ImageLocationAttributeName, IsRequired = true)]
        public string ImageLocation
        {
            get
            {
                return this[ImageLocationAttributeName] as string;
            }
            set
            {
                this[ImageLocationAttributeName] = value;
            }
        }

        #endregion

        #region IConfigManagement Members

        /// <summary>
        /// Takes a Generic Applications Source object and stores it in the configuration.
        /// </summary>
        /// <param name="configurationObject">
        /// A GenericApplicationSource object to be stored in the configuration.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            // A null argument gives ArgumentNullException, while an object of the wrong type gives
            // a NullReferenceException naming the expected type.
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            GotoApplicationSource gotoAppSource = configurationObject as GotoApplicationSource;

            if (gotoAppSource == null)
            {
                throw new NullReferenceException("GotoApplicationSource");
            }

            Enabled = gotoAppSource.Enabled;
            ResourceId = gotoAppSource.ResourceId;
            Title = gotoAppSource.Title;
            Summary = gotoAppSource.Summary;

            // Clearing first makes Set replace the stored keywords rather than append to them; the
            // same applies to PropertyValues below.
            Keywords.Clear();
            gotoAppSource.Keywords.ForEach(kw => Keywords.Add(new PropertyValueElement { Value = kw }));

            PropertyValues.Clear();
            foreach (var pair in gotoAppSource.PropertyValues)
            {
                // Example: a pair "os" with values "win" and "mac" becomes one PropertyElement
                // keyed "os" holding two value elements in that order.
                var list = new PropertyValueElementCollection();

                foreach (string value in pair.Value)
                {
                    list.Add(new PropertyValueElement { Value = value });
                }

                PropertyValues.Add(new PropertyElement { Key = pair.Key, Values = list });
            }

            ImageLocation = gotoAppSource.ImageLocation;
        }

        /// <summary>
        /// Gets a GenericApplicationSource object describing the Generic Applications configuration.
        /// </summary>
        public IConfigObject Get()
        {
            // PropertyValues is converted through PropertyElementCollection.ToDictionary, so each
            // key maps to a new list of its strings.
            var source = new GotoApplicationSource
                {
                    Enabled = Enabled,
                    ResourceId = ResourceId,
                    Title = Title,
                    Summary = Summary,
                    PropertyValues = PropertyValues.ToDictionary(),
                    ImageLocation = ImageLocation
                };

            // Keywords are appended as strings, in stored order, to the Keywords list of the newly
            // built object.
            source.Keywords.AddRange(Keywords.Entries().Select(ent => ent.Value).ToList());

            return source;
        }
        #endregion
    }
}
