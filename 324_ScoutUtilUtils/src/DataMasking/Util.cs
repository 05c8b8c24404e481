/*
 * Detects a file's text encoding from its byte order mark, falling back to Encoding.Default when
 * the file cannot be read.
 */
using System.IO;
using System.Text;
using System.Windows;

namespace ScoutUtil.Utils.DataMasking
{
    public static class Util
    {        
        public static Encoding GetFileEncoding(string filePath)
        {
            try
            {
                using (var reader = new StreamReader(filePath, true))
                {
                    // Peek forces a read, so CurrentEncoding reflects any byte order mark that was
                    // found.
                    reader.Peek();
                    return Encoding.GetEncoding(reader.CurrentEncoding.BodyName);
                }
            }            
            catch
            {
                return Encoding.Default;
            }
        }
    }
}
