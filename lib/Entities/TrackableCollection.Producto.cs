using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IPoint.Entities
{
    public partial class TrackableCollection<T>
    {
        /// <summary>A list read from the store becomes a collection with no pending changes.</summary>
        public static implicit operator TrackableCollection<T>(List<T> items)
        {
            if (items == null) return null;
            var c = new TrackableCollection<T>();
            c.Load(items);
            return c;
        }

        /// <summary>Sets parent on each item's reference of the parent's type; nothing for null.</summary>
        public void PopulateParent(EntityBase parent)
        {
            if (parent == null) return;
            var p = typeof(T).GetProperties().FirstOrDefault(x => x.CanWrite && x.PropertyType == parent.GetType());
            if (p != null) foreach (var item in this) p.SetValue(item, parent);
        }

        /// <summary>Raises PropertyChanged of the collection for a property of its owner.</summary>
        public void InvokePropertyChanged(string propertyName, PropertyChangedEventArgs e) => OnPropertyChanged(e ?? new PropertyChangedEventArgs(propertyName));
    }
}
