/*
 * Keeps a JSON payload together with a lifetime and a creation time, so a cache can tell whether
 * an entry has expired, write it back to JSON and hand out its content as typed objects. An entry
 * is built either fresh from a payload (FromCache false) or by Init from saved JSON (FromCache
 * true). Init also normalises the payload into a JSONArray. FromCache then decides how
 * ConvertToList and Extract read that array: stored entries are converted from raw JSON, while
 * fresh ones are used as items that are already typed.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.DevTools.Cache
{
  public class CachedData : JSONBasedClass
  {
      public JSONNode Data { get; internal set; }
      public bool FromCache { get; internal set; }

      /// <summary>
      /// A negative lifetime means the entry never expires; see IsValid.
      /// </summary>
      private long _lifetime;
      private double _date;

      internal CachedData() { }
      internal CachedData(JSONObject obj)
      {
        Init(obj);
      }

      internal CachedData(JSONNode data, long lifetime, double date)
      {
        Data = data;
        _lifetime = lifetime;
        _date = date;
        FromCache = false;
      }

      public bool IsValid()
      {
        // An entry is valid if it has a payload and its age is below the lifetime. For example,
        // with date 1000 and lifetime 60, the entry is still valid at 1059 because the age is 59,
        // and expired at 1060.
        var now = DataCache.GetTimeStamp();
        return Data != null 
            && (_lifetime < 0 
            || now - _date < _lifetime);
      }

      public bool IsValid(out JSONNode data)
      {
        if (IsValid())
        {
          data = Data;
          return true;
        }

        data = null;
        return false;
      }

      public override void Init(JSONObject json)
      {
        Data = json["data"];
        _lifetime = json["lifetime"];
        _date = json["date"];
        FromCache = true;
        
        // FromCache is already true at this point, so a saved entry with no data loads as a stored
        // entry that IsValid rejects.
        if (Data == null) return;
        
        // We expect to have an Array as a data
        // But sometime if there is only a JSONObject, we Add the JSONObject in an JSONArray
        if (Data.AsObject != null)
        {
          var newArray = new JSONArray();
          newArray.Add(Data);
          Data = newArray;
        }
        // If the serialization is happening on a raw JSON file, 
        // the data will be a string (JSONText) and we neeed to Parse it.
        else if (Data.AsArray == null 
            && Data.AsString != null)
        {
          Data = JSONNode.Parse(Data.AsString);
        }
      }
      
      public override JSONObject ToJSON()
      {
        JSONObject json = new JSONObject();

        json.Add("data", Data);
        json.Add("lifetime", _lifetime);
        json.Add("date", _date);

        return json;
      }
      
      public JSONArray GetJSONArray()
      {
        if (Data.IsArray)
          return Data.AsArray;
        else
          return null;
      }

      public List<T> ConvertToList<T>() where T : JSONBasedClass, new()
      {
        if (!Data.IsArray)
          return null;
        
        // Stored entries go through ConvertIntoList, and fresh ones go through SetIntoList.
        var list = FromCache ? 
             Data.AsArray.ConvertIntoList<T>()
          : Data.AsArray.SetIntoList<T>();
          
        // After the first call FromCache is cleared, so every later call takes the SetIntoList
        // path.
        FromCache = false;
        return list;
      }

      public T Extract<T>(string id = null) where T : JSONBasedClass, new()
      {
        if (Data == null || Data.AsArray == null || Data.AsArray.Count == 0)
          return default(T);
        T item;
        if (FromCache)
          item = Data.AsArray[0].AsObject.ConvertInto<T>(id);
        else
          item = Data.AsArray[0] as T ?? default(T);
        // The first slot is overwritten with the extracted object, and FromCache is left as it
        // was.
        Data.AsArray[0] = item;
        return item;
      }
  }
}
