using System;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using System.Runtime.InteropServices;

namespace StoreCustomization_Input
{
    // allows easy registration and protects against incompatible changes of the interface 
    [Guid("EC24E3AF-6B75-4848-A09C-5473DA3862EB")]
    public class InputModifier : IInputModifier
    {
        /// <summary>
        /// False, so no extra validation is requested after this modifier runs.
        /// </summary>
        public bool RunExtendedValidation => false;
        // Return the original value passed in instead of a default if a failure occurs. An example where this is important is if multiple modifiers are called in a chain.
        public bool ReturnOriginalValueOnFailure => false;

        /// <summary>
        /// Pass-through modifier: the three out values must all be assigned before returning, so
        /// each takes the matching part of the incoming context unchanged.
        /// </summary>
        public void Modify(out FarmSetsContext farmSetsContext, out DeviceInfo deviceInfo, out AccessConditions accessConditions, CustomizationContextData context)
        {
            farmSetsContext = context.FarmSetsContext;
            deviceInfo = context.DeviceInfo;
            accessConditions = context.AccessConditions;
        }
    }

}
