/*
 * Builds the localized error text for a feature that has no parent web application, putting the
 * feature's Id into placeholder {0}; when the resource text is null or empty, the plain key name
 * is returned.
 */
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Properties;
using System;

namespace Obrotro.DeliveryServices.Framework.Web.Helpers
{
	public static class FrameworkWebLocaliser
	{
		public static string ParentWebAppNotFound(IFeatureInstance featureInstance)
		{
			if (featureInstance == null)
			{
				throw new ArgumentNullException("featureInstance");
			}

			string formatString = Resources.ParentWebAppNotFound;

            if (!String.IsNullOrEmpty(formatString))
			{
                return String.Format(formatString, featureInstance.Id);
			}

            return "ParentWebAppNotFound";
        }
	}
}
