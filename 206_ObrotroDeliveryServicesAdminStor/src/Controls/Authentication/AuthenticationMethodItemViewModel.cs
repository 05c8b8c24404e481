namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Stores.Controllers;
    using Obrotro.Console.CommonControls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// View model for CheckedListBox. Holds information about authentication method.
    /// </summary>
    public class AuthenticationMethodItemViewModel : ViewModelBase
    {
        private string infoMessage;
        private string warningMessage;
        private bool isReadOnly;
        private bool methodIsEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationMethodItemViewModel" /> class.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> Authentication Method Item is enabled.</param>
        private AuthenticationMethodItemViewModel(bool isEnabled)
        {
            // The private constructor is chained from both public ones, so every item starts
            // editable and with the given enabled state before the protocol or package fields are
            // copied.
            this.MethodIsEnabled = isEnabled;
            this.IsReadOnly = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationMethodItemViewModel" /> class.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> Authentication Method Item is enabled.</param>
        /// <param name="protocol">Authentication protocol for this instance.</param>
        public AuthenticationMethodItemViewModel(bool isEnabled, AuthenticationProtocol protocol)
            : this(isEnabled)
        {
            // Checked before any member access so a null argument fails with the parameter name
            // rather than a NullReferenceException from the controller calls below.
            if (protocol == null)
            {
                throw new ArgumentNullException("protocol");
            }

            // The three Web Receiver flags are computed once here and have private setters, so
            // they do not follow later changes to the protocol.
            this.ProtocolChoice = protocol.ProtocolChoice;
            this.IsValidForWebReceiver = WebReceiversController.IsValidForWebReceiver(protocol);
            this.IsConfiguredIndependentlyForWebReceiver = WebReceiversController.IsConfiguredIndependentlyForWebReceiver(protocol);
            this.IsConfiguredViaAuthServiceForWebReceiver = WebReceiversController.IsConfiguredViaAuthServiceForWebReceiver(protocol);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationMethodItemViewModel" /> class.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> enable Authentication Method Item.</param>
        /// <param name="package">Authentication package for this instance.</param>
        public AuthenticationMethodItemViewModel(bool isEnabled, AuthenticationPackage package)
            : this(isEnabled)
        {
            // Same null guard as the protocol overload; both overloads fill the same four
            // properties, only from a package instead of a protocol.
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }

            this.ProtocolChoice = package.ProtocolChoice;
            this.IsValidForWebReceiver = WebReceiversController.IsValidForWebReceiver(package);
            this.IsConfiguredIndependentlyForWebReceiver = WebReceiversController.IsConfiguredIndependentlyForWebReceiver(package);
            this.IsConfiguredViaAuthServiceForWebReceiver = WebReceiversController.IsConfiguredViaAuthServiceForWebReceiver(package);
        }

        /// <summary>
        /// Gets or sets a value indicating whether Authentication Method Item is checked.
        /// </summary>
        /// <value><c>true</c> if [is checked]; otherwise, <c>false</c>.</value>
        public new bool IsChecked
        {
            get
            {
                // The base property is nullable; an indeterminate (null) state reads as unchecked,
                // so callers of this hiding property never see a third state.
                return base.IsChecked.HasValue && base.IsChecked.Value;
            }

            set
            {
                // Comparing as bool? means a base value of null is treated as different from
                // false, so assigning false to an indeterminate item still writes through and
                // clears the null.
                bool? nullableValue = value;
                if (base.IsChecked != nullableValue)
                {
                    // Only assigned on a real change, so any notification raised by the base
                    // setter is not repeated for the same value.
                    base.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name with access modifier.
        /// </summary>
        /// <value>The name item of the list.</value>
        public string NameWithAccessModifier { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the usage information, i.e. presence or absence of "(HTML 5)" label.
        /// </summary>
        /// <value>The usage information.</value>
        public string UsageInformation { get; set; }

        /// <summary>
        /// Gets or sets the feature identifier.
        /// WMI class id (ClassId) of the authentication extension configured for this module.
        /// For HTML 5, use the string "core.html5".
        /// </summary>
        /// <value>The feature identifier.</value>
        public string FeatureId { get; set; }

        /// <summary>
        /// Gets or sets the protocol choice.
        /// </summary>
        /// <value>The protocol choice.</value>
        public string ProtocolChoice { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Authentication Method Item is enabled.
        /// </summary>
        /// <value><c>true</c> if [is enabled]; otherwise, <c>false</c>.</value>
        public bool MethodIsEnabled
        {
            get
            {
                return this.methodIsEnabled;
            }

            set
            {
                // Notification is raised only when the value actually changes, so setting the same
                // value from the constructor or a binding does not trigger redundant UI updates.
                if (this.methodIsEnabled != value)
                {
                    this.methodIsEnabled = value;
                    this.OnPropertyChanged(() => this.MethodIsEnabled);
                }
            }
        }

        /// <summary>
        /// Gets or sets the information message.
        /// </summary>
        /// <value>The information message.</value>
        public string InfoMessage
        {
            get
            {
                return this.infoMessage;
            }

            set
            {
                // String comparison here is by value; assigning an equal string, or null when
                // already null, raises no change notification.
                if (this.infoMessage != value)
                {
                    this.infoMessage = value;
                    this.OnPropertyChanged(() => this.InfoMessage);
                }
            }
        }

        /// <summary>
        /// Gets or sets the warning message.
        /// </summary>
        /// <value>The warning message.</value>
        public string WarningMessage
        {
            get
            {
                return this.warningMessage;
            }

            set
            {
                if (this.warningMessage != value)
                {
                    this.warningMessage = value;
                    this.OnPropertyChanged(() => this.WarningMessage);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Authentication Method Item is read only.
        /// </summary>
        /// <value><c>true</c> if [is read only]; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                // The constructor sets this to false, which equals the field default, so no
                // notification is raised during construction.
                if (this.isReadOnly != value)
                {
                    this.isReadOnly = value;
                    this.OnPropertyChanged(() => this.IsReadOnly);
                }
            }
        }

        /// <summary>
        /// Gets or sets the configuration actions.
        /// </summary>
        /// <value>
        /// The configuration actions available for this authentication item.
        /// </value>
        public IList<AuthenticationExtensionActionBase> ConfigurationActions { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has configuration action(s).
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has configuration action(s); otherwise, <c>false</c>.
        /// </value>
        public bool HasConfigurationActions
        {
            get
            {
                // A null list and an empty list both report false, so callers need not distinguish
                // an unset list from one with no actions.
                return this.ConfigurationActions != null &&
                       this.ConfigurationActions.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid for Web Receiver.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid for Web Receiver; otherwise, <c>false</c>.
        /// </value>
        public bool IsValidForWebReceiver { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is configured independently for Web Receiver.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is configured independently for Web Receiver; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfiguredIndependentlyForWebReceiver { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is configured for Web Receiver via authentication service.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is configured for Web Receiver via authentication service; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfiguredViaAuthServiceForWebReceiver { get; private set; }

        /// <summary>
        /// Converts this instance to its debug string representation.
        /// </summary>
        /// <returns>Debug string representation of this instance</returns>
        /// <developers>This method is for debugging purposes only.</developers>
        [Localizable(false)]
        public override string ToString()
        {
            // IsChecked here is the hiding bool property, so an indeterminate base state prints as
            // False.
            return string.Format(
                "[Name: {0}] [NameWithAccessKey: {1}] [IsSelected: {2}] [FeatureClassId: {3}]",
                this.Name,
                this.NameWithAccessModifier,
                this.IsChecked,
                this.FeatureId);
        }
    }
}
