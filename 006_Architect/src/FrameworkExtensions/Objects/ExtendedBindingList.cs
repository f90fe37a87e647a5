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
        /// Every item must implement INotifyPropertyChanged or the cast throws. No descriptors are
        /// cached here, so their changes are reported only after an item of the same type has been
        /// added.
        /// </summary>
        public ExtendedBindingList(IList<T> items)
            : base(items)
        {
            foreach (var item in items)
                ((INotifyPropertyChanged)item).PropertyChanged += Item_PropertyChanged;
        }

        /// <summary>
        /// ItemChanged from the base list is dropped; listeners get only the one raised by
        /// Item_PropertyChanged.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded && Items[e.NewIndex] is INotifyPropertyChanged item) 
            {
                if (propertyDescriptorsByType == null)
                    propertyDescriptorsByType = new Dictionary<Type, PropertyDescriptorCollection>();

                if (!propertyDescriptorsByType.ContainsKey(item.GetType()))
                    propertyDescriptorsByType.Add(item.GetType(), TypeDescriptor.GetProperties(item));

                item.PropertyChanged += Item_PropertyChanged;
            }

            // Not sure when or why the event argument's property descriptor was set to null, so this is to override it back to the property
            if (e.ListChangedType != ListChangedType.ItemChanged)
                base.OnListChanged(e);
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
