using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Architect.FrameworkExtensions.Objects
{
    /// <summary>
    /// Reports item property changes as ItemChanged, carrying the item's index and the descriptor
    /// of the changed property.
    /// </summary>
    public class ExtendedBindingList<T> : BindingList<T>
    {
        IDictionary<Type, PropertyDescriptorCollection> propertyDescriptorsByType;

        public ExtendedBindingList()
        {
        }

        /// <summary>
        /// Every item must implement INotifyPropertyChanged or the cast throws. Each is subscribed
        /// as an added item is.
        /// </summary>
        public ExtendedBindingList(IList<T> items)
            : base(items)
        {
            foreach (var item in items)
                Subscribe((INotifyPropertyChanged)item);
        }

        /// <summary>
        /// The base reports a replacement as ItemChanged, which OnListChanged drops, so the new item
        /// is subscribed here in place of the old one and the replacement is raised.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            if (this[index] is INotifyPropertyChanged oldItem)
                oldItem.PropertyChanged -= Item_PropertyChanged;

            base.SetItem(index, item);

            if (item is INotifyPropertyChanged newItem)
                Subscribe(newItem);

            base.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }

        /// <summary>
        /// ItemChanged from the base list is dropped; listeners get only the one raised by
        /// Item_PropertyChanged.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded && Items[e.NewIndex] is INotifyPropertyChanged item) 
                Subscribe(item);

            // Not sure when or why the event argument's property descriptor was set to null, so this is to override it back to the property
            if (e.ListChangedType != ListChangedType.ItemChanged)
                base.OnListChanged(e);
        }

        /// <summary>
        /// Caches the descriptors of the item's type, which Item_PropertyChanged needs to report
        /// its changes, and subscribes to them.
        /// </summary>
        private void Subscribe(INotifyPropertyChanged item)
        {
            if (propertyDescriptorsByType == null)
                propertyDescriptorsByType = new Dictionary<Type, PropertyDescriptorCollection>();

            if (!propertyDescriptorsByType.ContainsKey(item.GetType()))
                propertyDescriptorsByType.Add(item.GetType(), TypeDescriptor.GetProperties(item));

            item.PropertyChanged += Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (propertyDescriptorsByType != null && propertyDescriptorsByType.TryGetValue(sender.GetType(), out var properties))
            {
                // An unknown property name yields a null descriptor, and the change is still
                // raised.
                PropertyDescriptor pd = properties.Find(e.PropertyName, false);
                base.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, IndexOf((T)sender), pd));
            }
        }
    }
}
