using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Hold the contents of the GenericApplications section of the web.config file
    /// </summary>
    public class GenericApplicationsSection : ConfigurationSection, IConfigManagementSection
    {
        /// <summary>
        /// The empty name makes this the default collection, so application elements sit directly
        /// inside the section with no wrapper element; IsDefaultCollection depends on it.
        /// </summary>
        private const string ApplicationsElement = "";           // Our sub-element - make it unnamed so it is our primary collection element

        // Primary functionality provided by this section - a collection of applications

        [ConfigurationProperty(ApplicationsElement, IsDefaultCollection = true, IsRequired = false)]
        [ConfigurationValidator(typeof(GenericApplicationCollectionValidator))]
        public GenericApplicationCollection Applications
        {
            get { return this[ApplicationsElement] as GenericApplicationCollection; }
            set { this[ApplicationsElement] = value; }
        }

        /// <summary>
        /// Validation runs again once the XML has been read, so duplicate enabled markers or
        /// resource ids stop the load with a ConfigurationErrorsException.
        /// </summary>
        protected override void PostDeserialize()
        {
            // The base call comes first so the collection is fully populated before it is checked.
            base.PostDeserialize();
            new GenericApplicationCollectionValidator().Validate(Applications); //Perform validation for PostDeserialize
        }

        #region IConfigManagement Members

        /// <summary>
        /// Takes a Generic Applications object and stores it in the configuration.
        /// </summary>
        /// <param name="configurationObject">
        /// A GenericApplications object to be stored in the configuration.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            // A null argument throws ArgumentNullException; a non-null object of any type other
            // than GotoApplications throws NullReferenceException.
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            GotoApplications gotoApps = configurationObject as GotoApplications;

            if (gotoApps == null)
            {
                throw new NullReferenceException("GotoApplications");
            }

            // The collection replaces its whole contents; this section holds no other state.
            Applications.Set(gotoApps);
        }

        /// <summary>
        /// Gets a GenericApplications object describing the Generic Applications configuration.
        /// </summary>
        public IConfigObject Get()
        {
            return Applications.Get();
        }

        public string SectionName
        {
            // The name comes from how the section is registered in the config file, not from a
            // constant here.
            get { return SectionInformation.Name; }
        }
        #endregion
    }
}
