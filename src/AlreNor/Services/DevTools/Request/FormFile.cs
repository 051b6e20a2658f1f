	/*
	 * Wraps the bytes of an upload together with a file name and a MIME type, taken from a
	 * texture, a file path or raw bytes.
	 */
	using System.IO;
	using AlreNor.Services.UI.UltimateConsole;
	using AlreNor.Tools.Extensions;
	using UnityEngine;

	namespace AlreNor.Services.DevTools.Request
	{
		public class FormFile {
			public string Path { get; private set; }
			public byte[] Bytes { get; private set; }
			public string Name { get; private set; }
			public string MimeType { get; private set; } 

			public FormFile(Texture2D texture, string name = null) : this(texture.GetBytes(), name, "image/png") {}
			
			public FormFile(string path, string name = null){
				Path = path;
				// With no name given, the part after the last '/' is used, so "data/icon.png"
				// gives "icon.png".
				name = name ?? path.Split('/').Last();
				Init(GetBytes(Path), name);
			}

			public FormFile(byte[] bytes, string name, string mimeType = null)
			{
				Init(bytes,name,mimeType);
			}

			public void Init(byte[] bytes, string name, string mimeType = null)
			{
				// The MIME type is chosen from the text after the last '.', so "icon.png" gives
				// "image/png"; any suffix other than png, json or assetbundle leaves it null.
				if (mimeType == null) {
					var types = name.Split('.');
					var suffix = types [types.Length - 1]; 
					if (suffix == "png")
						mimeType = "image/png";
					else if (suffix == "json")
						mimeType = "text/json";
					else if (suffix == "assetbundle")
						mimeType = "text";
				}
				Bytes = bytes;
				Name = name;
				MimeType = mimeType;
			}

			public static byte[] GetBytes(string path)
			{
				byte[] bytes = null;
				try{
					bytes = File.ReadAllBytes(path);
					return bytes;
				}catch(System.Exception e){
					ShellLog.Log(e);
					return bytes;
				}
			}
		}
	}
