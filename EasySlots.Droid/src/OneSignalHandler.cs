/*
 * Implements IOneSignalHandler on top of Firebase Analytics: Register does nothing, and SendTag
 * logs an event named after the key.
 */
using Firebase.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(EasySlots.Droid.OneSignalHandler))]
namespace EasySlots.Droid
{
    class OneSignalHandler : IOneSignalHandler
    {
        public static FirebaseAnalytics firebase;


        public OneSignalHandler()
        {
            // Each construction replaces the shared static instance with the one for the
            // application context.
            firebase = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
        }

        public void Register()
        {
            
        }

        public void SendTag(string key, string value)
        {
            
            // Every event carries the app id, user id and unique identifier from settings, plus
            // key mapped to value. A key of id, user or unique overwrites that field.
            var param = new Android.OS.Bundle();
            param.PutString("id", EasySlots.Droid.Helpers.Settings.AppID);
			param.PutString("user", EasySlots.Droid.Helpers.Settings.UserId);
			param.PutString("unique", EasySlots.Droid.Helpers.Settings.UniqueIdentifier);
            
            param.PutString(key, value);
            firebase.LogEvent(key, param);
            
        }
    }
}
