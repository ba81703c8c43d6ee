using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Branovia.BitcoinDealer.Library.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Data
{
    /// <summary>
    /// Saved game data. The long values (GetLong family) are rows in Data and are exported by
    /// GetData; the Pref longs live in PlayerPrefs, stay on the device and are not exported.
    /// </summary>
    public abstract class DataHelper : MonoBehaviour
    {
        private readonly Dictionary<string, long> _longValues = new Dictionary<string, long>();

        protected IDataContainer Data { get; private set; }

        protected virtual void Awake()
        {
            Data = GetNewDataContainer();
        }

        /// <summary>
        /// Loads after every Awake, so the static references the subclass's loading reads are set.
        /// A redundant duplicate container does not load.
        /// </summary>
        protected virtual void Start()
        {
            var container = GetComponent<StaticContainer>();
            if (container == null || !container.Redundant)
            {
                Load();
            }
        }

        protected abstract IDataContainer GetNewDataContainer();

        /// <summary>
        /// The record types the container stores; subclasses add theirs to this list.
        /// </summary>
        protected virtual List<Type> GetDatabaseTypes()
        {
            return new List<Type> { typeof(LongValue) };
        }

        protected virtual void Load()
        {
            _longValues.Clear();
            foreach (var longValue in Data.GetData<LongValue>())
            {
                _longValues[longValue.Key] = longValue.Value;
            }
        }

        /// <summary>
        /// Zero when the key was never set.
        /// </summary>
        public long GetLong(string key)
        {
            long value;
            return _longValues.TryGetValue(key, out value) ? value : 0;
        }

        public void SetLong(string key, long value)
        {
            _longValues[key] = value;
            Data.Save(new LongValue { Key = key, Value = value });
        }

        /// <summary>
        /// Adds delta to the stored value and returns the new value.
        /// </summary>
        public long AppendLong(string key, long delta)
        {
            long value = GetLong(key) + delta;
            SetLong(key, value);
            return value;
        }

        public long GetPrefLongValue(string key)
        {
            long value;
            return long.TryParse(PlayerPrefs.GetString(key, "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                ? value
                : 0;
        }

        public void SetPrefLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }

        public long AppendPrefLong(string key, long delta)
        {
            long value = GetPrefLongValue(key) + delta;
            SetPrefLong(key, value);
            return value;
        }

        /// <summary>
        /// Forgets the long values and empties the storage. Pref values are kept.
        /// </summary>
        public virtual void Clear()
        {
            _longValues.Clear();
            Data.Clear();
        }

        /// <summary>
        /// Each record type as a JSON array under its full type name; ApplyData reads it back.
        /// </summary>
        public virtual Dictionary<string, string> GetData()
        {
            var longValues = _longValues.Select(pair => new LongValue { Key = pair.Key, Value = pair.Value }).ToArray();
            return new Dictionary<string, string>
            {
                { typeof(LongValue).FullName, JsonConvert.SerializeObject(longValues) }
            };
        }

        public virtual void ApplyData(Dictionary<string, string> data)
        {
            foreach (var longValue in ReadData<LongValue>(data))
            {
                SetLong(longValue.Key, longValue.Value);
            }
        }

        /// <summary>
        /// The records exported under typeof(T).FullName; none when the key is absent.
        /// </summary>
        protected IEnumerable<T> ReadData<T>(Dictionary<string, string> data)
        {
            string json;
            if (data == null || !data.TryGetValue(typeof(T).FullName, out json) || string.IsNullOrEmpty(json))
            {
                return Enumerable.Empty<T>();
            }
            return JsonConvert.DeserializeObject<List<T>>(json) ?? new List<T>();
        }
    }
}
