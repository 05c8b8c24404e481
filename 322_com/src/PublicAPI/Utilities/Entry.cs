namespace PublicAPI.Utilities
{
    /// <summary>
    /// A cached value with the validity tag it was stored under.
    /// </summary>
    internal sealed class Entry<TTag, TData>
    {
        public Entry(TTag validityTag, TData data)
        {
            this.ValidityTag = validityTag;
            this.Data = data;
        }

        public TTag ValidityTag { get; private set; }

        public TData Data { get; private set; }
    }
}
