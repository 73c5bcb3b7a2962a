using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// Shared helpers: files, XML, vectors, fades and enums.
    /// </summary>
    public static class Base
    {
        public enum SaveMode
        {
            Rewrite
        }

        public static void SaveFile(byte[] data, string path, SaveMode mode)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// The file's text, or null when there is no such file.
        /// </summary>
        public static string LoadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static class XmlSerial
        {
            public static void WriteXml<T>(string path, T obj, bool append)
            {
                using (var writer = new StreamWriter(path, append))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, obj);
                }
            }

            public static T ReadXml<T>(string path)
            {
                if (!File.Exists(path))
                {
                    return default(T);
                }
                using (var reader = new StreamReader(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// The position kept inside the box from root to root + size.
        /// </summary>
        public static Vector3 Clamp(Vector3 position, Vector3 root, Vector3 size)
        {
            return new Vector3(Mathf.Clamp(position.x, root.x, root.x + size.x),
                               Mathf.Clamp(position.y, root.y, root.y + size.y),
                               Mathf.Clamp(position.z, root.z, root.z + size.z));
        }

        /// <summary>
        /// The position moved to the nearest point of the grid with the given cell size.
        /// </summary>
        public static Vector3 Round(Vector3 position, float scale)
        {
            return new Vector3(Mathf.Round(position.x / scale) * scale,
                               Mathf.Round(position.y / scale) * scale,
                               Mathf.Round(position.z / scale) * scale);
        }

        public static IEnumerator ColorFade(Image image, Color target, float seconds)
        {
            Color start = image.color;
            for (float time = 0; time < seconds; time += Time.deltaTime)
            {
                image.color = Color.Lerp(start, target, time / seconds);
                yield return null;
            }
            image.color = target;
        }

        /// <summary>
        /// Downloads the address: progress each frame, then the error or the text.
        /// </summary>
        public static IEnumerator WWWLoad(string url, Action<float> progress, Action<string> error, Action<string> data)
        {
            return Download(url, progress, error, www => data(www.text));
        }

        /// <summary>
        /// Downloads the address: progress each frame, then the error or the bytes.
        /// </summary>
        public static IEnumerator WWWLoad(string url, Action<float> progress, Action<string> error, Action<byte[]> data)
        {
            return Download(url, progress, error, www => data(www.bytes));
        }

        static IEnumerator Download(string url, Action<float> progress, Action<string> error, Action<WWW> done)
        {
            using (var www = new WWW(url))
            {
                while (!www.isDone)
                {
                    progress(www.progress);
                    yield return null;
                }
                progress(www.progress);
                if (string.IsNullOrEmpty(www.error))
                    done(www);
                else
                    error(www.error);
            }
        }

        public static T StringToEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
