/*
 * Declares a Button subclass with an empty constructor, adding nothing beyond Button.
 */
using Xamarin.Forms;
namespace EasySlots
{
	public class FacebookShareButton : Button
	{
		public FacebookShareButton()
		{
		}
	}
}
