/*
 * Tracks a tree of property-change listeners that starts at one object. Each node weakly
 * subscribes to its ReferencedObject through PropertyChangedEventManager when that object
 * implements INotifyPropertyChanged, and passes every event it receives to the handler given at
 * construction. For each property name, a node keeps leaves, orphaned leaves and at most one child
 * node, so a path of properties becomes a chain of nodes. Callers build the tree with AddSubNode,
 * AddLeaf and AddOrphanedLeaf, query it with the TryGet methods, and tear it down with Delete,
 * which unsubscribes the whole subtree and removes its objects from a map the caller owns.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.ComponentModel;

#endregion

namespace Obrotro.Console.CommonControls.PropertyChangedSupport
{
    /// <summary>
    /// Uses the weak event pattern, so the observed object's event does not hold a strong reference
    /// to this node.
    /// </summary>
    internal sealed class ListenerNode : IWeakEventListener
    {
        /// <summary>
        /// Called for every event delivered through ReceiveWeakEvent, and never null because the
        /// constructor checks it.
        /// </summary>
        private readonly PropertyChangedEventHandler _propChangedHandler;

        // These aren't initialized here because if they are only used for a small percentage of objects listened to, 
        // not initializing here saves the overhaead of a dictionary instance (these can also be null, so that we can
        // save the cost of the dictionary on objects with no sub-dependencies).
        private IDictionary<string, ListenerNode> _subNodes;
        /// <summary>
        /// Leaves stored here are kept apart from _leaves but are still returned by GetAllSubLeafs;
        /// the field stays null until the first AddOrphanedLeaf.
        /// </summary>
        private IDictionary<string, ICollection<ListenerLeaf>> _orphanedLeaves;
        // This is initialized here because we are almost guaranteed to need it.
        private readonly IDictionary<string, ICollection<ListenerLeaf>> _leaves = new Dictionary<string, ICollection<ListenerLeaf>>();

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
        public ListenerNode(PropertyChangedEventHandler propChangedHandler, string propName, object referencedObject)
        {
            if (propChangedHandler == null)
            {
                throw new ArgumentNullException("propChangedHandler");
            }

            if (propName == null)
            {
                throw new ArgumentNullException("propName");
            }

            if (referencedObject == null)
            {
                throw new ArgumentNullException("referencedObject");
            }

            _propChangedHandler = propChangedHandler;
            ReferencedObject = referencedObject;

            // Subscribing comes last, after ReferencedObject is set, because AttachListener reads
            // it through ListenTarget; an object without INotifyPropertyChanged is accepted and
            // simply gets no subscription.
            AttachListener();
        }

        internal object ReferencedObject
        {
            get;
            private set;
        }

        /// <summary>
        /// Null when the referenced object does not implement INotifyPropertyChanged, and in that
        /// case both subscribing and unsubscribing return early.
        /// </summary>
        private INotifyPropertyChanged ListenTarget
        {
            get { return ReferencedObject as INotifyPropertyChanged; }
        }

        public bool TryGetLeaves(string propertyName, out ICollection<ListenerLeaf> leaves)
        {
            return _leaves.TryGetValue(propertyName, out leaves);
        }

        internal void AddLeaf(string propName, ListenerLeaf leaf)
        {
            ICollection<ListenerLeaf> leaves;

            // Several leaves may share one property name; the list is created on first use with
            // capacity 1, since a name often gets a single leaf.
            if (!_leaves.TryGetValue(propName, out leaves))
            {
                leaves = new List<ListenerLeaf>(1);
                _leaves.Add(propName, leaves);
            }

            leaves.Add(leaf);
        }

        internal void AddOrphanedLeaf(string propName, ListenerLeaf leaf)
        {
            ICollection<ListenerLeaf> orphanedLeaves = null;

            // A newly created dictionary is empty, so the lookup is skipped and the null list
            // falls through to the creation step below.
            if (_orphanedLeaves == null)
            {
                _orphanedLeaves = new Dictionary<string, ICollection<ListenerLeaf>>();
            }
            else
            {
                _orphanedLeaves.TryGetValue(propName, out orphanedLeaves);
            }

            if (orphanedLeaves == null)
            {
                orphanedLeaves = new List<ListenerLeaf>(1);
                _orphanedLeaves.Add(propName, orphanedLeaves);
            }

            orphanedLeaves.Add(leaf);
        }

        /// <summary>
        /// Collects depth-first: this node's leaves, then its orphaned leaves, then each sub node's
        /// in turn; an empty tree gives an empty list, not null.
        /// </summary>
        internal IList<ListenerLeaf> GetAllSubLeafs()
        {
            IList<ListenerLeaf> leafs = new List<ListenerLeaf>();

            GetAllSubLeafs(leafs, this);

            return leafs;
        }

        /// <summary>
        /// Removes the whole map entry for ReferencedObject, unsubscribes, and then deletes every
        /// sub node recursively before clearing local state, which leaves the node with no
        /// children, no leaves and no subscription.
        /// </summary>
        internal void Delete(IDictionary<object, ICollection<ListenerNode>> objectToNodes)
        {
            objectToNodes.Remove(ReferencedObject);

            RemoveListener();

            if (_subNodes != null)
            {
                // Takes the first pair on each pass instead of using foreach, because removing
                // from a Dictionary while enumerating it would throw.
                while (_subNodes.Count > 0)
                {
                    var pair = _subNodes.First();
                    pair.Value.Delete(objectToNodes);
                    _subNodes.Remove(pair);
                }
            }
            
            _orphanedLeaves = null;
            _leaves.Clear();
            _subNodes = null;
        }

        internal bool TryGetOrphanedLeaves(string propertyName, out ICollection<ListenerLeaf> orphanedLeaves)
        {
            if (_orphanedLeaves == null)
            {
                orphanedLeaves = null;
                return false;
            }

            return _orphanedLeaves.TryGetValue(propertyName, out orphanedLeaves);
        }

        internal void RemoveOrphanedLeaf(string propertyName)
        {
            if (_orphanedLeaves == null)
            {
                return;
            }

            _orphanedLeaves.Remove(propertyName);
        }

        internal bool TryGetSubNode(string propertyName, out ListenerNode subNode)
        {
            if (_subNodes == null)
            {
                subNode = null;
                return false;
            }

            return _subNodes.TryGetValue(propertyName, out subNode);
        }

        internal void RemoveSubNode(string propertyName)
        {
            if (_subNodes == null)
            {
                return;
            }

            _subNodes.Remove(propertyName);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a sub node already exists for propName.
        /// </summary>
        internal void AddSubNode(string propName, ListenerNode listeningNode)
        {
            if (_subNodes == null)
            {
                _subNodes = new Dictionary<string, ListenerNode>();
            }

            _subNodes.Add(propName, listeningNode);
        }

        private void AttachListener()
        {
            if (ListenTarget == null)
            {
                return;
            }

            // An empty property name subscribes to changes of every property on the target, not
            // just one.
            PropertyChangedEventManager.AddListener(ListenTarget, this, string.Empty);
        }

        private void RemoveListener()
        {
            if (ListenTarget == null)
            {
                return;
            }

            PropertyChangedEventManager.RemoveListener(ListenTarget, this, string.Empty);
        }

        private static void GetAllSubLeafs(IList<ListenerLeaf> listToPopulate, ListenerNode node)
        {
            foreach (ListenerLeaf leaf in node._leaves.Values.SelectMany(leafList => leafList))
            {
                listToPopulate.Add(leaf);
            }

            if (node._orphanedLeaves != null)
            {
                foreach (ListenerLeaf orphanedLeaf in node._orphanedLeaves.Values.SelectMany(leafList => leafList))
                {
                    listToPopulate.Add(orphanedLeaf);
                }
            }

            if (node._subNodes != null)
            {
                foreach (ListenerNode subNode in node._subNodes.Values)
                {
                    GetAllSubLeafs(listToPopulate, subNode);
                }
            }
        }

        /// <summary>
        /// Returning true tells the manager the event was handled; only deliveries from
        /// PropertyChangedEventManager are passed to the handler, and anything else returns false.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                _propChangedHandler(sender, (PropertyChangedEventArgs)e);
                return true;
            }

            return false;
        }
    }
}
