// Stand-in for the game's back end, which cannot be had: a plain HTTP server on this machine (the url and port of
// Assets/StreamingAssets/workspace_settings.json) that answers the routes the toolkit's online calls reach: member
// sessions, organizations, applications and their modules, the admin shop catalogue with its chests and packs,
// achievements, cross-promotion and hub apps, scores, facebook friends, custom user data and media. It keeps what is
// posted in memory, seeded from the StreamingAssets files and seed.json; a restart resets it. The routes that the
// code keeps offline are not served.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace ServerStandIn
{
    public class GameServer : IDisposable
    {
        // Form fields that the request handler adds to every call: never stored with a caller's object.
        static readonly string[] AddedFields = { "device", "deviceId", "id", "token", "app_version", "language", "Fill", "signature", "timestamp" };

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Upload> media = new Dictionary<string, Upload>();

        // members (by mail), organizations, applications, catalogues (by app slug) and players (by app slug/player).
        public readonly JsonObject State;
        public string Url { get; }

        // The port of the workspace settings unless one is given.
        public GameServer(string repoRoot, int port = 0)
        {
            string assets = Path.Combine(repoRoot, "Assets", "StreamingAssets");
            JsonNode settings = Read(assets, "workspace_settings.json")[0];
            Url = settings["urls"][(string)settings["environment"]] + ":" + (port != 0 ? port : (int)settings["port"]);
            listener.Prefixes.Add(Url + "/");

            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(repoRoot, "stubs", "Server", "seed.json")).Replace("{server}", Url));
            var applications = seed["applications"].AsObject();
            var shipped = Read(assets, "application.json")[0].AsObject();
            string slug = (string)shipped["slug"];
            Child(shipped, "modules")["achievements"] = Read(assets, "achievements.json")[0].DeepClone();
            Merge(shipped, applications[slug].AsObject());
            applications[slug] = shipped.DeepClone();
            State = new JsonObject
            {
                ["members"] = new JsonObject(),
                ["organizations"] = seed["organizations"].DeepClone(),
                ["applications"] = applications.DeepClone(),
                ["catalogues"] = new JsonObject { [slug] = Read(assets, "shop_catalogue.json")[0].DeepClone() },
                ["players"] = new JsonObject()
            };
            foreach (var pair in seed["media"].AsObject())
                media[pair.Key] = new Upload(pair.Key, Convert.FromBase64String((string)pair.Value), "image/png");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        // One request at a time: the concurrent copies of a call for two environments are simply queued.
        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Console.Error.WriteLine(e); }
                finally { context.Response.Close(); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine(context.Request.HttpMethod + " " + path);
            if (context.Request.HttpMethod == "GET" && path.StartsWith("/media/"))
            {
                if (media.TryGetValue(path.Substring("/media/".Length), out Upload file))
                    Write(context.Response, file.Bytes, file.Type);
                else
                    context.Response.StatusCode = 404;
                return;
            }

            // Any other GET is a click link: it only answers success.
            var form = new Dictionary<string, string>();
            Upload upload = context.Request.HttpMethod == "POST" ? ReadForm(context.Request, form) : null;
            int slash = path.IndexOf('/', 1);
            JsonObject answer;
            lock (State)
            {
                try
                {
                    JsonObject data = context.Request.HttpMethod == "POST"
                        ? Route(slash < 0 ? path.Substring(1) : path.Substring(1, slash - 1), slash < 0 ? "" : path.Substring(slash), form, upload)
                        : new JsonObject();
                    answer = new JsonObject { ["status"] = 1, ["data"] = data, ["errors"] = new JsonArray() };
                }
                catch (Refusal refusal)
                {
                    var error = new JsonObject { ["code"] = refusal.Code, ["message"] = refusal.Message };
                    answer = new JsonObject { ["status"] = 0, ["data"] = new JsonObject(), ["errors"] = new JsonArray(error) };
                }
            }
            Write(context.Response, Encoding.UTF8.GetBytes(answer.ToJsonString()), "application/json; charset=utf-8");
        }

        // The path's first segment is the app slug ("api" for none), the rest the route.
        JsonObject Route(string slug, string route, Dictionary<string, string> form, Upload file)
        {
            if (route.StartsWith("/admin/") && route != "/admin/member/create" && route != "/admin/member/login")
                CheckToken(form);
            switch (route)
            {
                case "/admin/member/create":
                case "/admin/member/login":
                    return Member(form, route.EndsWith("create"));
                case "/admin/member/get/applications":
                    return Data("memberships", Memberships());
                case "/admin/organization/create":
                    return CreateOrganization(form);
                case "/admin/application/get":
                    return Data("application", App(Need(form, "appSlug")));
                case "/admin/application/create":
                    return CreateApplication(form);
                case "/admin/application/update":
                    return Data("application", UpdateApplication(slug, form, file));
                case "/admin/application/module/update":
                    Merge(Child(App(slug), "modules"), Fields(form));
                    return (JsonObject)App(slug)["modules"].DeepClone();
                case "/admin/shop/get":
                    return Data("catalogue", Catalogue(slug));
                case "/admin/shop/category/create":
                case "/admin/shop/category/update":
                    return Data("category", PutCategory(slug, form, route.EndsWith("create")));
                case "/admin/shop/product/create":
                case "/admin/shop/product/update":
                    return Data("product", PutProduct(slug, form, file, Need(form, "category_id"), route.EndsWith("create")));
                case "/admin/shop/product/asset/add":
                case "/admin/shop/product/asset/update":
                case "/admin/shop/product/asset/remove":
                    return Data("product", PutAsset(slug, form, file, route.Substring(route.LastIndexOf('/') + 1)));
                case "/admin/product_packs/create":
                case "/admin/product_packs/update":
                    string packs = form.GetValueOrDefault("category_id") ?? "product_packs";
                    return Data("product_packs", PutProduct(slug, form, file, packs, route.EndsWith("create")));
                case "/admin/chest/create":
                    return Data("chest", PutProduct(slug, form, file, "chests", true));
                case "/admin/chest/update":
                    return Data("product", PutProduct(slug, form, file, "chests", false));
                case "/admin/chest/remove":
                    var chests = Category(slug, "chests", false);
                    chests["products"].AsArray().Remove(Product(chests, Need(form, "product_id"), true));
                    return Data("chests", chests);
                case "/admin/achievements/get":
                    return Data("achievements", Child(Child(App(slug), "modules"), "achievements"));
                case "/achievements/send/multiple":
                    var values = Child(Player(slug, form), "achievement_values");
                    Merge(values, JsonNode.Parse(Need(form, "data")).AsObject());
                    return Data("achievements", values);
                case "/public/cross_promotion/get/config":
                    string format = Need(form, "format");
                    return Data("applications", new JsonArray(Apps().Where(app => (string)app["slug"] != slug
                        && app["cross_promotion"]?["medias"]?[format] != null).Select(Public).ToArray()));
                case "/application/get/hub":
                    return Data("applications", new JsonArray(Apps().Select(Public).ToArray()));
                case "/ranking/send/score":
                    var scores = Child(Player(slug, form), "scores");
                    string rank = form.GetValueOrDefault("rank_id") ?? "default";
                    int score = int.Parse(Need(form, "score"));
                    if (scores[rank] == null || (int)scores[rank] < score)
                        scores[rank] = score;
                    return new JsonObject();
                case "/friendship/add/facebook":
                case "/friendship/add/facebook/friends":
                    var player = Player(slug, form);
                    var friends = (player["facebook_ids"] ??= new JsonArray()).AsArray();
                    foreach (var id in JsonNode.Parse(Need(form, "facebook_ids")).AsArray().Select(id => (string)id))
                        if (!friends.Any(known => (string)known == id))
                            friends.Add(id);
                    return new JsonObject();
                case "/custom_user_data/get":
                    var bag = Child(Player(slug, form), "custom_user_data");
                    var keys = Value(form.GetValueOrDefault("containers_id")) as JsonArray;
                    var kept = bag.Where(pair => keys == null || keys.Any(key => (string)key == pair.Key));
                    return Data("custom_user_data", new JsonObject(kept.Select(pair => KeyValuePair.Create(pair.Key, pair.Value.DeepClone()))));
            }
            throw new Refusal(404, "No route " + route);
        }

        // Create (a mail already used answers its member again when the password is the same) or log in.
        JsonObject Member(Dictionary<string, string> form, bool create)
        {
            string mail = Need(form, "mail"), password = Need(form, "password");
            var members = State["members"].AsObject();
            var member = members[mail]?.AsObject();
            if (member == null && create)
            {
                member = new JsonObject
                {
                    ["id"] = Guid.NewGuid().ToString("N"), ["password"] = password, ["token"] = Guid.NewGuid().ToString("N"),
                    ["firstname"] = form.GetValueOrDefault("firstname"), ["lastname"] = form.GetValueOrDefault("lastname")
                };
                members[mail] = member;
            }
            if (member == null)
                throw new Refusal(301, "No member " + mail);
            if ((string)member["password"] != password)
                throw create ? new Refusal(200, "Mail " + mail + " already used") : new Refusal(600, "Wrong password");
            return new JsonObject { ["id"] = (string)member["id"], ["token"] = (string)member["token"] };
        }

        void CheckToken(Dictionary<string, string> form)
        {
            if (!State["members"].AsObject().Any(pair => (string)pair.Value["id"] == form.GetValueOrDefault("id")
                                                         && (string)pair.Value["token"] == form.GetValueOrDefault("token")))
                throw new Refusal(601, "Wrong token");
        }

        JsonObject Memberships()
        {
            var memberships = new JsonObject();
            foreach (var pair in State["organizations"].AsObject())
            {
                var organization = (JsonObject)pair.Value.DeepClone();
                organization["applications"] = new JsonArray(organization["applications"].AsArray().Select(slug => App((string)slug).DeepClone()).ToArray());
                memberships[pair.Key] = organization;
            }
            return memberships;
        }

        JsonObject CreateOrganization(Dictionary<string, string> form)
        {
            string slug = Need(form, "slug");
            var organizations = State["organizations"].AsObject();
            if (organizations.ContainsKey(slug))
                throw new Refusal(200, "Organization " + slug + " exists");
            organizations[slug] = new JsonObject { ["name"] = form.GetValueOrDefault("name"), ["slug"] = slug, ["applications"] = new JsonArray() };
            return new JsonObject();
        }

        // The same organization and slug again answers the same app (the second environment's copy of the call).
        JsonObject CreateApplication(Dictionary<string, string> form)
        {
            string orgSlug = Need(form, "orgSlug"), name = Need(form, "name");
            var organization = State["organizations"][orgSlug] ?? throw new Refusal(300, "No organization " + orgSlug);
            string slug = form.GetValueOrDefault("appSlug") ?? Regex.Replace(name.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
            var existing = State["applications"][slug];
            if (existing != null && (string)existing["orgSlug"] != orgSlug)
                throw new Refusal(200, "Application " + slug + " exists");
            if (existing == null)
            {
                State["applications"][slug] = new JsonObject
                {
                    ["name"] = name, ["slug"] = slug, ["orgSlug"] = orgSlug,
                    ["organization"] = new JsonObject { ["name"] = organization["name"].DeepClone(), ["slug"] = orgSlug },
                    ["versionNumber"] = "0.0.1", ["buildNumber"] = 0, ["liveOps"] = new JsonObject(), ["modules"] = new JsonObject()
                };
                organization["applications"].AsArray().Add(slug);
            }
            return new JsonObject { ["appSlug"] = slug };
        }

        JsonObject UpdateApplication(string slug, Dictionary<string, string> form, Upload file)
        {
            var app = App(slug);
            var fields = Fields(form);
            fields.Remove("slug");
            Merge(app, fields);
            if (file != null)
                app["icon_url"] = Keep(slug + "/icon" + Path.GetExtension(file.Name), file);
            return app;
        }

        JsonObject PutCategory(string slug, Dictionary<string, string> form, bool create)
        {
            string id = Need(form, "category_id");
            if (create == Catalogue(slug).ContainsKey(id))
                throw create ? new Refusal(200, "Category " + id + " exists") : new Refusal(300, "No category " + id);
            var category = Category(slug, id, create);
            var fields = Fields(form);
            fields.Remove("products");
            Merge(category, fields);
            return category;
        }

        JsonObject PutProduct(string slug, Dictionary<string, string> form, Upload file, string categoryId, bool create)
        {
            string id = Need(form, "product_id");
            var category = Category(slug, categoryId, create);
            var product = Product(category, id, !create);
            if (create && product != null)
                throw new Refusal(200, "Product " + id + " exists");
            if (product == null)
            {
                product = new JsonObject();
                category["products"].AsArray().Add(product);
            }
            Merge(product, Fields(form));
            product["category_id"] = categoryId;
            if (categoryId == "chests")
            {
                product["probabilities"] ??= new JsonArray();
                product["activationTime"] ??= 0;
            }
            if (file != null)
                product["icon_url"] = Keep(slug + "/" + id + "/icon" + Path.GetExtension(file.Name), file);
            return product;
        }

        JsonObject PutAsset(string slug, Dictionary<string, string> form, Upload file, string action)
        {
            string productId = Need(form, "product_id"), assetId = Need(form, "asset_id");
            var product = Product(Category(slug, Need(form, "category_id"), false), productId, true);
            var assets = Child(product, "assets");
            if ((action == "add") == assets.ContainsKey(assetId))
                throw action == "add" ? new Refusal(200, "Asset " + assetId + " exists") : new Refusal(300, "No asset " + assetId);
            if (action == "remove")
                assets.Remove(assetId);
            else
                assets[assetId] = new JsonObject
                {
                    [Need(form, "source_type")] = Keep(slug + "/" + productId + "/" + assetId + Path.GetExtension((file ?? throw new Refusal(100, "No file")).Name), file)
                };
            return product;
        }

        JsonObject App(string slug)
        {
            return State["applications"][slug]?.AsObject() ?? throw new Refusal(300, "No application " + slug);
        }

        IEnumerable<JsonObject> Apps()
        {
            return State["applications"].AsObject().Select(pair => pair.Value.AsObject())
                .Where(app => app["cross_promotion"]?["links"] != null);
        }

        // What the public routes show of an app.
        static JsonNode Public(JsonObject app)
        {
            var shown = new JsonObject();
            foreach (string key in new[] { "name", "slug", "androidAppId", "iosAppId", "weight", "icon_url", "organization", "cross_promotion" })
                shown[key] = app[key]?.DeepClone();
            return shown;
        }

        JsonObject Catalogue(string slug)
        {
            App(slug);
            return Child(State["catalogues"].AsObject(), slug);
        }

        JsonObject Category(string slug, string id, bool create)
        {
            var catalogue = Catalogue(slug);
            if (catalogue[id] == null && create)
                catalogue[id] = new JsonObject { ["category_id"] = id, ["name"] = id, ["fields"] = new JsonArray(), ["products"] = new JsonArray() };
            return catalogue[id]?.AsObject() ?? throw new Refusal(300, "No category " + id);
        }

        static JsonObject Product(JsonObject category, string id, bool needed)
        {
            var product = category["products"].AsArray().FirstOrDefault(p => (string)p["product_id"] == id)?.AsObject();
            return product != null || !needed ? product : throw new Refusal(300, "No product " + id);
        }

        // A player is the user id, or else the device.
        JsonObject Player(string slug, Dictionary<string, string> form)
        {
            return Child(State["players"].AsObject(), slug + "/" + (form.GetValueOrDefault("id") ?? Need(form, "deviceId")));
        }

        string Keep(string key, Upload file)
        {
            media[key] = file;
            return Url + "/media/" + key;
        }

        static JsonObject Data(string key, JsonNode value)
        {
            return new JsonObject { [key] = value.DeepClone() };
        }

        static string Need(Dictionary<string, string> form, string key)
        {
            return form.GetValueOrDefault(key) ?? throw new Refusal(100, "No " + key);
        }

        // The caller's object: its fields less the added ones, objects and arrays read from their JSON text.
        static JsonObject Fields(Dictionary<string, string> form)
        {
            var fields = new JsonObject();
            foreach (var pair in form.Where(pair => !AddedFields.Contains(pair.Key)))
                fields[pair.Key] = Value(pair.Value);
            return fields;
        }

        static JsonNode Value(string text)
        {
            if (text == null || text == "null")
                return null;
            return text.StartsWith("{") || text.StartsWith("[") ? JsonNode.Parse(text) : JsonValue.Create(text);
        }

        static void Merge(JsonObject target, JsonObject source)
        {
            foreach (var pair in source)
                target[pair.Key] = pair.Value?.DeepClone();
        }

        static JsonObject Child(JsonObject parent, string key)
        {
            return (parent[key] ??= new JsonObject()).AsObject();
        }

        static JsonNode Read(string folder, string file)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(folder, file)));
        }

        static void Write(HttpListenerResponse response, byte[] bytes, string type)
        {
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        // An urlencoded or multipart form (whose one file part is returned).
        static Upload ReadForm(HttpListenerRequest request, Dictionary<string, string> form)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            var boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success)
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int equals = pair.IndexOf('=');
                    form[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
                return null;
            }

            // Latin-1 keeps one char per byte, so the file's bytes come back exact.
            Upload file = null;
            foreach (string part in Encoding.Latin1.GetString(body).Split("--" + boundary.Groups[1].Value))
            {
                int end = part.IndexOf("\r\n\r\n");
                if (end < 0)
                    continue;
                string headers = part.Substring(0, end);
                byte[] data = Encoding.Latin1.GetBytes(part.Substring(end + 4, part.Length - end - 6));
                var fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (fileName.Success)
                    file = new Upload(fileName.Groups[1].Value, data, Regex.Match(headers, "Content-Type: *([^\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value);
                else
                    form[Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value] = Encoding.UTF8.GetString(data);
            }
            return file;
        }

        class Upload
        {
            public readonly string Name;
            public readonly byte[] Bytes;
            public readonly string Type;

            public Upload(string name, byte[] bytes, string type)
            {
                Name = name;
                Bytes = bytes;
                Type = type;
            }
        }

        class Refusal : Exception
        {
            public readonly int Code;

            public Refusal(int code, string message) : base(message)
            {
                Code = code;
            }
        }
    }
}
