/*
 * Deployment step that creates an IIS application pool running under a given Windows account,
 * through the supplied IIS manager. CheckPrerequisites stops the deployment when a pool of that
 * name already runs the v4.0 managed runtime. Execute then creates the pool and, when the new pool
 * uses the app pool identity, restarts the application host helper service. Every failure in
 * Execute surfaces as AppPoolCreationFailedException, and RollBack leaves any created pool in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class CreateAppPoolStep : DeploymentStep
  {
    /// <summary>
    /// Compared against an existing pool's ManagedRuntimeVersion in CheckPrerequisites.
    /// </summary>
    public const string AspNet4ManagedRuntimeVersion = "v4.0";

    protected IIISManager IIISManager { get; set; }
    protected NTAccount AppPoolAccount { get; set; }
    protected string AppPoolName { get; set; }

    /// <summary>
    /// May be null or empty; it is passed straight to CreateAppPool, and only its presence, never
    /// its value, is written to the trace.
    /// </summary>
    protected string Password { get; set; }

    public CreateAppPoolStep(IIISManager manager, string appPoolName, NTAccount account, string password)
    {
      if (manager == null) throw new ArgumentNullException("manager");
      if (account == null) throw new ArgumentNullException("account");
      if (String.IsNullOrEmpty(appPoolName)) throw new ArgumentNullException("appPoolName");

      IIISManager = manager;
      AppPoolName = appPoolName;
      AppPoolAccount = account;
      Password = password;
    }

    public override void CheckPrerequisites()
    {
      IAppPool ap = IIISManager.FindAppPool(AppPoolName);
      // A pool with the same name but a different runtime version, such as "v2.0", passes this
      // check and is left for CreateAppPool to handle.
      if (ap != null && ap.ManagedRuntimeVersion == AspNet4ManagedRuntimeVersion)
      {
        Trace.WriteLine(string.Format("[CreateAppPoolStep] The Application pool named: {0} already exists: ", AppPoolName));
        throw new AppPoolAlreadyExistsException
        {
          AppPoolName = AppPoolName
        };
      }
    }

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      try
      {
        Trace.WriteLine(string.Format("[CreateAppPoolStep] Attempting to creating app pool: {0} with identity: {1} {2}", AppPoolName, AppPoolAccount.Value, (string.IsNullOrEmpty(Password) ? "(no password)" : "(with password)")));
        IAppPool newPool = IIISManager.CreateAppPool(AppPoolName, AppPoolAccount.Value, Password);

        //If the returned pool is null, we know it failed on iis side
        if (newPool != null)
        {
          Trace.WriteLine("[CreateAppPoolStep] App pool created");
          // The helper service restart happens only after a successful creation; if it throws, the
          // general catch below reports the step as failed even though the pool now exists.
          if (newPool.IsAppPoolIdentity())
          {
            Trace.WriteLine("[CreateAppPoolStep] The Application Pool is using the App Pool Identity, restart the Application Host Helper Service...");
            WebDeploymentExtensions.RestartApplicationHostHelperService();
            Trace.WriteLine("[CreateAppPoolStep] The Application Host Helper Service has been restarted.");
          }
        }
        else
        {
          Trace.WriteLine("[CreateAppPoolStep] Failed to create App pool.");
          throw new AppPoolCreationFailedException
          {
            AppPoolName = AppPoolName
          };
        }
      }
      catch (AppPoolCreationFailedException)
      {
        // Rethrown unchanged so the failure raised above for a null result is not wrapped a second
        // time by the general handler.
        throw;
      }
      catch (Exception e)
      {
        // Any other error, from the IIS manager or the service restart, is wrapped with the
        // original kept as the inner exception and the pool name attached.
        throw new AppPoolCreationFailedException(String.Empty, e)
        {
          AppPoolName = AppPoolName
        };
      }

      Trace.WriteLine("[CreateAppPoolStep] Step execution ends.");
    }

    public override void RollBack()
    {
      Trace.WriteLine("[CreateDefaultAppPoolStep] Rollback is not possible, do nothing.");
    }
  }
}
