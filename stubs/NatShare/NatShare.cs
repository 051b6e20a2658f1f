// Stand-in for the NatShare plugin (NatShareU.NatShare): no share sheet; the image is written as a PNG file under
// Application.persistentDataPath, the message is logged, then the callback is called.
using System;
using System.IO;
using UnityEngine;

namespace NatShareU
{
    public class NatShare
    {
        public static readonly NatShare Implementation = new NatShare();

        public void ShareImage(byte[] pngData, string message, Action callback)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            string path = Path.Combine(Application.persistentDataPath, "share-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".png");
            File.WriteAllBytes(path, pngData);
            Debug.Log("NatShare: shared " + path + " with message \"" + message + "\"");
            callback();
        }
    }
}
