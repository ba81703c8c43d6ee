using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Branovia.BitcoinDealer.Library.Data;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    /// <summary>
    /// The game's records in SQLite through SimpleSQLManager: one table per record type, named
    /// after the type, keyed by its [PrimaryKey] property.
    /// </summary>
    public class BitcoinSqlDataContainer : IDataContainer
    {
        private readonly SimpleSQLManager _manager;
        private readonly Type[] _types;

        public BitcoinSqlDataContainer(SimpleSQLManager manager, Type[] types)
        {
            _manager = manager;
            _types = types;
            foreach (var type in _types)
            {
                _manager.CreateTable(type);
            }
        }

        public IEnumerable<T> GetData<T>() where T : new()
        {
            return _manager.QueryAll<T>();
        }

        public void Save(object item)
        {
            _manager.InsertOrReplace(item);
        }

        public void Delete(object item)
        {
            _manager.Delete(item);
        }

        /// <summary>
        /// One statement, e.g. DELETE FROM "RateChange" WHERE "Time" &lt; @p0 AND "Currency" = @p1.
        /// Table and column names come from the code; values are bound as parameters, enums as
        /// their integer.
        /// </summary>
        public void DeleteAll(object bound, bool inclusive, List<Library.Collections.Tuple<string, object>> conditions)
        {
            var type = bound.GetType();
            var key = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                          .FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true))
                      ?? throw new ArgumentException(type.Name + " has no [PrimaryKey] property", nameof(bound));

            var args = new List<object> { key.GetValue(bound) };
            var sql = "DELETE FROM " + Quote(type.Name) + " WHERE " + Quote(key.Name) + (inclusive ? " <= " : " < ") + "@p0";
            if (conditions != null)
            {
                foreach (var condition in conditions)
                {
                    sql += " AND " + Quote(condition.Item1) + " = @p" + args.Count;
                    args.Add(condition.Item2);
                }
            }
            _manager.Execute(sql, args.ToArray());
        }

        public void Clear()
        {
            foreach (var type in _types)
            {
                _manager.DeleteAll(type);
            }
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
