using System;
using System.Collections;
using System.Collections.Specialized;

namespace Obrotro.Console.CommonControls.ListSynchronizer
{
    /// <summary>
    /// Keeps a target list in step with a source list, item for item and in the same order, each
    /// target item made from its source item. Changes made to the target directly go back to the
    /// source through the target-to-source converter, unless target changes are ignored.
    /// </summary>
    public sealed class CollectionSynchronizer : IDisposable
    {
        private readonly IList _target;
        private readonly IList _source;
        private readonly Func<object, object> _targetToSource;
        private readonly Func<object, object> _sourceToTarget;
        private readonly bool _ignoreTargetChanges;
        private bool _synchronizing;
        private bool _stopped;

        public CollectionSynchronizer(IList target, IList source, Func<object, object> targetToSource,
                                      Func<object, object> sourceToTarget, bool ignoreTargetChanges)
        {
            if (target == null) throw new ArgumentNullException("target");
            if (source == null) throw new ArgumentNullException("source");
            if (targetToSource == null) throw new ArgumentNullException("targetToSource");
            if (sourceToTarget == null) throw new ArgumentNullException("sourceToTarget");

            _target = target;
            _source = source;
            _targetToSource = targetToSource;
            _sourceToTarget = sourceToTarget;
            _ignoreTargetChanges = ignoreTargetChanges;

            Copy(_source, _target, _sourceToTarget);

            var sourceNotify = _source as INotifyCollectionChanged;
            if (sourceNotify != null)
            {
                sourceNotify.CollectionChanged += SourceCollectionChanged;
            }

            var targetNotify = _target as INotifyCollectionChanged;
            if (targetNotify != null && !_ignoreTargetChanges)
            {
                targetNotify.CollectionChanged += TargetCollectionChanged;
            }
        }

        /// <summary>
        /// Stops following both lists; their contents stay as they are.
        /// </summary>
        public void Stop()
        {
            if (_stopped)
            {
                return;
            }

            _stopped = true;
            var sourceNotify = _source as INotifyCollectionChanged;
            if (sourceNotify != null)
            {
                sourceNotify.CollectionChanged -= SourceCollectionChanged;
            }

            var targetNotify = _target as INotifyCollectionChanged;
            if (targetNotify != null && !_ignoreTargetChanges)
            {
                targetNotify.CollectionChanged -= TargetCollectionChanged;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Apply(e, _source, _target, _sourceToTarget);
        }

        private void TargetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Apply(e, _target, _source, _targetToSource);
        }

        /// <summary>
        /// Repeats one change of the list "from" on the list "to". Changes this class makes itself
        /// are not sent back.
        /// </summary>
        private void Apply(NotifyCollectionChangedEventArgs e, IList from, IList to, Func<object, object> convert)
        {
            if (_synchronizing)
            {
                return;
            }

            _synchronizing = true;
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        for (var i = 0; i < e.NewItems.Count; i++)
                        {
                            to.Insert(e.NewStartingIndex + i, convert(e.NewItems[i]));
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        for (var i = 0; i < e.OldItems.Count; i++)
                        {
                            to.RemoveAt(e.OldStartingIndex);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        for (var i = 0; i < e.NewItems.Count; i++)
                        {
                            to[e.NewStartingIndex + i] = convert(e.NewItems[i]);
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        var moved = to[e.OldStartingIndex];
                        to.RemoveAt(e.OldStartingIndex);
                        to.Insert(e.NewStartingIndex, moved);
                        break;
                    default:
                        Copy(from, to, convert);
                        break;
                }
            }
            finally
            {
                _synchronizing = false;
            }
        }

        private static void Copy(IList from, IList to, Func<object, object> convert)
        {
            to.Clear();
            foreach (var item in from)
            {
                to.Add(convert(item));
            }
        }
    }
}
