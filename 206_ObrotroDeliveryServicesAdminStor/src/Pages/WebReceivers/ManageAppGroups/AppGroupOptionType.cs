using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// Defines an application group's content type.
    /// </summary>
    public class AppGroupOptionType
    {
        #region appGroupOptions

        // appGroupOptions caches the list of app group options stored as a static property.
        // perhaps a bit overkill, but since it is readonly, creating it once and returning
        // a pointer back several time makes sense.
        private static List<AppGroupOptionType> appGroupOptions = null;

        #endregion

        /// <summary>
        /// Gets or sets the type of the content, keywords or app name or category.
        /// </summary>
        public ContentType Type { get; set; }
        /// <summary>
        /// Gets or sets the description to be used in apps & desktops home page.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Gets or sets the text displayed in the combobox.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the info text.
        /// </summary>
        public string InfoText { get; set; }

        /// <summary>
        /// Gets the list of app group options.
        /// </summary>
        public static List<AppGroupOptionType> AppGroupOptions
        {
            // The list is built lazily without locking, so two threads may build it twice; both
            // copies are equivalent, so this is harmless. Resource strings are read once, so a
            // later culture change is not reflected.
            get
            {
                // appGroupOptions is typically null the first time AppGroupOptions is called.
                List<AppGroupOptionType> options = appGroupOptions;
                if (options == null)
                {
                    // build our app group options.  this doesn't need to be rebuilt...
                    // unless we start translating it.
                    options = new List<AppGroupOptionType>();
                    options.Add(new AppGroupOptionType { Caption = Resources.ManageAppGroup_AppGroupOptions_Keywords, DisplayName = Resources.ManageAppGroup_AppGroupOptions_Keywords_DisplayText, Type = ContentType.Keyword, InfoText = Resources.ManageAppGroup_AppGroupOptions_Keywords_HelpText });
                    options.Add(new AppGroupOptionType { Caption = Resources.ManageAppGroup_AppGroupOptions_Category, DisplayName = Resources.ManageAppGroup_AppGroupOptions_Category_DisplayText, Type = ContentType.Category, InfoText = Resources.ManageAppGroup_AppGroupOptions_Category_HelpText });
                    options.Add(new AppGroupOptionType { Caption = Resources.ManageAppGroup_AppGroupOptions_Names, DisplayName = Resources.ManageAppGroup_AppGroupOptions_Names_DisplayText, Type = ContentType.AppName});

                    appGroupOptions = options;
                }
                return options;
            }
        }

        /// <summary>
        /// Returns null when the type has no entry in the list.
        /// </summary>
        public static AppGroupOptionType ForAppGroupOption(ContentType appGroupContentType)
        {
            return AppGroupOptions.FirstOrDefault(p => p.Type == appGroupContentType);
        }

        #region Related to object comparison

        /// <summary>
        /// Equality compares Type, Caption and DisplayName, not InfoText, so BasedOn treats
        /// matching options as equal even when they are different instances.
        /// </summary>
        protected bool Equals(AppGroupOptionType other)
        {
            return Type == other.Type
                   && string.Equals(Caption, other.Caption)
                   && string.Equals(DisplayName, other.DisplayName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            if (obj.GetType() != GetType()) { return false; }
            return Equals((AppGroupOptionType)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int)Type;
                hashCode = (hashCode * 397) ^ (Caption != null ? Caption.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
