using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.StoreFront.Model.Store
{
    [Description("A .NET class representing the configuration of Enumeration settings in a StoreFront Store service")]
    public class Enumeration : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        /// <summary>
        /// Specifies whether to use the enhanced feed enumeration.
        /// </summary>
        public bool EnhancedEnumeration { get; set; }

        /// <summary>
        /// Specifies the maximum concurrent enumerations.
        /// </summary>
        public int MaximumConcurrentEnumerations { get; set; }

        /// <summary>
        /// Specifies the minimum farms required for enhanced enumeration. 
        /// <para>(must be a value between 1 and 100)</para>
        /// </summary>
        public int MinimumFarmsRequiredForConcurrentEnumeration { get; set; }

        /// <summary>
        /// Specifies that "full" icon data is requested in the Enhanced Published Resources response
        /// </summary>
        public RequestFullIconData RequestFullIconData { get; set; }

        /// <summary>
        /// Specifies that a list of pixel sizes and preferences of the high color image size (either smallest or largest)
        /// </summary>
        public Dictionary<string, int> RequestedHighColorIcons { get; set; }

        /// <summary>
        /// Specifies the types to include when performing fitering.
        /// <para>(types are Applications or Desktops)</para>
        /// </summary>
        public string FilterByTypesInclude { get; set; }

        /// <summary>
        /// Specifies the keywords to include when performing filtering
        /// </summary>
        public string FilterByKeywordsInclude { get; set; }

        /// <summary>
        /// Specifies the keywords to exclude when performing filtering
        /// </summary>
        public string FilterByKeywordsExclude { get; set; }

        /// <summary>
        /// Specifies whether to treat desktops as applications.
        /// </summary>
        public bool TreatDesktopsAsApps { get; set; }

        /// <summary>
        /// Specifies the authenticator for filtering.
        /// <para>The authenticator specified in the "Svc" (Program Neighbourhood), "PNAgent" (Obrotro XML), or "StoreFront".</para>
        /// </summary>
        public string Authenticator { get; set; }

        /// <summary>
        /// Defaults: enhanced enumeration on, a minimum of 3 farms for concurrent enumeration, and
        /// FullAndMulti icon data.
        /// </summary>
        public Enumeration()
        {
            this.EnhancedEnumeration = true;
            // The XML comment gives 1 to 100 as the range for this value, but nothing here
            // enforces it.
            this.MinimumFarmsRequiredForConcurrentEnumeration = 3;
            this.RequestFullIconData = RequestFullIconData.FullAndMulti;
        }

        public Enumeration Clone()
        {
            return new Enumeration()
                {
                    EnhancedEnumeration = EnhancedEnumeration,
                    MaximumConcurrentEnumerations = MaximumConcurrentEnumerations,
                    MinimumFarmsRequiredForConcurrentEnumeration = MinimumFarmsRequiredForConcurrentEnumeration,
                    RequestFullIconData = RequestFullIconData,
                    RequestedHighColorIcons = RequestedHighColorIcons != null ? new Dictionary<string, int>(RequestedHighColorIcons) : null,
                    FilterByKeywordsExclude = FilterByKeywordsExclude,
                    FilterByKeywordsInclude = FilterByKeywordsInclude,
                    FilterByTypesInclude = FilterByTypesInclude,
                    TreatDesktopsAsApps = TreatDesktopsAsApps,
                    Authenticator = Authenticator
                };
        }

        public override string ToString()
        {
            // Only the four core settings appear in the output; filters and the authenticator are
            // left out.
            return string.Format("EE:{0},MCE:{1},MFR:{2},RFID:{3}", this.EnhancedEnumeration,
                                 this.MaximumConcurrentEnumerations,
                                 this.MinimumFarmsRequiredForConcurrentEnumeration, this.RequestFullIconData);
        }
    }
}
