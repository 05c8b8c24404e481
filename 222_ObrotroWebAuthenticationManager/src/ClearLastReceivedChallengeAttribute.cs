using System;
using System.Web.Mvc;
using System.Web;

namespace Obrotro.Web.AuthenticationManager
{
	/// <summary>
	/// Typically paired with ProcessAuthChallenge: after an action finishes, the loop guard is
	/// reset.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public class ClearLastReceivedChallengeAttribute : ActionFilterAttribute
	{
		/// <summary>
		/// Runs after the action, even one that produced a challenge, so LastChallengeReceived
		/// lasts for one request.
		/// </summary>
		public override void OnActionExecuted(ActionExecutedContext filterContext)
		{


			//Retrieve an active session if one exist in the current HttpContext
			AuthManager authMgr = AuthManager.GetAuthManager(filterContext.HttpContext);

			// GetAuthManager creates one when absent, so this check only matters if the session
			// type returns null.
			if (authMgr != null)
			{
				authMgr.LastChallengeReceived = null;
			}
		}
	}
}
