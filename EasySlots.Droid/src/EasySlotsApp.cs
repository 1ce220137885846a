/*
 * Android application class that sets up Firebase once the process starts, and halts startup if
 * setup fails.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Firebase;

namespace EasySlots.Droid
{
    [Application(Icon = "@drawable/icon", Label = "@string/app_name", AllowBackup = true),
        MetaData("io.fabric.ApiKey", Value = "YOUR_FABRIC_API_KEY")]
    class EasySlotsApp : Application
    {
        /// <summary>
        /// Android's runtime calls this constructor to wrap the Java-side application object.
        /// </summary>
        public EasySlotsApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        // Initialize Firebase
        public override void OnCreate()
        {
            base.OnCreate();
            // A null result counts as failed Firebase setup, so the exception aborts startup.
            if (FirebaseApp.InitializeApp(ApplicationContext) == null)
            {
                throw new InvalidOperationException("Unable to Initialize Firebase");
            }
        }
    }
}
