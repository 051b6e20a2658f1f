// Stand-in for the Unity engine: the host (not Unity's API) that does the engine's part for example/ and the tests.
// It resets all the engine's static state, steps frames with a fixed delta, sets input and screen, registers resources and
// scenes, and lets the other stand-in folders hook per-frame work (OnFrame) and their own resets (OnReset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityHost
{
    public static class Host
    {
        // Run each frame after Update, before the coroutines resume. Cleared by Reset.
        public static readonly List<Action> OnFrame = new List<Action>();

        // Run at the end of Reset; kept across resets (for the other stand-ins' own state).
        public static event Action OnReset;

        // Every Debug line, printed to the console too while PrintLogs is true.
        public static readonly List<string> Logs = new List<string>();
        public static bool PrintLogs = true;

        // Exceptions thrown by messages, coroutines and hooks (Unity logs them and goes on; so does the loop).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Urls passed to Application.OpenURL.
        public static readonly List<string> OpenedUrls = new List<string>();

        // What Application and SystemInfo answer.
        public static string ProductName, Version, Identifier, DeviceUniqueIdentifier;
        public static SystemLanguage SystemLanguage;
        public static NetworkReachability InternetReachability;
        public static ApplicationInstallMode InstallMode;

        // The "Assets" folder (Application.dataPath; Resources and StreamingAssets below it), relative to the current directory.
        public static string AssetsPath;

        // Application.persistentDataPath (PlayerPrefs.json lives there).
        public static string PersistentDataPath;

        static Host()
        {
            SetDefaults();
        }

        static void SetDefaults()
        {
            ProductName = "Game";
            Version = "1.0";
            Identifier = "com.DefaultCompany.Game";
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                DeviceUniqueIdentifier = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
            SystemLanguage = SystemLanguage.English;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            InstallMode = ApplicationInstallMode.Unknown;
            AssetsPath = "Assets";
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", ProductName);
        }

        // Everything back to the start: objects (all become null), scenes, resources, time, input, screen, layers,
        // gravity, Application values, unsaved PlayerPrefs, logs. Then the OnReset hooks run.
        public static void Reset()
        {
            Engine.Reset();
            UnityEngine.Input.Reset();
            Screen.m_Width = 1080;
            Screen.m_Height = 1920;
            Screen.m_Dpi = 420f;
            Physics.Reset();
            Resources.Reset();
            PlayerPrefs.Forget();
            Application.ClearLowMemory();
            Application.targetFrameRate = -1;
            OnFrame.Clear();
            lock (Logs)
                Logs.Clear();
            Exceptions.Clear();
            OpenedUrls.Clear();
            SetDefaults();
            var hooks = OnReset;
            if (hooks != null)
                hooks();
        }

        // ---- the loop ----

        // Seconds of a frame (unscaled), 1/60 unless set.
        public static float FrameDelta
        {
            get { return Engine.frameDelta; }
            set { Engine.frameDelta = value; }
        }

        // One frame: pending scene loads, Start, fixed steps (FixedUpdate, physics), Update, OnFrame hooks, coroutines,
        // LateUpdate, destroys, end-of-frame coroutines.
        public static void Step()
        {
            Engine.Step();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Step();
        }

        // As many frames as the seconds take (at least one).
        public static void RunSeconds(float seconds)
        {
            Frames(Math.Max(1, (int)Math.Ceiling(seconds / Engine.frameDelta - 1e-4)));
        }

        // Steps frames until the condition holds (checked before each frame) or the seconds run out; tells which.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Engine.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Engine.unscaledTime >= end - 1e-6)
                    return false;
                Engine.Step();
            }
            return true;
        }

        // ---- input and screen (seen by the next frame) ----

        public static void SetMousePosition(Vector3 position)
        {
            UnityEngine.Input.SetMousePosition(position);
        }

        public static void Press(int button = 0)
        {
            UnityEngine.Input.SetButton(button, true);
        }

        public static void Release(int button = 0)
        {
            UnityEngine.Input.SetButton(button, false);
        }

        public static void PressKey(KeyCode key)
        {
            UnityEngine.Input.SetKey(key, true);
        }

        public static void ReleaseKey(KeyCode key)
        {
            UnityEngine.Input.SetKey(key, false);
        }

        public static void SetScreen(int width, int height, float dpi = 420f)
        {
            Screen.m_Width = width;
            Screen.m_Height = height;
            Screen.m_Dpi = dpi;
        }

        // ---- application events ----

        public static void Focus(bool hasFocus)
        {
            Engine.SendToAll("OnApplicationFocus", hasFocus);
        }

        public static void Pause(bool paused)
        {
            Engine.SendToAll("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit", null);
        }

        public static void RaiseLowMemory()
        {
            Application.RaiseLowMemory();
        }

        // ---- objects, resources and scenes ----

        // A new prefab: a GameObject in no scene, whose components get no messages (children: SetParent under it).
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (var type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                    go.AddComponent(type);
            }
            return go;
        }

        // For Resources.Load(path) / LoadAll(folder): a GameObject (or a component's) becomes an asset, out of the scenes.
        public static void Register(string path, Object asset)
        {
            var go = asset as GameObject;
            if (go == null && asset is Component)
                go = ((Component)asset).gameObject;
            if (go != null)
                Engine.MakeAsset(go);
            Resources.registry[path] = asset;
        }

        // A scene for SceneManager: build makes its objects (their Awake and OnEnable come after it).
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            Engine.sceneEntries.RemoveAll(e => e.buildIndex == buildIndex);
            Engine.sceneEntries.Add(new Engine.SceneEntry { buildIndex = buildIndex, name = name, build = build });
        }

        // SceneManager.LoadScene, carried out now instead of at the next frame.
        public static void LoadScene(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            Engine.RunPendingLoads();
        }

        // Runs code that makes objects as a scene load does: Awake and OnEnable after it, so it may set their fields first.
        public static void Build(Action build)
        {
            Engine.Build(null, build);
        }

        public static void SetLayer(int layer, string name)
        {
            LayerMask.names[layer] = name;
        }

        // The box a MeshCollider stands for (its own space).
        public static void SetMeshBounds(MeshCollider collider, Vector3 center, Vector3 size)
        {
            collider.m_MeshCenter = center;
            collider.m_MeshSize = size;
        }
    }
}
