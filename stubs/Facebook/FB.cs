// Stand-in for the Facebook SDK (Facebook.Unity; no network here): a local user signs in and the Graph queries the game makes are answered for that user.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {
	/// <summary>
	/// DELETE is missing here, unlike the SDK's HttpMethod.
	/// </summary>
	public enum HttpMethod { GET, POST }
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult {
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult {
	}

	public interface IGraphResult : IResult {
	}

	class Result : ILoginResult, IGraphResult {
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
	}

	/// The signed-in user's token.
	public class AccessToken {
		public static AccessToken CurrentAccessToken { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class Utilities {
		/// The key's value when it is there and a T.
		public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value) {
			object o;
			if (dictionary != null && dictionary.TryGetValue(key, out o) && o is T) {
				value = (T)o;
				return true;
			}
			value = default(T);
			return false;
		}
	}

	public static class FB {
		const string LocalUserId = "10001";
		/// Host side: the local user's name.
		public static string LocalUserName = "Local Player";
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		static bool initialized;

		static FB() {
			Host.OnReset += () => {
				initialized = false;
				AccessToken.CurrentAccessToken = null;
				LocalUserName = "Local Player";
			};
		}

		public static void Init(InitDelegate onInitComplete) {
			initialized = true;
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			LogIn(permissions, callback);
		}

		/// Signs the local user in, adding the permissions to those already granted.
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			// No login dialog is shown and Cancelled is never set; the callback runs at once,
			// unlike the SDK, where the user signs in through a dialog and may cancel.
			Result result = new Result();
			if (!initialized) {
				result.Error = "FB.Init has not been called";
			} else {
				AccessToken old = AccessToken.CurrentAccessToken;
				List<string> granted = (old != null ? old.Permissions : Enumerable.Empty<string>()).Union(permissions).ToList();
				AccessToken.CurrentAccessToken = new AccessToken { Permissions = granted };
				result.ResultDictionary = new Dictionary<string, object> { { "user_id", LocalUserId } };
			}
			callback?.Invoke(result);
		}

		public static void LogOut() {
			AccessToken.CurrentAccessToken = null;
		}

		/// Answers the signed-in user's profile ("me?..."), picture address ("me/picture?...") and photo post ("me/photos", needs publish_actions).
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null) {
			// Nothing goes over the network: only the three paths above are answered, from local
			// data, and any other query gives an error, unlike the SDK, which sends queries to the
			// Graph API.
			Result result = new Result();
			string path = query.TrimStart('/').Split('?')[0];
			AccessToken token = AccessToken.CurrentAccessToken;
			if (token == null) {
				result.Error = "No user is signed in";
			} else if (path == "me" && method == HttpMethod.GET) {
				result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName }, { "first_name", LocalUserName.Split(' ')[0] } };
			} else if (path == "me/picture" && method == HttpMethod.GET) {
				result.ResultDictionary = new Dictionary<string, object> {
					{ "data", new Dictionary<string, object> { { "url", "file:///local-user/" + LocalUserId + "/picture.png" } } } };
			} else if (path == "me/photos" && method == HttpMethod.POST) {
				if (!token.Permissions.Contains("publish_actions")) {
					result.Error = "publish_actions permission is needed";
				} else {
					result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUserId } };
				}
			} else {
				result.Error = "Unknown query " + method + " " + query;
			}
			callback?.Invoke(result);
		}
	}
}
