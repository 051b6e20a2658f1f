/*
 * Holds one shop category from server JSON: its display data, behaviour flags, custom field
 * definitions and products keyed by product id. Both constructors lead into Init. The JObject one
 * first copies the scalar values as strings and then parses the fields and products itself. Init
 * chooses the product subclass from the category id and marks the category complete whenever a
 * products array is present. Update merges in another category with the same id, copying a fixed
 * list of properties by reflection and then merging products through AddProduct.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using Newtonsoft.Json.Linq;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Tools.Extensions;
using System.Linq;

namespace AlreNor.Services.MetaGame.Shop
{
    [System.Serializable]
    public class ShopCategory : JSONBasedClass
    {
        public string CategoryId { get; private set; }
        public string IconURL { get; private set; }
        public string NameLocale { get; private set; }
        public string Name { get; private set; }

        public Dictionary<string, ShopProduct> Products { get; private set; }

        /// <summary>
        /// Init first reads this from "is_complete", then sets it to true whenever a products array
        /// was parsed; SetToIncomplete is the only other place that clears it.
        /// </summary>
        public bool IsComplete { get; private set; }

        /// <summary>
        /// Filled only through AddCompletedLevel, so it never holds a level twice; ToJSON does not
        /// write it and Update does not copy it.
        /// </summary>
        public List<ShopProduct.LEVELS> CompleteLevels { get; private set; }

        public List<Field> Fields { get; private set; }

        public bool HasAssets { get; private set; }
        public bool Buyable { get; private set; }
        public bool Consommable { get; private set; }
        public bool Activable { get; private set; }

        public int MultiActivations { get; private set; }

        public bool MultiOwnership { get; private set; }

        public bool Stacked { get; private set; }

        public bool IsCustomizable { get; private set; }

        public bool InChest { get; private set; }

        public ShopCategory() : base()
        {
            Products = new Dictionary<string, ShopProduct>();
            Fields = new List<Field>();
            CompleteLevels = new List<ShopProduct.LEVELS>();
        }

        /// <summary>
        /// Each scalar is stored as its string form, so Init reads the values through the
        /// JSONObject conversions. Because no "products" key is copied, Init leaves Products empty
        /// here and the products are parsed further down instead.
        /// </summary>
        public ShopCategory(JObject job) : this()
        {
            if (job == null)
                return;

            JSONObject json = new JSONObject();
            json["category_id"] = job["category_id"].ToString();
            json["icon_url"] = job["icon_url"].ToString();
            json["name_locale"] = job["name_locale"].ToString();
            json["name"] = job["name"].ToString();

            json["is_complete"] = job["is_complete"].ToString();

            json["hasAssets"] = job["hasAssets"].ToString();
            json["buyable"] = job["buyable"].ToString();
            json["consommable"] = job["consommable"].ToString();
            json["activable"] = job["activable"].ToString();

            json["multiActivations"] = job["multiActivations"].ToString();

            json["multiOwnership"] = job["multiOwnership"].ToString();

            json["stacked"] = job["stacked"].ToString();

            json["isCustomizable"] = job["isCustomizable"].ToString();

            json["inChest"] = job["inChest"].ToString();
            Init(json);

            // Each Newtonsoft token is turned back into text and reparsed with JSON.Parse, so
            // every field goes through Field.Init, just as on the JSONObject path.
            if (job["fields"].ToArray() != null)
            {
                JSONArray arrayFields = new JSONArray();
                foreach (JToken token in job["fields"].ToArray())
                {
                    arrayFields.Add(JSON.Parse(token.ToString()));
                }
                Fields = arrayFields.ConvertIntoList<Field>();
            }


            // Unlike Init, every entry becomes a plain ShopProduct with a null parent category,
            // whatever the category id. A repeated product_id makes Dictionary.Add throw.
            Products.Clear();
            JArray arrayProducts = (JArray)job["products"];
            if (arrayProducts != null)
            {
                foreach (JObject jobProduct in arrayProducts)
                {
                    string id = jobProduct["product_id"].ToString();
                    ShopProduct shopProduct = new ShopProduct(jobProduct, null);
                    Products.Add(id, shopProduct);
                }
                IsComplete = true;
            }
        }

        public ShopCategory(JSONObject json) : this()
        {
            Init(json);
        }

        /// <summary>
        /// Rebuilds the category from a bare product list by taking the category description
        /// embedded in the first product. For example, [{product_id:"a",
        /// category:{category_id:"skins", ...}}, ...] is initialised as category "skins" with that
        /// whole array as its products. An empty array returns and leaves the current state as it
        /// is.
        /// </summary>
        public void InitWithProducts( JSONArray productsArray )
        {
            if (productsArray.Count == 0)
            {
                return;
            }
            JSONObject rawCategory = JSON.Parse(productsArray[0].AsObject["category"].ToString()) as JSONObject;
            if (rawCategory == null)
            {
                ShellLog.Log(ShellLog.LogSource.Shop, "Failed to parse the category json");
                return;
            }
            // The array is attached to the parsed category so that the following Init builds the
            // products with the subclass that matches the embedded category id.
            rawCategory["products"] = productsArray;
            Init( rawCategory );
        }

        public override void Init(JSONObject json)
        {
            if (json == null)
                return;

            // A payload that has products but no category_id is treated as a bare product list and
            // sent through InitWithProducts.
            if (json["category_id"] == null && json["products"] != null)
            {
                InitWithProducts( json["products"].AsArray );
                return;
            }

            CategoryId = json["category_id"];
            IconURL = json["icon_url"];
            NameLocale = json["name_locale"];
            Name = json["name"];

            IsComplete = json["is_complete"];

            HasAssets = json["hasAssets"];
            Buyable = json["buyable"];
            Consommable = json["consommable"];
            Activable = json["activable"];

            MultiActivations = json["multiActivations"];

            MultiOwnership = json["multiOwnership"];

            Stacked = json["stacked"];

            IsCustomizable = json["isCustomizable"];

            InChest = json["inChest"];


            // When "fields" is absent, the Fields list from before is kept.
            JSONArray jsField = json["fields"].AsArray;
            if (jsField != null)
            {
                Fields = jsField.ConvertIntoList<ShopCategory.Field>();
            }

            // The dictionary is cleared even when no products array is present, so re-initialising
            // without products empties the category while IsComplete keeps the "is_complete"
            // value.
            Products.Clear();
            JSONArray jsProducts = json["products"].AsArray;
            if (jsProducts != null)
            {
                for (int idx = 0; idx < jsProducts.Count; ++idx)
                {
                    JSONObject jsProduct = jsProducts[idx].AsObject;
                    if (jsProduct == null)
                        continue;
                    // Entries that are not objects, or that have no product_id, are skipped
                    // instead of being keyed under null.
                    if (jsProduct["product_id"].AsString == null)
                        continue;
                    
                    string id = jsProduct["product_id"].AsString;

                    // The category id decides the concrete product type: "product_packs" gives
                    // ShopProductPack, "chests" gives ChestProduct, and any other id gives
                    // ShopProduct. Each product gets this category as its parent. A duplicate
                    // product_id makes Add throw.
                    if(CategoryId == "product_packs")
                        Products.Add(id, new ShopProductPack(jsProduct, this));
                    else if(CategoryId == "chests")
                        Products.Add(id, new ChestProduct(jsProduct, this));
                    else
                        Products.Add(id, new ShopProduct(jsProduct, this));
                }
                IsComplete = true;
            }
        }

        /// <summary>
        /// Writes the same keys that Init reads, so the output can be passed back to Init. Products
        /// are written in dictionary order through their own ToJSON, and CompleteLevels is not
        /// included.
        /// </summary>
        public override JSONObject ToJSON()
        {
            JSONArray jsonArray = new JSONArray();
            foreach (ShopProduct product in Products.Values)
            {
                jsonArray.Add(product.ToJSON());
            }

            JSONObject json = new JSONObject();
            json.Add("category_id", CategoryId);

            json.Add("icon_url", IconURL);
            json.Add("name_locale", NameLocale);
            json.Add("name", Name);

            json.Add("products", jsonArray);

            json.Add("is_complete", IsComplete);

            json.Add("hasAssets", HasAssets);
            json.Add("buyable", Buyable);
            json.Add("consommable", Consommable);
            json.Add("activable", Activable);

            json.Add("multiActivations", MultiActivations);
            json.Add("multiOwnership", MultiOwnership);
            json.Add("stacked", Stacked);
            json.Add("isCustomizable", IsCustomizable);

            json.Add("inChest", InChest);

            json.Add("fields", Fields.ConvertIntoJSONArray());

            return json;
        }

        /// <summary>
        /// Two categories count as the same when their CategoryId values match, whatever their
        /// other properties or products.
        /// </summary>
        public override bool IsSame(JSONBasedClass other)
        {
            ShopCategory otherCat = other as ShopCategory;
            if (otherCat == null)
                return false;

            return otherCat.CategoryId == CategoryId;
        }

        public override bool Update(JSONBasedClass other)
        {
            return Update(other, false);
        }

        /// <summary>
        /// Each listed property is read from both objects by reflection and copied when the other
        /// value is non-null and differs by object comparison. A null in the other category never
        /// clears a value here. Fields is taken over as the other category's list object. Products
        /// are merged but never removed, so products found only in this category remain.
        /// </summary>
        public bool Update(JSONBasedClass other, bool keepUserData)
        {
            ShopCategory otherCat = other as ShopCategory;

            if (otherCat == null)
                return false;

            bool update = false;
            List<string> properties =
            new List<string>
            {
                "CategoryId",
                "IconURL",
                "NameLocale",
                "Name",
                "HasAssets",
                "Buyable",
                "Consommable",
                "Activable",
                "MultiActivations",
                "MultiOwnership",
                "Stacked",
                "IsCustomizable",
                "InChest",
                "Fields"
            };

            foreach (string name in properties)
            {
                var prop = GetType().GetProperty(name);
                // A name in the list with no matching public property is skipped rather than
                // failing.
                if (prop == null)
                    continue;
                object currentValue = prop.GetValue(this, null);
                object newValue = prop.GetValue(otherCat, null);
                if (newValue != null && newValue != currentValue)
                {
                    update = true;
                    prop.SetValue(this, newValue, null);
                }
            }
            
            foreach (ShopProduct prod in otherCat.Products.Values)
            {
                // AddProduct is called before the OR, so every incoming product is merged even
                // after update has already become true.
                update = AddProduct(prod, keepUserData) || update;
            }

            return update;
        }

        /// <summary>
        /// Returns true if the product was modified.
        /// </summary>
        public bool AddProduct(ShopProduct shopProduct, bool keepUserData = false)
        {
            bool update;

            // An existing product keeps its instance and takes in the incoming data through its
            // own Update, with keepUserData passed on. A new product is stored as the given
            // instance and always counts as a change.
            if (Products.ContainsKey(shopProduct.ProductId))
            {
                update = Products[shopProduct.ProductId].Update(shopProduct, keepUserData);
            }
            else
            {
                update = true;
                Products[shopProduct.ProductId] = shopProduct;
            }

            return update;
        }

        public void SetToIncomplete()
        {
            // A later Init that includes a products array sets the flag back to true.
            IsComplete = false;
        }

        public void AddCompletedLevel(ShopProduct.LEVELS level)
        {
            if(!CompleteLevels.Contains(level))
                CompleteLevels.Add(level);
        }

        public bool IsLevelComplete(ShopProduct.LEVELS level)
        {
            return CompleteLevels.Contains(level);
        }

        /// <summary>
        /// The key argument is ignored; the category id always serves as the page index.
        /// </summary>
        public override string GetPageIndex(string pageIndexKey = "")
        {
            return CategoryId;
        }

        /// <summary>
        /// Returns the same product instances, filtered on Activated, in dictionary order.
        /// </summary>
        public List<ShopProduct> GetActiveProducts()
        {
            List<ShopProduct> res = new List<ShopProduct>();
            foreach (ShopProduct prod in Products.Values)
                if (prod.Activated)
                    res.Add(prod);
            return res;
        }

        public Dictionary<string, ShopProduct> ExtractLevel(ShopProduct.LEVELS level)
        {
            // The result is keyed by ProductId, so it can be indexed like Products.
            Dictionary<string, ShopProduct> res = new Dictionary<string, ShopProduct>();
            foreach (ShopProduct prod in Products.Values)
                if (prod.Level == level)
                    res[prod.ProductId] = prod;
            return res;
        }

        public Dictionary<string, ShopProduct> ExtractTag(string tag)
        {
            Dictionary<string, ShopProduct> res = new Dictionary<string, ShopProduct>();
            foreach (ShopProduct prod in Products.Values)
                if (prod.Tags.Contains(tag))
                    res[prod.ProductId] = prod;
            return res;
        }

        /// <summary>
        /// A product appears under each of its tags, and a product with no tags appears nowhere.
        /// For example, a product tagged "new" and "sale" ends up in both the "new" and "sale"
        /// groups.
        /// </summary>
        public Dictionary<string, Dictionary<string, ShopProduct>> GroupByTag()
        {
            Dictionary<string, Dictionary<string, ShopProduct>> res = new Dictionary<string, Dictionary<string, ShopProduct>>();
            foreach (ShopProduct prod in Products.Values)
            {
                foreach (string tag in prod.Tags)
                {
                    if (!res.ContainsKey(tag))
                        res[tag] = new Dictionary<string, ShopProduct>();
                    res[tag][prod.ProductId] = prod;
                }
            }
            return res;
        }

        public List<ShopProduct> GetOrderedProducts()
        {
            // The list is sorted by ShopProduct's own default comparison, and Products is left
            // unchanged.
            List<ShopProduct> toRet = Products.Values.ToList<ShopProduct>();
            toRet.Sort();
            return toRet;
        }

        public Dictionary<string,ShopProduct> GetOwnedProducts()
        {
            Dictionary<string, ShopProduct> toRet = new Dictionary<string, ShopProduct>();
            foreach(ShopProduct prod in Products.Values)
            {
                if (prod.IsOwned)
                    toRet[prod.ProductId] = prod;
            }
            return toRet;
        }

        /// <summary>
        /// Describes one custom field of the category: its name plus a value type stored in JSON as
        /// a one-letter code.
        /// </summary>
        public class Field : JSONBasedClass
        {
            public enum TYPE { STRING, NUMBER, BOOLEAN, LIST, MAP, FILE }

            public TYPE Type { get; private set; }

            public string Name { get; private set; }

            public Field() { }

            public Field(JSONObject json)
            {
                Init(json);
            }

            public override void Init(JSONObject json)
            {
                // An unrecognised or missing code leaves Type unchanged, so a new Field keeps the
                // default STRING.
                string type = json["type"];
                switch (type)
                {
                    case "S":
                        Type = TYPE.STRING;
                        break;
                    case "N":
                        Type = TYPE.NUMBER;
                        break;
                    case "B":
                        Type = TYPE.BOOLEAN;
                        break;
                    case "L":
                        Type = TYPE.LIST;
                        break;
                    case "M":
                        Type = TYPE.MAP;
                        break;
                    case "F":
                        Type = TYPE.FILE;
                        break;
                }
                Name = json["name"];
            }

            public override JSONObject ToJSON()
            {
                JSONObject js = new JSONObject();
                js["name"] = Name;
                // Uses the same letter codes that Init reads, so a Field written here parses back
                // to the same Type.
                switch (Type)
                {
                    case TYPE.STRING:
                        js["type"] = "S";
                        break;
                    case TYPE.NUMBER:
                        js["type"] = "N";
                        break;
                    case TYPE.BOOLEAN:
                        js["type"] = "B";
                        break;
                    case TYPE.LIST:
                        js["type"] = "L";
                        break;
                    case TYPE.MAP:
                        js["type"] = "M";
                        break;
                    case TYPE.FILE:
                        js["type"] = "F";
                        break;
                }
                return js;
            }
        }
    }
}
