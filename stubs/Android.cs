// Stand-in for Mono.Android (Android OS and the device): app, activity, intents, bundles, log, audio; Phone runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using CocosSharp;
using Xamarin.Facebook;
using Xamarin.Facebook.Share;
using Xamarin.Facebook.Share.Model;
using Click = System.EventHandler<Android.Content.DialogClickEventArgs>;

namespace Java.Lang
{
    public class Object : IJavaObject { internal object Value; }
    // The boxes a Java value comes back in, such as from org.json's Get.
    public class Boolean : Object { public Boolean(bool v) => Value = v; }
    public class Integer : Object { public Integer(int v) => Value = v; }
    public class Long : Object { public Long(long v) => Value = v; }
    public class Double : Object { public Double(double v) => Value = v; }
    public class String : Object { public String(string v) => Value = v; }
    public class Class { internal Type T; public static Class FromType(Type t) => new() { T = t }; }
}
namespace Java.Util { public interface IIterator { bool HasNext { get; } object Next(); } }
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }
    public interface IJavaObject { }
    public static class Extensions { public static T JavaCast<T>(this IJavaObject o) where T : class, IJavaObject => (T)o; }
}
namespace Android
{
    public static class Phone
    {
        public const int WidthPixels = 720, HeightPixels = 1280, LoginRequest = 64206, ShareRequest = 64207;
        public static float Density = 1;
        public const string Manufacturer = "Google", Model = "Pixel 3", Release = "9";
        public static Dictionary<string, string> SystemSettings = [];
        public static HashSet<string> Packages = ["com.EasySlots.EasySlots"];
        public static string DeferredAppLink;
        public static Activity Activity; public static AlertDialog Dialog; public static ShareLinkContent Sharing;
        internal static IFacebookCallback ShareCallback;
        internal static AudioManager Audio;
        public static bool Finished => Activity.IsFinishing;

