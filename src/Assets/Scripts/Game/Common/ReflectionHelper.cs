/*
 * Makes deep copies of object graphs by reflection. Copy walks each field recursively and records
 * every original it meets with its copy, so an object reached twice, or through a cycle, is copied
 * only once and the copy keeps the same sharing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace game
{
    public static class ReflectionHelper
    {
        // a copy of the whole data graph; engine objects (sprites, prefabs) and delegates are shared, not copied
        public static T DeepCopy<T>(T obj)
        {
            // The map compares by reference, so two distinct objects that are equal by Equals
            // still get separate copies.
            return (T)Copy(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object Copy(object obj, Dictionary<object, object> copies)
        {
            if (obj == null)
                return null;
            var type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum || obj is string || obj is decimal || obj is Type ||
                obj is UnityEngine.Object || obj is Delegate)
                return obj;
            if (copies.TryGetValue(obj, out var done))
                return done;

            if (obj is Array array)
            {
                var arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                // The copy is recorded before the elements are copied, so an element that leads
                // back to this array gets the copy instead of recursing forever.
                copies[obj] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
                return arrayCopy;
            }

            // No constructor runs, so every value the copy holds comes from the field loop below.
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            copies[obj] = copy;
            // Walking up through each base type with DeclaredOnly picks up private fields of base
            // classes, which GetFields on the derived type alone would not return.
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, Copy(field.GetValue(obj), copies));
            return copy;
        }
    }
}
