/*
 * Bundles one request's WING context, the farm-set engine, a RADE session URL and two sign-in mode
 * flags, and passes aggregation farm-name lookups on to the farm-set context it was built with.
 * Everything is set once in the constructor, and only the two flags stay writable, by derived
 * classes.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing.core;

using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class RequestWrapper : IRequestWrapper
    {
        private readonly FarmSetsContext farmSetsContext;

        /// <summary>
        /// Only authConfig and context are checked for null. Engine is read from farmSetsContext
        /// here, so it stays fixed to the provider that context held at construction.
        /// </summary>
        public RequestWrapper(WingAuthenticationConfiguration authConfig, Context context, FarmSetsContext farmSetsContext, string radeSessionUrl, bool isPassthrough, bool isSmartcard)
        {
            if (authConfig == null)
            {
                throw new ArgumentNullException("authConfig");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.Context = context;
            this.RADESessionUrl = radeSessionUrl;
            this.farmSetsContext = farmSetsContext;
            this.Engine = farmSetsContext.Engine;
            this.IsPassthrough = isPassthrough;
            this.IsSmartcard = isSmartcard;
        }

        public Context Context { get; private set; }

        public bool IsPassthrough { get; protected set; }

        public bool IsSmartcard { get; protected set; }

        public IProvider Engine { get; private set; }

        public string RADESessionUrl { get; private set; }

        /// <summary>
        /// Both aggregation lookups delegate directly to the farm-set context given at
        /// construction, so their results follow that context's aggregation-group data.
        /// </summary>
        public List<string> GetAggregationFarmNames(string aggregationGroup)
        {
            return this.farmSetsContext.GetAggregationFarmsNames(aggregationGroup);
        }

        public List<string> GetAggregationPrimaryFarmNames(string aggregationGroup)
        {
            return this.farmSetsContext.GetAggregationPrimaryFarmsNames(aggregationGroup);
        }
    }
}
