using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.DeliveryServices.Admin.Wing.Model.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Obrotro.DeliveryServices.Admin.Wing.Model.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Platform_VDIinaBox
        {
            get { return ResourceManager.GetString("Platform_VDIinaBox", resourceCulture); }
        }

        public static string Platform_VDIinaBox_Description
        {
            get { return ResourceManager.GetString("Platform_VDIinaBox_Description", resourceCulture); }
        }

        public static string Platform_VDIinaBox_DisplayName
        {
            get { return ResourceManager.GetString("Platform_VDIinaBox_DisplayName", resourceCulture); }
        }

        public static string Platform_XenApp
        {
            get { return ResourceManager.GetString("Platform_XenApp", resourceCulture); }
        }

        public static string Platform_XenApp_Description
        {
            get { return ResourceManager.GetString("Platform_XenApp_Description", resourceCulture); }
        }

        public static string Platform_XenApp_DisplayName
        {
            get { return ResourceManager.GetString("Platform_XenApp_DisplayName", resourceCulture); }
        }

        public static string Platform_RalveVan
        {
            get { return ResourceManager.GetString("Platform_RalveVan", resourceCulture); }
        }

        public static string Platform_RalveVan_Description
        {
            get { return ResourceManager.GetString("Platform_RalveVan_Description", resourceCulture); }
        }

        public static string Platform_RalveVan_DisplayName
        {
            get { return ResourceManager.GetString("Platform_RalveVan_DisplayName", resourceCulture); }
        }

        public static string Platform_XenMobile
        {
            get { return ResourceManager.GetString("Platform_XenMobile", resourceCulture); }
        }

        public static string Platform_XenMobile_Description
        {
            get { return ResourceManager.GetString("Platform_XenMobile_Description", resourceCulture); }
        }

        public static string Platform_XenMobile_DisplayName
        {
            get { return ResourceManager.GetString("Platform_XenMobile_DisplayName", resourceCulture); }
        }
    }
}
