/*
 * Hands out pooled farm objects by FarmType. Each pool is created on first use from the sample at
 * the enum's index in _farmSamples. A freed object is moved to a fixed position and returned to
 * its type's pool.
 */
using Branovia.BitcoinDealer.Library.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class FarmSamplesContainer: MonoBehaviour
    {
        [Tooltip("Order by FarmType enum")]
        [SerializeField]
        private GameObject[] _farmSamples;

        private Dictionary<FarmType, GameObjectPool> _farmObjectPools = new Dictionary<FarmType, GameObjectPool>();

        public GameObject GetFarmObjectFromPool(FarmType farmType)
        {
            if (!_farmObjectPools.ContainsKey(farmType))
            {
                // This depends on _farmSamples matching the FarmType order; an index past the
                // array's end throws.
                _farmObjectPools[farmType] = new GameObjectPool(_farmSamples[(int) farmType], null);
            }

            return _farmObjectPools[farmType].Obtain();
        }

        public void FreeFarmObject(FarmType farmType, GameObject farmObject)
        {
            farmObject.transform.position = new Vector3(0, 12.8f, 0);
            // If the type has no pool yet, the freed object is only moved.
            if (_farmObjectPools.ContainsKey(farmType))
            {
                _farmObjectPools[farmType].Free(farmObject);
            }
        }
    }
}
