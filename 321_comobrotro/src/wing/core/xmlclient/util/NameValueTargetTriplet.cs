namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Simple class to hold three strings for a name, value and target.  The properties are immutable
    /// </summary>
    public class NameValueTargetTriplet
    {
        public NameValueTargetTriplet(string name, string value, string target)
        {
            Name = name;
            Value = value;
            Target = target;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public string Target { get; private set; }
    }
}
