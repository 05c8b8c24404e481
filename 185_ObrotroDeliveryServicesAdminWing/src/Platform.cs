/*
 * Defines the farm type enumeration and the Platform descriptor that pairs a farm type with
 * localized captions and text. Four static Platform instances exist, but AvailablePlatforms holds
 * only two of them. FarmSettings uses that list for its default, and ForFarmType uses it for
 * lookups. Platform equality and hashing depend only on FarmType, so two instances with different
 * captions but the same type are equal.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Wing.Model.Properties;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public enum FarmType
    {
        XenApp = 0,
        RalveVan = 1,
        AppController = 2,
        VDIinaBox = 3,
        CloudGatewayEnterprise = 4,
        /// <summary>Discovery and basic farms: the create-store wizard leaves them off its XML service page.</summary>
        DiscoveryFarm = 5,
        BasicFarm = 6,
        /// <summary>
        /// These two names are aliases that share values 2 and 3 with AppController and VDIinaBox.
        /// Comparisons and switch cases cannot tell an alias from its original.
        /// </summary>
        XenMobileServer = AppController,
        VDIInABox = VDIinaBox
    }

    public class Platform
    {
        public FarmType FarmType { get; set; }
        public string Caption { get; set; }
        public string DisplayName { get; set; }
        public string InfoText { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The display strings come from Resources when the class is first initialised, so they use
        /// the culture in effect at that moment.
        /// </summary>
        public static Platform RalveVan = new Platform
                                            {
                                                Caption = Resources.Platform_RalveVan,
                                                FarmType = FarmType.RalveVan,
                                                DisplayName = Resources.Platform_RalveVan_DisplayName,
                                                Description = Resources.Platform_RalveVan_Description
                                            };

        public static Platform XenApp = new Platform
                                        {
                                            Caption = Resources.Platform_XenApp,
                                            FarmType = FarmType.XenApp,
                                            DisplayName = Resources.Platform_XenApp_DisplayName,
                                            Description = Resources.Platform_XenApp_Description
                                        };

        public static Platform XenMobile = new Platform
                                           {
                                               Caption = Resources.Platform_XenMobile,
                                               FarmType = FarmType.AppController,
                                               DisplayName = Resources.Platform_XenMobile_DisplayName,
                                               Description = Resources.Platform_XenMobile_Description
                                           };

        public static Platform VDIinaBox = new Platform
                                           {
                                               Caption = Resources.Platform_VDIinaBox,
                                               FarmType = FarmType.VDIinaBox,
                                               DisplayName = Resources.Platform_VDIinaBox_DisplayName,
                                               Description = Resources.Platform_VDIinaBox_Description
                                           };

        [Localizable(false)]
        public override string ToString()
        {
            // Renders the caption and then the enum name, for example "Caption (RalveVan)".
            return string.Format("{0} ({1})", Caption, FarmType);
        }

        public bool Equals(Platform other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Only FarmType is compared. Caption, DisplayName, InfoText and Description are
            // ignored.
            return Equals(other.FarmType, FarmType);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check rejects subclass instances even when their FarmType matches.
            if (obj.GetType() != typeof(Platform))
            {
                return false;
            }
            return Equals((Platform)obj);
        }

        public override int GetHashCode()
        {
            // Hashing on FarmType alone keeps the hash consistent with Equals.
            return FarmType.GetHashCode();
        }

        /// <summary>
        /// Stays null until AvailablePlatforms is first read. After that it holds one shared list.
        /// </summary>
        private static List<Platform> platforms;

        public static List<Platform> AvailablePlatforms
        {
            get
            {
                // Only RalveVan and XenApp are offered, in that order. The XenMobile and
                // VDIinaBox instances never appear in this list.
                if (platforms == null)
                {
                    // The cached list is returned itself, not a copy. Anything added or removed
                    // through it is seen by every later caller, including the FarmSettings default
                    // and ForFarmType.
                    platforms = new List<Platform>();
                    platforms.Add(RalveVan);
                    platforms.Add(XenApp);
                }
                return platforms;
            }
        }

        public static Platform ForFarmType(FarmType farmType)
        {
            // Returns null for any farm type missing from AvailablePlatforms. For example,
            // AppController gives null even though the XenMobile instance carries that type.
            return AvailablePlatforms.FirstOrDefault(p => p.FarmType == farmType);
        }
    }
}
