using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using IPoint.Commons.Interfaces;

namespace IPoint.Commons.Interfaces
{
    /// <summary>A stored entity: its key is ID.</summary>
    public interface ISTEntity
    {
        long ID { get; set; }
    }
}

namespace IPoint.Entities
{
    public enum ObjectState { Unchanged = 1, Added = 2, Modified = 4, Deleted = 8 }

    public partial class ObjectChangeTracker
    {
        public ObjectState State { get; set; } = ObjectState.Added;
        public bool ChangeTrackingEnabled { get; set; }
    }

    public interface IObjectWithChangeTracker
    {
        ObjectChangeTracker ChangeTracker { get; }
    }

    /// <summary>
    /// Base of every stored entity. The key column is ID&lt;Class&gt;; columns named ID&lt;X&gt; are
    /// references kept in a key table, so a reference that was not loaded keeps its key.
    /// </summary>
    public abstract partial class EntityBase : ISTEntity, IObjectWithChangeTracker, INotifyPropertyChanged
    {
        readonly Dictionary<string, EntityBase> _refs = new Dictionary<string, EntityBase>();
        readonly Dictionary<string, long?> _fks = new Dictionary<string, long?>();

        public long ID { get; set; }
        public ObjectChangeTracker ChangeTracker { get; } = new ObjectChangeTracker();
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            Changed(name);
            return true;
        }

        void Changed(string name)
        {
            if (ChangeTracker.ChangeTrackingEnabled && ChangeTracker.State == ObjectState.Unchanged)
                ChangeTracker.State = ObjectState.Modified;
            OnPropertyChanged(name);
        }

        /// <summary>Reference property getter; its key column is "ID" + the property name.</summary>
        protected T Ref<T>([CallerMemberName] string name = null) where T : EntityBase
            => _refs.TryGetValue(name, out var v) ? (T)v : null;

        protected void Ref<T>(T value, [CallerMemberName] string name = null) where T : EntityBase
        {
            var old = Ref<T>(name);
            if (ReferenceEquals(old, value)) return;
            _refs[name] = value;
            _fks["ID" + name] = value == null || value.ID == 0 ? (long?)null : value.ID;
            Changed(name);
            // Fix-up: the other side's collection follows the reference (a move is no deletion).
            var inverse = Inverse(GetType(), typeof(T), name);
            if (inverse == null) return;
            if (old != null) ((IFixup)inverse.GetValue(old))?.Unlink(this);
            if (value != null && inverse.GetValue(value) is IList list && !list.Contains(this)) list.Add(this);
        }

        static readonly Dictionary<(Type, string), PropertyInfo> _inverses = new Dictionary<(Type, string), PropertyInfo>();

        // The one collection of the referenced class whose items are this class and whose first
        // reference back (as the store maps it) is this reference; none if there is no such or several.
        static PropertyInfo Inverse(Type owner, Type target, string name)
        {
            lock (_inverses)
            {
                if (_inverses.TryGetValue((owner, name), out var p)) return p;
                var found = target.GetProperties().Where(c =>
                {
                    var item = ItemType(c.PropertyType);
                    return item != null && item.IsAssignableFrom(owner)
                        && item.GetProperties().FirstOrDefault(x => x.PropertyType == target && x.CanWrite)?.Name == name;
                }).ToList();
                return _inverses[(owner, name)] = found.Count == 1 ? found[0] : null;
            }
        }

        static Type ItemType(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(TrackableCollection<>)) return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>Key of the reference column (e.g. "IDEmpresa"); a loaded reference wins.</summary>
        public long? GetFK(string column)
        {
            if (_refs.TryGetValue(column.Substring(2), out var r) && r != null && r.ID != 0) return r.ID;
            return _fks.TryGetValue(column, out var v) ? v : null;
        }

        public void SetFK(string column, long? value)
        {
            if (GetFK(column) == value) return;
            _fks[column] = value;
            var nav = column.Substring(2);
            if (_refs.TryGetValue(nav, out var r) && r != null && r.ID != value) _refs.Remove(nav);
            Changed(column);
        }

        protected long? Fk([CallerMemberName] string column = null) => GetFK(column);
        protected void Fk(long? value, [CallerMemberName] string column = null) => SetFK(column, value);

