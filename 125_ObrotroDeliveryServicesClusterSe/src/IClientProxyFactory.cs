namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;
    using System.ComponentModel;

    using Obrotro.DeliveryServices.ClusterService.Contract;

    /// <summary>   Factory for creating proxy instances. </summary>
    [Localizable(false)]
    public interface IClientProxyFactory
    {
        #region Public Properties

        /// <summary>   Gets or sets the remote service URI. </summary>
        ///
        /// <value> The remote service URI. </value>
        Uri RemoteServiceUri { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>   Creates a new remote proxy instance. </summary>
        ///
        /// <param name="hostname"> The hostname. </param>
        /// <param name="timeout">  The timeout. </param>
        ///
        /// <returns>   The new remote proxy instance. </returns>
        IClusterJoin CreateProxyInstance(string hostname, TimeSpan timeout);

        /// <summary>   Creates a new remote proxy instance. </summary>
        ///
        /// <param name="hostname">     The hostname. </param>
        /// <param name="sendTimeout">  The send timeout. </param>
        /// <param name="openTimeout">  The open timeout. </param>
        /// <param name="closeTimeout"> The close timeout. </param>
        ///
        /// <returns>   The new remote proxy instance. </returns>
        IClusterJoin CreateProxyInstance(string hostname, TimeSpan sendTimeout, TimeSpan openTimeout, TimeSpan closeTimeout);

        /// <summary>   Creates a local proxy instance. </summary>
        ///
        /// <param name="timeout">  The timeout. </param>
        ///
        /// <returns>   The new local proxy instance. </returns>
        IClusterJoinLocal CreateProxyInstance(TimeSpan timeout);
        #endregion
    }
}
