/*
 * Holds shared helpers: two sets of string constants for app event names and parameter keys, a
 * tagged value type for passing mixed data, a profile lookup, and query-string conversion.
 * BundleValue pairs a BundleType tag with a boxed object, and implicit conversions fill and read
 * it. GetFacebookProfile asks the globally registered IFacebookHandler for a dictionary and copies
 * fixed keys into a FacebookProfile. DecodeUrl turns a query string into a dictionary, and
 * EncodeUrl joins a dictionary back into one.
 */
using System.Collections.Generic;
using EasySlots.Models;
using System;
using System.Web;
using System.Linq;
using Xamarin.Forms;

namespace EasySlots
{
	/// <summary>
	/// Event name strings; MOBILE_APP_INSTALL and custom_app_events hold their own names as values,
	/// while the rest map each constant to a prefixed event string.
	/// </summary>
	public static class EventType{
		public static string MOBILE_APP_INSTALL = "MOBILE_APP_INSTALL";

		public static string custom_app_events = "custom_app_events";

		public static string ACHIEVED_LEVEL = "fb_mobile_level_achieved";

		public static string ACTIVATED_APP = "fb_mobile_activate_app";

		public static string ADDED_PAYMENT_INFO = "fb_mobile_add_payment_info";

		public static string ADDED_TO_CART = "fb_mobile_add_to_cart";

		public static string ADDED_TO_WISHLIST = "fb_mobile_add_to_wishlist";

		public static string COMPLETED_REGISTRATION = "fb_mobile_complete_registration";

		public static string COMPLETED_TUTORIAL = "fb_mobile_tutorial_completion";

		public static string DEACTIVATED_APP = "fb_mobile_deactivate_app";

		public static string INITIATED_CHECKOUT = "fb_mobile_initiated_checkout";

		public static string PURCHASED = "fb_mobile_purchase";

		public static string PUSH_TOKEN_OBTAINED = "fb_mobile_obtain_push_token";

		public static string RATED = "fb_mobile_rate";

		public static string SEARCHED = "fb_mobile_search";

		public static string SESSION_INTERRUPTIONS = "fb_mobile_app_interruptions";

		public static string SPENT_CREDITS = "fb_mobile_spent_credits";

		public static string TIME_BETWEEN_SESSIONS = "fb_mobile_time_between_sessions";

		public static string UNLOCKED_ACHIEVEMENT = "fb_mobile_achievement_unlocked";

		public static string VIEWED_CONTENT = "fb_mobile_content_view";

	}

	/// <summary>
	/// Parameter key strings; VALUE_NO and VALUE_YES differ from the others by holding "0" and "1"
	/// rather than prefixed names.
	/// </summary>
	public static class EventParam{
		public static string CONTENT = "fb_content";
		public static string CONTENT_ID = "fb_content_id";
		public static string CONTENT_TYPE = "fb_content_type";
		public static string CURRENCY = "fb_currency";
		public static string DESCRIPTION = "fb_description";
		public static string LEVEL = "fb_level";
		public static string MAX_RATING_VALUE = "fb_max_rating_value";
		public static string NUM_ITEMS = "fb_num_items";
		public static string PAYMENT_INFO_AVAILABLE = "fb_payment_info_available";
		public static string REGISTRATION_METHOD = "fb_registration_method";
		public static string SEARCH_STRING = "fb_search_string";
		public static string SOURCE_APPLICATION = "fb_mobile_launch_source";
		public static string SUCCESS = "fb_success";
		public static string VALUE_NO = "0";
		public static string VALUE_YES = "1";
	}

	/*
	 * Light-weight Bundle entry. Used to store multiple kinds of information that can be passed 
	 * between different functions.
	 */
	public struct BundleValue
	{
		/// <summary>
		/// Tag set by whichever implicit conversion built the value; the conversions back ignore
		/// it, so callers must check it themselves to know which conversion will succeed.
		/// </summary>
		public BundleType type;
		/// <summary>
		/// Boxed payload; arrays are stored by reference, so changes made to the caller's array
		/// after wrapping show through here.
		/// </summary>
		public object value;

		/// <summary>
		/// Signed bytes are tagged Byte; there is no conversion for a single unsigned byte, only
		/// for byte arrays.
		/// </summary>
		public static implicit operator BundleValue(sbyte value)
		{
			return new BundleValue
			{
				type = BundleType.Byte,
				value = value
			};
		}

		/// <summary>
		/// Each conversion out unboxes with an exact cast, so the stored type must match:
		/// BundleValue b = 5 boxes an int, and long l = b then throws InvalidCastException instead
		/// of widening.
		/// </summary>
		public static implicit operator sbyte(BundleValue value)
		{
			return (sbyte)value.value;
		}

		public static implicit operator BundleValue(byte[] value)
		{
			return new BundleValue
			{
				type = BundleType.ByteArray,
				value = value
			};
		}

		public static implicit operator byte[](BundleValue value)
		{
			return (byte[])value.value;
		}

		public static implicit operator BundleValue(char value)
		{
			return new BundleValue
			{
				type = BundleType.Char,
				value = value
			};
		}

		public static implicit operator char(BundleValue value)
		{
			return (char)value.value;
		}

		public static implicit operator BundleValue(char[] value)
		{
			return new BundleValue
			{
				type = BundleType.CharArray,
				value = value
			};
		}

		public static implicit operator char[](BundleValue value)
		{
			return (char[])value.value;
		}

		public static implicit operator BundleValue(double value)
		{
			return new BundleValue
			{
				type = BundleType.Double,
				value = value
			};
		}

