namespace com.obrotro.wing.core {
    /// A delegate representing a function that takes in a farm name as s string and a server name as
    /// a string and returns a boolean.
    /// @since 1.0.0
    /// @version 2.0
    public delegate bool Filter(string farmName, string serverName);
}
