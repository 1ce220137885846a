/*
 * Implements ILogger by writing to Android logcat under the EasySlots tag, at debug level for Log
 * and at error level for Error.
 */
using Android.Util;

[assembly: Xamarin.Forms.Dependency(typeof(EasySlots.Droid.Logger_Android))]
namespace EasySlots.Droid
{
    class Logger_Android : ILogger
    {
        public void Log(string Message)
        {
            Android.Util.Log.Debug("EasySlots", Message);
        }

        public void Error(string Message)
        {
            Android.Util.Log.Error("EasySlots", Message);
        }
    }
}
