/*
 * Holds a list of resources together with a QueryStatus, which is FULL unless one is given; both
 * constructors reject a null sequence.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core
{
    public sealed class QueryResult
    {
        public QueryResult(IEnumerable<Resource> resources)
        {
            if (resources == null)
            {
                throw new ArgumentNullException("resources");
            }

            // A new list is built, so later changes to the passed sequence do not reach this
            // result.
            Resources = new List<Resource>(resources);
            Status = QueryStatus.FULL;
        }

        public QueryResult(IEnumerable<Resource> resources, QueryStatus status)
        {
            if (resources == null)
            {
                throw new ArgumentNullException("resources");
            }

            Resources = new List<Resource>(resources);
            Status = status;
        }

        public List<Resource> Resources { get; private set; }
        public QueryStatus Status { get; private set; }

        /// <summary>
        /// empty() and notApplicable() hand out these same two instances on every call, so their
        /// Resources lists are shared by all callers.
        /// </summary>
        private static readonly QueryResult EMPTY = new QueryResult(new List<Resource>());
        private static readonly QueryResult NOT_APPLICABLE = new QueryResult(new List<Resource>(), QueryStatus.NOT_APPLICABLE);

        public static QueryResult empty()
        {
            return EMPTY;
        }

        public static QueryResult notApplicable()
        {
            return NOT_APPLICABLE;
        }
    }
}
