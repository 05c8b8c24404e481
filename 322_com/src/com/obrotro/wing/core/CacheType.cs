/*
 * A closed set of three cache kinds, each a single instance of this sealed class, so callers
 * compare them by reference; fromString maps a name back to its instance.
 */
using System.Linq;
using com.obrotro.wing.core;

namespace com.obrotro.wing.core
{
    public sealed class CacheType
    {
        public static readonly CacheType OPERATION = new CacheType("Operation");
        public static readonly CacheType SCREEN = new CacheType("Screen");
        public static readonly CacheType SESSION = new CacheType("Session");

        private static readonly CacheType[] AllValues = { OPERATION, SCREEN, SESSION };

        private readonly string name;

        private CacheType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        public static CacheType fromString(string str)
        {
            // The match is exact and case-sensitive; an unknown or null string yields null rather
            // than throwing.
            return AllValues.FirstOrDefault(value => value.name.Equals(str));
        }
    }
}
