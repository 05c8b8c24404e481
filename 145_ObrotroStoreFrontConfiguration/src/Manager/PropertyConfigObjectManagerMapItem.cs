/*
 * Builds a map item that binds one property of a config object to a configuration section.
 * Populate casts the managed object, reads the section's config object and stores it in the
 * property. Save does the reverse and writes the property's value back to the section.
 */
namespace Obrotro.StoreFrontConfiguration.Manager
{
    using System;
    using System.Linq.Expressions;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class PropertyConfigObjectManagerMapItem<TConfigObject, TObjectFromSection> : IConfigObjectManagerMapItem
        where TObjectFromSection : IConfigObject
    {
        private readonly ConfigObjectProperty<TConfigObject, TObjectFromSection> ownedProperty;

        public PropertyConfigObjectManagerMapItem(Expression<Func<TConfigObject, TObjectFromSection>> propertyExpression)
        {
            this.ownedProperty = new ConfigObjectProperty<TConfigObject, TObjectFromSection>(propertyExpression);
        }

        public Action<object, IConfigManagementSection> Populator
        {
            get
            {
                return this.Populate;
            }
        }

        public Action<object, IConfigManagementSection> Saver
        {
            get
            {
                return this.Save;
            }
        }

        private void Populate(object configObject, IConfigManagementSection section)
        {
            var realObject = (TConfigObject)configObject;
            var objectFromSection = (TObjectFromSection)section.Get();
            this.ownedProperty.Set(realObject, objectFromSection);
        }

        private void Save(object configObject, IConfigManagementSection section)
        {
            var realObject = (TConfigObject)configObject;
            var objectFromSection = this.ownedProperty.Get(realObject);

            // Only values implementing IValidatedConfigObject are validated. For those values, the
            // owner must also be an IConfigBasedFeature, or the cast throws.
            var objectFromSectionAsValidated = objectFromSection as IValidatedConfigObject;
            if (objectFromSectionAsValidated != null)
            {
                var configBasedFeature = (IConfigBasedFeature) realObject;
                try
                {
                    objectFromSectionAsValidated.Validate(configBasedFeature);
                }
                catch (Exception)
                {
                    // When validation fails, the feature reloads its settings, dropping the
                    // rejected in-memory state. The exception is then rethrown, so the section is
                    // never written.
                    configBasedFeature.Reload();
                    throw;
                }
            }

            section.Set(objectFromSection);
        }
    }
}
