/*
 * Declares a StoreFront web service type that adds no members of its own: every constructor
 * argument goes unchanged to StoreFrontWebService, which does all the work.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.TokenManagement;
using System.ComponentModel;

namespace Obrotro.StoreFront.Model.AGServices
{
  [Description("A .NET class representing the configuration of a StoreFront AGServices service")]
  public class AGServicesService : StoreFrontWebService
  {

    /// <summary>
    /// Leaving populate at its default of true passes true to the base constructor.
    /// </summary>
    public AGServicesService(long siteId, string virtualPath, string friendlyName, Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData, Boolean populate = true)
      : base(siteId, virtualPath, friendlyName, configuration, tenantId, featureInstanceId, featureData, populate)
    {
    }
  }
}
