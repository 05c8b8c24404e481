using System;
using System.Web.Mvc;
using System.Web;

namespace Obrotro.Web.AuthenticationManager
{
	/// <summary>
	/// A simple interface to use with the AuthManagerConsumerAttribute whose sole purpose is 
	/// to enable assignment of an auth context.  We don't want to couple the webtemplate to the webproxies
	/// so use this interface to provide an interface port that's easy to add
	/// 
	/// <seealso cref="AuthManagerConsumerAttribute" />
	/// </summary>
	public interface IAuthManagerConsumer
	{
		/// <summary>
		/// Assigned by AuthManagerConsumerAttribute before each action runs.
		/// </summary>
		AuthManager AuthManager { get; set; }
	}

	/// <summary>
	/// Use this attribute on Controller classes to assign an instantiated AuthManager(session) object
	/// for you Controller to use
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class AuthManagerConsumerAttribute : ActionFilterAttribute
	{
		public override void OnActionExecuting(ActionExecutingContext filterContext)
		{
			// Controllers that do not implement IAuthManagerConsumer cause an exception rather
			// than being skipped silently.
			IAuthManagerConsumer controller = filterContext.Controller as IAuthManagerConsumer;

			if (controller == null)
			{
				throw new System.ArgumentOutOfRangeException("filterContext", "Trying to set AuthManagerState in incorrectly interfaced controller");
			}

			//Create (or load) an HttpContext and store an instance of type AuthManager in it
			AuthManager authContext = AuthManager.GetAuthManager(filterContext.HttpContext);

			// The controller gets the same instance stored in session, so its changes persist
			// without writing back.
			controller.AuthManager = authContext;

		}
	}
}
