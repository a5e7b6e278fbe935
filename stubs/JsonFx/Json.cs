// Stand-in for the JsonFx.Json library (JsonFx 1.x): reader of one JSON value per Deserialize() call, writer appending values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace JsonFx.Json {
	public class JsonReaderSettings { public string TypeHintName { get; set; } }
	public class JsonWriterSettings { public string TypeHintName { get; set; } }

	public class JsonReader {
		readonly byte[] bytes;
		int pos;

		public JsonReader(string input) : this(input, null) {}
		public JsonReader(string input, JsonReaderSettings settings) { bytes = Encoding.UTF8.GetBytes(input ?? ""); }

		// the next value of the input, null when none is left
		public object Deserialize() {
			var r = new Utf8JsonReader(bytes.AsSpan(pos), new JsonReaderOptions { AllowMultipleValues = true, AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			if (!r.Read()) { pos = bytes.Length; return null; }
			var value = ReadValue(ref r);
			pos += (int)r.BytesConsumed;
			return value;
		}

		// the next value converted to T (null / default at the end)
		public T Deserialize<T>() {
			object value = Deserialize();
			return value == null ? default : value is T t ? t : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		static object ReadValue(ref Utf8JsonReader r) {
			switch (r.TokenType) {
			case JsonTokenType.StartObject:
				var d = new Dictionary<string, object>();
				while (r.Read() && r.TokenType != JsonTokenType.EndObject) {
					string key = r.GetString();
					r.Read();
					d[key] = ReadValue(ref r);
				}
				return d;
			case JsonTokenType.StartArray:
				var items = new List<object>();
				while (r.Read() && r.TokenType != JsonTokenType.EndArray) items.Add(ReadValue(ref r));
				// JsonFx 1.x typed an array by its items when they all had one type
				var types = items.Select(i => i?.GetType()).Distinct().ToList();
				if (types.Count != 1 || types[0] == null) return items.ToArray();
				var arr = Array.CreateInstance(types[0], items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
				return arr;
			case JsonTokenType.String: return r.GetString();
			case JsonTokenType.Number:
				if (r.TryGetInt32(out int n)) return n;
				if (r.TryGetInt64(out long l)) return l;
				return r.GetDouble();
			case JsonTokenType.True: return true;
			case JsonTokenType.False: return false;
			default: return null;
			}
		}
	}

	public class JsonWriter {
		readonly StringBuilder output;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings) { this.output = output; }

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// appends the value, a space apart from the one before so that JsonReader gives them back one by one
		public void Write(object value) {
			if (output.Length > 0) output.Append(' ');
			output.Append(JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), options));
		}
	}
}
