using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using System;
using System.Runtime.InteropServices;

namespace StoreCustomization_Enumeration
{

    /// <summary>
    /// This sample code shows a customization which modify the XML response data for various Enumeration Service API
    /// To prevent the original valude from being modified, please act accordingly in the methods of Modify() and ModifySingleApp()
    /// </summary>
    [Guid("EC24E3AF-6B75-4848-A09C-5473DA3862EB")]
    public class EnumerationResultModifier : IEnumerationResultModifier, IResultModifier
    {
        /// <summary>
        /// Returns the enumeration XML untouched; any rewrite here replaces what the store sends
        /// for the full application list.
        /// </summary>
        public string Modify(string valueToModify, CustomizationContextData context)
        {
            return valueToModify;
        }
        /// <summary>
        /// Same pass-through for a single application's XML, so both paths must change together to
        /// stay consistent.
        /// </summary>
        public string ModifySingleApp(string valueToModify, CustomizationContextData context)
        {
            return valueToModify;
        }

        public bool RunExtendedValidation
        {
            get { return false; } 
        }

        public bool ReturnOriginalValueOnFailure
        {
            // False means a failed modification does not fall back to the original XML.
            get { return false; }
        }
    }
}
