using System;
using System.Collections.Generic;
using com.obrotro.wing.core;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// An enumeration result created by IFarmCursor.GetResults(farmQuerier)
    /// This represents the result of querying resources from a Provider instance.
    /// This helps the caller of this method to know which was the ProviderBundle which returned this resources
    /// and also the error if the querying failed.
    /// </summary>
    public class EnumerationResultEx
    {
        /// <summary>
        /// Creates a successful result.
        /// </summary>
        public static EnumerationResultEx CreateSuccessfulResult(List<Resource> resources, QueryStatus status)
        {
            // A successful result counts as bound, so IsBoundFarm alone does not show that a query
            // failed.
            var result = new EnumerationResultEx
            {
                FarmResources = resources,
                Status = status,
                IsBoundFarm = true,
                IsBestResult = true,
            };

            return result;
        }

        /// <summary>
        /// Creates a result which represents a SourceIOException.
        /// </summary>
        public static EnumerationResultEx CreateSourceErrorResult(SourceIOException error, QueryStatus status)
        {
            var result = new EnumerationResultEx()
            {
                Status = status,
                IsFailed = true,
                IsBoundFarm = true,
                SourceError = error,
                IsBestResult = true,
                IsUnavailable = error is SourceUnavailableException
            };

            return result;
        }

        /// <summary>
        /// Create a fatal error result.
        /// </summary>
        public static EnumerationResultEx CreateFatalErrorResult(Exception error, QueryStatus status)
        {
            var result = new EnumerationResultEx
            {
                Status = status,
                IsFailed = true,

                IsBoundFarm = error is AccessTokenException,
                IsBestResult = true,

                FatalError = error
            };

            return result;
        }

        /// <summary>
        /// The private constructor means results can only be built through the three factory
        /// methods. Those set SourceError and FatalError so that at most one of them is ever
        /// non-null.
        /// </summary>
        private EnumerationResultEx()
        {
        }

        /// <summary>
        /// Gets or sets the resources collection.
        /// </summary>
        public List<Resource> FarmResources { get; private set; }

        /// <summary>
        /// Gets the bundle resources query status.
        /// </summary>
        public QueryStatus Status { get; private set; }

        /// <summary>
        /// Gets the source error with which the query can fail.
        /// </summary>
        public SourceIOException SourceError { get; private set; }

        /// <summary>
        /// Gets the fatal error with which the query can fail.
        /// </summary>
        public Exception FatalError { get; private set; }

        /// <summary>
        /// Gets whether this farm was bound to a session - ie: it has the location data.
        /// </summary>
        public bool IsBoundFarm { get; private set; }

        /// <summary>
        /// Gets whether the query failed because source is unavailable.
        /// </summary>
        public bool IsUnavailable { get; private set; }

        /// <summary>
        /// Gets whether the query failed.
        /// </summary>
        public bool IsFailed { get; private set; }

        /// <summary>
        /// This can be set from outside, unlike the other properties, so BestFarmCursor can change
        /// it after the result is built.
        /// </summary>
        public bool IsBestResult { get; set; }

        /// <summary>
        /// Gets formatted string representing the content of the result.
        /// </summary>
        public override string ToString()
        {
            string contentString;
            // A fatal error is reported in preference to a source error, and a null resource list
            // is shown as zero.
            if (this.FatalError != null)
            {
                contentString = $"Fatal: {this.FatalError}";
            }
            else if (this.SourceError != null)
            {
                contentString = $"Source: {this.SourceError}";
            }
            else
            {
                contentString = $"Resources: {(this.FarmResources != null ? this.FarmResources.Count : 0)}";
            }

            return $"EnumerationResultEx(Status: {this.Status}, {contentString}";
        }
    }
}
