namespace Obrotro.StoreFront.FeatureToggle
{
    using System;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

    /// <summary>
    ///     Stops and starts the application pools that SetApplicationPools gathered, as the Windows services are.
    /// </summary>
    public abstract partial class FeatureStateCommandBase
    {
        private void StopApplicationPools()
        {
            this.ForEachApplicationPool("StopApplicationPools", (iisManager, pool) => iisManager.StopApplicationPool(pool));
        }

        private void StartApplicationPools()
        {
            this.ForEachApplicationPool("StartApplicationPools", (iisManager, pool) => iisManager.StartApplicationPool(pool));
        }

        private void ForEachApplicationPool(string name, Action<Obrotro.DeliveryServices.Web.IISInterfaces.IIISManager, string> action)
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::{1} Started for {2}", this.CmdletName, name, string.Join(",", this.WebApplicationPools)));
                if (this.WebApplicationPools.Count > 0)
                {
                    var iisManager = IisManagerFactory.Create();
                    foreach (var pool in this.WebApplicationPools)
                    {
                        action(iisManager, pool);
                    }
                }

                DSCmdletBase.TraceLine(string.Format("{0}::{1} completed", this.CmdletName, name));
            }
            catch (Exception ex)
            {
                this.LogExceptionInternal(ex);
            }
        }
    }
}
