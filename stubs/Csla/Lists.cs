// Stand-in for CSLA .NET (Csla list bases and SortedBindingList), written from its callers in this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Csla
{
    /// <summary>Read-only list: items may be added or removed only while IsReadOnly is false.</summary>
    [Serializable]
    public abstract class ReadOnlyListBase<T, C> : BindingList<C> where T : ReadOnlyListBase<T, C>
    {
        protected ReadOnlyListBase() { }

        public bool IsReadOnly { get; protected set; } = true;

        private void Check() { if (IsReadOnly) throw new NotSupportedException("A lista é somente leitura."); }
        protected override void InsertItem(int index, C item) { Check(); base.InsertItem(index, item); }
        protected override void SetItem(int index, C item) { Check(); base.SetItem(index, item); }
        protected override void RemoveItem(int index) { Check(); base.RemoveItem(index); }
        protected override void ClearItems() { Check(); base.ClearItems(); }
    }

    /// <summary>Editable list; removed items that exist in the database wait in DeletedList for the next update.</summary>
    [Serializable]
    public abstract class BusinessListBase<T, C> : BindingList<C> where T : BusinessListBase<T, C> where C : Core.BusinessBase
    {
        private readonly List<C> _deletedList = new List<C>();

        protected BusinessListBase() { }

        protected List<C> DeletedList => _deletedList;

        protected override void RemoveItem(int index)
        {
            C item = this[index];
            base.RemoveItem(index);
            item.Delete();
            if (!item.IsNew) _deletedList.Add(item);
        }

        /// <summary>Writes the list through its DataPortal_Update and returns it.</summary>
        public virtual T Save()
        {
            DataPortal_Update();
            return (T)this;
        }

        protected virtual void DataPortal_Update() { throw new NotSupportedException("DataPortal_Update"); }
    }

    /// <summary>Read-only list of key/value pairs for lookups.</summary>
    [Serializable]
    public abstract class NameValueListBase<K, V> : BindingList<NameValueListBase<K, V>.NameValuePair>
    {
        [Serializable]
        public class NameValuePair
        {
            public NameValuePair(K key, V value) { Key = key; Value = value; }

            public K Key { get; }
            public V Value { get; }

            public override string ToString() => Convert.ToString(Value);
        }

        protected NameValueListBase() { }

        public bool IsReadOnly { get; protected set; } = true;

        public bool ContainsKey(K key)
        {
            foreach (NameValuePair item in this)
                if (EqualityComparer<K>.Default.Equals(item.Key, key)) return true;
            return false;
        }

        private void Check() { if (IsReadOnly) throw new NotSupportedException("A lista é somente leitura."); }
        protected override void InsertItem(int index, NameValuePair item) { Check(); base.InsertItem(index, item); }
        protected override void SetItem(int index, NameValuePair item) { Check(); base.SetItem(index, item); }
        protected override void RemoveItem(int index) { Check(); base.RemoveItem(index); }
        protected override void ClearItems() { Check(); base.ClearItems(); }
    }

    /// <summary>Sorted view over a list; the list itself is not copied or reordered.</summary>
    public class SortedBindingList<T> : IList<T>, IList
    {
        private readonly IList<T> _list;
        private List<int> _map;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _direction;

        public SortedBindingList(IList<T> list)
        {
            _list = list;
            if (list is IBindingList bl)
                bl.ListChanged += (s, e) => { if (_sortProperty != null) Sort(); };
        }

        public void ApplySort(string propertyName, ListSortDirection direction)
        {
            _sortProperty = TypeDescriptor.GetProperties(typeof(T)).Find(propertyName, false)
                ?? throw new ArgumentException("Propriedade não encontrada: " + propertyName, nameof(propertyName));
            _direction = direction;
            Sort();
        }

        private void Sort()
        {
            var keys = new List<int>();
            for (int i = 0; i < _list.Count; i++) keys.Add(i);
            Comparer comparer = Comparer.Default;
            var values = new object[_list.Count];
            for (int i = 0; i < values.Length; i++) values[i] = _sortProperty.GetValue(_list[i]);
            keys.Sort((a, b) =>
            {
                int r = values[a] == null ? (values[b] == null ? 0 : -1) : values[b] == null ? 1 : comparer.Compare(values[a], values[b]);
                if (_direction == ListSortDirection.Descending) r = -r;
                return r != 0 ? r : a.CompareTo(b);
            });
            _map = keys;
        }

        private int Source(int index) => _map == null ? index : _map[index];

        public T this[int index] { get => _list[Source(index)]; set => _list[Source(index)] = value; }
        public int Count => _list.Count;
        public bool IsReadOnly => _list.IsReadOnly;
        public void Add(T item) { _list.Add(item); if (_sortProperty != null) Sort(); }
        public void Clear() { _list.Clear(); _map = null; if (_sortProperty != null) Sort(); }
        public bool Contains(T item) => _list.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) { foreach (T item in this) array[arrayIndex++] = item; }
        public IEnumerator<T> GetEnumerator() { for (int i = 0; i < _list.Count; i++) yield return this[i]; }
        public int IndexOf(T item) { int s = _list.IndexOf(item); return s < 0 || _map == null ? s : _map.IndexOf(s); }
        public void Insert(int index, T item) => Add(item);
        public bool Remove(T item) { bool r = _list.Remove(item); if (_sortProperty != null) Sort(); return r; }
        public void RemoveAt(int index) => Remove(this[index]);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        int IList.Add(object value) { Add((T)value); return IndexOf((T)value); }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Add((T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) { foreach (T item in this) array.SetValue(item, index++); }
    }
}
