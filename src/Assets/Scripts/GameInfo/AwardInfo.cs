/*
 * Equality comparers for the two award enums, for use as dictionary key comparers. They compare by
 * value and hash by the underlying integer.
 */
using System.Collections.Generic;

namespace game
{
    public struct AwardTypeComparer : IEqualityComparer<AwardType>
    {
        public bool Equals(AwardType x, AwardType y)
        {
            return x == y;
        }

        public int GetHashCode(AwardType obj)
        {
            // The hash is the enum's integer value, so equal values always hash alike.
            return (int) obj;
        }
    }
    
    public struct AwardCollectableTypeComparer : IEqualityComparer<AwardCollectableType>
    {
        public bool Equals(AwardCollectableType x, AwardCollectableType y)
        {
            return x == y;
        }

        public int GetHashCode(AwardCollectableType obj)
        {
            return (int) obj;
        }
    }
}
