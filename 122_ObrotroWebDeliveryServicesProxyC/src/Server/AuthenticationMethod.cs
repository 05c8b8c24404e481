namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// The sign-in methods an authMethods entry names; AuthMethodCollection.ToAuthMethodList parses
    /// each entry's ParseString into one of these.
    /// </summary>
    public enum AuthenticationMethod
    {
        ExplicitForms,
        IntegratedWindows,
        Certificate,
        GallaVik,
        FormsSaml,
        GenericForms,
        PostCredentials,
        ObneZo
    }
}
