/*
 * Extension helpers that combine JSON nodes and convert them to and from typed values. Fuse and
 * the two Merge overloads combine trees, and Merge recurses between its object and array forms
 * while changing the base it is given. The texture pair round-trips a Texture2D through a base64
 * PNG string. The ConvertInto family builds JSONBasedClass instances by calling Init on a new
 * object, and ConvertIntoJSONArray goes back through ToJSONSecure. The SetInto family only keeps
 * nodes that already are of type T.
 */
using AlreNor.Libs.JSON;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Extensions {
    public static class JSONExtensions {
        /// <summary>
        /// Builds a new object by adding every key of every input object in enumeration order.
        /// </summary>
        public static JSONObject Fuse(this IEnumerable<JSONObject> enumerable){
            JSONObject fused = new JSONObject();
            foreach (JSONObject jObj in enumerable){
                foreach (string key in jObj.Keys)
                    fused.Add(key, jObj[key]);
            }
            return fused;
        }
        /// <summary>
        /// Changes baseObject in place and returns it, and keys missing from the base are always
        /// copied over. For a shared key, two objects are merged recursively and two arrays are
        /// merged only when replace is false. Any other shared value is overwritten when replace is
        /// true and kept from the base when it is false.
        /// </summary>
        public static JSONObject Merge(this JSONObject baseObject, JSONObject newObject, bool replace = true) {
            foreach (string key in newObject.Keys) {
                if (baseObject.Has(key)) {
                    if (newObject[key].IsObject && baseObject[key].IsObject)
                        baseObject[key] = Merge(baseObject[key].AsObject, newObject[key].AsObject, replace);
                    else if (newObject[key].IsArray && baseObject[key].IsArray && (!replace))
                        baseObject[key] = Merge(baseObject[key].AsArray, newObject[key].AsArray, replace);
                    else if (replace)
                        baseObject[key] = newObject[key];
                } else {
                    baseObject[key] = newObject[key];
                }
            }
            return baseObject;
        }
        /// <summary>
        /// Walks newArray by index against the same index of baseArray. Pairs of objects are merged
        /// recursively. Otherwise replace overwrites the slot, while replace false appends the new
        /// element: base [1,2] with new [3] and replace false gives [1,2,3].
        /// </summary>
        public static JSONArray Merge(this JSONArray baseArray, JSONArray newArray, bool replace = true) {
            for (int i = 0; i < newArray.Count; i++) {
                if (baseArray[i].IsObject && newArray[i].IsObject)
                    baseArray[i] = Merge(baseArray[i].AsObject, newArray[i].AsObject, replace);
                else if (replace)
                    baseArray[i] = newArray[i];
                else
                    baseArray.Add(newArray[i]);
            }
            return baseArray;
        }

        /// <summary>
        /// Stores width, height and a base64 PNG string under the keys that ConvertToTexture2D
        /// reads back.
        /// </summary>
        public static JSONObject ConvertToJSON(this Texture2D texture) {
            var texString = System.Convert.ToBase64String(texture.EncodeToPNG());
            var jsonedTexture = new JSONObject();
            jsonedTexture.Add("width", texture.width);
            jsonedTexture.Add("height", texture.height);
            jsonedTexture.Add("texture", texString);

            return jsonedTexture;
        }

        public static Texture2D ConvertToTexture2D(this JSONObject json) {
            var width = json["width"].AsInt;
            var height = json["height"].AsInt;
            var decodedTexture = System.Convert.FromBase64String(json["texture"].AsString);
            var texture = new Texture2D(width, height);
            // Returns null when the decoded bytes cannot be loaded as an image.
            if (texture.LoadImage(decodedTexture))
                return texture;
            return null;
        }

        /**
            Converts a list of JSON-Based Class in a JSON Array by calling ToJSON() on each member;
        */
        public static JSONArray ConvertIntoJSONArray<T>(this IEnumerable<T> list) where T : JSONBasedClass {
            var jsonList = new JSONArray();
            // A null list yields an empty array, and null elements are skipped.
            if (list == null)
                return jsonList;
            foreach (var value in list) {
                if (value != null)
                    jsonList.Add(value.ToJSONSecure());
            }
            return jsonList;
        }

        public static JSONArray SetIntoJSONArray<T>(this IEnumerable<T> list) where T : JSONNode{
            // Unlike ConvertIntoJSONArray, a null input yields null rather than an empty array.
            if (list == null)
                return null;
            var jsonList = new JSONArray();
            foreach (var value in list)
                jsonList.Add(value);
            return jsonList;
        }

        /**
            Converts a JSONArray to a list, fills it with ConvertInto of each member.
        */
        public static List<T> ConvertIntoList<T>(this JSONArray array) where T : JSONBasedClass, new() {
            List<T> list = new List<T>();
            // A null array yields null, not an empty list.
            if (array == null)
                return null;
            for (int i = 0; i < array.Count; i++) {
                T item = array[i].AsObject.ConvertInto<T>();
                if (item != null) {
                    // Writes the converted object back into the source array, so the array is
                    // changed as a side effect and later reads of that slot see the typed object.
                    array[i] = item;
                    list.Add(item);
                }
            }
            return list;
        }
        public static List<T> SetIntoList<T>(this JSONArray array) where T : JSONBasedClass{
            List<T> list = new List<T>();
            foreach (JSONNode node in array.Children) {
                // Keeps only children that already are T; other nodes are dropped without any
                // conversion.
                T value = node as T;
                if (value != null)
                    list.Add(value);
            }
            return list;
        }

        /**
            Converts a JSONObject to generic class T, with constructor T(), and an Init method T:Init(JSONObject).
         */
        public static T ConvertInto<T>(this JSONObject json, string id = null) where T : JSONBasedClass, new() {
            T t = new T();
            // A null json still gives a default-constructed T, only without Init being called.
            if (json != null)
                t.Init(json, id);
            return t;
        }

        /**
            Converts T to a JSONObject, that can be null, in which case it will send an empty JSONObject instead
        */
        public static JSONObject ToJSONSecure<T>(this T obj) where T : JSONBasedClass {
            if (obj == null)
                return new JSONObject();
            return obj.ToJSON();
        }

        /**
            Converts a JSONObject in a dictionary of value T, filling it by calling ConvertInto on each member of the dictionary
         */
        public static Dictionary<string, T> ConvertIntoDictionary<T>(this JSONObject jsonObject) where T : JSONBasedClass, new() {
            Dictionary<string, T> dict = new Dictionary<string, T>();
            foreach (string key in jsonObject.Keys) {
                // The key is passed to ConvertInto as the id that it forwards to Init.
                dict.Add(key, jsonObject[key].AsObject.ConvertInto<T>(key));
            }
            return dict;
        }

        public static Dictionary<string, T> SetIntoDictionary<T>(this JSONObject jsonObject) where T:JSONNode{
            Dictionary<string, T> dict = new Dictionary<string, T>();
            foreach (string key in jsonObject.Keys){
                // Entries whose node is not a T are left out of the dictionary.
                T value = jsonObject[key] as T;
                if (value!=null)
                    dict.Add(key, value);
            }
            return dict;
        }

        /**
            Converts a JSONObject into a dictionary, convert each JSON Array into a list, filling it by calling ConvertInto on each member
         */
        public static Dictionary<string, List<T>> ConvertIntoListedDictionary<T>(this JSONObject jsonObject) where T : JSONBasedClass, new() {
            Dictionary<string, List<T>> dict = new Dictionary<string, List<T>>();
            foreach (string key in jsonObject.Keys) {
                List<T> list = new List<T>();
                // Keys whose value is not an array, and empty arrays, produce no entry; unlike
                // ConvertIntoDictionary, no id is passed to ConvertInto.
                if (jsonObject[key].IsArray) {
                    foreach (JSONNode node in jsonObject[key].AsArray.Children)
                        list.Add(node.AsObject.ConvertInto<T>());
                    if (list.Count > 0)
                        dict.Add(key, list);
                }
            }
            return dict;
        }

        public static Dictionary<string, List<T>> SetIntoListedDictionary<T>(this JSONObject jsonObject) where T:JSONNode{
            Dictionary<string, List<T>> dict = new Dictionary<string, List<T>>();
            foreach (string key in jsonObject.Keys) {
                List<T> list = new List<T>();
                if (jsonObject[key].IsArray) {
                    foreach (JSONNode node in jsonObject[key].AsArray.Children){
                        T value = node as T;
                        if (value != null)
                            list.Add(value);
                    }
                    // A key appears only if at least one child was a T, so arrays holding other
                    // node types are dropped entirely.
                    if (list.Count > 0)
                        dict.Add(key, list);
                }
            }
            return dict;
        }
    }
}
