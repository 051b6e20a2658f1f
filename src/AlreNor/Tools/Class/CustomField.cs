/*
 * Pairs a string key with a value of any type, held in two public mutable fields.
 */
using UnityEngine;

namespace AlreNor.Tools.Class
{
    public class CustomField<T> {
        public string Key;
        public T Value;

        public CustomField(string key, T value) {
            Key = key;
            Value = value;
        }
    }    
}