        public static Activity Launch(Assembly app, string link = null)
        {
            Dialog = null; Sharing = null; ShareCallback = null; Audio = new();
            AccessToken.CurrentAccessToken = null; Profile.CurrentProfile = null;
            var ts = app.GetTypes();
            var a = (Application)Activator.CreateInstance(ts.First(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = a; a.OnCreate();
            Activity = (Activity)Activator.CreateInstance(ts.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            Activity.Application = a;
            Activity.Intent = link == null ? new Intent() : View(link);
            Activity.OnCreate(null); Activity.OnResume();
            return Activity;
        }
        static Intent View(string link) => new(Intent.ActionView, Net.Uri.Parse(link));
        public static void NewIntent(string link) => Activity.OnNewIntent(View(link));
        public static void Pause() => Activity.OnPause();
        public static void Resume() => Activity.OnResume();
        public static void Back() => Activity.OnBackPressed();
        public static void ActivityResult(int requestCode, Result result, Intent data) => Activity.OnActivityResult(requestCode, result, data);
        public static void Tap(float x, float y) => CCGameView.Current?.Touch(x, y);
        public static void Wait(double seconds) => CCGameView.Current?.Run(seconds);
        /// <summary>The scene's labels, then the dialog on screen, if any: its title and its buttons on one line.</summary>
        public static string Screen() => string.Join("\n", new[] { CCGameView.Current?.ScreenText(), Dialog == null ? null : $"{Dialog.Title}: {string.Join(" | ", Dialog.Buttons.Keys)}" }
            .Where(part => !string.IsNullOrEmpty(part)));
        public static void PressDialog(string button) { var d = Dialog; Dialog = null; d.Buttons[button](d, new DialogClickEventArgs()); }
        public static void Share(string postId)
        {
            var (cb, r, i) = (ShareCallback, postId == null ? Result.Canceled : Result.Ok, new Intent().PutExtra("post_id", postId));
            Sharing = null; ShareCallback = null;
            if (cb == null) ActivityResult(ShareRequest, r, i); else CallbackManager.Result(cb, (int)r, i, SharerResult.Of);
        }
        public static void Login(string token, string[] permissions, string id, string name)
        {
            var p = name.Split(' ');
            ActivityResult(LoginRequest, Result.Ok, new Intent().PutExtra("token", token).PutExtra("permissions", permissions)
                .PutExtra("id", id).PutExtra("name", name).PutExtra("first_name", p[0])
                .PutExtra("middle_name", p.Length > 2 ? string.Join(" ", p[1..^1]) : null)
                .PutExtra("last_name", p.Length > 1 ? p[^1] : null).PutExtra("link", "https://facebook.example/" + id));
        }
    }
}
namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public class ApplicationAttribute : Attribute { public string Icon, Label; public bool AllowBackup; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MetaDataAttribute : Attribute { public MetaDataAttribute(string name) { } public string Value; }
    public class ActivityAttribute : Attribute { public string Label, Icon, Name, Theme; public bool MainLauncher; public ConfigChanges ConfigurationChanges; public LaunchMode LaunchMode; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { } public string Label, DataScheme, DataHost; public string[] Categories, DataHosts; }

    public class Application : Context
    {
        public Application() { }
        public Application(IntPtr h, JniHandleOwnership o) { }
        public static Context Context;
        public Context ApplicationContext => this;
        public virtual void OnCreate() { }
    }
    public class Activity : Context
    {
        public Intent Intent;
        public Window Window = new();
        public Resources Resources = new();
        public Application Application;
        public bool IsFinishing;
        /// <summary>
        /// Only sets IsFinishing; Android would go on to pause, stop and destroy the activity, and
        /// no such callbacks run in this stub.
        /// </summary>
        public void Finish() => IsFinishing = true;
        public void FinishAffinity() => Finish();
        /// <summary>
        /// Runs the action at once on the calling thread, while Android does that only when called
        /// on the UI thread and otherwise queues it.
        /// </summary>
        public void RunOnUiThread(Action a) => a();
        protected internal virtual void OnCreate(Bundle b) { }
        protected internal virtual void OnNewIntent(Intent i) { }
        protected internal virtual void OnActivityResult(int r, Result c, Intent d) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        public virtual void OnBackPressed() => Finish();
    }
    public class AlertDialog
    {
        public string Title;
        public Dictionary<string, Click> Buttons = [];
        public void Dismiss() { if (Phone.Dialog == this) Phone.Dialog = null; }
        public class Builder
        {
            readonly AlertDialog d = new();
            public Builder(Context c) { }
            public Builder SetTitle(string t) { d.Title = t; return this; }
            public Builder SetPositiveButton(string t, Click h) { d.Buttons[t] = h; return this; }
            /// <summary>
            /// A negative button goes into the same map as a positive one, so one with the same
            /// text replaces it; Android keeps the two buttons apart.
            /// </summary>
            public Builder SetNegativeButton(string t, Click h) => SetPositiveButton(t, h);
            public AlertDialog Show() => Phone.Dialog = d;
        }
    }
}
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        /// <summary>
        /// Only the audio service exists in this stub: any other name gives null, where Android
        /// returns the matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == AudioService ? Phone.Audio : null;
        public ContentResolver ContentResolver = new();
        public PackageManager PackageManager = new();
    }
    public class ContentResolver { }
    public class DialogClickEventArgs : EventArgs { }
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW", CategoryDefault = "android.intent.category.DEFAULT", CategoryBrowsable = "android.intent.category.BROWSABLE";
        readonly Dictionary<string, object> x = [];
        /// <summary>
        /// The action is dropped and never stored, unlike Android's Intent, which keeps it in its
        /// Action.
        /// </summary>
        public Intent(string action = null, Net.Uri data = null) => Data = data;
        public Net.Uri Data;
        public Intent PutExtra(string k, string v) { x[k] = v; return this; }
        public Intent PutExtra(string k, string[] v) { x[k] = v; return this; }
        public string GetStringExtra(string k) => x.GetValueOrDefault(k) as string;
        public string[] GetStringArrayExtra(string k) => x.GetValueOrDefault(k) as string[];
    }
}
namespace Android.Content.PM
{
    public class PackageManager
    {
        public class NameNotFoundException : Exception { }
        /// <summary>
        /// The flags are ignored and the PackageInfo returned is empty, while Android fills it with
        /// the package's details; an unlisted name throws, as on Android.
        /// </summary>
        public PackageInfo GetPackageInfo(string name, PackageInfoFlags f) => Phone.Packages.Contains(name) ? new() : throw new NameNotFoundException();
    }
    public class PackageInfo { }
    public enum PackageInfoFlags { MetaData = 128 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum LaunchMode { Multiple, SingleTop, SingleTask }
}
namespace Android.Content.Res { public class Resources { public DisplayMetrics DisplayMetrics = new(); } }
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> d = [];
        void P(string k, object v) => d[k] = v;
        public object Get(string k) => d.GetValueOrDefault(k);
        public ICollection<string> KeySet() => d.Keys;
        public void PutByte(string k, sbyte v) => P(k, v);
        public void PutByteArray(string k, byte[] v) => P(k, v);
        public void PutChar(string k, char v) => P(k, v);
        public void PutCharArray(string k, char[] v) => P(k, v);
        public void PutDouble(string k, double v) => P(k, v);
        public void PutDoubleArray(string k, double[] v) => P(k, v);
        public void PutFloat(string k, float v) => P(k, v);
        public void PutFloatArray(string k, float[] v) => P(k, v);
        public void PutInt(string k, int v) => P(k, v);
        public void PutIntArray(string k, int[] v) => P(k, v);
        public void PutLong(string k, long v) => P(k, v);
        public void PutLongArray(string k, long[] v) => P(k, v);
        public void PutShort(string k, short v) => P(k, v);
        public void PutShortArray(string k, short[] v) => P(k, v);
        public void PutString(string k, string v) => P(k, v);
        public void PutStringArray(string k, string[] v) => P(k, v);
        static string S(object o) => Convert.ToString(o, CultureInfo.InvariantCulture);
        // " key=value" per entry, arrays joined by commas, as the loggers print it
        public override string ToString() => string.Concat(d.Select(p => $" {p.Key}={(p.Value is IEnumerable e and not string ? string.Join(",", e.Cast<object>().Select(S)) : S(p.Value))}"));
    }
    public static class Build { public const string Manufacturer = Phone.Manufacturer, Model = Phone.Model; public static class VERSION { public const string Release = Phone.Release; } }
}
namespace Android.Provider
{
    public static class Settings { public static class System { public static string GetString(Content.ContentResolver r, string name) => Phone.SystemSettings.GetValueOrDefault(name); } }
}
namespace Android.Util
{
    public class DisplayMetrics { public int WidthPixels = Phone.WidthPixels, HeightPixels = Phone.HeightPixels; public float Density = Phone.Density; }
    public static class Log
    {
        /// <summary>
        /// Writes to standard output as level/tag: message, where Android writes to the system log.
        /// </summary>
        static void W(char l, string t, string m) => Console.Out.WriteLine($"{l}/{t}: {m}");
        public static void Debug(string t, string m) => W('D', t, m);
        public static void Debug(string t, string format, params object[] args) => W('D', t, string.Format(format, args));
        public static void Info(string t, string m) => W('I', t, m);
        public static void Error(string t, string m) => W('E', t, m);
    }
}
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        string s;
        readonly Dictionary<string, string> q = [];
        public static Uri Parse(string s)
        {
            var u = new Uri { s = s };
            foreach (var p in s.Split('#')[0].Split('?', 2).Skip(1).SelectMany(x => x.Split('&', StringSplitOptions.RemoveEmptyEntries)))
                u.q.TryAdd(D(p.Split('=')[0]), p.Contains('=') ? D(p[(p.IndexOf('=') + 1)..]) : "");
            return u;
        }
        static string D(string x) => global::System.Uri.UnescapeDataString(x.Replace('+', ' '));
        public ICollection<string> QueryParameterNames => q.Keys;
        public string GetQueryParameter(string k) => q.GetValueOrDefault(k);
        public override string ToString() => s;
    }
}
namespace Android.Views { public enum StatusBarVisibility { Visible, Hidden } public class View { public StatusBarVisibility SystemUiVisibility; } public class Window { public View DecorView = new(); } }
namespace Android.Media
{
    public enum Stream { Music = 3 }
    public enum Adjust { Mute = -100, Unmute = 100 }
    [Flags] public enum VolumeNotificationFlags { ShowUi = 1 }
    public class AudioManager : Java.Lang.Object
    {
        readonly HashSet<Stream> muted = [];
        /// <summary>
        /// The flags are ignored, so no volume panel shows, and only the mute state is kept, with
        /// no volume level; a log line is written only when that state changes.
        /// </summary>
        public void AdjustStreamVolume(Stream s, Adjust a, VolumeNotificationFlags f) { if (a == Adjust.Mute ? muted.Add(s) : muted.Remove(s)) Log.Info("AudioManager", $"{s} {a}"); }
        public bool IsStreamMute(Stream s) => muted.Contains(s);
    }
}
