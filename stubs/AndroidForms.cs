// Stand-in for Xamarin.Forms' Android platform: Forms.Init and FormsAppCompatActivity, running the Forms app in the activity's lifecycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using XApp = Xamarin.Forms.Application;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
        }
    }
}
namespace Xamarin.Forms.Platform.Android
{
    class SystemResources : ISystemResourcesProvider { public IResourceDictionary GetSystemResources() => new ResourceDictionary(); }
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        /// <summary>
        /// Runs the action at once on the calling thread, unlike Forms on Android, which posts it
        /// to the main thread to run later.
        /// </summary>
        public void BeginInvokeOnMainThread(Action a) => a();
        public Ticker CreateTicker() => null;
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string s) => s;
        public string GetMD5Hash(string s) => s;
        public double GetNamedSize(NamedSize s, Type t, bool u) => 14;
        public Color GetNamedColor(string n) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri u, CancellationToken c) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri u) { }
        /// <summary>
        /// Does nothing, so the callback never runs, unlike Forms, which calls it after each
        /// interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan t, Func<bool> f) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement v, double w, double h) => default;
    }
    class Navigation(Page root) : NavigationProxy { protected override IReadOnlyList<Page> GetNavigationStack() => [root]; }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        XApp app;
        bool paused; // Forms' Resume follows only a Sleep
        public static int TabLayoutResource, ToolbarResource;
        protected void LoadApplication(XApp application)
        {
            app = application;
            if (XApp.Current != app) XApp.Current = app;
            app.SendStart();
            app.MainPage.NavigationProxy.Inner = new Navigation(app.MainPage);
            app.MainPage.SendAppearing();
        }
        protected internal override void OnPause() { paused = app != null; app?.SendSleep(); }
        protected internal override void OnResume() { if (paused) app.SendResume(); paused = false; }
    }
}
