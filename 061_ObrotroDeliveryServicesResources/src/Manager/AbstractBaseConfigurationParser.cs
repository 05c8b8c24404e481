namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// An abstract base configuration parser
    /// </summary>
    /// <typeparam name="TSection">The section type for the parser</typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "This is an abstract class and is never exposed outside of the control."), Localizable(false)]
    public abstract class AbstractBaseConfigurationParser<TSection> where TSection : class
    {
        /// <summary>
        /// Initializes a new instance of the AbstractBaseConfigurationParser class
        /// </summary>
        /// <param name="sectionName">The configuration section name</param>
        protected AbstractBaseConfigurationParser(string sectionName)
        {
            // A null name is rejected, but an empty name is accepted and passed on to the section
            // loader.
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }

            // The setter is protected, so a derived parser can point at another section after
            // construction.
            this.SectionName = sectionName;
        }

        /// <summary>
        /// Gets or sets the section name
        /// </summary>
        protected string SectionName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the configuration section
        /// </summary>
        /// <returns>The configuration section</returns>
        protected TSection GetConfigurationSection()
        {
            // The section is loaded on every call; nothing is cached here. A missing section's
            // result depends on SectionLoaderUtilities. Create treats null as absent.
            return SectionLoaderUtilities.GetConfigurationSection<TSection>(this.SectionName);
        }
    }
}
