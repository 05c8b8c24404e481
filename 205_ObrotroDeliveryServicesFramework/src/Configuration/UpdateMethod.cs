namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration
{    
    /// <summary>
    /// Names the ways a .NET config can be updated; MergeConfigurationStep picks its method from
    /// the merge file name instead.
    /// </summary>
    public enum UpdateMethod
    {
        /// <summary>
        /// Update .net config using XMLModifier tool
        /// </summary>
        XmlModifier,
        /// <summary>
        /// Update .net config using XSLT
        /// </summary>
        XslTransform,
        /// <summary>
        /// Replace existing configuration with xml 
        /// </summary>
        ReplaceExisting,
        /// <summary>
        /// Use existing configuration and don't modify
        /// </summary>
        UseExisting,
    }
}
