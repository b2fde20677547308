// Stand-in for JsonFx 1.x (re-namespaced UnityJsonFx.Serialization.JsonFx): JsonWriter and JsonReader hand the work to Newtonsoft.Json, with JsonFx's members (public fields and read-write properties) and enums by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace UnityJsonFx.Serialization.JsonFx
{
    /// <summary>
    /// JsonFx's settings class has more options, such as Tab, NewLine and MaxDepth. Only
    /// PrettyPrint exists here, and it indents with Newtonsoft's two spaces rather than JsonFx's
    /// default tab.
    /// </summary>
    public class JsonWriterSettings
    {
        public bool PrettyPrint { get; set; }
    }

    public class JsonWriter
    {
        private readonly StringBuilder m_output;
        private readonly JsonWriterSettings m_settings;

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
        {
            m_output = output;
            m_settings = settings;
        }

        public void Write(object value)
        {
            Newtonsoft.Json.JsonSerializer serializer = JsonFxContract.Create();
            serializer.Formatting = m_settings.PrettyPrint ? Formatting.Indented : Formatting.None;
            using (StringWriter writer = new StringWriter(m_output))
            {
                serializer.Serialize(writer, value);
            }
        }
    }

    public class JsonReader
    {
        // As JsonFx, reads the first value of the text and ignores what follows it.
        public static object Deserialize(string value, Type type)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            using (JsonTextReader reader = new JsonTextReader(new StringReader(value)))
            {
                return JsonFxContract.Create().Deserialize(reader, type);
            }
        }

        public static T Deserialize<T>(string value)
        {
            object result = Deserialize(value, typeof(T));
            return result == null ? default(T) : (T)result;
        }
    }

    internal class JsonFxContract : DefaultContractResolver
    {
        private static readonly JsonFxContract s_instance = new JsonFxContract();

        public static Newtonsoft.Json.JsonSerializer Create()
        {
            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer { ContractResolver = s_instance, CheckAdditionalContent = false };
            serializer.Converters.Add(new StringEnumConverter());
            return serializer;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization).Where(p => p.Readable && p.Writable).ToList();
        }
    }
}
