/*
 * Declares a Button subclass whose empty constructor adds nothing beyond Button itself.
 */
using Xamarin.Forms;
using EasySlots;

namespace EasySlots
{
	public class FacebookLoginButton : Button
	{
		public FacebookLoginButton()
		{
		}
	}
}
