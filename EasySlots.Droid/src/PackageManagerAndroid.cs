/*
 * Implements IPackageManager with device facts from Android's Build and system settings, a user
 * agent string built from them, and a check for whether a package is installed.
 */
using System;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Provider;

[assembly: Xamarin.Forms.Dependency(typeof(EasySlots.Droid.PackageManagerAndroid))]
namespace EasySlots.Droid
{
    class PackageManagerAndroid : IPackageManager
    {
        public string Manufacturer
        {
            get { return Build.Manufacturer; }
        }
        public string Model
        {
            get
            {
                return Build.Model; 
            }
        }
        public string Version
        {
            get { return Build.VERSION.Release; }
        }


		/// <summary>
		/// Uses the device_name system setting when it has text, and the model otherwise.
		/// </summary>
		public string DeviceName
		{
			get {
				string name = Settings.System.GetString(Application.Context.ContentResolver, "device_name");
				if (string.IsNullOrWhiteSpace(name))
				{
                    name = Model;
				}
				return name;
			}
		}

        /// <summary>
        /// Appends the three labelled parts back to back, giving for example "Manufacturer:
        /// XDeviceName: YVersion: Z".
        /// </summary>
        public string GetUserAgent()
        {
            StringBuilder userAgent = new StringBuilder();

            Android.Util.Log.Info("EasySlots", string.Format("Manufacturer: {0}", Manufacturer));
			userAgent.AppendFormat("Manufacturer: {0}", Manufacturer);

			Android.Util.Log.Info("EasySlots", string.Format("DeviceName: {0}", Model));
			userAgent.AppendFormat("DeviceName: {0}", DeviceName);

            Android.Util.Log.Info("EasySlots", string.Format("Version: {0}", Version));
			userAgent.AppendFormat("Version: {0}", Version);


            return userAgent.ToString();
        }

        /// <summary>
        /// A package counts as installed when GetPackageInfo succeeds. Only NameNotFoundException
        /// maps to false; other exceptions propagate.
        /// </summary>
        public bool DetectPackage(string name)
        {
            try
            {
                Application.Context.PackageManager.GetPackageInfo(name , PackageInfoFlags.MetaData);
            }catch(PackageManager.NameNotFoundException)
            {
                return false;
            }
            return true;
        }


    }
}
