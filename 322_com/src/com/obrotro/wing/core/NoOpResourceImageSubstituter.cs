namespace com.obrotro.wing.core
{
    /// <summary>
    /// Resource image substituter that performs no substitution.
    /// </summary>
    public class NoOpResourceImageSubstituter : IResourceImageSubstituter
    {
        /// <summary>
        /// Does nothing and returns false.
        /// </summary>
        public bool SetResourceFullIcon(Resource resource)
        {
            // False means no icon was substituted, so callers keep their own icon.
            return false;
        }

        /// <summary>
        /// Returns false, meaning icon substitution failed.
        /// </summary>
        public bool GetResourceFullIcon(Resource resource, out IcoData fullIconData, out string fullIconHash)
        {
            // Out parameters must be assigned, so both are set to null even though the result is
            // false.
            fullIconData = null;
            fullIconHash = null;

            return false;
        }
       
    }

}
