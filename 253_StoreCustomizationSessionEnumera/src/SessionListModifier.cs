/*
 * Session list modifier with a fixed COM GUID that leaves values unchanged and opts out of
 * extended validation and original-value fallback.
 */
using System.Runtime.InteropServices;

using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;

namespace StoreCustomization_SessionEnumeration
{
    [Guid("EC24E3AF-6B75-4848-A09C-5473DA3862EB")]
    public class SessionListModifier : ISessionListModifier
    {
        public string Modify(string valueToModify, CustomizationContextData context)
        {
            // Returns the input as is, even when it is null, and never reads the context.
            return valueToModify;
        }

        public bool RunExtendedValidation
        {
            get
            {
                return false;
            }
        }

        public bool ReturnOriginalValueOnFailure
        {
            get
            {
                return false;
            }
        }
    }
}
