/*
 * Implements IHttp for Android, and the assembly attribute registers it with the
 * DependencyService. Post and FirePost send form-encoded bodies with a user agent built by
 * PackageManagerAndroid and a fixed Referer. Post returns the response body as a string, while
 * FirePost discards the response. Get appends the encoded values to the URL and parses the reply
 * as JSON. Post returns a fixed failure string on any caught error, and Get returns an empty JSON
 * object when the body cannot be read or parsed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Util;

[assembly: Xamarin.Forms.Dependency(typeof(EasySlots.Droid.HTTPHandler))]
namespace EasySlots.Droid
{
	class HTTPHandler : IHttp
	{
		/// <summary>
		/// Each call creates a new client with ModernHttpClient's native handler. The body is
		/// returned whatever the status code, because PostAsync does not throw on error statuses.
		/// </summary>
		public async Task<string> Post(string url, Dictionary<string, string> Values)
		{
			try
			{
                Android.Util.Log.Debug("EasySlots", "Initalize HTTP");
                using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());

				// TryAddWithoutValidation skips HttpClient's header format checks, so the
				// free-form agent string is sent unparsed.
				client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent",new PackageManagerAndroid().GetUserAgent());
				client.DefaultRequestHeaders.TryAddWithoutValidation("Referer", "EasySlots App");

				var content = new FormUrlEncodedContent(Values);


                Android.Util.Log.Debug("EasySlots", "Send HTTP");
				// Awaited, so the caller's thread is free until the answer comes; failures are
				// logged below.
				using (HttpResponseMessage response = await client.PostAsync(url, content))
				{
					try
					{
                        Android.Util.Log.Debug("EasySlots", "Receive HTTP");
						return await response.Content.ReadAsStringAsync();
					}catch (Exception ex)
					{
                        Android.Util.Log.Error("EasySlots",ex.Message);
					}
				}
			}catch (HttpRequestException hrex)
			{
                Android.Util.Log.Error("EasySlots", hrex.Message);
			}catch (Exception ex)
			{
                Android.Util.Log.Error("EasySlots", ex.Message);
			}

			// Reached after any caught failure, so callers get this string instead of an
			// exception.
			return "{'success': false}";
		}

        /// <summary>
        /// Fire and forget. Callers cannot await it, and any failure is swallowed silently, as an
        /// exception leaving an async void method would end the app.
        /// </summary>
        public async void FirePost(string url, Dictionary<string, string> Values)
        {
            try
            {
                using HttpClient client = new HttpClient();

                client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", new PackageManagerAndroid().GetUserAgent());
                client.DefaultRequestHeaders.TryAddWithoutValidation("Referer", "EasySlots App");

                var content = new FormUrlEncodedContent(Values);


                using HttpResponseMessage response = await client.PostAsync(url, content);
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Values are encoded by StringUtilities.EncodeUrl and joined to the URL with '?'.
		/// Connection failures are not caught here and reach the caller; read or parse failures
		/// give an empty JSON object.
		/// </summary>
		public async Task<JsonValue> Get(string url , Dictionary<string, string> Values)
		{
			using HttpClient client = new HttpClient();
			using (HttpResponseMessage response = await client.GetAsync(string.Format("{0}?{1}" , url , StringUtilities.EncodeUrl(Values))))
			{
				try
				{
					using (System.IO.Stream stream = await response.Content.ReadAsStreamAsync())
					{
						// Starts as an empty object, so a body that fails to load still returns
						// {}.
						var Json = JsonValue.Parse("{}");
						try
						{
							Json = JsonValue.Load(stream);
						}catch(System.ArgumentException)
						{
						}catch
						{}

						return Json;
					}
				}catch(System.Exception)
				{
					return JsonValue.Parse("{}");
				}
			}
        }
    }
}
