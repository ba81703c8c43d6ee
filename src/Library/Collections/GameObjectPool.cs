using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Collections
{
    /// <summary>
    /// Reuses deactivated copies of a sample object instead of creating new ones.
    /// </summary>
    public class GameObjectPool
    {
        private readonly GameObject _sample;
        private readonly Transform _parent;
        private readonly List<GameObject> _freeObjects = new List<GameObject>();

        /// <param name="parent">Where new copies go; null puts them at the scene root.</param>
        public GameObjectPool(GameObject sample, Transform parent)
        {
            _sample = sample;
            _parent = parent;
        }

        /// <summary>
        /// Returns an active object: the last freed one if any, otherwise a new copy of the sample.
        /// </summary>
        public GameObject Obtain()
        {
            GameObject obj;
            if (_freeObjects.Count > 0)
            {
                obj = _freeObjects[_freeObjects.Count - 1];
                _freeObjects.RemoveAt(_freeObjects.Count - 1);
            }
            else if (_parent != null)
            {
                obj = Object.Instantiate(_sample, _parent);
            }
            else
            {
                obj = Object.Instantiate(_sample);
            }

            obj.SetActive(true);
            return obj;
        }

        /// <summary>
        /// Deactivates the object and keeps it for the next Obtain. Freeing it twice keeps it once.
        /// </summary>
        public void Free(GameObject obj)
        {
            obj.SetActive(false);
            if (!_freeObjects.Contains(obj))
            {
                _freeObjects.Add(obj);
            }
        }
    }
}
