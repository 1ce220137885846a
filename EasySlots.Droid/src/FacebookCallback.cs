using System;
using Android.Runtime;
using Java.Lang;
using Xamarin.Facebook;

namespace EasySlots.Droid
{
	/// <summary>
	/// A class to provide managed support for Facebook callbacks.</summary>
	/// <remarks>
	/// A class to provide managed support for Facebook callbacks.</remarks>
	/// <typeparam name="TResult">The type of the managed TResult.J.</typeparam>
	public class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
	{
		/// <summary>
		/// Gets or sets the handle cancel.</summary>
		/// <value>The handle cancel.</value>
		public Action HandleCancel { get; set; }

		/// <summary>
		/// Gets or sets the handle error.</summary>
		/// <value>The handle error.</value>
		public Action<FacebookException> HandleError { get; set; }

		/// <summary>
		/// Gets or sets the handle success.</summary>
		/// <value>The handle success.</value>
		public Action<TResult> HandleSuccess { get; set; }

		/// <summary>
		/// Function called when the operation is cancelled by the user.</summary>
		/// <remarks>
		/// Function called when the operation is cancelled by the user.</remarks>
		public void OnCancel()
		{
			// A handler left null turns the matching event into a no-op.
			if (HandleCancel != null)
			{
				HandleCancel();
			}
		}

		/// <summary>
		/// Function called when there's an error during the operation.</summary>
		/// <remarks>
		/// Function called when there's an error during the operation.</remarks>
		/// <param name="error">The error.</param>
		public void OnError(FacebookException error)
		{
			if (HandleError != null)
			{
				HandleError(error);
			}
		}

		/// <summary>
		/// Function called when success occurs.</summary>
		/// <remarks>
		/// Function called when success occurs.</remarks>
		/// <param name="result">The result.</param>
		public void OnSuccess(Java.Lang.Object result)
		{
			if (HandleSuccess != null)
			{            
				// The result arrives as a plain Java object; JavaCast gives the typed wrapper,
				// such as LoginResult or SharerResult.
				HandleSuccess(result.JavaCast<TResult>());
			}
		}
	}
}
