using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// Keeps one copy of the item prefab per adapter item, as children of this object, and lets
    /// the adapter fill each copy. Item objects are reused, so SetupView must set every field.
    /// </summary>
    public class ListView : MonoBehaviour
    {
        public interface IListAdapter
        {
            int GetItemsCount();

            void SetupView(int i, GameObject itemObject);
        }

        [SerializeField]
        private GameObject _itemPrefab;

        private readonly List<GameObject> _items = new List<GameObject>();
        private IListAdapter _adapter;

        public void SetAdapter(IListAdapter adapter)
        {
            _adapter = adapter;
            OnItemsChanged();
        }

        /// <summary>
        /// Makes the item objects match the adapter's count and sets each up. Does nothing
        /// before an adapter is set.
        /// </summary>
        public void OnItemsChanged()
        {
            if (_adapter == null)
            {
                return;
            }

            int count = _adapter.GetItemsCount();
            while (_items.Count < count)
            {
                var item = Instantiate(_itemPrefab, transform);
                item.SetActive(true);
                _items.Add(item);
            }
            while (_items.Count > count)
            {
                RemoveItemObject(_items.Count - 1);
            }

            for (int i = 0; i < count; i++)
            {
                _adapter.SetupView(i, _items[i]);
            }
        }

        /// <summary>
        /// Sets up item i again; an index outside the list is ignored.
        /// </summary>
        public void OnItemChanged(int i)
        {
            if (_adapter != null && i >= 0 && i < _items.Count)
            {
                _adapter.SetupView(i, _items[i]);
            }
        }

        /// <summary>
        /// Removes item i's object (the adapter has already dropped the item) and sets up the rest.
        /// </summary>
        public void OnItemRemoved(int i)
        {
            if (i >= 0 && i < _items.Count)
            {
                RemoveItemObject(i);
            }
            OnItemsChanged();
        }

        private void RemoveItemObject(int i)
        {
            var item = _items[i];
            _items.RemoveAt(i);
            // Destroy takes effect later; deactivating hides the object right away.
            item.SetActive(false);
            Destroy(item);
        }
    }
}
