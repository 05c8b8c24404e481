using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// The detection part of one application: an enabled flag and the marker keyword that
    /// identifies published applications.
    /// </summary>
    public class GenericApplicationTransformElement : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttributeName = @"enabled";
        private const string MarkerKeywordAttributeName = @"markerKeyword";

        /// <summary>
        /// Indicates whether publishing is enabled or not
        /// </summary>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = true, DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttributeName]; }
            set { this[EnabledAttributeName] = value; }
        }

        /// <summary>
        /// The keyword indicating published Applications
        /// </summary>
        [ConfigurationProperty(MarkerKeywordAttributeName, IsRequired = true, DefaultValue = "_")]
        [StringValidator(MinLength = 1)]
        public string MarkerKeyword
        {
            // The "_" default exists only so the default passes the MinLength = 1 check. The
            // attribute is still required in the XML.
            get
            {
                return this[MarkerKeywordAttributeName] as string;
            }
            set
            {
                this[MarkerKeywordAttributeName] = value;
            }
        }


        #region IConfigManagement Members

        /// <summary>
        /// Takes a Generic Applications transform object and stores it in the configuration.
        /// </summary>
        /// <param name="configurationObject">
        /// A Generic Applications transform object to be stored in the configuration.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            // A null argument throws ArgumentNullException; any other type throws
            // NullReferenceException.
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            GotoApplicationTransform gotoAppTransform = configurationObject as GotoApplicationTransform;

            if (gotoAppTransform == null)
            {
                throw new NullReferenceException("GotoApplicationTransform");
            }

            // The length check runs when the value is assigned, so an empty marker from the model
            // is rejected here.
            Enabled = gotoAppTransform.Enabled;
            MarkerKeyword = gotoAppTransform.MarkerKeyword;
        }

        /// <summary>
        /// Gets a GenericApplication transform object describing the Generic Applications transform.
        /// </summary>
        public IConfigObject Get()
        {
            return new GotoApplicationTransform
                {
                    Enabled = Enabled,
                    MarkerKeyword = MarkerKeyword
                };
        }
        #endregion
    }
}
