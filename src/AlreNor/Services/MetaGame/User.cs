/*
 * Player account model built from server JSON, written back to JSON for caching, and kept in sync
 * by copying values from a newer User. Init accepts both "firstname" and "first_name" spellings
 * and derives a display name when none is given. ToJSON writes the key spellings Init reads first,
 * so a cached copy can be read back by Init. Update compares a fixed list of properties through
 * reflection and, by default, saves to DataCache when any of them changed.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AlreNor.Services.MetaGame
{
    public class User : JSONBasedClass
    {
        internal const string CACHE_KEY = "UserAccount_";

        public string Id { get; protected set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Slug { get; private set; }
        public string FacebookId { get; private set; }
        public string Birthdate { get; private set; }
        public int Gender { get; private set; }
        public bool UpdatedUserName { get; private set; }
        public string UserName { get; private set; }
        public bool IsFacebookOpponent { get; private set; }

        public bool IsFacebook { get { return FacebookId != null; } }
        private string _pageIndex;
        private string _genderText;
        private string _name;

        public string PictureUrl { get; private set; }

        /// <summary>
        /// A stored picture URL takes precedence over Facebook. With neither, the promise is
        /// rejected with FORBIDDEN_ACTION. Every read calls Media again.
        /// </summary>
        public IPromise<Sprite> ProfilePicture
        {
            get
            {
                if (PictureUrl != null)
                {
                    return Media.DownloadProfilePicture(PictureUrl);
                }
                else if (IsFacebook)
                {
                    return Media.DownloadProfilePictureFacebook(FacebookId);
                }
                else
                {
                    return Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.FORBIDDEN_ACTION, "Can't find url."));
                }
            }
        }

        public User()
        {
        }

        public User(JSONObject json)
        {
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            Id = json["id"];
            Slug = json["slug"];
            FacebookId = json["facebook_id"];
            Birthdate = json["birthdate"];
            _genderText = json["gender"];
            _pageIndex = json["page_index"];
            // int.Parse throws on a non-numeric "gender" value; a missing value gives 0.
            Gender = _genderText != null ? int.Parse(_genderText) : 0;
            // The unseparated key is tried first, and the underscored one is used only when that
            // yields null.
            FirstName = json["firstname"] ?? json["first_name"];
            LastName = json["lastname"] ?? json["last_name"];
			IsFacebookOpponent = json["isFacebook"].AsBool;
			UpdatedUserName = json["updated_username"].AsBool;
            UserName = json["username"];
            _name = json["name"];

            // Without a "name" value, the name is built from the parts. For example, "Ana" and
            // "Lee" give "Ana Lee", and only "Ana" gives "Ana " with its trailing space.
            if (_name == null)
            {
                _name = string.IsNullOrEmpty(FirstName) ? string.Empty : FirstName + " ";
                _name += string.IsNullOrEmpty(LastName) ? string.Empty : LastName;
            }

            if (json.Has("photo"))
            {
                // Only the url field of the "photo" object is kept; without a "photo" key,
                // PictureUrl keeps its previous value.
                PictureUrl = json["photo"].AsObject["url"];
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.Add("id", Id);
            jsonObject.Add("firstname", FirstName);
            jsonObject.Add("lastname", LastName);
            jsonObject.Add("username", UserName);
            jsonObject.Add("slug", Slug);
            jsonObject.Add("name", _name);
            jsonObject.Add("page_index", _pageIndex);
            // SafeAccumulate is used for the optional fields, while the core fields use plain Add.
            jsonObject.SafeAccumulate("birthdate", Birthdate)
                .SafeAccumulate("gender", Gender)
                .SafeAccumulate("facebook_id", FacebookId)
                .SafeAccumulate("isFacebook", IsFacebookOpponent)
				.SafeAccumulate("updated_username", UpdatedUserName);

            JSONObject picture = new JSONObject();
            picture.Add("url", PictureUrl);
            jsonObject.Add("photo", picture);

            return jsonObject;
        }

        /// <summary>
        /// The key argument is ignored; the value read from "page_index" is always returned.
        /// </summary>
        public override string GetPageIndex(string pageIndexKey = "")
        {
            return _pageIndex;
        }

        public virtual void Save()
        {
            // Each account has its own cache entry, keyed by Id, which lasts two hours.
            DataCache.CacheOne<User>(CACHE_KEY + Id, this, 2, TIME_UNIT.Hours, false);
        }

        public override bool Update(JSONBasedClass other)
        {
            return Update(other, true);
        }

        /// <summary>
        /// Only the listed properties are compared, and Id is never copied. A null value on the
        /// other user never clears a field here. Gender and the booleans are boxed values, which
        /// are never null, so they are always compared and overwritten when different. For example,
        /// another user with Gender 0 resets a Gender of 2 to 0.
        /// </summary>
        public bool Update(JSONBasedClass other, bool doSave)
        {
            User otherUser = other as User;
            if (otherUser == null)
            {
                return false;
            }

            bool hasUpdated = false;

            List<string> properties = new List<string>
            {
                "FirstName",
                "LastName",
                "FacebookId",
                "Slug",
                "Birthdate",
                "Gender",
				"UpdatedUserName",
                "UserName",
                "IsFacebookOpponent",
                "PictureUrl"
            };

            foreach (string attribute in properties)
            {
                PropertyInfo propertyInfo = typeof(User).GetProperty(attribute);
                // A name that matches no public property of User is skipped instead of failing.
                if (propertyInfo == null) continue;

                object currentValue = propertyInfo.GetValue(this, null);
                object newValue = propertyInfo.GetValue(otherUser, null);

                if (newValue != null && !newValue.Equals(currentValue))
                {
                    hasUpdated = true;
                    propertyInfo.SetValue(this, newValue, null);
                }
            }

            if (hasUpdated && doSave)
            {
                Save();
            }

            return hasUpdated;
        }
    }
}
