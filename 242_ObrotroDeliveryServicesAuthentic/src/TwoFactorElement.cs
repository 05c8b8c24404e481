/*
 * Binds the two-factor configuration element, with its enabled, waitForReissue and testMode
 * attributes, to runtime TwoFactorSettings and to the TwoFactorModel used by management code. Each
 * call moves values one way: the TwoFactorSettings property and Get read the attributes into new
 * objects, while Set overwrites all three attributes from a model. WaitForReissue uses
 * TimeSpanConverter to parse its text form into a TimeSpan.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    public class TwoFactorElement : ConfigurationElement, IConfigManagement
    {
        private const string EnabledPropertyName = "enabled";
        private const string WaitForReissuePropertyName = "waitForReissue";
        private const string TestModePropertyName = "testMode";
        #region configuration properties
        /// <summary>
        /// Indicates whether or not to do 2-factor authentication.
        /// </summary>
        [ConfigurationProperty(EnabledPropertyName,
            IsRequired = true,
            DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        /// <summary>
        /// How long to wait when resending the email or text messages.
        /// </summary>
        [ConfigurationProperty(WaitForReissuePropertyName,
            IsRequired = false,
            DefaultValue = "00:00:10")]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.TimeSpanConverter))]
        public TimeSpan WaitForReissue
        {
            // With no attribute in the file, the default string 00:00:10 is converted to a
            // TimeSpan of 10 seconds; a value such as 00:01:30 gives 90 seconds.
            get { return (TimeSpan)this[WaitForReissuePropertyName]; }
            set { this[WaitForReissuePropertyName] = value; }
        }

        /// <summary>
        /// Tells Gateway and StoreFront NOT to send email or text messages.
        /// </summary>
        [ConfigurationProperty(TestModePropertyName,
            IsRequired = false,
            DefaultValue = false)]
        public bool TestMode
        {
            get { return (bool)this[TestModePropertyName]; }
            set { this[TestModePropertyName] = value; }
        }
        #endregion

        #region configuration properties
        /// <summary>
        /// Renames WaitForReissue to ReissueWaitTime; each access builds a new settings object.
        /// </summary>
        public TwoFactorSettings TwoFactorSettings { get { return new TwoFactorSettings { Enabled = Enabled, ReissueWaitTime = WaitForReissue, TestMode = TestMode }; } }
        #endregion

        #region IConfigManagement membership
        /// <summary>
        /// Accepts only a TwoFactorModel; null throws ArgumentNullException and any other type
        /// throws NullReferenceException, both before anything is changed.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var model = configurationObject as Model.TwoFactorModel;
            if (model == null)
            {
                throw new NullReferenceException("twoFactor");
            }
            Enabled = model.Enabled;
            WaitForReissue = model.WaitForReissue;
            TestMode = model.TestMode;
        }

        public IConfigObject Get()
        {
            return new Model.TwoFactorModel()
                       {
                           Enabled = Enabled,
                           WaitForReissue = WaitForReissue,
                           TestMode = TestMode
                       };
        }
        #endregion

    }
}
