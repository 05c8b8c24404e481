/*
 * Implements a launch result modifier that leaves results untouched: Modify ignores the context,
 * and both flag properties report false.
 */
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using System.Runtime.InteropServices;

namespace StoreCustomization_Launch
{
    /// <summary>
    /// The GUID value is used to configure the Win32 CustomizationProvider
    /// located in ObrotroDeliveryServices\xxx\POP\Apps/Services/ResourcesFarm/CustomizationProvider.exe.config
    /// </summary>
    [Guid("EC24E3AF-6B75-4848-A09C-5473DA3862EB")]
    public class LaunchResultModifier : ILaunchResultModifier
    {
        public string Modify(string valueToModify, CustomizationContextData context)
        {
            // Returns the input reference as given, so a null input comes back as null.
            return valueToModify;
        }

        /// <summary>
        /// Always false, with no state or input that changes it.
        /// </summary>
        public bool RunExtendedValidation
        {
            get { return false; }
        }

        public bool ReturnOriginalValueOnFailure
        {
            get { return false; }
        }
    }
}
