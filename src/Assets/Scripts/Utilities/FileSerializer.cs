/*
 * Writes an object graph to a JSON tree by reflection and reads it back into fresh instances.
 * Write and Read mirror each other: scalars become strings, lists become arrays, other objects
 * become one property per serialized field, and a value whose runtime type differs from the
 * declared type is wrapped with its type name so that Read can rebuild the exact type. The public
 * methods catch every exception, log it and answer false instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Turns [Serializable] object graphs into bytes and back, field by field as the binary
    /// formatter did: every instance field, private ones too, except [NonSerialized] ones;
    /// constructors are not run on reading. The bytes are JSON text.
    /// </summary>
    public static class FileSerializer
    {
        /// <summary>
        /// DeclaredOnly, together with the base-type walk in SerializedFields, picks up private
        /// fields of base classes, which GetFields on the derived type alone would skip.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static bool Serialize<T>(T obj, out byte[] data)
        {
            try
            {
                // A null root or a UnityEngine.Object root is written as the text null, which
                // DeSerialize later reports as a failure.
                data = Encoding.UTF8.GetBytes(Write(obj, typeof(T))?.ToJsonString() ?? "null");
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                data = null;
                return false;
            }
        }

        public static bool DeSerialize<T>(byte[] data, out T result)
        {
            result = default(T);
            try
            {
                result = (T)Read(JsonNode.Parse(Encoding.UTF8.GetString(data)), typeof(T));
                // A parse that succeeds but yields null, such as the text null, still answers
                // false.
                return result != null;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Reads a resource file; a missing one (null) answers false. Both save modes read the
        /// same format.
        /// </summary>
        public static bool DeSerialize<T>(TextAsset asset, SaveMode mode, out T result)
        {
            result = default(T);
            // A null asset answers false without logging anything.
            return asset != null && DeSerialize(asset.bytes, out result);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    // Delegate fields, such as the backing fields of events, are skipped along
                    // with [NonSerialized] fields.
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static JsonNode Write(object value, Type declared)
        {
            // Unity objects are written as null, so a reference to one comes back as null on
            // reading.
            if (value == null || value is UnityEngine.Object)
            {
                return null;
            }
            Type type = value.GetType();
            JsonNode node;
            if (type == typeof(string) || type == typeof(bool) || type.IsPrimitive || type == typeof(decimal))
            {
                // Every scalar is stored as invariant text, so 1.5f becomes "1.5" in any culture
                // and true becomes "True"; Read parses it back with the same culture.
                node = JsonValue.Create(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsEnum)
            {
                // Enums are stored by their integer value, not by their name.
                node = JsonValue.Create(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(DateTime))
            {
                // The round-trip "o" format keeps the full ticks and the DateTimeKind.
                node = JsonValue.Create(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            }
            else if (value is IList list)
            {
                // Items are written against the element type, so items of exactly that type are
                // not wrapped; a non-generic list uses object, so every one of its items is
                // wrapped.
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                node = new JsonArray(list.Cast<object>().Select(item => Write(item, element)).ToArray());
            }
            else
            {
                var fields = new JsonObject();
                foreach (FieldInfo f in SerializedFields(type))
                {
                    fields[f.Name] = Write(f.GetValue(value), f.FieldType);
                }
                node = fields;
            }
            // No wrapper is added when the runtime type equals the declared type or is the type
            // under a declared Nullable; an int in an object field, for example, becomes an object
            // with $type and $value.
            if (type == declared || (Nullable.GetUnderlyingType(declared) == type))
            {
                return node;
            }
            return new JsonObject { ["$type"] = type.AssemblyQualifiedName, ["$value"] = node };
        }

        private static object Read(JsonNode node, Type type)
        {
            if (node == null)
            {
                return null;
            }
            if (node is JsonObject typed && typed.ContainsKey("$type"))
            {
                // Type.GetType with throwOnError set throws when the named type cannot be found,
                // and DeSerialize then answers false.
                return Read(typed["$value"], Type.GetType((string)typed["$type"], true));
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (node is JsonValue)
            {
                // Write stores every scalar as a JSON string, so this cast holds for its own
                // output.
                string text = (string)node;
                if (type == typeof(string))
                {
                    return text;
                }
                if (type.IsEnum)
                {
                    return Enum.ToObject(type, long.Parse(text, CultureInfo.InvariantCulture));
                }
                if (type == typeof(DateTime))
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                // Covers bool, the numeric types and decimal through IConvertible, e.g. "True" to
                // bool or "42" to int.
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (node is JsonArray array)
            {
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(type.GetElementType(), array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        result.SetValue(Read(array[i], type.GetElementType()), i);
                    }
                    return result;
                }
                // Lists other than arrays need a public parameterless constructor.
                var list = (IList)Activator.CreateInstance(type);
                Type element = type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                foreach (JsonNode item in array)
                {
                    list.Add(Read(item, element));
                }
                return list;
            }
            // No constructor or field initializer runs, so a field missing from the JSON stays
            // zero or null instead of taking its initial value.
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            var members = (JsonObject)node;
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (members.TryGetPropertyValue(f.Name, out JsonNode fieldNode))
                {
                    // SetValue on the boxed object also fills structs, which are returned boxed.
                    f.SetValue(obj, Read(fieldNode, f.FieldType));
                }
            }
            return obj;
        }
    }
}
