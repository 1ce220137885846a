/*
 * Implements the shared IFacebookHandler service on Android over the Facebook SDK, and the
 * assembly attribute registers it with the Xamarin.Forms DependencyService. It logs app events
 * through a lazily created AppEventsLogger, turning typed BundleValue dictionaries into Android
 * Bundles. It converts JSONObject and JSONArray trees into nested dictionaries and lists, and it
 * reads the current profile and login state. Sharing runs through static state: Share stores the
 * text, marks a pending status update and runs HandlePendingAction. If the post cannot be made
 * yet, the action stays pending until the login callback's success runs HandlePendingAction again.
 * CanShowShareDialog stays false until MainActivity sets it, and shareDialog is used only while it
 * is true.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using EasySlots.Droid.Helpers;
using Java.Lang;
using Java.Util;
using Org.Json;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Share;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;

using System.Linq;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(EasySlots.Droid.FacebookHandlerAndroid))]
namespace EasySlots.Droid
{
    class FacebookHandlerAndroid : IFacebookHandler
    {
        /// <summary>
        /// Shared by every instance and by the static callbacks. It holds the one action waiting to
        /// run, and is NONE when nothing waits; HandlePendingAction acts only on
        /// POST_STATUS_UPDATE.
        /// </summary>
        static PendingAction pendingAction = PendingAction.NONE;
        static readonly string[] PERMISSIONS = new string[] { "publish_actions" };
		

        /// <summary>
        /// MainActivity.SetupFacebook sets this from ShareDialog.CanShow for link content. While it
        /// is false, PostStatusUpdate falls back to ShareApi or keeps the action pending.
        /// </summary>
        public static bool CanShowShareDialog;
		public static ShareDialog shareDialog;
		/// <summary>
		/// Filled by the last Share call and read by later retries; PostStatusUpdate uses
		/// ShareMessage as the quote of the shared link.
		/// </summary>
		static string ShareMessage = "";
		static string ShareCaption = "";

		/// <summary>
		/// MainActivity registers this with the share dialog, and it is also passed to
		/// ShareApi.Share. On success it hands the new post id to App.FacebookShare, with a null
		/// sender, when a handler is attached; cancel and error are only written to the console.
		/// </summary>
		public static FacebookCallback<SharerResult> shareCallback = new FacebookCallback<Xamarin.Facebook.Share.SharerResult>
        {
            HandleSuccess = shareResult => {
                System.Console.WriteLine("HelloFacebook: Success!");
                if (App.FacebookShare != null) {
                    App.FacebookShare(null, shareResult.PostId);
                }
            },
            HandleCancel = () => {
                System.Console.WriteLine("HelloFacebook: Canceled");
            },
            HandleError = shareError => {
                System.Console.WriteLine("HelloFacebook: Error: {0}", shareError);
            }
        };

        /// <summary>
        /// MainActivity registers this with LoginManager. On success it first reruns any pending
        /// action, so a share that waited for login goes out now, and then passes the access token
        /// string to App.FacebookLogin if a handler is set.
        /// </summary>
        public static FacebookCallback<LoginResult> loginCallback = new FacebookCallback<LoginResult>
        {
            HandleSuccess = loginResult =>
            {
                HandlePendingAction();
                if (App.FacebookLogin != null)
                {
                    App.FacebookLogin(null, loginResult.AccessToken.Token);
                }
            },
			HandleCancel = () => {
                Log.Info("EasySlots", "Login ");
			},
			HandleError = loginError =>
			{
                Log.Error("EasySlots", "Error in LoginCallback");
			}
		};

        static Xamarin.Facebook.AppEvents.AppEventsLogger logger = null;

        /// <summary>
        /// Created on first use from the application context and then reused by every SdkAppEvent
        /// overload.
        /// </summary>
        public static AppEventsLogger Logger
        {
            get 
            {
                if (logger == null)
                {
                    logger = AppEventsLogger.NewLogger(Application.Context);
                }
                return logger;
            }
        }
        /// <summary>
        /// Copies each entry into a new Bundle, choosing the Put method by the entry's declared
        /// type and converting the BundleValue with an explicit cast to that type. An entry whose
        /// type matches no case is dropped without notice, and an empty dictionary gives an empty
        /// Bundle. Byte goes in as sbyte because Bundle.PutByte takes Java's signed byte.
        /// </summary>
        private Bundle processBundle(Dictionary<string,BundleValue> bundle)
        {
            Bundle parameters = new Bundle();
            foreach (KeyValuePair<string, BundleValue> pair in bundle)
            {
                switch (pair.Value.type)
                {
                    case BundleType.Byte:
                        parameters.PutByte(pair.Key, (sbyte)pair.Value);
                        break;
                    case BundleType.ByteArray:
                        parameters.PutByteArray(pair.Key,(byte[])pair.Value);
                        break;
                    case BundleType.Char:
                        parameters.PutChar(pair.Key, (char)pair.Value);
                        break;
                    case BundleType.CharArray:
                        parameters.PutCharArray(pair.Key, (char[])pair.Value);
                        break;
                    case BundleType.Double:
                        parameters.PutDouble(pair.Key, (double)pair.Value);
                        break;
                    case BundleType.DoubleArray:
                        parameters.PutDoubleArray(pair.Key, (double[])pair.Value);
                        break;
                    case BundleType.Float:
                        parameters.PutFloat(pair.Key, (float)pair.Value);
                        break;
                    case BundleType.FloatArray:
                        parameters.PutFloatArray(pair.Key, (float[])pair.Value);
                        break;
                    case BundleType.Int:
                        parameters.PutInt(pair.Key, (int)pair.Value);
                        break;
                    case BundleType.IntArray:
                        parameters.PutIntArray(pair.Key, (int[])pair.Value);
                        break;
                    case BundleType.Long:
                        parameters.PutLong(pair.Key, (long)pair.Value);
                        break;
                    case BundleType.LongArray:
                        parameters.PutLongArray(pair.Key, (long[])pair.Value);
                        break;
                    case BundleType.Short:
                        parameters.PutShort(pair.Key, (short)pair.Value);
                        break;
                    case BundleType.ShortArray:
                        parameters.PutShortArray(pair.Key, (short[])pair.Value);
                        break;
                    case BundleType.String:
                        parameters.PutString(pair.Key, (string)pair.Value);
                        break;
                    case BundleType.StringArray:
                        parameters.PutStringArray(pair.Key, (string[])pair.Value);
                        break;
                }
            }

            return parameters;
        }


        /// <summary>
        /// Each overload forwards to the matching AppEventsLogger.LogEvent. The valueToSum forms
        /// attach a number, and the bundle forms attach parameters built by processBundle.
        /// </summary>
        public void SdkAppEvent(string Event)
        {
            Logger.LogEvent(Event);
        }

        public void SdkAppEvent(string Event, Dictionary<string, BundleValue> bundle)
        {
            Bundle parameters = processBundle(bundle);
            Logger.LogEvent(Event , parameters);
        }

        public void SdkAppEvent(string Event, double valueToSum)
        {
            Logger.LogEvent(Event, valueToSum);
        }

        public void SdkAppEvent(string Event, double valueToSum, Dictionary<string, BundleValue> bundle)
        {
            Bundle parameters = processBundle(bundle);
            Logger.LogEvent(Event, valueToSum, parameters);
        }


        /// <summary>
        /// Walks the keys and maps each value by its runtime wrapper type. Nested objects and
        /// arrays recurse; Boolean, Integer, Double, Long and String become .NET values; anything
        /// else is kept as the raw Java object.
        /// </summary>
        Dictionary<string, object> ParseObject(JSONObject Jobject)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            IIterator keys = Jobject.Keys();
            while (keys.HasNext)
            {
                string key = (string)keys.Next();
                // Get is called once for this type test and again through the typed getter. Types
                // are compared exactly, so a subclass of a listed type falls through to the last
                // branch.
                System.Type type = Jobject.Get(key).GetType();
                if (type == typeof(JSONObject))
                {
                    result.Add(key , ParseObject(Jobject.GetJSONObject(key)));
                }
                else if (type == typeof(JSONArray))
                {
                    result.Add(key, ParseArray(Jobject.GetJSONArray(key)));
                }
                else if (type == typeof(Java.Lang.Boolean))
                {
                    result.Add(key, Jobject.GetBoolean(key));
                }
                else if (type == typeof(Java.Lang.Integer))
                {
                    result.Add(key, Jobject.GetInt(key));
                }
                else if (type == typeof(Java.Lang.Double))
                {
                    result.Add(key, Jobject.GetDouble(key));
                }
				else if (type == typeof(Java.Lang.Long))
				{
					result.Add(key, Jobject.GetLong(key));
				}
                else if (type == typeof(Java.Lang.String))
                {
                    result.Add(key, Jobject.GetString(key));
                }
                else
                {
                    result.Add(key, Jobject.Get(key));
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same mapping as ParseObject, by index from 0 to Length()-1, with the length
        /// read once before the loop.
        /// </summary>
        List<object> ParseArray(JSONArray Jarray)
        {
            List<object> list = new List<object>();
            for (int i = 0, count = Jarray.Length(); i < count; i++)
            {
                System.Type type = Jarray.Get(i).GetType();

                if (type == typeof(JSONObject))
                {
                    list.Add(ParseObject(Jarray.GetJSONObject(i)));
                }
                else if (type == typeof(JSONArray))
                {
                    list.Add(ParseArray(Jarray.GetJSONArray(i)));
                }
                else if (type == typeof(Java.Lang.Boolean))
                {
                    list.Add(Jarray.GetBoolean(i));
                }
                else if (type == typeof(Java.Lang.Integer))
                {
                    list.Add(Jarray.GetInt(i));
                }
                else if (type == typeof(Java.Lang.Double))
                {
                    list.Add(Jarray.GetDouble(i));
                }
                else if (type == typeof(Java.Lang.Long))
                {
                    list.Add(Jarray.GetLong(i));
                }
                else if (type == typeof(Java.Lang.String))
                {
                    list.Add(Jarray.GetString(i));
                }
                else
                {
                    list.Add(Jarray.Get(i));
                }
            }
            return list;
        }


        /// <summary>
        /// Asks the SDK to fetch a profile when none is current, then checks again at once. The
        /// second check succeeds only if the profile is already available, so this returns null
        /// when it is still missing.
        /// </summary>
        public Dictionary<string, object> GetProfile()
        {
            Dictionary<string, object> profile = new Dictionary<string, object>();
            if (Xamarin.Facebook.Profile.CurrentProfile == null)
            {
                Xamarin.Facebook.Profile.FetchProfileForCurrentAccessToken();
            }
            if (Xamarin.Facebook.Profile.CurrentProfile == null)
            {
                return null;
            }

            profile.Add("Id", Xamarin.Facebook.Profile.CurrentProfile.Id);
            profile.Add("Name", Xamarin.Facebook.Profile.CurrentProfile.Name);
            profile.Add("FirstName", Xamarin.Facebook.Profile.CurrentProfile.FirstName);
            profile.Add("MiddleName", Xamarin.Facebook.Profile.CurrentProfile.MiddleName);
            profile.Add("LastName", Xamarin.Facebook.Profile.CurrentProfile.LastName);
            profile.Add("LinkUri", Xamarin.Facebook.Profile.CurrentProfile.LinkUri.ToString());
            return profile;
        }


        /// <summary>
        /// Being logged in here means only that an access token is present; the token's expiry is
        /// not checked.
        /// </summary>
        public bool isLoggedIn()
        {
            return AccessToken.CurrentAccessToken != null;
            
        }
        /// <summary>
        /// True only when there is a current token whose granted permissions include
        /// publish_actions.
        /// </summary>
        public static bool HasPublishPermission()
        {
            return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");
        }

        /// <summary>
        /// Records the action and runs it at once. If it cannot finish, PostStatusUpdate marks it
        /// pending again.
        /// </summary>
        void PerformPublish(PendingAction action)
        {
            pendingAction = action;
            HandlePendingAction();
        }

 
        /// <summary>
        /// Public and static so the login callback can call it. Because the field is cleared before
        /// the switch, each call runs the action at most once, and any state other than
        /// POST_STATUS_UPDATE is simply cleared.
        /// </summary>
        public static void HandlePendingAction()
        {
            PendingAction previouslyPendingAction = pendingAction;
            // These actions may re-set pendingAction if they are still pending, but we assume they
            // will succeed.
            pendingAction = PendingAction.NONE;

            switch (previouslyPendingAction)
            {
                case PendingAction.POST_STATUS_UPDATE:
					PostStatusUpdate();
                    break;
            }
        }

        /// <summary>
        /// Builds link content with the stored message as its quote and a fixed URL whose last
        /// parameter is filled from Settings.Campaign.Campaign. It then uses the share dialog if it
        /// can show, else a direct ShareApi post when there is a profile and publish permission.
        /// Otherwise the status update is left pending for the next login success.
        /// </summary>
        private static void PostStatusUpdate()
        {
            Xamarin.Facebook.Profile profile = Xamarin.Facebook.Profile.CurrentProfile;
			// The chain is cast back to ShareLinkContent.Builder so that Build yields
			// ShareLinkContent.
			ShareLinkContent linkContent = new ShareLinkContent.Builder()
										.SetQuote(ShareMessage)
				.SetContentUrl(Android.Net.Uri.Parse(string.Format("https://play.google.com/store/apps/details?id=com.EasySlots.EasySlots&ref-details=utm_source%3dfacebook%26utm_medium%3dbanner%26utm_term%3dslots%2520millionare%2520share%26utm_content%3dwon%2520with%2520EasySlots%26utm_campaign%3d{0}", Helpers.Settings.Campaign.Campaign)))
				.JavaCast<ShareLinkContent.Builder>()
				.Build();

            if (CanShowShareDialog)
            {
                shareDialog.Show(linkContent);
            }else if (profile != null && HasPublishPermission())
            {
                ShareApi.Share(linkContent, shareCallback);
            }
            else
            {
                pendingAction = PendingAction.POST_STATUS_UPDATE;
            }
        }

        /// <summary>
        /// The message and title go into static fields that later retries read. A second Share
        /// before a pending one runs therefore replaces the text of the first.
        /// </summary>
        public void Share(string Message , string Title)
        {
            ShareMessage = Message;
			ShareCaption = Title;
            PerformPublish(PendingAction.POST_STATUS_UPDATE);
        }
    }
}
