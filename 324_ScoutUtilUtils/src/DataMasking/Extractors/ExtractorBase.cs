/*
 * Base for the masking extractors. A subclass fills supportedFileNames with search patterns.
 * Extract then searches the directory tree for each pattern and passes every match to the
 * subclass's extract, along with the pattern that found it. A file matched by two patterns is
 * processed once for each.
 */
using System.Collections.Generic;
using System.IO;

namespace ScoutUtil.Utils.DataMasking.Extractors
{
    public abstract class ExtractorBase
    {
        // Every ExtractorBase must supply the following list, including supported extensions and file names
        protected List<string> supportedFileNames = new List<string>();
        public List<string> SupportedFileNames
        {
            get { return supportedFileNames; }
        }

        public void Extract(string directory, DataContext context)
        {
            foreach (string pattern in supportedFileNames)
            {
                // Searches all subdirectories, so files nested at any depth are included.
                string[] files = Directory.GetFiles(directory, pattern, SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    extract(pattern, file, context);
                }
            }
        }

        protected abstract void extract(string fileName, string file, DataContext context);
    }
}
