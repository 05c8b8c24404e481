namespace com.obrotro.wing.core {

    /// @since 3.0.0
    ///
    /// A RasterImageSubstituter allows overriding the generic image which the SF UI uses for managed desktops
    /// with something more relevant to FlexCast machines.
    ///
    /// The interface is currently designed to publically defined on the aggregator - this is because the
    /// individual sources are completely oblivious to reosurce image caching.
    public interface IResourceImageSubstituter {
        /// <summary>
        /// Returns false when there is no substitute; the out values are only meaningful when it
        /// returns true.
        /// </summary>
        bool GetResourceFullIcon(Resource resource, out IcoData fullIconData, out string fullIconHash);
    }
}
