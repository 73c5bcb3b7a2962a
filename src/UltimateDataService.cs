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
            table = Connection.Table<T>().ToList();
            _cache[typeof(T)] = table;
        }
        return table.Cast<T>();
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
        var table = (List<T>)GetCachedTableOrCreate<T>().ToList();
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
