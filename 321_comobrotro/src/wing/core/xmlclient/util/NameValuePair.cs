namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Simple class to hold two strings for a Name value pair.  The properties are immutable
    /// </summary>
    public class NameValuePair
    {
        public NameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }
    
}
