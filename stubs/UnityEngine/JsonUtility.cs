// Plain stand-in for the Unity engine: JsonUtility.FromJsonOverwrite fills an object's public
// fields from JSON, handing the parsing on to the framework's System.Text.Json. Enums are read
// from numbers or names; fields that hold engine objects are left to the caller.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() },
        };

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (f != null) f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, options));
                }
            }
        }
    }
}
