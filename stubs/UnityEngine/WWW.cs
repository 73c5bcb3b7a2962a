// Stand-in for UnityEngine.WWW: a real download of an http(s):// or file:// address on a worker thread
// (a coroutine that yields it waits until it is done); LoadFromCacheOrDownload keeps the downloaded bytes
// in persistentDataPath/UnityCache by address and version and reads them from there the next time.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _done;
        volatile float _progress;
        string _error;
        byte[] _bytes;
        AssetBundle _assetBundle;

        public string url { get; }
        public bool isDone => _done;
        public float progress => _progress;
        public string error => _done ? _error : null;
        public byte[] bytes => _done ? _bytes ?? new byte[0] : null;
        public string text => _done && _bytes != null ? Encoding.UTF8.GetString(_bytes) : "";
        public override bool keepWaiting => !_done;

        /// <summary>The bundle the downloaded bytes hold (read once); null while running, after an error or
        /// when the bytes are not a bundle file.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && _done && _error == null && _bytes != null) _assetBundle = AssetBundle.FromBytes(_bytes);
                return _assetBundle;
            }
        }

        public WWW(string url) : this(url, null) { }

        WWW(string url, string cacheFile)
        {
            this.url = url;
            Task.Run(() => Run(cacheFile));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, CacheFile(url, version.ToString()));
        /// <summary>
        /// The crc argument is ignored here, while Unity checks the downloaded bundle against a
        /// non-zero CRC and fails the load on a mismatch.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc = 0) => new WWW(url, CacheFile(url, hash.ToString()));

        static string CacheFile(string url, string version)
        {
            var key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url + "\n" + version)));
            return Path.Combine(Application.persistentDataPath, "UnityCache", key);
        }

        async Task Run(string cacheFile)
        {
            try
            {
                if (cacheFile != null && File.Exists(cacheFile))
                    _bytes = await File.ReadAllBytesAsync(cacheFile);
                else
                {
                    _bytes = await Fetch();
                    if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        await File.WriteAllBytesAsync(cacheFile, _bytes);
                    }
                }
            }
            catch (Exception e) { _error = Message(e); }
            _progress = 1f;
            _done = true;
        }

        async Task<byte[]> Fetch()
        {
            var uri = new Uri(url);
            if (uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath, _cancel.Token);
            if (uri.Scheme != "http" && uri.Scheme != "https") throw new NotSupportedException("Unsupported protocol: " + uri.Scheme);
            using var response = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, _cancel.Token);
            if (!response.IsSuccessStatusCode) throw new IOException($"{(int)response.StatusCode} {response.ReasonPhrase}");
            long? length = response.Content.Headers.ContentLength;
            using var stream = await response.Content.ReadAsStreamAsync(_cancel.Token);
            var result = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = await stream.ReadAsync(buffer, _cancel.Token)) > 0)
            {
                result.Write(buffer, 0, read);
                if (length > 0) _progress = Math.Min(0.99f, (float)result.Length / length.Value);
            }
            return result.ToArray();
        }

        string Message(Exception e) => e switch
        {
            FileNotFoundException _ or DirectoryNotFoundException _ => "Couldn't open file " + url,
            HttpRequestException _ => "Cannot connect to destination host",
            TaskCanceledException _ => "Request timeout",
            _ => e.Message,
        };

        public void Dispose() => _cancel.Cancel();
    }
}
