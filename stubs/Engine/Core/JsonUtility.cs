// Part of the engine stand-in (stands in for UnityEngine.JsonUtility): the serialized fields of an object to and from JSON.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint })) WriteObject(w, obj);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void WriteObject(Utf8JsonWriter w, object obj)
		{
			w.WriteStartObject();
			foreach (var f in StandIn.Cloner.SerializedFields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj));
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v)
		{
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); break;
				case Object o: w.WriteStartObject(); w.WriteNumber("instanceID", o.GetInstanceID()); w.WriteEndObject(); break;
				case float f: w.WriteNumberValue(f); break;
				case double d: w.WriteNumberValue(d); break;
				case IList list: w.WriteStartArray(); foreach (var i in list) WriteValue(w, i); w.WriteEndArray(); break;
				default:
					if (v.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
					else WriteObject(w, v);
					break;
			}
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Types derived from Object are created here like plain classes, where Unity's
			// FromJson rejects them and requires FromJsonOverwrite.
			var o = Activator.CreateInstance(type, true);
			FromJsonOverwrite(json, o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using var doc = JsonDocument.Parse(json);
			Fill(doc.RootElement, objectToOverwrite);
		}

		static void Fill(JsonElement e, object target)
		{
			foreach (var f in StandIn.Cloner.SerializedFields(target.GetType()))
				if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
		}

		static object Read(JsonElement v, Type t, object current)
		{
			if (typeof(Object).IsAssignableFrom(t)) return current; // references are not restored
			switch (v.ValueKind)
			{
				case JsonValueKind.Null: return null;
				case JsonValueKind.String: return t.IsEnum ? Enum.Parse(t, v.GetString()) : v.GetString();
				case JsonValueKind.True: case JsonValueKind.False: return v.GetBoolean();
				case JsonValueKind.Number: return t.IsEnum ? Enum.ToObject(t, v.GetInt64()) : Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.Array:
					var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var items = new ArrayList();
					foreach (var i in v.EnumerateArray()) items.Add(Read(i, et, null));
					if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); items.CopyTo(a); return a; }
					var l = (IList)Activator.CreateInstance(t);
					foreach (var i in items) l.Add(i);
					return l;
				default:
					var o = current ?? Activator.CreateInstance(t, true);
					Fill(v, o);
					return o;
			}
		}
	}
}
