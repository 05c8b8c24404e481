namespace com.obrotro.wing.core
{
    /// <summary>
    /// Marks what a resource can do (launch, session control...): a resource holds its behaviours
    /// by name.
    /// </summary>
    public interface Behavior
    {
    }
}
