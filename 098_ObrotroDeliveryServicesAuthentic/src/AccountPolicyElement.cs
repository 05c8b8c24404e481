/*
 * Binds the two boolean attributes of the accountPolicy configuration element and converts them to
 * and from the store-front model policy object. Set loads values from a model object into the
 * element, and Get builds a new model object from the element.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    public class AccountPolicyElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// These names tie each ConfigurationProperty attribute to the indexer key its property
        /// reads and writes, so both uses must stay the same string.
        /// </summary>
        public const string UnlockAccountAttribute = "allowUnlockAccount";
        public const string PasswordResetAttribute = "allowResetPassword";
        [ConfigurationProperty(UnlockAccountAttribute, IsRequired = true, DefaultValue = false)]
        public bool AllowUnlockAccount
        {
            get { return (bool)this[UnlockAccountAttribute]; }
            set { this[UnlockAccountAttribute] = value; }
        }

        [ConfigurationProperty(PasswordResetAttribute, IsRequired = true, DefaultValue = false)]
        public bool AllowResetPassword
        {
            get { return (bool) this[PasswordResetAttribute]; }
            set { this[PasswordResetAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            // The fully qualified name is needed because this namespace has its own
            // AccountManagementPolicy class, and the simple name would resolve to that class.
            var defaults = configurationObject as Obrotro.StoreFront.Model.Authentication.AccountManagementPolicy;
            if (defaults == null)
            {
                // An object of any other type is rejected here before any value is copied.
                throw new NullReferenceException("AccountManagementPolicy");
            }
            AllowResetPassword = defaults.AllowResetPassword;
            AllowUnlockAccount = defaults.AllowUnlockAccount;
        }

        public IConfigObject Get()
        {
            // Each call builds a new model object, so changing it afterwards does not touch this
            // element.
            return new Obrotro.StoreFront.Model.Authentication.AccountManagementPolicy
            {
                AllowResetPassword = AllowResetPassword,
                AllowUnlockAccount = AllowUnlockAccount
            };
        }
    }
}
