using Xamarin.Facebook.AppLinks;

namespace EasySlots.Droid
{
	/// <summary>
	/// Receives the deferred app link fetched at start and records it as a launch link is
	/// recorded; null means the install came with no link.
	/// </summary>
	public class FacebookDeepLinkHandler : Java.Lang.Object, AppLinkData.ICompletionHandler
	{
		public void OnDeferredAppLinkDataFetched(AppLinkData appLinkData)
		{
			MainActivity.RecordLink(appLinkData?.TargetUri);
		}
	}
}
