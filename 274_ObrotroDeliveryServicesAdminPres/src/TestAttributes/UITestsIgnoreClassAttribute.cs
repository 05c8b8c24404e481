/*
 * Marks a class so that UI tests skip it, recording the reason category in a read-only value. The
 * attribute may be applied many times and is inherited.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.TestAttributes
{
    [AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class UITestsIgnoreClassAttribute : Attribute
    {
        /// <summary>
        /// Set once in the constructor and never changed.
        /// </summary>
        private readonly IgnoreCategory category;

        public UITestsIgnoreClassAttribute (IgnoreCategory category)
        {
            this.category = category;
        }

        public IgnoreCategory Category
        {
            get
            {
                return category;
            }
        }
    }
}
