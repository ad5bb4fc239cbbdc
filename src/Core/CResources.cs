/*
 * Keeps integer resource counts keyed by sprite, built on a serializable dictionary whose indexer
 * reads 0 for a null or missing key. The static BaseResources array defines the order in which
 * plain int arrays map to sprites. Arithmetic operators work on a copy of the left operand and
 * leave both operands unchanged. Filter methods split the counts into base, non-base and visible
 * sets, where IsNeedShow treats a sprite whose texture is 1 pixel or less in either dimension as
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class ResourceList : SerializableDictionary<Sprite,int>
    {
        /// <summary>
        /// Must be assigned before the int[] constructor, AddBaseResource or IsBase are used,
        /// because all three read it directly.
        /// </summary>
        public static Sprite[] BaseResources;

        public new int this[Sprite key]
        {
            get
            {
                // Reading a key that is null or absent gives 0 instead of throwing, which lets
                // sums and comparisons treat missing keys as zero.
                return key == null || !ContainsKey(key) ? 0 : base[key];
            }
            set { base[key] = value; }
        }

        public ResourceList() : base()
        {
        }

        /// <summary>
        /// All base keys are created with 0 first, so the list holds every base resource. For
        /// example, bases A, B, C and input {5, 0} give A 5, B 0, C 0.
        /// </summary>
        public ResourceList(int[] res)
            : this()
        {
            foreach (var s in BaseResources)
            {
                this[s] = 0;
            }
            AddBaseResource(res);
        }

        public ResourceList(ResourceList previousResourceList)
            : this()
        {
            foreach (var resource in previousResourceList.Keys)
            {
                this[resource] = previousResourceList[resource];
            }
        }

        #region Operators

        public void AddResourceList(ResourceList resourceList)
        {
            if (resourceList == null) return;
            foreach (var key in resourceList.Keys)
            {
                this[key] = ContainsKey(key) ? this[key] + resourceList[key] : resourceList[key];
            }
        }

        public void AddBaseResource(int[] res)
        {
            // Only the shorter length is walked, so extra numbers or extra base sprites are
            // ignored; zero entries are skipped and create no key.
            var min = res.Length <= BaseResources.Length ? res.Length : BaseResources.Length;
            for (int i = 0; i < min; i++)
            {
                var key = BaseResources[i];
                if (res[i] != 0) this[key] = ContainsKey(key) ? this[key] + res[i] :  res[i];
            }
        }

        public void Print()
        {
            string line = "";
            foreach(KeyValuePair<Sprite, int> pair in this)
            {
                line += string.Format("{0}: {1}; ", pair.Key.name, pair.Value);
            }
            Debug.Log(line);
        }

        public ResourceList GetBaseResources()
        {
            var res = new ResourceList();
            foreach (var kvp in this)
            {
                if (IsBase(kvp.Key)) res[kvp.Key] = kvp.Value;
            }
            return res;
        }

        public ResourceList GetNonBaseResources()
        {
            var res = new ResourceList();
            foreach (var kvp in this)
            {
                // Keeps only visible, non-base sprites with a positive count; zero and negative
                // entries are dropped.
                if (IsNeedShow(kvp.Key) && !IsBase(kvp.Key) && kvp.Value > 0)
                    res[kvp.Key] = kvp.Value;
            }
            return res;
        }

        public ResourceList GetVisibleResources()
        {
            var res = new ResourceList();

            foreach (var kvp in this)
            {
                if (IsNeedShow(kvp.Key) && kvp.Value > 0) res[kvp.Key] = kvp.Value;
            }
            return res;
        }

        public void RemResourceList(ResourceList resourceList)
        {
            foreach (var key in resourceList.Keys)
            {
                // A key missing here is stored as a negative count, so subtraction can leave debts
                // in the list.
                this[key] = ContainsKey(key) ? this[key] - resourceList[key] : -resourceList[key];
            }
        }

        public void AddResource(Sprite sprite, int count)
        {
            this[sprite] = ContainsKey(sprite) ? this[sprite] + count : count;
        }

        public ResourceList Copy()
        {
            var copy = new ResourceList();
            copy.AddResourceList(this);
            return copy;
        }

        public void RemovePositiveValues()
        {
            // Iterates over a snapshot of the keys so that values can be written while looping.
            foreach (var key in new List<Sprite>(Keys))
            {
                if (this[key] > 0) this[key] = 0;
            }
        }

        public bool IsEmpty()
        {
            // True when every visible key holds 0; a negative visible count also makes the list
            // non-empty.
            return !Keys.Any(key => IsNeedShow(key) && this[key] != 0);
        }



        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var kvp in this)
            {
                sb.Append(kvp.Key.name);
                sb.Append(' ');
                sb.Append(kvp.Value);
                sb.Append('\n');
            }
            return sb.ToString();
        }

        public static bool IsNeedShow(Sprite sprite)
        {
            if (sprite == null)
            {
                Debug.LogWarning("CommonIncludes::IsNeedShow - null received instead of sprite");
                return false;
            }
            return sprite.texture.height > 1 && sprite.texture.width > 1;
        }

        public static ResourceList operator +(ResourceList r1, ResourceList r2)
        {
            var res = r1.Copy();
            res.AddResourceList(r2);
            return res;
        }

        public static ResourceList operator -(ResourceList r1, ResourceList r2)
        {
            var res = r1.Copy();
            res.RemResourceList(r2);
            return res;
        }

        /// <summary>
        /// Keys that exist only in r2 are not carried into the result, and keys of r1 missing from
        /// r2 become 0, for example {A 3, B 2} * {A 4} gives {A 12, B 0}.
        /// </summary>
        public static ResourceList operator *(ResourceList r1, ResourceList r2)
        {
            var res = r1.Copy();
            foreach (var k in r1.Keys)
            {
                if (r2.ContainsKey(k))
                {
                    res[k] *= r2[k];
                }
                else
                {
                    res[k] = 0;
                }
            }
            return res;
        }

        public static bool IsBase(Sprite key)
        {
            return BaseResources.Any(res => key == res);
        }

        /// <summary>
        /// Checks only the keys of r2, reading absent keys of r1 as 0. For example, {A 5} &gt;= {A
        /// 3, B 0} is true, while {A 5} &gt;= {B 1} is false.
        /// </summary>
        public static bool operator >=(ResourceList r1, ResourceList r2)
        {
            foreach (var k2 in r2.Keys)
            {
                var value1 = r1.ContainsKey(k2) ? r1[k2] : 0;
                if (value1 < r2[k2])
                {
                    return false;
                }
            }
            return true;
        }

        public static bool operator <=(ResourceList r1, ResourceList r2)
        {
            // Because >= is a per-key covering test, two lists can fail both r1 >= r2 and r1 <=
            // r2.
            return r2 >= r1;
        }

        #endregion
    }
}
