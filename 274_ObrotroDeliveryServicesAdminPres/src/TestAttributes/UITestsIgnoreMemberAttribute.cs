/*
 * Extends the class-level ignore attribute to name one member of the marked class that UI tests
 * should skip, together with its category.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.TestAttributes
{
    /// <summary>
    /// It is still applied to classes only, and may be repeated to list several members.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class UITestsIgnoreMemberAttribute : UITestsIgnoreClassAttribute
    {
        private readonly string name;

        public UITestsIgnoreMemberAttribute (string memberName, IgnoreCategory category)
            : base (category)
        {
            // The name is stored as given and is not checked against the class's real members.
            this.name = memberName;
        }

        public string MemberName
        {
            get
            {
                return name;
            }
        }
    }
}
