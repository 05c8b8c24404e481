/*
 * One condition on a resource attribute: an attribute name, an operator and a set of values, where
 * test passes when any of the resource's string values matches any rule value under the operator.
 * isSuperSet checks whether this rule accepts everything another rule accepts, and Equals,
 * GetHashCode and ToString treat the values as an unordered set.
 */
using System.Linq;
using System.Text;

namespace com.obrotro.wing.core
{
    public sealed class QueryRule
    {

        /// <summary>
        /// A single value becomes a one-element array.
        /// </summary>
        public QueryRule(string attrName, QueryOperator queryOperator, string value) : this(attrName, queryOperator, new[] {value})
        {
        }

        public QueryRule(string attrName, QueryOperator queryOperator, string[] values)
        {
            AttributeName = attrName;
            QueryOperator = queryOperator;
            Values = values;
        }

        public bool test(Resource r)
        {
            // Only string and null entries come back; a missing attribute gives null.
            string[] attributeValues = r.GetAttributeValues<string>(AttributeName);
            // A missing attribute fails under every operator, including HAS_VALUE_OTHER_THAN;
            // values ["a","b"] against HAS_VALUE_OTHER_THAN "a" pass through "b".
            bool passesFilter = attributeValues != null && attributeValues.Any(Match);

            return passesFilter;
        }

        private bool Match(string testValue)
        {
            // Null resource values and a null Values array never match.
            return testValue != null && Values != null && Values.Any(thisValue => Match(testValue, QueryOperator, thisValue));
        }

        private static bool Match(string lhs, QueryOperator queryOperator, string rhs)
        {
            if (lhs == null || rhs == null)
            {
                return false;
            }

            // string.Equals here is case-sensitive, and the one-argument StartsWith is
            // case-sensitive under the current culture; any other operator gives false.
            if (queryOperator == QueryOperator.HAS_VALUE)
            {
                return lhs.Equals(rhs);
            }
            if (queryOperator == QueryOperator.HAS_VALUE_OTHER_THAN)
            {
                return !lhs.Equals(rhs);
            }

            return queryOperator == QueryOperator.HAS_VALUE_STARTING &&
                   lhs.StartsWith(rhs);
        }

        public string AttributeName { get; private set; }
        public QueryOperator QueryOperator { get; private set; }
        public string[] Values { get; private set; }

        public override bool Equals(object ob)
        {
            var other = ob as QueryRule;
            return other != null && (AttributeName == other.AttributeName && QueryOperator.Equals(other.QueryOperator) &&
                AreEqualSets(Values, other.Values));
        }

        private bool AreEqualSets<T>(T[] arr1, T[] arr2)
        {
            if (arr1 == null || arr2 == null)
            {
                // Two null arrays count as equal, one null array does not.
                return (arr1 == null) == (arr2 == null);
            }
            else
            {
                var a = new System.Collections.Generic.HashSet<T>(arr1);
                var b = new System.Collections.Generic.HashSet<T>(arr2);
                // Order and duplicates are ignored, so ["a","b"] equals ["b","a","a"].
                return a.SetEquals(b);
            }
        }

        /// <summary>
        /// True when both rules name the same non-null attribute, the operators are compatible, and
        /// every value of testRule matches some value of this rule under this rule's operator;
        /// HAS_VALUE_STARTING "ab" is a superset of HAS_VALUE "abc", since "abc" starts with "ab".
        /// </summary>
        public bool isSuperSet(QueryRule testRule)
        {
            if (testRule == null || AttributeName == null)
            {
                return false;
            }

            if (AttributeName != testRule.AttributeName)
            {
                return false;
            }

            if (!FirstIsSuperSet(QueryOperator, testRule.QueryOperator))
            {
                return false;
            }

            if (!FirstIsSuperSet(Values, testRule.Values, QueryOperator))
            {
                return false;
            }

            return true;
        }

        private static bool FirstIsSuperSet(QueryOperator sourceOp, QueryOperator targetOp)
        {
            // A prefix rule can contain an exact-value rule as well as another prefix rule;
            // otherwise the operators must be identical.
            return sourceOp.Equals(targetOp) || (sourceOp.Equals(QueryOperator.HAS_VALUE_STARTING) && targetOp.Equals(QueryOperator.HAS_VALUE));
        }

        private static bool FirstIsSuperSet(string[] sourceSet, string[] targetSet, QueryOperator queryOperator)
        {
            return sourceSet != null && targetSet != null &&
                   // Each of the target elements must match at least one of the source elements for the query operator
                   targetSet.All(target => sourceSet.Any(source => Match(target, queryOperator, source)));
        }

        public override int GetHashCode()
        {
            // Values are combined by XOR, so their order does not change the hash.
            return AttributeName.GetHashCode() ^ 47656573*QueryOperator.GetHashCode() ^ GetValuesHash();
        }

        private int GetValuesHash()
        {
            var valuesHash = 184594729;
            if (Values != null)
            {
                foreach (var val in Values)
                {
                    var hash = val == null ? 265358645 : val.GetHashCode();
                    valuesHash = valuesHash ^ hash;
                }
            }
            return valuesHash;
        }

        public override string ToString()
        {
            // For example values "a" and "b" print as "a" OR "b"; null entries show as <NULL>.
            return $"{AttributeName} {QueryOperator} {GetValuesAsString()}";
        }

        private string GetValuesAsString()
        {
            if (Values == null)
            {
                return "\"<NULL>\"";
            }
            if (Values.Length == 0)
            {
                return "\"\"";
            }
            var bld = new StringBuilder();
            for(var i = 0; i < Values.Length; i++)
            {
                if (i > 0)
                {
                    bld.Append(" OR ");
                }
                bld.Append("\"");
                bld.Append((Values[i] ?? "<NULL>"));
                bld.Append("\"");
            }
            return bld.ToString();
        }
    }
}
