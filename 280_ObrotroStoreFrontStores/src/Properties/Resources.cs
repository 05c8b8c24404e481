namespace Obrotro.StoreFront.Stores.Properties {
    /// <summary>
    /// Strongly typed accessor class for the Obrotro.StoreFront.Stores.Properties.Resources string
    /// table; each property returns the string for the current Culture.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Created lazily on first use of ResourceManager and then reused for every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null until Culture is set; a null culture makes GetString use the current UI culture of
        /// the thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The check and the assignment are not locked, so two threads may each build a
                // manager; the last one stored wins, and both resolve the same strings.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's namespace and file name, or
                    // every GetString call below returns null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.StoreFront.Stores.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while attempting to add one or more to the specified Store.  Farms that have been added are {0}. Farm failed to add is/are {1}.
        /// </summary>
        internal static string AddFarmError {
            get {
                // Format string with two placeholders: {0} for the farms already added and {1} for
                // the farms that failed.
                return ResourceManager.GetString("AddFarmError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: The persistent default PNA service associated with the store was not found, definining a new persistent PNA service with this store as the default..
        /// </summary>
        internal static string ClearDefaultPnaNonExistsWarning {
            get {
                return ResourceManager.GetString("ClearDefaultPnaNonExistsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem clearing default PNA service.  Could not find an alternative to assign as the new default..
        /// </summary>
        internal static string ClearPnaError {
            get {
                return ResourceManager.GetString("ClearPnaError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem disabling PNAgent.  No changes will be made..
        /// </summary>
        internal static string DisablePnaError {
            get {
                return ResourceManager.GetString("DisablePnaError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem enabling PNAgent.  No changes will be made..
        /// </summary>
        internal static string EnablePnaError {
            get {
                return ResourceManager.GetString("EnablePnaError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error in Add-STFStoreFarm. Store could not be found from FarmName..
        /// </summary>
        internal static string FarmNotFoundError {
            get {
                // Returned when Add-STFStoreFarm cannot resolve a store from a farm name.
                return ResourceManager.GetString("FarmNotFoundError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The gateway could not be found.
        /// </summary>
        internal static string GatewayNotFound {
            get {
                // Shown as a warning by both unregister cmdlets when nothing matches the gateway
                // given; it does not stop the save.
                return ResourceManager.GetString("GatewayNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem registering the new store service.  No changes were made..
        /// </summary>
        internal static string NewStoreServiceError {
            get {
                return ResourceManager.GetString("NewStoreServiceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occured while attempting to register the specified Store for optimal launch through Gateway. FarmNames could not be found against against NetScaler Gateway &apos;{0}&apos;. Please verify the spelling of FarmNames..
        /// </summary>
        internal static string OptimalFarmNonExistentFarmsError {
            get {
                // Takes one placeholder, {0}, for the gateway name.
                return ResourceManager.GetString("OptimalFarmNonExistentFarmsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while attempting to to register the Gateway with the Store.  No changes were made..
        /// </summary>
        internal static string RegisterGatewayError {
            get {
                return ResourceManager.GetString("RegisterGatewayError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while attempting to register the Gateway with the Store.  No changes were made..
        /// </summary>
        internal static string RegisterOptimalGatewayError {
            get {
                return ResourceManager.GetString("RegisterOptimalGatewayError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem removing the store farm. No changes were made..
        /// </summary>
        internal static string RemoveFarmError {
            get {
                return ResourceManager.GetString("RemoveFarmError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem removing the store service..
        /// </summary>
        internal static string RemoveStoreError {
            get {
                return ResourceManager.GetString("RemoveStoreError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Using the Set-STFStoreFarm command, a new (orphaned) unadvertised farm at this store is being created requiring a new farm name. This farm will not show up in the Manage Delivery Controllers console.  Using Get-STFStoreFarms, pipe the resultant farm to this command and specify a farm name using the FarmName parameter.
        /// </summary>
        internal static string RemoveStoreFarmOrphanedFarmWarning {
            // Adds to SetStoreFarmOrphanedFarmWarning a direction to pipe the farm back with a
            // FarmName.
            get {
                return ResourceManager.GetString("RemoveStoreFarmOrphanedFarmWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The existing user farm server mappings will be replaced with those defined in the specified file.
        ///The existing user farm server mappings are:
        ///{0}
        ///The new user farm server mappings will be:
        ///{1}.
        /// </summary>
        internal static string ReplaceUserFarmMappings {
            get {
                // Takes two placeholders: {0} for the current user farm mappings and {1} for the
                // replacements.
                return ResourceManager.GetString("ReplaceUserFarmMappings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem attempting to set store farm configuration.  No changes were made..
        /// </summary>
        internal static string SetFarmError {
            get {
                return ResourceManager.GetString("SetFarmError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem attempting to set store configuration.  No changes were made..
        /// </summary>
        internal static string SetStoreError {
            get {
                return ResourceManager.GetString("SetStoreError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Using the Set-STFStoreFarm command, a new (orphaned) unadvertised farm at this store is being created. This farm will not show up in the Manage Delivery Controllers console.
        /// </summary>
        internal static string SetStoreFarmOrphanedFarmWarning {
            get {
                return ResourceManager.GetString("SetStoreFarmOrphanedFarmWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the specified site-to-site trust certificate file. No changes were made.
        /// </summary>
        internal static string SmartAccessTrustCertNotFound {
            get {
                return ResourceManager.GetString("SmartAccessTrustCertNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Store Receiver Exists.
        /// </summary>
        internal static string StoreDesktopApplianceExistsCaption {
            get {
                // Same text as StoreIsRDPCaption and StoreReceiverExistsCaption; changing one
                // leaves the others as they are.
                return ResourceManager.GetString("StoreDesktopApplianceExistsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: A window appliance already exists.  Disabling the window appliance.
        /// </summary>
        internal static string StoreDesktopApplianceExistsWarning {
            get {
                return ResourceManager.GetString("StoreDesktopApplianceExistsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Store Receiver Exists.
        /// </summary>
        internal static string StoreIsRDPCaption {
            get {
                return ResourceManager.GetString("StoreIsRDPCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: Windows client device type can be enabled only if the store is configured to offer Services Sites or disabled.  Disabling it now..
        /// </summary>
        internal static string StoreIsRDPWarning {
            get {
                // Used when the Windows client device type is forced off for the store.
                return ResourceManager.GetString("StoreIsRDPWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Store Receiver Exists.
        /// </summary>
        internal static string StoreReceiverExistsCaption {
            get {
                return ResourceManager.GetString("StoreReceiverExistsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: A receiver already exists.  Disabling the receiver.
        /// </summary>
        internal static string StoreReceiverExistsWarning {
            get {
                return ResourceManager.GetString("StoreReceiverExistsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Store Services doesn&apos;t exist in StoreFront.
        /// </summary>
        internal static string StoreServiceNotFoundError {
            get {
                // Lookup key and property name must stay identical, because GetString is keyed by
                // the literal string.
                return ResourceManager.GetString("StoreServiceNotFoundError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subscription Store not found..
        /// </summary>
        internal static string SubscriptionStoreNotFound {
            get {
                return ResourceManager.GetString("SubscriptionStoreNotFound", resourceCulture);
            }
        }
    }
}
