/*
 * Keeps the list of authentication method items for an admin view and the selection, tooltip and
 * column state bound to it. The first SetAuthenticationMethodItems overload builds items either
 * from a site summary's protocols matched to deployed packages, or from the deployed packages
 * alone when there is no summary. It wires each item's IsChecked changes back to
 * OnItemCheckedChanged, which enables or disables the item's configuration actions, raises
 * AuthenticationMethodEnabledChanged and selects the item. The remote access and smart card
 * helpers find an item by protocol choice and force it checked and read-only, or release it. The
 * info tooltip is rebuilt whenever a non-empty list is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    public class AuthenticationMethodsViewModel : ControlViewModelBase, IAddEditRemoveListViewModel<AuthenticationMethodItemViewModel>
    {
        private AuthenticationMethodItemViewModel selectedAuthenticationMethod;
        private bool displaySettingsColumn;
        /// <summary>
        /// Compared with each item's ProtocolChoice using case-sensitive string Equals in
        /// GetMethodFor and SetMethodFor; the smart card constant below is used the same way.
        /// </summary>
        private const string GallaVikProtocolIdentifier = "GallaVik";
        private const string SmartCardProtocolIdentifier = "Certificate";
        /// <summary>
        /// Raised from OnItemCheckedChanged with the item's FeatureId and its new IsChecked value.
        /// </summary>
        public event AuthenticationMethodEnabledChangedHandler AuthenticationMethodEnabledChanged;

        /// <summary>
        /// Readonly and only refilled through Clear and AddRange, so anything bound to Items keeps
        /// the same collection instance across reloads.
        /// </summary>
        private readonly ObservableCollection<AuthenticationMethodItemViewModel> authenticationMethods = new ObservableCollection<AuthenticationMethodItemViewModel>();


        public AuthenticationMethodsViewModel()
        {
            DisplaySettingsColumn = false;
            // Starts non-null so the first SetAuthenticationMethodItems overload can call Clear on
            // it before any packages are supplied.
            DeployedAuthenticationPackages = new List<AuthenticationPackage>();
        }

        public string Description { get; set; }

        public string InfoToolTip { get; private set; }

        /// <summary>
        /// Returns the backing ObservableCollection itself, so callers see every later reload.
        /// </summary>
        public Collection<AuthenticationMethodItemViewModel> Items
        {
             get
            {
                return authenticationMethods;
            }
        }

        public AuthenticationMethodItemViewModel SelectedItem
        {
            get
            {
                return selectedAuthenticationMethod;
            }
            set
            {
                // Notifies only when a different reference is assigned, so re-selecting the
                // current item raises nothing.
                if (selectedAuthenticationMethod != value)
                {
                    selectedAuthenticationMethod = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public bool DisplaySettingsColumn
        {
            get
            {
                // Every read of this property is traced, including reads made by bindings.
                Logger.TraceInfo("DisplaySettingsColumn : {0}", displaySettingsColumn);
                return displaySettingsColumn;
            }
            set
            {
                if ( displaySettingsColumn != value )
                {
                    displaySettingsColumn = value;
                    OnPropertyChanged("DisplaySettingsColumn");
                }
            }
        }

        public bool HasSelectedItem
        {
            // Derived from SelectedItem on each read.
            get { return (!(SelectedItem == null)); }
        }

        internal List<AuthenticationPackage> DeployedAuthenticationPackages { get; private set; }

        internal List<AuthenticationMethodItemViewModel> CheckedItems
        {
            get
            {
                // Returns a new list on each call, so changes to it don't affect Items.
                return authenticationMethods.Where(am => am.IsChecked).ToList();
            }
        }

        internal List<AuthenticationMethodItemViewModel> ChangedItems
        {
            get
            {
                // Includes items whose current check state differs from MethodIsEnabled, in either
                // direction. For example, an item with MethodIsEnabled true that the user has
                // unchecked is returned, and so is an unchecked-enabled item that has been
                // checked.
                return authenticationMethods.Where(am => am.IsChecked != am.MethodIsEnabled).ToList();
            }
        }

        /// <summary>
        /// Null is skipped because the IsChecked handlers pass the sender through an 'as' cast.
        /// Actions are updated before the event is raised, and the item is selected last.
        /// </summary>
        internal void OnItemCheckedChanged(AuthenticationMethodItemViewModel changedItem)
        {
            if (changedItem != null)
            {
                SetExtensionActionEnabledForAuthMethod(changedItem);

                if (AuthenticationMethodEnabledChanged != null)
                {
                    AuthenticationMethodEnabledChanged(this,new AuthenticationMethodEnabledChangedEventArgs(changedItem.FeatureId, changedItem.IsChecked));
                }

                SelectedItem = changedItem;
            }
        }

        /// <summary>
        /// Locks or releases the item whose protocol choice matches the GallaVik constant; see
        /// SetMethodFor.
        /// </summary>
        internal void SetMethodForRemoteAccess(bool isEnabled)
        {
            SetMethodFor(GallaVikProtocolIdentifier, isEnabled);
        }

        /// <summary>
        /// Reports that item's MethodIsEnabled, or false when it is absent.
        /// </summary>
        internal bool GetMethodForRemoteAccess()
        {
            return GetMethodFor(GallaVikProtocolIdentifier);
            
        }

        internal void SetMethodForSmartCardAccess(bool isEnabled)
        {
            SetMethodFor(SmartCardProtocolIdentifier,isEnabled);
        }

        internal bool GetMethodForSmartCardAccess()
        {
            return GetMethodFor(SmartCardProtocolIdentifier);
        }

        /// <summary>
        /// A null authSummary takes the package-only branch, which the trace labels as dedicated.
        /// Items are built in full and swapped into the collection only at the end.
        /// </summary>
        internal void SetAuthenticationMethodItems(AuthenticationSiteSummary authSummary,
                                                   IList<AuthenticationPackage> deployedAuthenticationPackages,
                                                   IList<AuthenticationExtensionBase>
                                                       authenticationExtensions)
        {
            Trace.WriteLine(String.Format("[AuthenticationMethodsViewModel::SetAuthenticationMethodItems] Resetting methods for {0}", (authSummary == null) ? "dedicated" : authSummary.IISSiteDetails.VirtualPath));

            // If the argument is null, the list stays empty. The count check below then clears
            // Items and returns without rebuilding the tooltip.
            DeployedAuthenticationPackages.Clear();
            
            if (deployedAuthenticationPackages != null)
            {
                // Copies the caller's list so that later changes to it don't alter
                // DeployedAuthenticationPackages.
                DeployedAuthenticationPackages = deployedAuthenticationPackages.ToList();
            }

            if (DeployedAuthenticationPackages.Count <= 0)
            {
                Trace.WriteLine("[AuthenticationMethodsViewModel::SetAuthenticationMethodItems] No auth methods found");
                authenticationMethods.Clear();
                return;
            }
            
            var newItems = new List<AuthenticationMethodItemViewModel>();
            
            if (authSummary != null)
            {
                // A null extension list is treated as empty, so every item gets null
                // ConfigurationActions.
                var authExtensions = authenticationExtensions ?? new List<AuthenticationExtensionBase>();

                // Looked up once and passed to every extension that creates actions for this
                // summary.
                var storesUsingAuth = StoresController.GetStoresUsingAuthService(authSummary);

                // For each protocol in the summary, in summary order, this pipeline finds the
                // first deployed package with the same FeatureClassId, ignoring case. It drops
                // protocols that have no package or whose package has Display false. It then pairs
                // each protocol with the first matching extension and builds an item whose check
                // state comes from protocol.Enabled and whose names come from the package. For
                // example, an enabled protocol "abc" with a displayed package "ABC" yields a
                // checked item.
                foreach (var m in   authSummary.Protocols.Select(protocol => new { protocol, package = DeployedAuthenticationPackages.FirstOrDefault(p => p.FeatureClassId.Equals(protocol.FeatureClassId, StringComparison.InvariantCultureIgnoreCase)) })
                    .Where(a => a.package != null && a.package.Display)
                    .Select(a => new { a, extension = authExtensions.FirstOrDefault(authExtension => authExtension.FeatureClassId.Equals(a.protocol.FeatureClassId, StringComparison.InvariantCultureIgnoreCase)) })
                    .Select(a => new {a, extensionActions = (a.extension == null) ? null : a.extension.CreateAuthenticationContextActions(authSummary, storesUsingAuth)})
                    .Select(a => new AuthenticationMethodItemViewModel(a.a.a.protocol.Enabled, a.a.a.protocol) 
                      {
                        IsChecked = a.a.a.protocol.Enabled, 
                        NameWithAccessModifier = a.a.a.package.ProtocolDisplayNameWithAccessModifier, 
                        Name = a.a.a.package.ProtocolDisplayName, 
                        UsageInformation = a.a.a.protocol.UsageInformation,
                        FeatureId = a.a.a.protocol.FeatureClassId,
                        ConfigurationActions = a.extensionActions
                     }))
                {
                    Trace.WriteLine(String.Format("[AuthenticationMethodsViewModel::SetAuthenticationMethodItems] Item {0} Checked {1}",
                                                m.ProtocolChoice, m.IsChecked));

                    // Re-raises every property change of the item, under the same name, as a
                    // change on this view model.
                    m.PropertyChanged += (sender, e) => OnPropertyChanged(e.PropertyName);
                    // Only IsChecked changes are routed to OnItemCheckedChanged.
                    m.PropertyChanged += (sender, e) => 
                                        {
                                            if(e.PropertyName == "IsChecked")
                                            {
                                                OnItemCheckedChanged(sender as AuthenticationMethodItemViewModel);
                                            }
                                        };
                    
                    // Items configured per web receiver get the per-website notice as their
                    // initial info message.
                    if (m.IsConfiguredIndependentlyForWebReceiver)
                    {
                        m.InfoMessage = Properties.Resources.AuthenticationMethod_Warning_ConfigurePerWebsite;
                    }

                    newItems.Add(m);
                    // Sets the item's actions to match its starting check state; later changes go
                    // through OnItemCheckedChanged.
                    SetExtensionActionEnabledForAuthMethod(m);
                }
            }
            else
            {
                var authExtensions = authenticationExtensions ?? new List<AuthenticationExtensionBase>();
                
                // Without a summary, every displayed non-null package becomes an item in package
                // order, checked according to package.IsSelected. Extensions are asked for actions
                // with no summary and no stores.
                foreach(var x in DeployedAuthenticationPackages.Where(package => package != null && package.Display)
                    .Select(package => new {package, extension = authExtensions.FirstOrDefault(authExtension => authExtension.FeatureClassId.Equals(package.FeatureClassId, StringComparison.InvariantCultureIgnoreCase))})
                    .Select(a => new {a, extensionActions = (a.extension == null) ? null :  a.extension.CreateAuthenticationContextActions(null,null)})
                    .Select(a => new AuthenticationMethodItemViewModel(a.a.package.IsSelected,a.a.package) 
                    {
                        IsChecked = a.a.package.IsSelected, 
                        NameWithAccessModifier = a.a.package.ProtocolDisplayNameWithAccessModifier, 
                        Name = a.a.package.ProtocolDisplayName, 
                        UsageInformation = a.a.package.UsageInformation, 
                        FeatureId = a.a.package.FeatureClassId,
                        ConfigurationActions = a.extensionActions
                    }))
                {
                    Trace.WriteLine(String.Format("[AuthenticationMethodsViewModel::SetAuthenticationMethodItems] Item {0} Checked {1}",
                                x.ProtocolChoice, x.IsChecked));

                    // In this branch only the IsChecked routing is attached; other item property
                    // changes are not forwarded to this view model.
                    x.PropertyChanged += (sender, e) => 
                                        {
                                            if(e.PropertyName == "IsChecked")
                                            {
                                                OnItemCheckedChanged(sender as AuthenticationMethodItemViewModel);
                                            }
                                        };
                    
                    if (x.IsConfiguredIndependentlyForWebReceiver)
                    {
                        x.InfoMessage = Properties.Resources.AuthenticationMethod_Warning_ConfigurePerWebsite;
                    }

                    newItems.Add(x);
                    SetExtensionActionEnabledForAuthMethod(x);
                }
            }

            // Replaced only after all new items are built, so an exception while building leaves
            // the previous items in place.
            authenticationMethods.Clear();

            authenticationMethods.AddRange(newItems);
            SetInfoToolTipTextFromAuthenticationMethodItems();
        }

        /// <summary>
        /// Takes ready-made items as given. It attaches no PropertyChanged handlers and updates
        /// neither DeployedAuthenticationPackages nor action enablement. On null or empty input,
        /// Items is cleared and the tooltip keeps its previous text.
        /// </summary>
        internal void SetAuthenticationMethodItems(List<AuthenticationMethodItemViewModel> authMethodItems)
        {
            authenticationMethods.Clear();

            if ( (authMethodItems == null) || (authMethodItems.Count <= 0) )
            {
                return;
            }

            authenticationMethods.AddRange(authMethodItems);
            SetInfoToolTipTextFromAuthenticationMethodItems();
        }

        /// <summary>
        /// Sets each configuration action's Enabled to the item's IsChecked. It runs when an item
        /// is loaded and again on every check change.
        /// </summary>
        private void SetExtensionActionEnabledForAuthMethod(AuthenticationMethodItemViewModel authMethod)
        {
            if (authMethod.HasConfigurationActions)
            {
                foreach (var action in authMethod.ConfigurationActions)
                {
                    action.Enabled = authMethod.IsChecked;
                }
            }
        }

        /// <summary>
        /// Builds one block per item, with the name on one line and the usage text on the next, and
        /// blocks separated by a blank line. Items with empty usage text are skipped. For example,
        /// A with "a", B with "" and C with "c" give "A", "a", "", "C", "c" as lines.
        /// </summary>
        private void SetInfoToolTipTextFromAuthenticationMethodItems()
        {
            var sb = new StringBuilder();

            foreach (var authMethod in authenticationMethods)
            {
                var methodName = authMethod.Name;
                var methodDescription = authMethod.UsageInformation;

                if (string.IsNullOrEmpty(methodDescription))
                {
                    continue;
                }

                // The separator is added only between blocks, so the text neither starts nor ends
                // with blank lines.
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                    sb.AppendLine();
                }

                sb.Append(methodName);
                sb.AppendLine();
                sb.Append(methodDescription);
            }
            
            InfoToolTip = sb.ToString();

            Trace.WriteLine(String.Format("[AuthenticationMethodsViewModel::SetInfoToolTipTextFromAuthenticationMethods]\n{0}", InfoToolTip));
        }

        /// <summary>
        /// Returns MethodIsEnabled of the first item whose ProtocolChoice matches exactly, or false
        /// when the list is empty or nothing matches.
        /// </summary>
        private bool GetMethodFor(string protocolChoice)
        {
            if (authenticationMethods == null || authenticationMethods.Count <= 0)
            {
                return false;
            }
            AuthenticationMethodItemViewModel authMethodItem = authenticationMethods.FirstOrDefault(am => am.ProtocolChoice.Equals(protocolChoice));

            if (authMethodItem == null)
            {
                return false;
            }

            return authMethodItem.MethodIsEnabled;
        }

        /// <summary>
        /// Does nothing when the list is empty or no item matches, so calling it before items are
        /// loaded has no effect.
        /// </summary>
        private void SetMethodFor(string protocolChoice,bool isEnabled)
        {
            if (authenticationMethods == null || authenticationMethods.Count <= 0)
            {
                return;
            }

            AuthenticationMethodItemViewModel authMethodItem = authenticationMethods.FirstOrDefault(am => am.ProtocolChoice.Equals(protocolChoice));

            if (authMethodItem == null)
            {
                return;
            }

            // Enabling locks the item checked, and disabling unlocks it and unchecks it. If the
            // item raises PropertyChanged for IsChecked, handlers attached by the first overload
            // then run OnItemCheckedChanged.
            authMethodItem.IsReadOnly = isEnabled;
            authMethodItem.IsChecked = isEnabled;
            
            // When enabled, the item shows the required-for-remote-access warning with its name
            // and no info message.
            if (isEnabled)
            {
                authMethodItem.InfoMessage = null;
                authMethodItem.WarningMessage = string.Format(
                    Properties.Resources.AuthenticationMethod_Warning_MethodRequiredForRemoteAccess,
                    authMethodItem.Name); 
            }
            else 
            {
                // When disabled, items configured per web receiver get back their per-website info
                // message with the warning left untouched; for other items, both messages are
                // cleared.
                if (authMethodItem.IsConfiguredIndependentlyForWebReceiver)
            {
                authMethodItem.InfoMessage = Properties.Resources.AuthenticationMethod_Warning_ConfigurePerWebsite;
                } 
                else 
                {
                    authMethodItem.InfoMessage = null;
                    authMethodItem.WarningMessage = null;
        }
            }
        }
    }
}
