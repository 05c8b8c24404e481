/*
 * A query is a set of QueryRule conditions joined by AND: filter keeps the resources that pass
 * every rule, in input order, and the First select type keeps at most one. Rules are held in a
 * HashSet, so equality and hashing depend on the rules as an unordered set.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core;

namespace com.obrotro.wing.core
{
    public sealed class Query
    {
        public enum QuerySelectType
        {
            All,
            First,
        }

        public enum QuerySourceSelectorType
        {
            All,
            Best
        }

        public QuerySelectType SelectType
        {
            get; private set;
        }

        public QuerySourceSelectorType SourceSelectorType
        {
            get; private set;
        }

        public HashSet<QueryRule> Rules
        {
            get; private set;
        }

        /// <summary>
        /// With no rules every resource passes, because All over an empty set is true.
        /// </summary>
        public Query() : this(QuerySelectType.All, QuerySourceSelectorType.All, new QueryRule[0])
        {
        }

        public Query(QuerySelectType selectType) : this(selectType, QuerySourceSelectorType.All, new QueryRule[0])
        {
        }

        public Query(params QueryRule[] rules) : this(QuerySelectType.All, QuerySourceSelectorType.All, rules)
        {
        }

        public Query(QuerySelectType selectType, QuerySourceSelectorType sourceSelectorType = QuerySourceSelectorType.All, params QueryRule[] rules)
        {
            SelectType = selectType;
            SourceSelectorType = sourceSelectorType;
            // Rules that are equal by QueryRule.Equals collapse into one entry.
            Rules = new HashSet<QueryRule>(rules);
        }

        // Copy Constructor
        public Query(Query query)
        {
            SelectType = query.SelectType;
            Rules = new HashSet<QueryRule>(query.Rules);
        }

        public List<Resource> filter(List<Resource> resourcesToFilter)
        {
            var resources = resourcesToFilter.Where(PassesFilter);
            // Where is lazy, so with First the rules stop being tested once one resource has
            // passed.
            return (SelectType == QuerySelectType.First ? resources.Take(1) : resources).ToList();
        }
        
        public bool PassesFilter(Resource resource)
        {
            return Rules.All(rule => rule.test(resource));
        }

        public override bool Equals(object o)
        {
            var other = o as Query;
            return other != null && Rules.SetEquals(other.Rules);
        }

        public override int GetHashCode()
        {
            // XOR ignores order, matching the set comparison in Equals.
            return Rules.Aggregate(0, (current, rule) => current ^ rule.GetHashCode());
        }
        public override string ToString()
        {
            var rulesStr = (Rules.Select(rule => "(" + rule + ")").ToArray());
            var retType = (SelectType == QuerySelectType.All) ? "*" : "FIRST";
            // Each rule's own text is wrapped in parentheses and joined with AND, as in SELECT
            // FIRST WHERE (r1) AND (r2); with no rules nothing follows WHERE.
            var retval = string.Format("SELECT {0} WHERE {1}", retType, string.Join(" AND ", rulesStr));
            return retval;
        }
    }
}
