/*
 * Keeps a string-keyed Hashtable in memory and stores it in one file with BinaryFormatter.
 * CurrentRecords reads the file on first access and then serves the cached table, so SetKey,
 * GetKey, DeleteKey and HasKey work only in memory until WriteAll rewrites the whole file. Load
 * reads through SaveTypesBinder, which refuses any type outside a fixed list; a refusal surfaces
 * as a SerializationException that is logged and rethrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class BinSaveToFile
{
    public string FilePath;
    /// <summary>
    /// Cache filled by CurrentRecords; while it is null, the next access reads the file again.
    /// </summary>
    public Hashtable _currentRecords;

    public BinSaveToFile(string filePath)
    {
        FilePath = filePath;
    }

    public static void DeleteFile(string filePath)
    {
        try
        {
            File.Delete(filePath);
        }
        catch (SerializationException e)
        {
            Debug.Log("Exeption: " + e.Message);
            throw;
        }
    }

    /// <summary>
    /// With no argument the cached records are written, which first loads the file if nothing has
    /// been read yet. FileMode.Create truncates an existing file, so old contents are replaced, not
    /// appended to.
    /// </summary>
    public void WriteAll(Hashtable obj = null)
    {
        if (obj == null)
            obj = CurrentRecords;
        FileStream fileToSave = new FileStream(FilePath, FileMode.Create);
        BinaryFormatter bf = new BinaryFormatter();
        try
        {
            bf.Serialize(fileToSave, obj);
        }
        catch (SerializationException e)
        {
            Debug.Log("Exeption: " + e.Message);
            throw;
        }
        finally
        {
            fileToSave.Close();
        }
    }

    public Hashtable CurrentRecords
    {
        get
        {
            if (_currentRecords == null && File.Exists(FilePath))
            {
                // A missing file, failed cast or empty file falls back to an empty table below, so callers never
                // see null.
                _currentRecords = Load() as Hashtable;
            }
            if (_currentRecords == null)
            {
                _currentRecords = new Hashtable();
            }
            return _currentRecords;
        }
    }

    /// <summary>
    /// Hashtable.Add throws on a key already present, so an existing entry is removed first and the
    /// pair acts as an overwrite.
    /// </summary>
    public void SetKey(string key, object value)
    {
        if (CurrentRecords != null && CurrentRecords.ContainsKey(key))
        {
            CurrentRecords.Remove(key);
        }
        CurrentRecords.Add(key, value);
    }

    /// <summary>
    /// Scans the entries comparing keys as strings. A missing key and a key stored with a null
    /// value both return null.
    /// </summary>
    public object GetKey(string key)
    {
        if (CurrentRecords != null)
        {
            foreach (DictionaryEntry entry in CurrentRecords)
            {
                if ((string)entry.Key == key)
                {
                    return entry.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Changes only the cached table; the file keeps the key until the next WriteAll.
    /// </summary>
    public void DeleteKey(string key)
    {
        if (CurrentRecords != null)
        {
            CurrentRecords.Remove(key);
        }
    }

    public bool HasKey(string key)
    {
        return CurrentRecords.ContainsKey(key);
    }

    /// <summary>
    /// FileMode.Open needs the file to exist. A file of zero or one byte is not deserialized and
    /// yields an empty Hashtable.
    /// </summary>
    public object Load()
    {
        FileStream fileToLoad = new FileStream(FilePath, FileMode.Open);
        object obj = new Hashtable();
        try
        {
            if (fileToLoad.Length > 1)
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveTypesBinder();
                obj = bf.Deserialize(fileToLoad);
            }
        }
        catch (SerializationException e)
        {
            Debug.Log("Exeption: " + e.Message);
            throw;
        }
        finally
        {
            fileToLoad.Close();
        }
        return obj;
    }

    /// <summary>
    /// Each type named in the stream passes through BindToType during Deserialize; an unknown or
    /// unlisted type stops the load.
    /// </summary>
    sealed class SaveTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Unexpected type in save file: " + typeName);
            return type;
        }

        static bool IsAllowed(Type type)
        {
            // Arrays are judged by their element type, so int[] or SerialObject[][] pass while
            // arrays of other types do not.
            while (type.IsArray)
                type = type.GetElementType();

            return type.IsPrimitive
                || type.IsEnum
                || type == typeof(string)
                || type == typeof(decimal)
                || type == typeof(DateTime)
                || type == typeof(object)
                || type == typeof(Hashtable)
                || type == typeof(GALMEZA.Game.SaveLoadModule.SerialArray)
                || type == typeof(GALMEZA.Game.SaveLoadModule.SerialObject)
                || type == typeof(GALMEZA.Game.SaveLoadModule.SerialObject.SerialVector)
                || type == typeof(GALMEZA.Game.SaveLoadModule.SerialObject.SerialQuaternion)
                || type == typeof(GALMEZA.Game.SaveLoadModule.SerialObject.SerialColor);
        }
    }
}
