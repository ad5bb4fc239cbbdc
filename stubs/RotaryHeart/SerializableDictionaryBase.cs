// Stand-in for RotaryHeart's SerializableDictionary (RotaryHeart.Lib.SerializableDictionary), not its code:
// a Dictionary that the inspector would fill; here the scene-building code fills it.
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
