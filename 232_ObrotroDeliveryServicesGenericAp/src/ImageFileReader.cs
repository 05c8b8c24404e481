/*
 * Reads an icon file located relative to the web application root and returns its bytes as IcoData
 * only after they parse as an icon. A missing location, a nonexistent file or unparseable bytes
 * each give null after a trace entry; only the parse failure is also logged as a warning. Path
 * mapping depends on the current HTTP context.
 */
using System;
using System.Drawing;
using System.IO;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Helpers;
using com.obrotro.wing;
using Icon = System.Drawing.Icon;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public class ImageFileReader : IImageReader
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public IcoData ReadIcoData(string imageLocation)
        {
            if (string.IsNullOrEmpty(imageLocation))
            {
                Tracer.WriteError("Ignoring missing image location");
                return null;
            }

            var context = HttpContextBaseUtilities.Current;

            // The "~/" prefix makes the location application-relative, so "images/app.ico" maps to
            // that file under the site's physical root.
            var applicationPath = context.Server.MapPath("~/" + imageLocation);

            if (!File.Exists(applicationPath))
            {
                Tracer.WriteError("Failed to find ico file at location '{0}'", applicationPath);
                return null;
            }

            var imageFileBytes = File.ReadAllBytes(applicationPath);

            if (!IsValidIco(imageFileBytes))
            {
                GenericApplicationsLogger.LogInvalidIcoFileError(applicationPath);
                Tracer.WriteError("Failed to load file at location '{0}' as ico", applicationPath);
                return null;
            }

            return new IcoData(imageFileBytes);
        }
        
        /// <summary>
        /// The bytes count as valid when an Icon can be built from them and its Size read; any
        /// exception along the way is traced and yields false.
        /// </summary>
        private static bool IsValidIco(byte[] content)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(content))
                {
                    using (Icon iconTest = new Icon(stream))
                    {
                        var size = iconTest.Size;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("Unable to parse icon file: " + ex);
            }

            return false;
        }
    }
}
