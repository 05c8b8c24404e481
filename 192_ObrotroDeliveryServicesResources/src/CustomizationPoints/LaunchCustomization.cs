namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints
{
    using System.IO;

    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;

    using com.obrotro.wing;

    /// <summary>
    /// Customizes the launch.
    /// </summary>
    public class LaunchCustomization : BaseCustomizationPoint<ILaunchResultModifier>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchCustomization"/> class.
        /// </summary>
        /// <param name="modifier">The user implementation of <see cref="ILaunchResultModifier"/>.</param>
        public LaunchCustomization(ILaunchResultModifier modifier)
            : base(modifier, "Launch")
        {
        }

        /// <summary>
        /// Calls the <see cref="BaseCustomizationPoint{TModifier}.Modifier()"/> and validates its output before changing the original values.
        /// </summary>
        /// <param name="icaFile">The input ICA file.</param>
        /// <param name="data">Additional information requested by the customization.</param>
        /// <returns>The modified ICA file.</returns>
        public string Modify(string icaFile, CustomizationContextData data)
        {
            // The ICA text goes through the base Modify with ValidateIcaFile as its check. The
            // trailing false is a base-class option whose meaning is not visible here.
            return this.Modify<string>(icaFile, ica => this.Modifier.Modify(ica, data), this.ValidateIcaFile, false);
        }

        /// <summary>
        /// Validates the ica file to make sure that it was modified correctly
        /// </summary>
        /// <param name="icaFile">The ica file</param>
        private void ValidateIcaFile(string icaFile)
        {
            using (var reader = new StringReader(icaFile))
            {
                // The file is parsed only to check the result; the string is returned as given,
                // not the parsed object.
                var icaFileObject = ICAFile.fromReader(reader, false);
                // A launch file must name an application and must not serialize to zero bytes,
                // otherwise it is rejected.
                this.FailIfNull(icaFileObject.getAppName(), "{0} No app name set", this.TracingPrefix);
                FailIf(icaFileObject.getBytes().Length == 0, "{0} Empty ica file", this.TracingPrefix);
            }
        }
    }
}
