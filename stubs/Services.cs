// Stand-in for the app's service libraries: Firebase, Fabric/Crashlytics, Plugin.GoogleAnalytics, Play services, ModernHttpClient, System.Json and Org.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.Util;

namespace Firebase { public class FirebaseApp { public static FirebaseApp InitializeApp(Context c) => new(); } }
namespace Firebase.Analytics
{
    public class FirebaseAnalytics { public static FirebaseAnalytics GetInstance(Context c) => new(); public void LogEvent(string name, Bundle b) => Log.Info("FirebaseAnalytics", name + b); }
}
namespace Firebase.Messaging
{
    /// <summary>
    /// Only logs the topic, unlike Firebase, which registers the subscription with its servers.
    /// </summary>
    public class FirebaseMessaging { public static FirebaseMessaging Instance = new(); public void SubscribeToTopic(string t) => Log.Info("FirebaseMessaging", "subscribed to " + t); }
}
namespace CrashlyticsKit { public class Crashlytics { public static Crashlytics Instance = new(); } public static class Initializer { public static void Initialize(Crashlytics c) { } } }
namespace FabricSdk { public class Fabric { public static Fabric Instance = new(); public bool Debug; } public static class Initializer { public static void Initialize(Fabric f, Context c) { } } }
namespace Plugin.GoogleAnalytics { public static class GoogleAnalyticsImplementation { public static void Init(string id, Context c) { } } }
namespace Android.Gms.Common
{
    public static class ConnectionResult { public const int Success = 0; }
    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance = new();
        /// <summary>
        /// Always reports success without checking the device, unlike Play services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context c) => ConnectionResult.Success;
        public bool IsUserResolvableError(int e) => false;
        public string GetErrorString(int e) => "error";
    }
}
namespace ModernHttpClient { public class NativeMessageHandler : System.Net.Http.HttpClientHandler { } }
namespace System.Json
{
    public class JsonValue
    {
        readonly JsonNode n;
        JsonValue(JsonNode n) => this.n = n;
        public static JsonValue Parse(string json) => new(JsonNode.Parse(json));
        public static JsonValue Load(IO.Stream s) => new(JsonNode.Parse(s));
        public JsonValue this[string key] => new(n[key]);
        public override string ToString() => n.ToJsonString(new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }
}
namespace Org.Json
{
    // Get boxes values as org.json does on Android: JSONObject, JSONArray, or Java's Boolean, Integer, Long, Double, String.
    public class JSONBase<K> : Java.Lang.Object
    {
        internal JsonNode N;
        /// <summary>
        /// A missing object key gives null here, unlike org.json, which throws JSONException.
        /// </summary>
        public object Get(K k) => V(k is string s ? N[s] : N[(int)(object)k]);
        static object V(JsonNode n) => n switch
        {
            null => null,
            JsonObject => new JSONObject(n),
            JsonArray => new JSONArray(n),
            _ => n.GetValueKind() switch
            {
                JsonValueKind.String => new Java.Lang.String(n.GetValue<string>()),
                JsonValueKind.Number => n.AsValue().TryGetValue(out int i) ? new Java.Lang.Integer(i) : n.AsValue().TryGetValue(out long l) ? new Java.Lang.Long(l) : new Java.Lang.Double(n.GetValue<double>()),
                var b => new Java.Lang.Boolean(b == JsonValueKind.True)
            }
        };
        object Value(K k) => ((Java.Lang.Object)Get(k)).Value;
        public bool GetBoolean(K k) => (bool)Value(k);
        public int GetInt(K k) => Convert.ToInt32(Value(k));
        public long GetLong(K k) => Convert.ToInt64(Value(k));
        public double GetDouble(K k) => Convert.ToDouble(Value(k));
        public string GetString(K k) => Convert.ToString(Value(k), CultureInfo.InvariantCulture);
        public JSONObject GetJSONObject(K k) => (JSONObject)Get(k);
        public JSONArray GetJSONArray(K k) => (JSONArray)Get(k);
        public override string ToString() => N.ToJsonString();
    }
    public class JSONObject : JSONBase<string>
    {
        public JSONObject(string json) => N = JsonNode.Parse(json);
        internal JSONObject(JsonNode n) => N = n;
        public IIterator Keys() => new Iterator(N.AsObject().Select(p => p.Key).ToList());
    }
    public class JSONArray : JSONBase<int>
    {
        public JSONArray(string json) => N = JsonNode.Parse(json);
        internal JSONArray(JsonNode n) => N = n;
        public int Length() => N.AsArray().Count;
    }
    class Iterator(List<string> s) : IIterator { int i; public bool HasNext => i < s.Count; public object Next() => s[i++]; }
}
