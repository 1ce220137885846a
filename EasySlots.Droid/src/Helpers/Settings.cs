using System;
using System.Text.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace EasySlots.Droid.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters.
	/// </summary>
	public static class Settings
	{
		private static ISettings AppSettings => CrossSettings.Current;

		public static int AppOpens
		{
			get => AppSettings.GetValueOrDefault(nameof(AppOpens), 0);
			set => AppSettings.AddOrUpdateValue(nameof(AppOpens), value);
		}

		/// <summary>
		/// Makes a new id while none is stored; storing the value read keeps it.
		/// </summary>
		public static string UniqueIdentifier
		{
			get
			{
				string id = AppSettings.GetValueOrDefault(nameof(UniqueIdentifier), string.Empty);
				return string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
			}
			set => AppSettings.AddOrUpdateValue(nameof(UniqueIdentifier), value);
		}

		/// <summary>
		/// Stored as JSON; an empty CampaignStats while none is stored.
		/// </summary>
		public static CampaignStats Campaign
		{
			get => JsonSerializer.Deserialize<CampaignStats>(AppSettings.GetValueOrDefault(nameof(Campaign), "{}"));
			set => AppSettings.AddOrUpdateValue(nameof(Campaign), JsonSerializer.Serialize(value));
		}

		public static string DeepLinkUrl
		{
			get => AppSettings.GetValueOrDefault(nameof(DeepLinkUrl), string.Empty);
			set => AppSettings.AddOrUpdateValue(nameof(DeepLinkUrl), value);
		}

		public static string AppID
		{
			get => AppSettings.GetValueOrDefault(nameof(AppID), string.Empty);
			set => AppSettings.AddOrUpdateValue(nameof(AppID), value);
		}

		public static string UserId
		{
			get => AppSettings.GetValueOrDefault(nameof(UserId), string.Empty);
			set => AppSettings.AddOrUpdateValue(nameof(UserId), value);
		}
	}
}
