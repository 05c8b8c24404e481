/*
 * Immutable payload for PluginPropertyChangedEvent naming the plugin, the property that changed
 * and its new value.
 */
using System;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class PluginPropertyChangedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Localizable(false) marks both names as identifiers rather than UI text, so localization
        /// tools skip them. No argument is validated, so null names pass through.
        /// </summary>
        public PluginPropertyChangedEventArgs([Localizable(false)] string pluginName, [Localizable(false)] string propertyName, object newValue)
        {
            PluginName = pluginName;
            PropertyName = propertyName;
            NewValue = newValue;
        }

        #endregion Constructors

        #region Properties

        #region Public Properties

        public string PluginName
        {
            get;
            private set;
        }

        public string PropertyName
        {
            get;
            private set;
        }

        public object NewValue
        {
            get;
            private set;
        }

        #endregion Public Properties

        #endregion Properties
    }
}
