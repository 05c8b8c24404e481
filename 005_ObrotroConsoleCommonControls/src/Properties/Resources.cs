using System.Globalization;
using System.Resources;

namespace Obrotro.Console.CommonControls.Properties
{
    /// <summary>
    /// The strings of Resources.resx, looked up in the current UI culture.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager ?? (_resourceManager = new ResourceManager(
                    "Obrotro.Console.CommonControls.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string Button_Close
        {
            get { return ResourceManager.GetString("Button_Close", Culture); }
        }

        public static string TreeNode_Error
        {
            get { return ResourceManager.GetString("TreeNode_Error", Culture); }
        }
    }
}
