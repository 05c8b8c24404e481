/*
 * Parse checks that the source exists, lets acceptFile pick the files this parser handles and then
 * calls parse. Results are strings: an empty one means success or not handled, anything else is an
 * error message, and exceptions become their message.
 */
using System;
using System.IO;

namespace ScoutUtil.Utils.DataMasking.Parsers
{
    public abstract class ParserBase 
    {

        protected abstract bool acceptFile(string path);
        protected abstract string parse(string sourcePath, string targetPath, DataContext context);

        public string Parse(string sourcePath, string targetPath, DataContext context)
        {
            try
            {
                if (!File.Exists(sourcePath))
                {
                    return "The file does not exist!";
                }
                if (acceptFile(sourcePath))
                {
                    // A null or blank target means the source is rewritten in place, which is how
                    // Worker calls it.
                    if (targetPath == null || targetPath.Trim() == string.Empty)
                    {
                        targetPath = sourcePath;
                    }
                    if (!Directory.Exists(Path.GetDirectoryName(targetPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    }
                    return parse(sourcePath, targetPath, context);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "";
        }
    }
}
