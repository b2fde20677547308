/*
 * Static JSON helpers over the JsonFx writer and reader. Serialize writes into a StringBuilder and
 * indents the output when format is true.
 */
using System;
using System.Text;
using UnityEngine;
using UnityJsonFx.Serialization.JsonFx;

namespace Tornevio.Serialization
{
    public static class JsonSerializer
    {
        public static string Serialize(object o, bool format = false)
        {
            var strBuf = new StringBuilder();
            var settings = new JsonWriterSettings() { PrettyPrint = format };
            var writer = new JsonWriter(strBuf, settings);
            writer.Write(o);
            return strBuf.ToString();
        }

        /// <summary>
        /// Declared as an extension method, so it can also be called as
        /// json.DeserializeFromString(type).
        /// </summary>
        public static object DeserializeFromString(this string json, Type t)
        {
            return JsonReader.Deserialize(json, t);
        }

        public static T DeserializeFromString<T>(string json)
        {
            return JsonReader.Deserialize<T>(json);
        }
    }
}
