/*
 * Helpers for Dictionary: merging several dictionaries or one into another, a readable dump,
 * conversion to the project's JSONObject, and clearing every list value while keeping the keys.
 * The JSON converters turn each value into a node, either through JSONNode.FromObject or through
 * each element's ToJSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlreNor.Libs.JSON;

namespace AlreNor.Tools.Extensions
{
    public static class DictionnaryExtensions
    {
        public static Dictionary<X, Y> Fuse<X,Y>(this IEnumerable<Dictionary<X,Y>> dictionaries)
        {
            var dictionary = new Dictionary<X, Y>();
            // Folds left to right. When a key repeats, GroupBy keeps its first pair, so the
            // earliest dictionary wins: [{a:1},{a:2,b:3}] gives {a:1,b:3}. Each step builds a new
            // dictionary.
            return dictionaries
                .Aggregate(dictionary, (current, subDict) => 
                        current.Concat(subDict).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value)
                    );
        }

        public static void Add<X,Y>(this Dictionary<X,Y> dict, Dictionary<X,Y> other, bool replace = false)
        {
            foreach (var pair in other)
            {
                // Existing keys keep their value unless replace is true; keys found only in other
                // are always added.
                if (dict.ContainsKey(pair.Key))
                {
                    if(replace)
                        dict[pair.Key] = pair.Value;
                    continue;
                }
                dict.Add(pair.Key, pair.Value);
            }
        }

        public static string IntoString<X,Y>(this Dictionary<X, Y> dict)
        {
            var builder = new StringBuilder();

            builder.Append("Directory<" + typeof(X) + ", " + typeof(Y) + "> :");
            foreach(var row in dict)
            {
                builder.Append("\nKey : " + row.Key + " - Value : " + row.Value);
            }

            return builder.ToString();
        }

        public static JSONObject ConvertToJSON<T>(this Dictionary<string, T> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            var jsonDict = new JSONObject();
            foreach (var key in dictionary.Keys)
            {
                var node = JSONNode.FromObject(dictionary[key]);
                // Values that FromObject turns into null are dropped instead of added.
                if (node != null)
                    jsonDict.Add(key, node);
            }
            return jsonDict;
        }

        public static JSONObject ConvertToJSON<T>(this Dictionary<string, List<T>> dictionary) where T : JSONBasedClass
        {
            var jsonDict = new JSONObject();

            foreach (var key in dictionary.Keys)
            {
                var newArray = new JSONArray();
                foreach (var elem in dictionary[key])
                {
                    newArray.Add(elem.ToJSON());
                }

                jsonDict.Add(key, newArray);
            }
            return jsonDict;
        }

        public static void DeepClear<X, Y>(this Dictionary<X, List<Y>> dict)
        {
            // Only the lists are emptied; the keys stay, each mapped to an empty list.
            foreach(var key in dict.Keys)
                dict[key].Clear();
        } 
    }
}
