/*
 * Extends ObservableCollection so that change events reach each subscriber on its own dispatcher
 * thread, and so that AddRange reports a whole batch as one Add event. Base notifications pass
 * through OnCollectionChanged, which forwards to OnCollectionExChanged unless
 * _SuppressNotification is set; AddRange sets that flag around its loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;

namespace Sharp.CustomDialog.GallaVanUtility
{
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Occurs when the collection changes, either by adding or removing an item.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// True only while AddRange is adding, so the per-item Add events are dropped.
        /// </summary>
        bool _SuppressNotification = false;

        protected void OnCollectionExChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // While this block is held, a handler that changes the collection can trip
            // ObservableCollection's reentrancy check and throw InvalidOperationException.
            using (BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
                if (eventHandler == null)
                    return;

                Delegate[] delegates = eventHandler.GetInvocationList();
                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                    if (dispatcherObject != null)
                    {
                        // Invoke is synchronous, so the caller waits until each handler has run on
                        // that object's thread at DataBind priority.
                        dispatcherObject.Dispatcher.Invoke(
                            (Action)(() =>
                            {
                                // A CollectionView is refreshed instead of being passed the event,
                                // so it rebuilds from the source rather than handling the
                                // multi-item Add that AddRange raises.
                                if (dispatcherObject is CollectionView)
                                    ((CollectionView)dispatcherObject).Refresh();
                                else
                                    handler(this, e);
                            }),
                            DispatcherPriority.DataBind);
                    }
                }

            }

        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_SuppressNotification)
                OnCollectionExChanged(e);
        }

        public void AddRange(IEnumerable<T> addingItems)
        {
            _SuppressNotification = true;
            // With 3 items already present, the batch starts at index 3.
            int _StartingIndex = Count;

            try
            {
                foreach (T item in addingItems)
                    Add(item);
            }
            finally
            {
                _SuppressNotification = false;
                // Runs even if adding throws. addingItems is enumerated a second time here, so the
                // event lists what this second pass yields.
                OnCollectionExChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addingItems.ToArray(), _StartingIndex));
            }
        }
    }
}
