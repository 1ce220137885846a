using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace EasySlots.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters.
	/// </summary>
	public static class Settings
	{
		private static ISettings AppSettings => CrossSettings.Current;

		// A new player starts with this many coins.
		private const int StartingCash = 10000;

		public static string IsFirstRun
		{
			get => AppSettings.GetValueOrDefault(nameof(IsFirstRun), string.Empty);
			set => AppSettings.AddOrUpdateValue(nameof(IsFirstRun), value);
		}

		public static int Cash
		{
			get => AppSettings.GetValueOrDefault(nameof(Cash), StartingCash);
			set => AppSettings.AddOrUpdateValue(nameof(Cash), value);
		}

		public static bool Muted
		{
			get => AppSettings.GetValueOrDefault(nameof(Muted), false);
			set => AppSettings.AddOrUpdateValue(nameof(Muted), value);
		}
	}
}
