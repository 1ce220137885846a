/*
 * The launcher activity starts the SDKs, records campaign and deep link parameters from the
 * launching link, hosts the Xamarin.Forms app and routes activity results to the Facebook callback
 * manager. OnCreate runs in a fixed order: services and crash reporting first, then settings and
 * the intent, then base.OnCreate, analytics and Facebook setup, and finally Forms and the App. The
 * static Instance and CallbackManager let other classes reach this activity and the shared
 * Facebook callbacks. SetupFacebook also fills FacebookHandlerAndroid's static share dialog
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using EasySlots.Droid.Helpers;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Xamarin.Facebook.AppLinks;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace EasySlots.Droid
{
    /// <summary>
    /// SingleTask keeps a single instance. Because the activity handles orientation and screen size
    /// changes itself, rotation does not recreate it or rerun OnCreate. The two filters open the
    /// app from links with the EasySlots scheme and host open or main, and from https links on the
    /// listed host.
    /// </summary>
    [Activity(Label = "Easy Slots",
              Icon = "@drawable/icon",
              Name = "com.EasySlots.EasySlots.MainActivity"  ,
			 Theme = "@style/MainTheme",
			 MainLauncher = true,
			 ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
			 LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(
		new[] { Android.Content.Intent.ActionView },
		Label = "@string/filter_view_branch",
		Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
		DataHosts = new[] { "open", "main" },
		DataScheme = "EasySlots")]

    [IntentFilter(
    new[] { Android.Content.Intent.ActionView },
    Label = "@string/filter_view_http",
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "https",
    DataHost = "deeplinks.example")]
    public class MainActivity : FormsAppCompatActivity
    {
        // Set in OnCreate so other code can reach the running activity.
        public static MainActivity Instance;
        FacebookDeepLinkHandler resolver = new FacebookDeepLinkHandler();

        // One callback manager serves both the login and the share callbacks. OnActivityResult
        // must feed it, or neither callback fires.
        public static ICallbackManager CallbackManager = CallbackManagerFactory.Create();
        public static readonly string[] PERMISSIONS = new string[] { "publish_actions" };




        protected override void OnCreate(Bundle bundle)
        {
            // IsPlayServicesAvailable may call Finish when the device cannot be fixed, but
            // OnCreate still carries on after it.
            Android.Util.Log.Debug("MelreRex", string.Format("Play Services are: {0}", IsPlayServicesAvailable() ? "Available" : "Not Available"));
            Firebase.Messaging.FirebaseMessaging.Instance.SubscribeToTopic("MelreRex");

            CrashlyticsKit.Initializer.Initialize(CrashlyticsKit.Crashlytics.Instance);
            FabricSdk.Fabric.Instance.Debug = true;
            FabricSdk.Initializer.Initialize(FabricSdk.Fabric.Instance, this);


            Instance = this;
            
            Window.DecorView.SystemUiVisibility = Android.Views.StatusBarVisibility.Hidden;

			// Counts each creation of the activity as an app open. Assigning UniqueIdentifier to
			// itself writes the getter's value back through the setter.
			Helpers.Settings.AppOpens++;
			Helpers.Settings.UniqueIdentifier = Helpers.Settings.UniqueIdentifier;

			// These layout resources are set before base.OnCreate, which uses them for the tab bar
			// and toolbar.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;


            // Runs before base.OnCreate and Forms init, so campaign and deep link settings are
            // stored before App is created.
            CheckIntent();

			base.OnCreate(bundle);
			Plugin.GoogleAnalytics.GoogleAnalyticsImplementation.Init("UA-XXXXXXXXX-X", this);
            SetupFacebook();


            Xamarin.Forms.Forms.Init(this, bundle);
			App app = new App();
			// Width and height are in pixels, and ScreenScale is the density factor. For example,
			// 2.0 on a 320 dpi screen turns 1080 pixels into 540 units.
			App.ScreenWidth = Resources.DisplayMetrics.WidthPixels;
			App.ScreenHeight = Resources.DisplayMetrics.HeightPixels;
			App.ScreenScale = Resources.DisplayMetrics.Density;


			LoadApplication(app);
		}

        // This only replaces Intent; the new link is not passed to RecordLink by this method.
        protected override void OnNewIntent(Intent intent)
        {
            this.Intent = intent;
        }

        void CheckIntent()
        {
            RecordLink(this.Intent.Data);
        }

        // A campaign is recorded only when none is stored yet, so the first referring link wins.
        // Each link that carries tourl overwrites the stored deep link URL.
        internal static void RecordLink(Android.Net.Uri link)
        {
			// A launch without data, such as from the launcher, leaves the settings unchanged.
			if (link != null)
			{
                if(link.QueryParameterNames.Contains("ref"))
                {
                    // The campaign is read, changed and then assigned back, so the change is saved
                    // through the setter.
                    CampaignStats campaign = Helpers.Settings.Campaign;
                    if(string.IsNullOrWhiteSpace(campaign.Campaign))
                    {
                        campaign.Source = "Facebook";
                        campaign.Medium = "Deep Link";
                        campaign.Campaign = link.GetQueryParameter("ref");
                        Helpers.Settings.Campaign = campaign;
                    }

                }

				if (link.QueryParameterNames.Contains("tourl"))
				{
                    Helpers.Settings.DeepLinkUrl = link.GetQueryParameter("tourl");
                    Android.Util.Log.Debug("EasySlots", string.Format("Deep Link Detected: Url => {0}", Helpers.Settings.DeepLinkUrl));
				}
			}
        }


       // Logs the reason and returns false when services are missing. For errors the user cannot
       // resolve, it also finishes the activity.
       public bool IsPlayServicesAvailable()
        {
            int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Android.Util.Log.Error("MelreRex", Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Android.Util.Log.Error("MelreRex", "This device is not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                Android.Util.Log.Debug("MelreRex", "Google Play Services is available.");
                return true;
            }
        }

        // Activates event logging and asks for deferred app link data with resolver as the
        // receiver. It then registers both callbacks on the shared CallbackManager and records
        // whether the share dialog can show link content, which PostStatusUpdate checks.
        void SetupFacebook()
        {
            AppEventsLogger.ActivateApp(this.Application);

            Xamarin.Facebook.AppLinks.AppLinkData.FetchDeferredAppLinkData(this, resolver);

            LoginManager.Instance.RegisterCallback(CallbackManager, FacebookHandlerAndroid.loginCallback);
            FacebookHandlerAndroid.shareDialog = new ShareDialog(this);
            FacebookHandlerAndroid.shareDialog.RegisterCallback(CallbackManager, FacebookHandlerAndroid.shareCallback);
            FacebookHandlerAndroid.CanShowShareDialog = ShareDialog.CanShow(Java.Lang.Class.FromType(typeof(Xamarin.Facebook.Share.Model.ShareLinkContent)));
        }


        // The base runs first, then the callback manager, which passes login and share dialog
        // results to their callbacks.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }


        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        // Quit closes every activity of the task through FinishAffinity, and Cancel dismisses the
        // dialog. The lambda captures dialog, which is assigned once Show runs on the UI thread.
        private void ShowQuit()
        {
            AlertDialog dialog = null;
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("Quit EasySlots");
            alert.SetPositiveButton("Quit", (senderAlert, args) =>
            {
                this.FinishAffinity();
            });
            alert.SetNegativeButton("Cancel", (senderAlert, args) =>
            {
                dialog?.Dismiss();
            });
            RunOnUiThread(() => {
                dialog = alert.Show();
            });
        }

        // When the top page of the navigation stack is MainPage, back never reaches the base
        // handler, and the quit dialog shows only if HandleBackButtonPressed returns true. Any
        // other page gets the default back behaviour.
        public override void OnBackPressed()
        {
			var p = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
			var mainPage = p as MainPage;
			if (mainPage != null)
			{
                if (mainPage.HandleBackButtonPressed())
				    ShowQuit();
				return;
			}

			base.OnBackPressed();
        }

        // Logs every key and value. A ref key replaces the stored campaign outright, whereas
        // RecordLink keeps an existing one.
        public void InitSessionComplete(Dictionary<string, object> data)
        {

            foreach (KeyValuePair<string, object> kp in data)
            {
                Android.Util.Log.Debug("EasySlots", "{0} => {1}", kp.Key , kp.Value.ToString());


                if (kp.Key == "ref")
                {
                    Helpers.Settings.Campaign = new CampaignStats() { Source = "BranchIO", Medium = "ClickID", Content = "Branch", Term = "Branch", Campaign = kp.Value.ToString() };
                }
            }
        }
           
    }
}
