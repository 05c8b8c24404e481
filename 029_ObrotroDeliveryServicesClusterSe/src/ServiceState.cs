namespace Obrotro.DeliveryServices.ClusterService.Service
{
    /// <summary>
    /// Where this server stands in a join, as the joiner or as the authorizer.
    /// </summary>
    public enum ServiceState
    {
        Idle,
        PasscodeMismatch,
        JoinInitiated,
        Authorizing,
        Authorized,
        AwaitingJoinerConfirmation,
        ConfiguringJoiner,
        ConfirmingJoinerConfiguration,
        AuthorizerConfiguring,
        Success,
        Failure,
        Timeout
    }
}
