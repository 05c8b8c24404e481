/*
 * Supplies a controller with an IExplicit instance before the action runs, as an MVC action
 * filter. When FromSession is set, it reads the instance from session state under a fixed key;
 * otherwise it creates one from a factory got through the service locator. If the controller is
 * not an IExplicitLogicConsumer, or no instance can be got, EndSession sets a status-code result
 * and clears and abandons the session. Equals and GetHashCode compare only Order and FromSession.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Web;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes
{
  /// <summary>
  /// When applied to a controller will ensure that the controller is supplied with a IExplicit logic class
  /// </summary>
  [Localizable(false)]
  [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
  public class ExplicitLogicConsumerAttribute : ActionFilterAttribute
  {
    /// <summary>
    /// this constructor always resets FromSession
    /// </summary>
    public ExplicitLogicConsumerAttribute()
    {
      // With the default, logic comes from the factory; usages set FromSession = true to read it
      // from session instead.
      FromSession = false;
    }

    /// <summary>
    /// Session key name for session state storage
    /// </summary>
    public static readonly string ExplicitLogicSessionKey = "ObneZo:ExplicitLogic";

    /// <summary>
    /// Value indicating whether or not the IExplicit logic should be consumed from session state
    /// </summary>
    public bool FromSession
    {
      get;
      set;
    }

    public override void OnActionExecuting(ActionExecutingContext filterContext)
    {
      var consumer = filterContext.Controller as IExplicitLogicConsumer;

      if (consumer == null)
      {
        TraceHelper.Tracer.WriteError("Misconfigured controller, not IExplicitLogicConsumer: {0}", filterContext.Controller.GetType().Name);
        EndSession(filterContext, HttpStatusCode.InternalServerError, "Controller does not implement IExplicitLogicConsumer");
      }
      else
      {
        IExplicit logic = null;

        if (FromSession)
        {
          TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: from session");
          HttpSessionStateBase session = filterContext.HttpContext.Session;
          if (session != null)
          {
            // The as cast gives null both when the key is missing and when the stored object is
            // not an IExplicit, so both cases reach the BadRequest below.
            logic = session[ExplicitLogicSessionKey] as IExplicit;
          }

          if (logic == null)
          {
            TraceHelper.Tracer.WriteError("ExplicitLogicConsumer: no logic found");
            EndSession(filterContext, HttpStatusCode.BadRequest, "ExplicitLogicConsumer: no logic found");
          }
        }
        else
        {
          TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: from route data");
          // A null return is treated as no registered factory and ends the request with a server
          // error.
          var factory = ServiceLocation.GetInstanceOrDefault<ExplicitFactory>();
          if (factory == null)
          {
            TraceHelper.Tracer.WriteError("ExplicitLogicConsumer: no provider found");
            EndSession(filterContext, HttpStatusCode.InternalServerError, "Missing ExplicitFactory");
          }
          else
          {
            TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: creating");
            logic = factory.CreateInstance();
          }
        }

        TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: setting on controller");
        // Also reached after a failed session lookup or a missing factory, so the controller is
        // then given null; the Result already set by EndSession keeps the action from running.
        consumer.ExplicitLogic = logic;
      }

      base.OnActionExecuting(filterContext);
    }

    private static void EndSession(ActionExecutingContext filterContext, HttpStatusCode status, string message)
    {
      // The message overload is used only for a non-empty message; each caller here passes one.
      filterContext.Result = String.IsNullOrEmpty(message) ?
        (ActionResult)new HttpStatusActionResult(status) : new HttpStatusActionResult(status, message);

      HttpSessionStateBase session = filterContext.HttpContext.Session;
      if (session != null)
      {
        // Clearing first removes stored items such as the session logic at once, before Abandon
        // ends the session.
        session.Clear();
        session.Abandon();
      }
    }

    public override bool Equals(object obj)
    {
      var oth = obj as ExplicitLogicConsumerAttribute;
      if (ReferenceEquals(oth, null)) { return false; }

      if (Order != oth.Order) { return false; }
      if (FromSession != oth.FromSession) { return false; }

      return true;
    }

    public override int GetHashCode()
    {
      // Matches Equals by hashing only Order and FromSession; for example, Order 1 with
      // FromSession true gives 1 ^ (1 << 8) = 257.
      return ((Order.GetHashCode()) ^ (FromSession.GetHashCode() << 8));
    }
  }
}
