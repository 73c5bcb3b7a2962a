using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using UnityEngine;

/// <summary>
/// A SQLite database file in the persistent data folder (sqlite-net), with tables cached in memory.
/// The connection opens on first use.
/// </summary>
public class UltimateDataService
{
    private readonly string _fileName;
    private SQLiteConnection _connection;
    private readonly Dictionary<Type, IList> _cache = new Dictionary<Type, IList>();

    public UltimateDataService(string fileName)
    {
        _fileName = fileName;
    }

    private SQLiteConnection Connection
    {
        get
        {
            if (_connection == null)
            {
                CreateConnection(null);
            }
            return _connection;
        }
    }

    /// <summary>
    /// Opens the database at the given path, or at the service's file in the persistent data folder.
    /// </summary>
    public void CreateConnection(string path)
    {
        CloseConnection();
        _connection = new SQLiteConnection(path ?? Path.Combine(Application.persistentDataPath, _fileName));
    }

    public void CloseConnection()
    {
        if (_connection != null)
        {
            _connection.Close();
            _connection = null;
        }
        _cache.Clear();
    }

    public IEnumerable<T> GetCachedTableOrCreate<T>() where T : new()
    {
        IList table;
        if (!_cache.TryGetValue(typeof(T), out table))
        {
            Connection.CreateTable<T>();
            table = typeof(T).IsValueType ? ReadStructs<T>() : Connection.Table<T>().ToList();
            _cache[typeof(T)] = table;
        }
        return table.Cast<T>();
    }

    /// <summary>
    /// sqlite-net fills a row through setter delegates that cannot bind to a struct's properties,
    /// so a struct's rows are read here column by column.
    /// </summary>
    private List<T> ReadStructs<T>() where T : new()
    {
        TableMapping map = Connection.GetMapping<T>();
        var rows = new List<T>();
        var statement = SQLite3.Prepare2(Connection.Handle, "select * from \"" + map.TableName + "\"");
        try
        {
            while (SQLite3.Step(statement) == SQLite3.Result.Row)
            {
                object row = new T();
                for (int i = 0; i < SQLite3.ColumnCount(statement); i++)
                {
                    TableMapping.Column column = map.FindColumn(SQLite3.ColumnName16(statement, i));
                    SQLite3.ColType type = SQLite3.ColumnType(statement, i);
                    if (column == null || type == SQLite3.ColType.Null)
                        continue;
                    object value = type == SQLite3.ColType.Integer ? SQLite3.ColumnInt64(statement, i)
                        : type == SQLite3.ColType.Float ? SQLite3.ColumnDouble(statement, i)
                        : type == SQLite3.ColType.Blob ? (object)SQLite3.ColumnByteArray(statement, i)
                        : SQLite3.ColumnString(statement, i);
                    column.SetValue(row, Convert.ChangeType(value, Nullable.GetUnderlyingType(column.ColumnType) ?? column.ColumnType));
                }
                rows.Add((T)row);
            }
        }
        finally
        {
            SQLite3.Finalize(statement);
        }
        return rows;
    }

    public IEnumerable<T> GetRecords<T, U>(Func<U, bool> predicate) where T : U, new()
    {
        return GetCachedTableOrCreate<T>().Where(x => predicate(x)).ToList();
    }

    public T GetRecord<T, U>(Func<U, bool> predicate) where T : U, new()
    {
        return GetRecords<T, U>(predicate).FirstOrDefault();
    }

    /// <summary>
    /// Writes the record to its table and replaces it (by primary key) in the cached table.
    /// </summary>
    public void InsertOrReplaceCache<T>(T record) where T : new()
    {
        var table = GetCachedTableOrCreate<T>().ToList();
        Connection.InsertOrReplace(record, typeof(T));
        var key = Connection.GetMapping<T>().PK;
        int index = key == null ? -1 : table.FindIndex(x => Equals(key.GetValue(x), key.GetValue(record)));
        if (index >= 0)
            table[index] = record;
        else
            table.Add(record);
        _cache[typeof(T)] = table;
    }
}