        public void StartTracking() => ChangeTracker.ChangeTrackingEnabled = true;
        public void MarkAsDeleted() => ChangeTracker.State = ObjectState.Deleted;
        public void MarkAsUnchanged() => ChangeTracker.State = ObjectState.Unchanged;
        public bool IsNewEntity() => ID == 0;

        /// <summary>Marks this entity and its child collections as saved.</summary>
        public void AcceptChanges()
        {
            ChangeTracker.State = ObjectState.Unchanged;
            foreach (var p in GetType().GetProperties())
                if (typeof(ITrackableCollection).IsAssignableFrom(p.PropertyType))
                    (p.GetValue(this) as ITrackableCollection)?.AcceptChanges();
        }

        // Two entities of one class are equal when they have the same stored key.
        public override bool Equals(object obj)
            => obj is EntityBase e && e.GetType() == GetType() && (ID != 0 ? e.ID == ID : ReferenceEquals(this, e));

        public override int GetHashCode() => ID != 0 ? ID.GetHashCode() : RuntimeHelpers.GetHashCode(this);

        public override string ToString()
            => (GetType().GetProperty("Nombre") ?? GetType().GetProperty("Descripcion"))?.GetValue(this) as string ?? base.ToString();
    }

    /// <summary>An entity with a name.</summary>
    public abstract partial class NombreEntity : EntityBase
    {
        string _nombre;
        public string Nombre { get => _nombre; set => Set(ref _nombre, value); }
    }

    /// <summary>An entity with a code and a name.</summary>
    public abstract partial class CodigoNombreEntity : NombreEntity
    {
        string _codigo;
        public string Codigo { get => _codigo; set => Set(ref _codigo, value); }
    }

    public interface ITrackableCollection : IList
    {
        IEnumerable<object> AddedItems { get; }
        IEnumerable<object> RemovedItems { get; }
        void Load(IEnumerable<object> items);
        void AcceptChanges();
    }

    interface IFixup
    {
        void Unlink(object item);
    }

    /// <summary>A child collection that remembers what was added and removed since it was loaded.</summary>
    public partial class TrackableCollection<T> : ObservableCollection<T>, ITrackableCollection, IFixup where T : class
    {
        readonly List<T> _added = new List<T>(), _removed = new List<T>();
        bool _loading;

        public IEnumerable<object> AddedItems => _added;
        public IEnumerable<object> RemovedItems => _removed;

        // Taken out because its reference moved away: not a removal to save.
        void IFixup.Unlink(object item)
        {
            int i = 0;
            while (i < Count && !ReferenceEquals(this[i], item)) i++;
            if (i == Count) return;
            _loading = true;
            try { RemoveAt(i); }
            finally { _loading = false; }
            _added.Remove((T)item);
        }

        protected override void InsertItem(int index, T item)
        {
            // An entity is held once (a fix-up may already have put it here).
            if (item is EntityBase && this.Any(x => ReferenceEquals(x, item))) return;
            base.InsertItem(index, item);
            if (!_loading && !_removed.Remove(item)) _added.Add(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            if (!_loading && !_added.Remove(item)) _removed.Add(item);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            if (!_loading)
                foreach (var item in this.ToList())
                    if (!_added.Remove(item)) _removed.Add(item);
            base.ClearItems();
        }

        /// <summary>Removes the item and marks it deleted, so saving the parent deletes it.</summary>
        public void RemoveWithDelete(T item)
        {
            if (Remove(item)) (item as EntityBase)?.MarkAsDeleted();
        }

        public void StartCollectionTrackings()
        {
            foreach (var item in this) (item as EntityBase)?.StartTracking();
        }

        public void Load(IEnumerable<object> items)
        {
            _loading = true;
            try
            {
                Clear();
                foreach (var item in items) Add((T)item);
            }
            finally { _loading = false; }
            AcceptChanges();
        }

        public void AcceptChanges()
        {
            _added.Clear();
            _removed.Clear();
        }
    }

    /// <summary>A row of a selection list: the key of an entity and what is shown of it.</summary>
    public partial class EntitySelectionData
    {
        public long ID { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public override string ToString() => Nombre ?? Codigo ?? ID.ToString();
    }

    public partial class EntitySelectionData<T> : EntitySelectionData { }

    public partial class ListaPrecioSelectionData : EntitySelectionData<ListaPrecio> { }
}
