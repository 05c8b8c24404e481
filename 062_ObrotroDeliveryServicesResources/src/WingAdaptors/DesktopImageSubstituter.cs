/*
 * Supplies one fixed icon for desktop resources. The icon bytes are read once at construction, by
 * default from App_Data through the current HTTP context, and wrapped as IcoData with a Base64
 * hash. GetResourceFullIcon hands that pair back for any resource of the desktop type. It gives
 * nothing for other resources, or when no image was loaded.
 */
using System;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.Web.Helpers;
using com.obrotro.wing;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class DesktopImageSubstituter : IResourceImageSubstituter
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private const String DesktopImageVirtualPath = "~/App_Data/Desktop.ico";

        private readonly bool enabled;
        private readonly IcoData desktopFullIconData;
        private readonly String desktopFullIconHash;

        /// <summary>
        /// A missing file or any read error yields null, which disables substitution instead of
        /// failing construction.
        /// </summary>
        public DesktopImageSubstituter()
            : this(FindDesktopImage())
        {
        }

        public DesktopImageSubstituter(Byte[] desktopIcoImage)
        {
            if (desktopIcoImage == null)
            {
                enabled = false;
                desktopFullIconData = null;
                desktopFullIconHash = null;
            }
            else
            {
                enabled = true;
                desktopFullIconData = new IcoData(desktopIcoImage);
                desktopFullIconHash = Convert.ToBase64String(FullIconHashGenerator.GetHashFromIcoData(desktopFullIconData));
            }
        }

        public bool GetResourceFullIcon(Resource resource, out IcoData fullIconData, out string fullIconHash)
        {
            // A disabled instance never matches, so even a desktop gets false and null outputs.
            var icon = enabled && IsDesktop(resource);
            fullIconData = icon ? desktopFullIconData : null;
            fullIconHash = icon ? desktopFullIconHash : null;
            return icon;
        }

        private static Byte[] FindDesktopImage()
        {
            String path = null;
            try
            {
                // Any failure here, including resolving the virtual path, is caught below and
                // becomes a null result.
                path = HttpContextBaseUtilities.Current.Server.MapPath(DesktopImageVirtualPath);
                if (!File.Exists(path))
                {
                    Tracer.WriteInformation("Failed to find desktop image at: {0}, ignoring.", path);
                    return null;
                }
                return File.ReadAllBytes(path);
            }
            catch (Exception ex)
            {
                // path is still null if MapPath itself threw, so the virtual path is logged
                // instead.
                Tracer.WriteError("Failed to read desktop image data at {0} : {1}", path ?? DesktopImageVirtualPath, ex);
                return null;
            }
        }

        private static bool IsDesktop(Resource resource)
        {
            // A resource matches when any of its resource types equals the desktop type string.
            return resource.GetResourceTypes().Contains("Obrotro.MPS.Desktop");
        }
    }
}
