// Unpacks the CDC (diagnostic collector) tool that ships as a zip beside Scout.
using System;
using System.IO;
using System.Reflection;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils
{
    public static class CdcUtil
    {
        private static readonly string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public static string CdcZipFullPath => Path.Combine(exeFolder, "CDC.zip");

        public static string CdcToolPath => Path.Combine(exeFolder, "CDC");

        /// <summary>
        /// Unpacks the zip into CdcToolPath, replacing what is there; a failure is only logged.
        /// </summary>
        public static void GetCdcTool()
        {
            try
            {
                if (Directory.Exists(CdcToolPath))
                {
                    Directory.Delete(CdcToolPath, true);
                }
                System.IO.Compression.ZipFile.ExtractToDirectory(CdcZipFullPath, CdcToolPath);
            }
            catch (Exception ex)
            {
                Logging.Error("Extract cdc tool failed: " + ex.Message);
            }
        }
    }
}
