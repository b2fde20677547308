/*
 * Shared JSON serializer that forwards to JsonSerializer and adds a typed deserialize that checks
 * the resulting object's type.
 */
using System;
using UnityEngine;
using UnityJsonFx.Serialization.JsonFx;

namespace Tornevio.Serialization
{
    public sealed class DefaultSerializer
    {
        #region Singular

        static DefaultSerializer m_instance;

        public DefaultSerializer()
        {
        }

        public static DefaultSerializer Instance
        {
            get
            {
                // Created on first access without locking. The public constructor also allows
                // separate instances.
                if (m_instance == null) {
                    m_instance = new DefaultSerializer();
                }
                return m_instance;
            }
        }

        #endregion

        public string SerializeToString(object o)
        {
            return JsonSerializer.Serialize(o);
        }

        public object Deserialize(string serializedState, Type type)
        {
            return JsonSerializer.DeserializeFromString(serializedState, type);
        }

        public T Deserialize<T>(string serializedState)
        {
            var result = Deserialize(serializedState, typeof (T));
            // A null result fails the is-check, so input that deserializes to null also throws
            // InvalidOperationException.
            if (!(result is T)) throw new InvalidOperationException(Logs.Fmt("Fail to deserialize to type: {0}", typeof(T)));
            return (T)result;
        }
    }
}
