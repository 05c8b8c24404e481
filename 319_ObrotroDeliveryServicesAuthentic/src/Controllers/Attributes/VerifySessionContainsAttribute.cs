/*
 * Guards an action by requiring that the session hold a value of a given type under a given key
 * before the action runs. Key and Type are set where the attribute is applied. If the session is
 * absent, the entry is null, or its object is not an instance of Type (a subclass counts), the
 * action is replaced with the localized session-id-invalid failure form. Several instances may
 * decorate one method, one per required entry.
 */
using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Inserts state context from post request inserts it 
    /// into session if it is absent
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public class VerifySessionContainsAttribute : ActionFilterAttribute
    {
        private string sessionKey;

        private Type sessionType;

        /// <summary>
        /// Key must be set before use. Reading it while unset throws InvalidOperationException, and
        /// assigning null or an empty string throws ArgumentOutOfRangeException.
        /// </summary>
        public string Key
        {
            get
            {
                if (sessionKey == null)
                {
                    throw new InvalidOperationException();
                }

                return sessionKey;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", "Key");
                }

                sessionKey = value;
            }
        }



        /// <summary>
        /// Type follows the same rule as Key. Reading it while unset throws
        /// InvalidOperationException, and assigning null throws ArgumentNullException.
        /// </summary>
        public Type Type
        {
            get
            {
                if (sessionType == null)
                {
                    throw new InvalidOperationException();
                }

                return sessionType;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Type");
                }

                sessionType = value;
            }
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var session = filterContext.HttpContext.Session;

            if (session != null)
            {
                var sessionValue = session[Key];

                if (sessionValue != null && sessionType.IsInstanceOfType(sessionValue))
                {
                    // session is aleady defined
                    return;
                }
            }

            filterContext.Result = FailureFormGenerator.GetFailureFormActionResult(AttributeUtils.GetRequestedCultures(filterContext),
                                                                                   AttributeUtils.GetAvailableCultures(),
                                                                                   "error-sessionid-invalid");
        }

        /// <summary>
        /// Two instances are equal only when Order, Key (compared ordinally, so case matters) and
        /// Type all match. Key and Type are read through their getters, so comparing an
        /// unconfigured instance throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VerifySessionContainsAttribute;

            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            if (!Key.Equals(other.Key, StringComparison.Ordinal))
            {
                return false;
            }

            return Type == other.Type;
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than shift, and shift tighter than XOR, so this
            // computes (Order*293) ^ (Key<<8) ^ (Type<<16). With the default Order of -1 the first
            // term is -293, and overflow wraps in the default unchecked context.
            return Order.GetHashCode() * 293 ^ (Key.GetHashCode() << 8) ^ (Type.GetHashCode() << 16);
        }
    }
}
