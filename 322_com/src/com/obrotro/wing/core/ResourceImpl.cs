/*
 * The plain Resource: it owns one attribute dictionary and one behavior dictionary and hands out
 * the same instance for reading and writing, so every change is seen at once by all readers.
 */
using System.Collections.Generic;

namespace com.obrotro.wing.core
{
    public sealed class ResourceImpl : Resource
    {
        /// <summary>
        /// The constructor argument only presizes the dictionary and sets no limit on the number of
        /// attributes.
        /// </summary>
        private readonly Dictionary<string, List<object>> attributes = new Dictionary<string, List<object>>(42);
        private readonly Dictionary<string, Behavior> behaviors = new Dictionary<string, Behavior>();

        public override Dictionary<string, List<object>> getAttributesForRead()
        {
            return attributes;
        }

        public override Dictionary<string, List<object>> getAttributesForWrite()
        {
            return attributes;
        }

        protected internal override Dictionary<string, Behavior> getBehaviorsForRead()
        {
            return behaviors;
        }

        protected internal override Dictionary<string, Behavior> getBehaviorsForWrite()
        {
            return behaviors;
        }
    }
}
