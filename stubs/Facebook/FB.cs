// Stand-in for the Facebook SDK (Facebook.Unity; no network here): a local user signs in and the Graph queries the game makes are answered for that user.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {
	public enum HttpMethod { GET, POST, DELETE }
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
		public const string LocalUserId = "10001";
		/// Host side: the local user's name.
		public static string LocalUserName = "Local Player";
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		static int photoCount;

		static FB() {
			Host.OnReset += () => {
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
				LocalUserName = "Local Player";
				photoCount = 0;
			};
		}

		public static void Init(InitDelegate onInitComplete) {
			IsInitialized = true;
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
			Result result = new Result();
			if (!IsInitialized) {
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

		/// Answers "me?fields=..." (id, name, first_name), "me/picture?redirect=false" (GET) and "me/photos" (POST, needs publish_actions) for the signed-in user.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null) {
			Result result = new Result();
			string[] parts = query.TrimStart('/').Split('?');
			string path = parts[0];
			Dictionary<string, string> args = parts.Length > 1 ? parts[1].Split('&').Select(a => a.Split('=')).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "") : new Dictionary<string, string>();
			AccessToken token = AccessToken.CurrentAccessToken;
			if (!IsInitialized || token == null) {
				result.Error = "No user is signed in";
			} else if (path == "me" && method == HttpMethod.GET) {
				Dictionary<string, string> user = new Dictionary<string, string> { { "id", LocalUserId }, { "name", LocalUserName }, { "first_name", LocalUserName.Split(' ')[0] } };
				result.ResultDictionary = new Dictionary<string, object>();
				foreach (string field in (args.GetValueOrDefault("fields") ?? "id,name").Split(',')) {
					string v;
					if (!user.TryGetValue(field, out v)) {
						result.Error = "Unknown field " + field;
						result.ResultDictionary = null;
						break;
					}
					result.ResultDictionary[field] = v;
				}
			} else if (path == "me/picture" && method == HttpMethod.GET && args.GetValueOrDefault("redirect") == "false") {
				result.ResultDictionary = new Dictionary<string, object> {
					{ "data", new Dictionary<string, object> { { "url", "file:///local-user/" + LocalUserId + "/picture.png" } } } };
			} else if (path == "me/photos" && method == HttpMethod.POST) {
				if (!token.Permissions.Contains("publish_actions")) {
					result.Error = "publish_actions permission is needed";
				} else {
					photoCount++;
					result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUserId + "_" + photoCount } };
				}
			} else {
				result.Error = "Unknown query " + method + " " + query;
			}
			callback?.Invoke(result);
		}
	}
}
