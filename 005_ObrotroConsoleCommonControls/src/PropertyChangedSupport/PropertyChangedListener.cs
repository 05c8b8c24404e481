using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Obrotro.Console.CommonControls.PropertyChangedSupport
{
    /// <summary>
    /// Runs actions when a property, or any property on a dotted path such as "Parent.IsChecked",
    /// changes on an object. Each object on a path gets a ListenerNode; when a property on the path
    /// takes a new object, the nodes below it are rebuilt on that object. A path that passes
    /// through null waits as an orphaned leaf until the property is set.
    /// </summary>
    internal sealed class PropertyChangedListener
    {
        private readonly IDictionary<object, ICollection<ListenerNode>> _objectToNodes = new Dictionary<object, ICollection<ListenerNode>>();
        private readonly ListenerNode _root;

        public PropertyChangedListener(object source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            _root = CreateNode(string.Empty, source, 0);
        }

        public void RegisterOnPropertyChanged(string qualifiedPropertyName, Action action)
        {
            if (string.IsNullOrEmpty(qualifiedPropertyName))
            {
                throw new ArgumentNullException("qualifiedPropertyName");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            Attach(_root, new ListenerLeaf(qualifiedPropertyName.Split('.'), action), 0);
        }

        private ListenerNode CreateNode(string propName, object referencedObject, int depth)
        {
            ListenerNode node = null;
            node = new ListenerNode((s, e) => OnPropertyChanged(node, depth, e.PropertyName), propName, referencedObject);

            ICollection<ListenerNode> nodes;
            if (!_objectToNodes.TryGetValue(referencedObject, out nodes))
            {
                nodes = new List<ListenerNode>();
                _objectToNodes.Add(referencedObject, nodes);
            }

            nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Hangs the leaf under the node for its path segment at this depth, creating nodes for
        /// the objects along the rest of the path.
        /// </summary>
        private void Attach(ListenerNode node, ListenerLeaf leaf, int depth)
        {
            var propName = leaf.Path[depth];
            if (depth == leaf.Path.Length - 1)
            {
                node.AddLeaf(propName, leaf);
                return;
            }

            ListenerNode subNode;
            if (!node.TryGetSubNode(propName, out subNode))
            {
                var value = GetValue(node.ReferencedObject, propName);
                if (value == null)
                {
                    node.AddOrphanedLeaf(propName, leaf);
                    return;
                }

                subNode = CreateNode(propName, value, depth + 1);
                node.AddSubNode(propName, subNode);
            }

            Attach(subNode, leaf, depth + 1);
        }

        private void OnPropertyChanged(ListenerNode node, int depth, string propName)
        {
            if (propName == null)
            {
                return;
            }

            var toRun = new List<ListenerLeaf>();

            // The object held by the property may be another one now, so every path through it
            // is attached again from this node.
            ListenerNode subNode;
            if (node.TryGetSubNode(propName, out subNode))
            {
                var leaves = subNode.GetAllSubLeafs();
                subNode.Delete(_objectToNodes);
                node.RemoveSubNode(propName);
                toRun.AddRange(leaves);
            }

            ICollection<ListenerLeaf> orphanedLeaves;
            if (node.TryGetOrphanedLeaves(propName, out orphanedLeaves))
            {
                node.RemoveOrphanedLeaf(propName);
                toRun.AddRange(orphanedLeaves);
            }

            foreach (var leaf in toRun)
            {
                Attach(node, leaf, depth);
            }

            ICollection<ListenerLeaf> directLeaves;
            if (node.TryGetLeaves(propName, out directLeaves))
            {
                toRun.AddRange(directLeaves);
            }

            foreach (var leaf in toRun)
            {
                leaf.Action();
            }
        }

        private static object GetValue(object source, string propName)
        {
            var property = source.GetType().GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null)
            {
                throw new ArgumentException("No property " + propName + " on " + source.GetType(), "propName");
            }

            return property.GetValue(source, null);
        }
    }
}
