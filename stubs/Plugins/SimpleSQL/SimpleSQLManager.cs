// Stand-in for the SimpleSQL plugin (Unity asset): a table per row type in a SQLite file under
// Application.persistentDataPath, done with Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SimpleSQL
{
    /// <summary>
    /// Tables are named after the row type; columns are its public read/write properties
    /// (int, long, bool, enum: INTEGER; string: TEXT; double, float: REAL); the [PrimaryKey]
    /// property is the key. Values are always bound as parameters.
    /// </summary>
    public class SimpleSQLManager : MonoBehaviour
    {
        [SerializeField] private string _databaseFile = "game.db";

        private SqliteConnection _connection;

        public void CreateTable(Type type)
        {
            var columns = GetColumns(type).Select(p =>
                Quote(p.Name) + " " + GetSqlType(p.PropertyType) + (IsKey(p) ? " PRIMARY KEY" : ""));
            Execute("CREATE TABLE IF NOT EXISTS " + Quote(type.Name) + " (" + string.Join(", ", columns) + ")");
        }

        public List<T> QueryAll<T>() where T : new()
        {
            var properties = GetColumns(typeof(T)).ToDictionary(p => p.Name);
            var rows = new List<T>();
            using (var command = CreateCommand("SELECT * FROM " + Quote(typeof(T).Name), new object[0]))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (properties.TryGetValue(reader.GetName(i), out var property) && !reader.IsDBNull(i))
                        {
                            property.SetValue(row, FromSql(reader.GetValue(i), property.PropertyType));
                        }
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        public void InsertOrReplace(object row)
        {
            var columns = GetColumns(row.GetType());
            var names = string.Join(", ", columns.Select(p => Quote(p.Name)));
            var parameters = string.Join(", ", columns.Select((p, i) => "@p" + i));
            Execute("INSERT OR REPLACE INTO " + Quote(row.GetType().Name) + " (" + names + ") VALUES (" + parameters + ")",
                columns.Select(p => p.GetValue(row)).ToArray());
        }

        /// <summary>Deletes the row with the same primary key as <paramref name="row"/>.</summary>
        public void Delete(object row)
        {
            var key = GetColumns(row.GetType()).FirstOrDefault(IsKey)
                ?? throw new InvalidOperationException(row.GetType().Name + " has no [PrimaryKey] property");
            Execute("DELETE FROM " + Quote(row.GetType().Name) + " WHERE " + Quote(key.Name) + " = @p0", key.GetValue(row));
        }

        public void DeleteAll(Type type)
        {
            Execute("DELETE FROM " + Quote(type.Name));
        }

        /// <summary>Runs <paramref name="sql"/> with args bound as @p0, @p1 ... in order; returns the changed rows.</summary>
        public int Execute(string sql, params object[] args)
        {
            using (var command = CreateCommand(sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        private SqliteCommand CreateCommand(string sql, object[] args)
        {
            if (_connection == null)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                // No pooling, so closing the connection releases the file.
                var builder = new SqliteConnectionStringBuilder
                {
                    DataSource = Path.Combine(Application.persistentDataPath, _databaseFile),
                    Pooling = false
                };
                _connection = new SqliteConnection(builder.ToString());
                _connection.Open();
            }
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < (args?.Length ?? 0); i++)
            {
                command.Parameters.AddWithValue("@p" + i, ToSql(args[i]));
            }
            return command;
        }

        private void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
                SqliteConnection.ClearAllPools();
            }
        }

        private void OnApplicationQuit()
        {
            CloseConnection();
        }

        private void OnDestroy()
        {
            CloseConnection();
        }

        private static PropertyInfo[] GetColumns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .ToArray();
        }

        private static bool IsKey(PropertyInfo property)
        {
            return property.IsDefined(typeof(PrimaryKeyAttribute), true);
        }

        private static string GetSqlType(Type type)
        {
            if (type.IsEnum || type == typeof(int) || type == typeof(long) || type == typeof(bool))
            {
                return "INTEGER";
            }
            if (type == typeof(string))
            {
                return "TEXT";
            }
            if (type == typeof(double) || type == typeof(float))
            {
                return "REAL";
            }
            // Any other property type, DateTime among them, makes CreateTable throw here, while
            // the SimpleSQL plugin also stores DateTime properties.
            throw new NotSupportedException("No column type for " + type);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static object ToSql(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case bool b:
                    return b ? 1L : 0L;
                default:
                    return value;
            }
        }

        private static object FromSql(object value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
