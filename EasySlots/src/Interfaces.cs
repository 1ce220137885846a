/*
 * Contracts that the shared game calls and each platform implements; Audio_Android, for one,
 * fulfils IAudio and registers itself as a Xamarin.Forms dependency. BundleType lists sixteen
 * value kinds, named one for one after the Bundle put methods.
 */
using System.Collections.Generic;
using System.Json;
using System.Threading.Tasks;

namespace EasySlots
{
	public interface IAudio
	{
		/// <summary>
		/// Mutes for a pause without storing anything, so ResumeAudio can later restore the
		/// player's choice kept in Settings.Muted.
		/// </summary>
		void SleepAudio();
		void ResumeAudio();
		void MuteAudio();
		void UnMuteAudio();
	}

	public interface ILogger
	{
		void Log(string Message);
		void Error(string Message);
	}

	public interface IFacebookHandler
	{
		Dictionary<string, object> GetProfile();
		void Share(string Message, string Title);
		bool isLoggedIn();
		void SdkAppEvent(string Event);
		void SdkAppEvent(string Event, Dictionary<string, BundleValue> bundle);
		void SdkAppEvent(string Event, double valueToSum);
		void SdkAppEvent(string Event, double valueToSum, Dictionary<string, BundleValue> bundle);
	}

	public interface IHttp
	{
		Task<string> Post(string url, Dictionary<string, string> Values);
		void FirePost(string url, Dictionary<string, string> Values);
		Task<JsonValue> Get(string url, Dictionary<string, string> Values);
	}

	public interface IOneSignalHandler
	{
		void Register();
		void SendTag(string key, string value);
	}

	public interface IPackageManager
	{
		string Manufacturer { get; }
		string Model { get; }
		string Version { get; }
		string DeviceName { get; }
		string GetUserAgent();
		bool DetectPackage(string name);
	}

	public enum BundleType
	{
		Byte, ByteArray, Char, CharArray, Double, DoubleArray, Float, FloatArray,
		Int, IntArray, Long, LongArray, Short, ShortArray, String, StringArray
	}
}
