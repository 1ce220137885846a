// Stand-in for the Facebook Android SDK: login and share results come from Android.Phone through activity results, app events go to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Xamarin.Facebook.Share;
using Xamarin.Facebook.Share.Model;
using JObject = Java.Lang.Object;
using AUri = Android.Net.Uri;

namespace Xamarin.Facebook
{
    public interface IFacebookCallback { void OnCancel(); void OnError(FacebookException e); void OnSuccess(JObject result); }
    public class FacebookException(string message) : Exception(message) { }
    public interface ICallbackManager { bool OnActivityResult(int requestCode, int resultCode, Intent data); }
    public static class CallbackManagerFactory { public static ICallbackManager Create() => new CallbackManager(); }
    class CallbackManager : ICallbackManager
    {
        internal Dictionary<int, (IFacebookCallback c, Func<Intent, JObject> ok)> On = [];
        public bool OnActivityResult(int requestCode, int resultCode, Intent data) => On.TryGetValue(requestCode, out var h) && Result(h.c, resultCode, data, h.ok);
        internal static bool Result(IFacebookCallback c, int r, Intent d, Func<Intent, JObject> ok)
        {
            if (d?.GetStringExtra("error") is string e) c.OnError(new FacebookException(e));
            else if (r == -1) c.OnSuccess(ok(d)); // Result.Ok
            else c.OnCancel();
            return true;
        }
    }
    public class AccessToken : JObject { public static AccessToken CurrentAccessToken; public string Token; public ICollection<string> Permissions; }
    /// <summary>
    /// Does nothing here; in this stub the current profile is set only when a login result arrives,
    /// unlike the SDK, which fetches it from the Graph API.
    /// </summary>
    public class Profile : JObject { public static Profile CurrentProfile; public string Id, Name, FirstName, MiddleName, LastName; public AUri LinkUri; public static void FetchProfileForCurrentAccessToken() { } }
    public class GraphRequest { public interface ICallback { void OnCompleted(GraphResponse response); } }
    public class GraphResponse : JObject { }
}
namespace Xamarin.Facebook.Login
{
    public class LoginResult(AccessToken token) : JObject { public AccessToken AccessToken => token; }
    public class LoginManager
    {
        public static LoginManager Instance = new();
        public void RegisterCallback(ICallbackManager m, IFacebookCallback c) => ((CallbackManager)m).On[Phone.LoginRequest] = (c, d =>
        {
            Func<string, string> x = d.GetStringExtra;
            AccessToken.CurrentAccessToken = new() { Token = x("token"), Permissions = d.GetStringArrayExtra("permissions") };
            Profile.CurrentProfile = new() { Id = x("id"), Name = x("name"), FirstName = x("first_name"), MiddleName = x("middle_name"), LastName = x("last_name"), LinkUri = AUri.Parse(x("link")) };
            return new LoginResult(AccessToken.CurrentAccessToken);
        });
    }
}
namespace Xamarin.Facebook.Share
{
    public class SharerResult : JObject { public string PostId; internal static JObject Of(Intent d) => new SharerResult { PostId = d.GetStringExtra("post_id") }; }
    public static class ShareApi
    {
        /// <summary>
        /// Only logs the content and keeps it with the callback on Phone, unlike the SDK, which
        /// posts the link through the Graph API.
        /// </summary>
        public static void Share(ShareLinkContent content, IFacebookCallback callback) { Widget.ShareDialog.Shown(content, "ShareApi"); Phone.ShareCallback = callback; }
    }
}
namespace Xamarin.Facebook.Share.Model
{
    public class ShareLinkContent : JObject
    {
        public string Quote;
        public AUri ContentUrl;
        public class Builder : JObject
        {
            readonly ShareLinkContent c = new();
            public Builder SetQuote(string quote) { c.Quote = quote; return this; }
            public JObject SetContentUrl(AUri url) { c.ContentUrl = url; return this; }
            public ShareLinkContent Build() => c;
        }
    }
}
namespace Xamarin.Facebook.Share.Widget
{
    public class ShareDialog
    {
        public ShareDialog(Activity activity) { }
        public void RegisterCallback(ICallbackManager m, IFacebookCallback c) => ((CallbackManager)m).On[Phone.ShareRequest] = (c, SharerResult.Of);
        public static bool CanShow(Java.Lang.Class c) => c.T == typeof(ShareLinkContent);
        public void Show(ShareLinkContent content) { Shown(content, "ShareDialog"); Phone.ShareCallback = null; }
        internal static void Shown(ShareLinkContent c, string tag) { Log.Info(tag, $"quote={c.Quote} url={c.ContentUrl}"); Phone.Sharing = c; }
    }
}
namespace Xamarin.Facebook.AppEvents
{
    public class AppEventsLogger
    {
        /// <summary>
        /// Does nothing here, unlike the SDK, which logs an app activation event.
        /// </summary>
        public static void ActivateApp(Application app) { }
        public static AppEventsLogger NewLogger(Context c) => new();
        public void LogEvent(string name) => LogEvent(name, null);
        public void LogEvent(string name, Bundle b) => Log.Info("AppEventsLogger", name + b);
        public void LogEvent(string name, double valueToSum) => LogEvent(name, valueToSum, null);
        public void LogEvent(string name, double valueToSum, Bundle b) => Log.Info("AppEventsLogger", $"{name} valueToSum={valueToSum.ToString(CultureInfo.InvariantCulture)}{b}");
    }
}
namespace Xamarin.Facebook.AppLinks
{
    public class AppLinkData : JObject
    {
        public AUri TargetUri;
        public interface ICompletionHandler { void OnDeferredAppLinkDataFetched(AppLinkData data); }
        public static void FetchDeferredAppLinkData(Context c, ICompletionHandler handler) =>
            handler.OnDeferredAppLinkDataFetched(Phone.DeferredAppLink == null ? null : new() { TargetUri = AUri.Parse(Phone.DeferredAppLink) });
    }
}
