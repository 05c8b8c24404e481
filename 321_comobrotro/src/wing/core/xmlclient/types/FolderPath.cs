using System;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// A folder path as a farm publishes it, in the form the folder tree reads: segments separated by
    /// one backslash each ('/' counts as one too), without a trailing separator; a leading
    /// backslash is kept.
    /// </summary>
    public sealed class FolderPath
    {
        private readonly string path;

        public FolderPath(string folder)
        {
            if (folder == null)
            {
                return;
            }
            var segments = folder.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            var leading = folder.Length > 0 && (folder[0] == '\\' || folder[0] == '/') ? "\\" : "";
            path = leading + string.Join("\\", segments);
        }

        /// <summary>Null for no folder.</summary>
        public override string ToString()
        {
            return path;
        }
    }
}
