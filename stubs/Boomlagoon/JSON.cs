// Stand-in for the Boomlagoon.JSON reader (not here): JSONObject, JSONValue and JSONArray over System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Boomlagoon.JSON {
	/// A JSON object: values by key.
	public class JSONObject {
		readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		/// The value of key, null when missing.
		public JSONValue this[string key] {
			get { JSONValue v; return values.TryGetValue(key, out v) ? v : null; }
		}

		/// The object in text; null (and an error logged) for bad JSON or a non-object.
		public static JSONObject Parse(string text) {
			try {
				using (JsonDocument doc = JsonDocument.Parse(text ?? "")) {
					if (doc.RootElement.ValueKind == JsonValueKind.Object) {
						return JSONValue.From(doc.RootElement).Obj;
					}
				}
			} catch (JsonException e) {
				Debug.LogError("JSON parse error: " + e.Message);
				return null;
			}
			Debug.LogError("JSON parse error: the text is not an object");
			return null;
		}

		internal static JSONObject From(JsonElement e) {
			JSONObject o = new JSONObject();
			foreach (JsonProperty p in e.EnumerateObject()) {
				o.values[p.Name] = JSONValue.From(p.Value);
			}
			return o;
		}
	}

	/// A JSON array.
	public class JSONArray {
		readonly List<JSONValue> values;

		internal JSONArray(List<JSONValue> values) {
			this.values = values;
		}

		public int Length { get { return values.Count; } }
		public JSONValue this[int index] { get { return values[index]; } }
	}

	/// One JSON value of any type; Str, Number, Boolean, Obj and Array read it as that type.
	public class JSONValue {
		public string Str { get; private set; }
		public double Number { get; private set; }
		public int Int { get { return (int)Number; } }
		public bool Boolean { get; private set; }
		public JSONObject Obj { get; private set; }
		public JSONArray Array { get; private set; }

		public static implicit operator JSONValue(string s) { return new JSONValue { Str = s }; }
		public static implicit operator JSONValue(double d) { return new JSONValue { Number = d }; }
		public static implicit operator JSONValue(int i) { return (double)i; }
		public static implicit operator JSONValue(bool b) { return new JSONValue { Boolean = b }; }

		internal static JSONValue From(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object: return new JSONValue { Obj = JSONObject.From(e) };
				case JsonValueKind.Array: return new JSONValue { Array = new JSONArray(e.EnumerateArray().Select(From).ToList()) };
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return new JSONValue();
			}
		}
	}
}
