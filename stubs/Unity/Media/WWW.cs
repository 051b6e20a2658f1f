// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm, Caching): WWW runs a real UnityWebRequest (see Networking.cs)
// and is yielded on until done. Asset bundles come from the host (UnityHost.MediaHost.RegisterAssetBundle): the stand-in
// cannot read bundle files, so the url of a registered bundle answers at once with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        readonly AssetBundle bundle;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            bundle = UnityHost.MediaHost.FindAssetBundle(url);
            if (bundle == null)
            {
                request = UnityWebRequest.Get(url);
                request.SendWebRequest();
            }
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }

        // Nothing is kept between downloads here (see Caching): it downloads each time.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public bool isDone
        {
            get { return request == null || request.isDone; }
        }

        // null while running and on success; "404 Not Found" for an HTTP error.
        public string error
        {
            get
            {
                if (request == null || !request.isDone || (!request.isNetworkError && !request.isHttpError))
                    return null;
                string message = request.error;
                if (request.isHttpError && message.StartsWith("HTTP/"))
                    message = message.Substring(message.IndexOf(' ') + 1);
                return message;
            }
        }

        public byte[] bytes
        {
            get { return (request != null && request.isDone ? request.downloadHandler.data : null) ?? new byte[0]; }
        }

        public string text
        {
            get { return (request != null && request.isDone ? request.downloadHandler.text : null) ?? ""; }
        }

        // A new texture with the downloaded image (left 2x2 and blank when the data is no image).
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>
        /// Only a bundle registered for this url is returned, and any other url gives null even
        /// after its download; Unity's WWW builds the bundle from the downloaded data.
        /// </summary>
        public AssetBundle assetBundle
        {
            get { return bundle; }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        public void Dispose()
        {
            request?.Dispose();
        }
    }

    public class WWWForm
    {
        class Field
        {
            public string name;
            public byte[] data;
            public string fileName;
            public string mimeType;
        }

        readonly List<Field> fields = new List<Field>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool containsFiles;

        public void AddField(string fieldName, string value)
        {
            // A null value becomes an empty field in this stub; Unity's AddField encodes the value
            // directly and throws on null.
            fields.Add(new Field { name = fieldName, data = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add(new Field
            {
                name = fieldName,
                data = contents,
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream"
            });
            containsFiles = true;
        }

        // A new dictionary on each call, as in Unity: changing it does not change the form.
        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                using (var stream = new MemoryStream())
                {
                    if (!containsFiles)
                    {
                        for (int i = 0; i < fields.Count; i++)
                        {
                            string pair = (i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].name) + "=" +
                                          Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].data));
                            Write(stream, pair);
                        }
                        return stream.ToArray();
                    }
                    foreach (var field in fields)
                    {
                        Write(stream, "--" + boundary + "\r\n");
                        if (field.fileName == null)
                        {
                            Write(stream, "Content-Type: text/plain; charset=\"utf-8\"\r\n");
                            Write(stream, "Content-disposition: form-data; name=\"" + field.name + "\"\r\n\r\n");
                        }
                        else
                        {
                            Write(stream, "Content-Type: " + field.mimeType + "\r\n");
                            Write(stream, "Content-disposition: form-data; name=\"" + field.name + "\"; filename=\"" + field.fileName + "\"\r\n\r\n");
                        }
                        stream.Write(field.data, 0, field.data.Length);
                        Write(stream, "\r\n");
                    }
                    Write(stream, "--" + boundary + "--\r\n");
                    return stream.ToArray();
                }
            }
        }

        static void Write(Stream stream, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            stream.Write(b, 0, b.Length);
        }
    }

    // No download cache is kept here: always ready, and there is never a cached version to clear.
    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        public static bool ClearAllCachedVersions(string assetBundleName)
        {
            return true;
        }
    }
}
