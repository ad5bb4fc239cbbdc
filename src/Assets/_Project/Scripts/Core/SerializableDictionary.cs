using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace game
{
    // A dictionary that the profiles keep through BinaryFormatter.
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary() {}
        public SerializableDictionary(IEqualityComparer<TKey> comparer) : base(comparer) {}
        protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    // A dictionary filled in the inspector, as the scene holds it.
    [Serializable]
    public abstract class UnitySerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
