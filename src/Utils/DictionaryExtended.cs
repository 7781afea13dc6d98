/*
 * Extends Dictionary with an insert-or-overwrite helper and insert-if-absent helpers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DynamicMusic.Utils
{
    public class DictionaryExtended<T1,T2> : Dictionary<T1,T2> {
        public void Set(T1 key, T2 value){
            if (!ContainsKey(key)){
                Add(key,value);
            } else {
                this[key] = value;
            }
        }

        /// <summary>
        /// Existing keys keep their value; SetDefaultIfNull behaves exactly the same.
        /// </summary>
        public void SetIfNoContainsKey(T1 key, T2 value)
        {
            if (!ContainsKey(key))
            {
                this.Add(key, value);
            }
        }

        public void SetDefaultIfNull(T1 key, T2 value)
        {
            if (!ContainsKey(key))
            {
                this.Add(key, value);
            }
        }

        public T2 GetValueFromKey(T1 key, T2 default_if_null)
        {
            // Lookup inserts the default when the key is missing: on an empty dictionary,
            // GetValueFromKey(k, 5) returns 5 and leaves k mapped to 5.
            SetDefaultIfNull(key, default_if_null);
            return this[key];
        }
    }
}
