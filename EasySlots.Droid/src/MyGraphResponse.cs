/*
 * Adapts the GraphRequest Java callback to a .NET event: OnCompleted raises OnComplete with this
 * object as sender, and does nothing when no handler is attached.
 */
using System;
using Xamarin.Facebook;
using Android.OS;
using Android.Util;
using Java.Lang;

namespace EasySlots.Droid
{
    public class MyGraphResponse : Java.Lang.Object, GraphRequest.ICallback
    {

		public EventHandler<GraphResponse> OnComplete;


		public void OnCompleted(GraphResponse response)
		{
            OnComplete?.Invoke(this, response);
		}
    }
}
