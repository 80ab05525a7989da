namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    /// <summary>
    /// An ObservableCollection that can add many items with one Reset notification and can hold
    /// back its notifications while it is filled.
    /// </summary>
    public class SmartCollection<T> : ObservableCollection<T>
    {
        private bool _suppressNotification;

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            var wasSuppressed = _suppressNotification;
            _suppressNotification = true;
            foreach (var item in items)
            {
                Add(item);
            }
            _suppressNotification = wasSuppressed;
            if (!_suppressNotification)
            {
                RaiseCollectionChangedEvent();
            }
        }

        public void SuspendCollectionChangeNotification()
        {
            _suppressNotification = true;
        }

        /// <summary>
        /// Turns notifications back on and raises one Reset, so views see what was added meanwhile.
        /// </summary>
        public void ResumeCollectionChangeNotification()
        {
            _suppressNotification = false;
            RaiseCollectionChangedEvent();
        }

        /// <summary>
        /// Raises a Reset, telling views to re-read the whole collection.
        /// </summary>
        public void RaiseCollectionChangedEvent()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
