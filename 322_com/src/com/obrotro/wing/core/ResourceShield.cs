/*
 * A copy-on-write view over another resource: reads go to the wrapped resource's dictionaries
 * until the first write, which copies them, after which changes go only to this view's copies.
 * Attributes and behaviors are copied separately, each on its own first write, and until then
 * changes made to the wrapped resource show through.
 */
using System.Collections.Generic;

namespace com.obrotro.wing.core
{
    public sealed class ResourceShield : Resource
    {
        private Resource wrapped;
        private Dictionary<string, List<object>> attributes;
        private Dictionary<string,Behavior> behaviors;

        public ResourceShield(Resource toWrap)
        {
            wrapped = toWrap;
        }

        public override Dictionary<string, List<object>> getAttributesForRead()
        {
            return attributes == null ? wrapped.getAttributesForRead() : attributes;
        }
        public override Dictionary<string, List<object>> getAttributesForWrite()
        {
            if (attributes == null)
            {
                Dictionary<string, List<object>> wrappedDictionary = wrapped.getAttributesForRead();
                var newDictionary = new Dictionary<string, List<object>>(wrappedDictionary.Count);
                foreach (var attribute in wrappedDictionary)
                {
                    // Each value list is copied as well, so appending here does not change the
                    // wrapped lists; the value objects themselves are shared.
                    newDictionary[attribute.Key] = new List<object>(attribute.Value);
                }
                attributes = newDictionary;
            }
            return attributes;
        }

        protected internal override Dictionary<string, Behavior> getBehaviorsForRead()
        {
            return behaviors == null ? wrapped.getBehaviorsForRead() : behaviors;
        }

        protected internal override Dictionary<string, Behavior> getBehaviorsForWrite()
        {
            // Behaviors are copied into a new dictionary, but the Behavior objects are shared with
            // the wrapped resource.
            return behaviors ?? (behaviors = new Dictionary<string, Behavior>(wrapped.getBehaviorsForRead()));
        }
    }
}
