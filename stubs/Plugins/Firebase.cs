// Stand-in for the Firebase plug-in (app, Remote Config, Cloud Messaging): the published values are a local JSON
// file named by the FIREBASE_REMOTE_CONFIG_FILE setting; the host delivers messages (the server's part).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        /// <summary>
        /// Always Available in this stub, whereas Firebase checks the device's Google Play services
        /// on Android and can report them missing or out of date.
        /// </summary>
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task<DependencyStatus> FixDependenciesAsync() => Task.FromResult(CheckDependencies());
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }
    public enum ValueSource { StaticValue, DefaultValue, RemoteValue }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
        public ValueSource Source { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly object Gate = new object();
        static Dictionary<string, string> _defaults = new Dictionary<string, string>();
        static Dictionary<string, string> _active = new Dictionary<string, string>();
        static Dictionary<string, string> _fetched;

        /// <summary>Stand-in only: the JSON file ({"key": value, ...}) that holds the published values.</summary>
        public static string PublishedValuesFile { get; set; } = Environment.GetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE");

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        /// <summary>Stand-in only: the app's process ends; the values it held are gone.</summary>
        public static void ResetForNewRun()
        {
            lock (Gate) { _defaults.Clear(); _active.Clear(); _fetched = null; Info = new ConfigInfo(); }
        }

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            lock (Gate) _defaults = defaults.ToDictionary(p => p.Key, p => Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the published values off the main thread; no file (or no valid JSON) fails the fetch.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (Gate) Info.LastFetchStatus = LastFetchStatus.Pending;
            // cacheExpiration is ignored and every call reads the file anew, so a fetch is never
            // throttled and ThrottledEndTime is never set, unlike Firebase, which serves stored
            // values younger than that expiration.
            return Task.Run(() =>
            {
                try
                {
                    var json = JObject.Parse(File.ReadAllText(PublishedValuesFile ?? ""));
                    var values = json.Properties().ToDictionary(p => p.Name,
                        p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
                    lock (Gate) { _fetched = values; Info.LastFetchStatus = LastFetchStatus.Success; }
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is ArgumentException || e is UnauthorizedAccessException)
                {
                    lock (Gate) { Info.LastFetchStatus = LastFetchStatus.Failure; Info.LastFetchFailureReason = FetchFailureReason.Error; }
                    throw new InvalidOperationException("Remote Config fetch failed: " + e.Message, e);
                }
            });
        }

        public static bool ActivateFetched()
        {
            lock (Gate)
            {
                if (_fetched == null) return false;
                _active = _fetched;
                _fetched = null;
                return true;
            }
        }

        /// <summary>The active and the default keys.</summary>
        public static IEnumerable<string> Keys
        {
            get { lock (Gate) return _active.Keys.Union(_defaults.Keys).ToList(); }
        }

        public static ConfigValue GetValue(string key, string configNamespace)
        {
            lock (Gate)
            {
                if (_active.TryGetValue(key, out var value)) return new ConfigValue { StringValue = value, Source = ValueSource.RemoteValue };
                if (_defaults.TryGetValue(key, out value)) return new ConfigValue { StringValue = value, Source = ValueSource.DefaultValue };
                return new ConfigValue { StringValue = "", Source = ValueSource.StaticValue };
            }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public string MessageId { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string CollapseKey { get; set; }
        public string MessageType { get; set; }
        public string Priority { get; set; }
        public TimeSpan TimeToLive { get; set; }
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
        public FirebaseNotification Notification { get; set; }
        public byte[] RawData { get; set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; private set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        /// <summary>
        /// Never raised in this stub, whereas Firebase raises it once the app's registration token
        /// is issued.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        /// <summary>Stand-in only: the server's part; the message reaches the app's handlers.</summary>
        public static void Deliver(FirebaseMessage message) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
    }
}