		public static implicit operator double(BundleValue value)
		{
			return (double)value.value;
		}

		public static implicit operator BundleValue(double[] value)
		{
			return new BundleValue
			{
				type = BundleType.DoubleArray,
				value = value
			};
		}

		public static implicit operator double[](BundleValue value)
		{
			return (double[])value.value;
		}

		public static implicit operator BundleValue(float value)
		{
			return new BundleValue
			{
				type = BundleType.Float,
				value = value
			};
		}

		public static implicit operator float(BundleValue value)
		{
			return (float)value.value;
		}

		public static implicit operator BundleValue(float[] value)
		{
			return new BundleValue
			{
				type = BundleType.FloatArray,
				value = value
			};
		}

		public static implicit operator float[](BundleValue value)
		{
			return (float[])value.value;
		}

		public static implicit operator BundleValue(int value)
		{
			return new BundleValue
			{
				type = BundleType.Int,
				value = value
			};
		}

		/// <summary>
		/// For a default BundleValue the payload is null, so value-type conversions such as this
		/// one throw NullReferenceException, while string and array conversions return null.
		/// </summary>
		public static implicit operator int(BundleValue value)
		{
			return (int)value.value;
		}

		public static implicit operator BundleValue(int[] value)
		{
			return new BundleValue
			{
				type = BundleType.IntArray,
				value = value
			};
		}

		public static implicit operator int[](BundleValue value)
		{
			return (int[])value.value;
		}

		public static implicit operator BundleValue(long value)
		{
			return new BundleValue
			{
				type = BundleType.Long,
				value = value
			};
		}

		public static implicit operator long(BundleValue value)
		{
			return (long)value.value;
		}

		public static implicit operator BundleValue(long[] value)
		{
			return new BundleValue
			{
				type = BundleType.LongArray,
				value = value
			};
		}

		public static implicit operator long[](BundleValue value)
		{
			return (long[])value.value;
		}

		public static implicit operator BundleValue(short value)
		{
			return new BundleValue
			{
				type = BundleType.Short,
				value = value
			};
		}

		public static implicit operator short(BundleValue value)
		{
			return (short)value.value;
		}

		public static implicit operator BundleValue(short[] value)
		{
			return new BundleValue
			{
				type = BundleType.ShortArray,
				value = value
			};
		}

		public static implicit operator short[](BundleValue value)
		{
			return (short[])value.value;
		}

		public static implicit operator BundleValue(string value)
		{
			return new BundleValue
			{
				type = BundleType.String,
				value = value
			};
		}

		public static implicit operator string(BundleValue value)
		{
			return (string)value.value;
		}

		public static implicit operator BundleValue(string[] value)
		{
			return new BundleValue
			{
				type = BundleType.StringArray,
				value = value
			};
		}

		public static implicit operator string[](BundleValue value)
		{
			return (string[])value.value;
		}
	}

	/// <summary>
	/// This class contains methods related to Facebook operations.
	/// </summary>
	public static class FacebookServices
	{
		/// <summary>
		/// Throws KeyNotFoundException if the handler's dictionary lacks any of the six keys, and
		/// InvalidCastException if a value is present but not a string; the Link property is read
		/// from the LinkUri key.
		/// </summary>
		public static FacebookProfile GetFacebookProfile()
		{
			// GlobalInstance returns one shared handler instance rather than creating a new one
			// per call.
			Dictionary<string, object> profileData = DependencyService.Get<IFacebookHandler>(DependencyFetchTarget.GlobalInstance).GetProfile();
			return new FacebookProfile
			{
				Id = (string)profileData["Id"],
				Name = (string)profileData["Name"],
				FirstName = (string)profileData["FirstName"],
				MiddleName = (string)profileData["MiddleName"],
				LastName = (string)profileData["LastName"],
				Link = (string)profileData["LinkUri"]
			};
		}
	}

	// C# to convert a string to a dictionary
	public static class StringUtilities
	{
		/// <summary>
		/// Throws NullReferenceException when url is null, since Split is called on it directly.
		/// </summary>
		public static Dictionary<string, string> DecodeUrl(string url)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();

			// Text after a second '?' falls into urlparts[2] and is dropped.
			string[] urlparts = url.Split(new char[] { '?' });
			// Only the text after the first '?' is parsed; with no '?' the whole string is treated
			// as the query. Each key and value is unescaped after splitting, so an encoded '&' or
			// '=' stays inside its value.
			string[] nvpairs = (urlparts.Length > 1 ? urlparts[1] : urlparts[0]).Split(new char[] { '&' });
			foreach (string nvpair in nvpairs)
			{
				// Splitting on every '=' means a pair like a=b=c keeps only b as its value and
				// drops the trailing part.
				string[] nv = nvpair.Split(new char[] { '=' }).Select(part => Uri.UnescapeDataString(part)).ToArray();
				// Duplicate keys keep their first value: x?a=1&b&a=2 yields a=1 and b with an
				// empty value.
				if (!d.ContainsKey(nv[0]))
				{
					d.Add(nv[0], nv.Length > 1 ? nv[1] : string.Empty);
				}
			}
			return d;
		}

		public static string EncodeUrl(Dictionary<string, string> Values)
		{
			// Keys and values are each encoded before joining, so {q: x&y} becomes q=x%26y; pairs
			// follow the dictionary's enumeration order and no leading '?' is added.
			return string.Join("&", Values.Select(kvp => String.Format("{0}={1}", HttpUtility.UrlEncode(kvp.Key), HttpUtility.UrlEncode(kvp.Value))));
		}
	}
}
