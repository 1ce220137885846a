namespace EasySlots.Droid
{
	/// <summary>
	/// Where the player came from, in the fields of a campaign's tracking parameters.
	/// </summary>
	public class CampaignStats
	{
		public string Source { get; set; }
		public string Medium { get; set; }
		public string Campaign { get; set; }
		public string Content { get; set; }
		public string Term { get; set; }
	}

	public enum PendingAction
	{
		NONE,
		POST_STATUS_UPDATE
	}
}
