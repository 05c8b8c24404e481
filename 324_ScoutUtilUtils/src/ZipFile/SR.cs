/*
 * Message text for exceptions raised by the zip and buffer-pool code, such as an entry that would
 * extract outside the destination folder.
 */
namespace ScoutUtil.Utils.ZipFile
{
    public static class SR
    {
        // Exceptions
        public const string ArgumentException_BufferNotFromPool = "The buffer is not associated with this pool and may not be returned to it.";
        public const string IO_ExtractingResultsInOutside         = "Extracting Zip entry would have resulted in a file outside the specified destination directory.";
        public const string IO_DirectoryNameWithData = "Zip entry name ends in directory separator character but contains data.";
    }
}
