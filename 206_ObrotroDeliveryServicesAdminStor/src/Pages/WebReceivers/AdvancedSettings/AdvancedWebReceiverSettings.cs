/*
 * Defines the property bag that the advanced web receiver settings page shows in a property grid,
 * with localized display names and descriptions taken from Resources keys. IconSize is edited
 * through a combo box whose items come from the IconSize enum members. Each member name has its
 * leading underscore removed, so "_16" is offered as "16", and members marked Browsable(false) are
 * left out. IconSizeConverter maps between the enum and these strings in both directions: the
 * converter turns the enum into text for display, and an edited string is parsed back into an
 * IconSize by putting the underscore back on.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Attributes;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AdvancedSettings
{
    /// <summary>
    /// Pure data holder; each property maps to one server or client setting, and the view model
    /// copies these values to and from the receiver model.
    /// </summary>
    [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_HeaderName")]
    public class AdvancedWebReceiverSettings
    {
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_LoopbackName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_LoopbackDescription")]
        public LoopbackOption Loopback { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_LoopbackPortUsingHttpName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_LoopbackPortUsingHttpDescription")]
        public uint LoopbackPortUsingHttp { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_FiddlerTracingEnabledName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_FiddlerTracingEnabledDescription")]
        public bool EnableFiddlerTracing { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_IcaFileCacheExpiryName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_IcaFileCacheExpiryDescription")]
        public uint IcaFileCacheExpiry { get; set; }
        /// <summary>
        /// The Editor attribute replaces the default enum editor with IconSizeEditor, so the grid
        /// lists numbers instead of the underscored member names.
        /// </summary>
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_IconSizeName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_IconSizeDescription")]
        [Editor(typeof(IconSizeEditor), typeof(IconSizeEditor))]
        public IconSize IconSize { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_PromptForUntrustedShortcutsName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_PromptForUntrustedShortcutsDescription")]
        public bool PromptForUntrustedShortcuts { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_StrictTransportSecurityEnabledName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_StrictTransportSecurityEnabledDescription")]
        public bool StrictTransportSecurityEnabled { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_StrictTransportSecurityPolicyDurationName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_StrictTransportSecurityPolicyDurationDescription")]
        public TimeSpan StrictTransportSecurityPolicyDuration { get; set; }

        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_ResourceDetailsName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_ResourceDetailsDescription")]
        public ResourceDetails ResourceDetails { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_ProtocolHandlerEnabledName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_ProtocolHandlerEnabledDescription")]
        public bool ProtocolHandlerEnabled { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_ProtocolHandlerSkipDoubleHopCheckWhenDisabledName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_ProtocolHandlerSkipDoubleHopCheckWhenDisabledDescription")]
        public bool ProtocolHandlerSkipDoubleHopCheckWhenDisabled { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_EnableAppsFolderViewName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_EnableAppsFolderViewDescription")]
        public bool EnableAppsFolderView { get; set; }
        [LocalizedDisplayName(typeof(Resources), "AdvancedSettings_ShowPluginAssistantAfterLoginName")]
        [LocalizedDescription(typeof(Resources), "AdvancedSettings_ShowPluginAssistantAfterLoginDescription")]
        public bool ShowPluginAssistantAfterLogin { get; set; }
    }

    /// <summary>
    /// Combo box editor for IconSize: CreateItemsSource supplies the list of numeric strings, and
    /// CreateValueConverter supplies the converter that maps the selected string back to the enum.
    /// </summary>
    public class IconSizeEditor : Xceed.Wpf.Toolkit.PropertyGrid.Editors.ComboBoxEditor
    {
        protected override System.Collections.IEnumerable CreateItemsSource(Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem)
        {
            return GetValues(propertyItem.PropertyType);
        }

        /// <summary>
        /// Builds the combo items by reflecting over the enum's public fields. The result is an
        /// empty array if enumType is null.
        /// </summary>
        private static object[] GetValues(Type enumType)
        {
            var list = new System.Collections.Generic.List<object>(); // Empty list in case something goes a bit wrong

            if (enumType != null)
            {
                // Enum members are compiled as const fields, so IsLiteral keeps them and skips the
                // enum's instance value__ field.
                var fields = enumType.GetFields().Where(x => x.IsLiteral);

                foreach (var field in fields)
                {
                    var attributes = field.GetCustomAttributes(typeof(BrowsableAttribute), false);

                    // A member is skipped only when it carries exactly one BrowsableAttribute and
                    // that attribute says false; members with no attribute, or with
                    // Browsable(true), are listed.
                    if (attributes.Length == 1)
                    {
                        var attribute = (BrowsableAttribute)attributes[0];

                        if (!attribute.Browsable)
                        {
                            continue;
                        }
                    }

                    // For a static const field the argument is ignored, and the boxed enum value
                    // comes back; its ToString gives the member name.
                    var value = field.GetValue(enumType);
                    // return a 'nicer' name, only providing the number
                    var name = value.ToString(); // "_16";
                    // This drops only the first character, so the scheme depends on every listed
                    // member name starting with a single underscore.
                    list.Add(name.Substring(1));  // "16"
                }

            }

            return list.ToArray();
        }

        protected override System.Windows.Data.IValueConverter CreateValueConverter()
        {
            return new IconSizeConverter();
        }
    }

    /// <summary>
    /// Bridges the enum-typed property and the string items of the combo box; it must use the same
    /// underscore rule as GetValues, or selected items won't match.
    /// </summary>
    class IconSizeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IconSize)
            {
                // Enum.GetName returns null for a number that has no named member; in that case
                // the original value is passed through unchanged.
                string name = Enum.GetName(typeof(IconSize), value);
                if (name != null)
                {
                    return name.Substring(1);  // The named values start with "_", e.g. "_16"
                }
            }

            return value;
        }

        /// <summary>
        /// Turns the selected text back into the enum, for example "32" becomes Enum.Parse("_32");
        /// a value that is not a string is returned as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var iconsize = value as string;
            if (iconsize != null)
            {
                return Enum.Parse(typeof(IconSize), "_" + iconsize); // The named values start with "_", e.g. "_16"
            }

            return value;
        }
    }
}
