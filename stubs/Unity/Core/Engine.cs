// Stand-in for the Unity engine: its inner workings (not Unity's API). Objects and scenes, the messages sent by reflection,
// the frame loop, coroutines, destroys at the end of the frame and Instantiate's deep copy. Driven by UnityHost.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityHost
{
    internal static class Engine
    {
        internal sealed class SceneData
        {
            internal int buildIndex = -1;
            internal string name = "";
        }

        internal sealed class SceneEntry
        {
            internal int buildIndex;
            internal string name;
            internal Action build;
        }

        enum Phase
        {
            Frame,
            Fixed,
            EndOfFrame
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<AsyncOperation> watchedOperations = new List<AsyncOperation>();
        static readonly List<Action> pendingLoads = new List<Action>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static int deferDepth;

        internal static readonly List<SceneEntry> sceneEntries = new List<SceneEntry>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData dontDestroyScene;
        static SceneData buildingScene;

        // Time, in the loop's fixed steps.
        internal static double time, unscaledTime, nextFixedTime, fixedTime;
        internal static float frameDelta = 1f / 60f, deltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
        internal static int frameCount, fixedCount;
        internal static bool inFixedStep;

        static Engine()
        {
            Reset();
        }

        internal static SceneData NewObjectScene
        {
            get { return buildingScene ?? activeScene; }
        }

        internal static void Reset()
        {
            foreach (var go in gameObjects)
                go.m_Destroyed = true;
            foreach (var c in components)
                c.m_Destroyed = true;
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            watchedOperations.Clear();
            pendingLoads.Clear();
            deferred.Clear();
            deferDepth = 0;
            sceneEntries.Clear();
            loadedScenes.Clear();
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            activeScene = new SceneData { name = "Untitled" };
            loadedScenes.Add(activeScene);
            buildingScene = null;
            time = unscaledTime = nextFixedTime = fixedTime = 0;
            frameDelta = 1f / 60f;
            deltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = fixedCount = 0;
            inFixedStep = false;
        }

        // ---- objects ----

        internal static void Attach(GameObject go, Component component)
        {
            component.m_GameObject = go;
            go.m_Components.Add(component);
            components.Add(component);
        }

        internal static void AddGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        // In a loaded scene (not an asset) and not destroyed.
        internal static bool IsLive(GameObject go)
        {
            return !go.m_Destroyed && go.transform.root.gameObject.m_Scene != null;
        }

        // Live and active in the hierarchy: its behaviours get messages.
        internal static bool Runs(GameObject go)
        {
            return IsLive(go) && go.activeInHierarchy;
        }

        // The object and all below it, parents before children.
        internal static List<GameObject> Hierarchy(GameObject go)
        {
            var list = new List<GameObject>();
            AddHierarchy(go.transform, list);
            return list;
        }

        static void AddHierarchy(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var child in t.m_Children)
                AddHierarchy(child, list);
        }

        // Which objects of a hierarchy run now; LiveChanged then sends what a change brings.
        internal static HashSet<GameObject> LiveSet(GameObject go)
        {
            var set = new HashSet<GameObject>();
            foreach (var g in Hierarchy(go))
            {
                if (Runs(g))
                    set.Add(g);
            }
            return set;
        }

        internal static void LiveChanged(GameObject go, HashSet<GameObject> before)
        {
            foreach (var g in Hierarchy(go))
            {
                bool now = Runs(g), was = before.Contains(g);
                if (now == was)
                    continue;
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null)
                        continue;
                    if (now)
                    {
                        Activate(mb);
                    }
                    else
                    {
                        StopCoroutines(mb);
                        Deactivate(mb);
                    }
                }
            }
        }

        // Awake once, then OnEnable when enabled. Put off while a scene or a clone is being built.
        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !Runs(mb.m_GameObject))
                return;
            if (deferDepth > 0)
            {
                deferred.Add(mb);
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                if (mb.m_Destroyed || !Runs(mb.m_GameObject))
                    return;
            }
            if (mb.enabled && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnabledState)
                return;
            mb.m_EnabledState = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mb = behaviour as MonoBehaviour;
            if (mb == null || mb.m_GameObject == null)
                return;
            if (mb.enabled)
                Activate(mb);
            else
                Deactivate(mb);
        }

        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            while (deferred.Count > 0)
            {
                var list = deferred.ToArray();
                deferred.Clear();
                foreach (var mb in list)
                    Activate(mb);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(RectTransform))
                return ToRectTransform(go);
            if (type == typeof(Transform))
                return go.transform;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null)
                        AddComponent(go, needed);
                }
            }
            var component = (Component)New(type);
            Attach(go, component);
            var mb = component as MonoBehaviour;
            if (mb != null)
                Activate(mb);
            return component;
        }

        // A GameObject given a RectTransform loses its Transform, as in Unity.
        static RectTransform ToRectTransform(GameObject go)
        {
            var old = go.transform;
            var rect = old as RectTransform;
            if (rect != null)
                return rect;
            rect = new RectTransform
            {
                m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation,
                m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent
            };
            rect.m_Children.AddRange(old.m_Children);
            foreach (var child in rect.m_Children)
                child.m_Parent = rect;
            if (old.m_Parent != null)
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            rect.m_GameObject = go;
            go.m_Components[0] = rect;
            components.Add(rect);
            old.m_Destroyed = true;
            return rect;
        }

        // The active objects (or components) of the loaded scenes, in the order they were made.
        internal static List<Object> FindObjects(Type type)
        {
            var found = new List<Object>();
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (var go in gameObjects)
                {
                    if (Runs(go))
                        found.Add(go);
                }
                return found;
            }
            foreach (var c in components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && Runs(c.m_GameObject))
                    found.Add(c);
            }
            return found;
        }

        // ---- destroying ----

        internal static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
                return;
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                DestroyComponent(component);
                return;
            }
            obj.m_Destroyed = true;
        }

        // Objects whose OnDisable / OnDestroy are running: destroying them again does nothing.
        static readonly HashSet<Object> dying = new HashSet<Object>();

        static void DestroyGameObject(GameObject go)
        {
            if (!dying.Add(go))
                return;
            try
            {
                DestroyHierarchy(go);
            }
            finally
            {
                dying.Remove(go);
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            var all = Hierarchy(go);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopCoroutines(mb);
                        Deactivate(mb);
                    }
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
                        Send(mb, "OnDestroy");
                }
            }
            if (go.m_Destroyed)
                return;
            var parent = go.transform.m_Parent;
            if (parent != null)
                parent.m_Children.Remove(go.transform);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components)
                    c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb != null)
            {
                if (!dying.Add(mb))
                    return;
                try
                {
                    StopCoroutines(mb);
                    Deactivate(mb);
                    if (mb.m_Awoken)
                        Send(mb, "OnDestroy");
                }
                finally
                {
                    dying.Remove(mb);
                }
            }
            component.m_GameObject.m_Components.Remove(component);
            component.m_Destroyed = true;
        }

        static void ProcessDestroys()
        {
            var due = new List<Object>();
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value <= time + 1e-6)
                {
                    due.Add(pendingDestroys[i].Key);
                    pendingDestroys.RemoveAt(i--);
                }
            }
            foreach (var obj in due)
                DestroyNow(obj);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).m_GameObject;
            if (IsNull(go))
                return;
            if (go.transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_Scene != null)
                go.m_Scene = dontDestroyScene;
        }

        // An object made into an asset (a prefab): out of the scenes, no more messages.
        internal static void MakeAsset(GameObject go)
        {
            if (go.transform.m_Parent != null)
                go.transform.SetParent(null, true);
            var before = LiveSet(go);
            go.m_Scene = null;
            LiveChanged(go, before);
        }

        internal static void Purge()
        {
            gameObjects.RemoveAll(g => g.m_Destroyed);
            components.RemoveAll(c => c.m_Destroyed);
            coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- messages ----

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // The methods of that name taking no or one argument, the most derived first (private ones of base classes too).
        static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methods.TryGetValue(type, out byName))
                methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
                return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public |
                                               BindingFlags.NonPublic))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        list.Add(m);
                }
            }
            return byName[name] = list.ToArray();
        }

        // Calls the message if the behaviour has it; a returned IEnumerator runs as a coroutine. Exceptions are logged.
        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo method = null;
            foreach (var m in FindMethods(mb.GetType(), name))
            {
                var parameters = m.GetParameters();
                if (parameters.Length == 0 ||
                    (withArg && (arg == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(arg))))
                {
                    method = m;
                    break;
                }
            }
            if (method == null)
                return false;
            try
            {
                // Any message that returns an IEnumerator, Awake and Update included, becomes a
                // coroutine here. Unity runs only some messages that way, such as Start and the
                // collision messages, and not Awake or Update.
                var result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
                var routine = result as IEnumerator;
                if (routine != null)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            return true;
        }

        internal static void Report(Exception e)
        {
            Host.Exceptions.Add(e);
            Debug.LogException(e);
        }

        // SendMessage and its kin: every MonoBehaviour of the active objects given; an error when none has the method.
        internal static void SendMessage(IEnumerable<GameObject> targets, string name)
        {
            bool received = false;
            foreach (var go in targets)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && Send(mb, name))
                        received = true;
                }
            }
            if (!received)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // To the enabled behaviours of a running object; physics messages also go to the disabled ones.
        internal static void SendToRunning(GameObject go, string name, object arg, bool includeDisabled)
        {
            if (!Runs(go))
                return;
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && (includeDisabled ? mb.m_Awoken : mb.m_EnabledState))
                    Send(mb, name, arg, true);
            }
        }

        static void CallAll(string name)
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && mb.m_EnabledState && mb.m_Started)
                    Send(mb, name);
            }
        }

        internal static void SendToAll(string name, object arg)
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && mb.m_EnabledState)
                    Send(mb, name, arg, true);
            }
        }

        static void RunStarts()
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && mb.m_EnabledState && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!Runs(mb.m_GameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines)
            {
                if (co.m_Owner == mb)
                    co.m_Done = true;
            }
        }

        // Runs the coroutine to its next yield. A yielded IEnumerator (also a CustomYieldInstruction) runs nested.
        static void Advance(Coroutine co)
        {
            co.m_Frame = frameCount;
            co.m_FixedStep = fixedCount;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_Done = true;
                    Report(e);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                        // A coroutine yielding this one goes on at once, as in Unity.
                        foreach (var waiting in coroutines.ToArray())
                        {
                            if (waiting.m_Wait == co && !waiting.m_Done)
                                Advance(waiting);
                        }
                    }
                    continue;
                }
                var yielded = top.Current;
                var nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = yielded;
                var seconds = yielded as WaitForSeconds;
                if (seconds != null)
                    co.m_ResumeAt = Time.time + seconds.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            var wait = co.m_Wait;
            if (phase == Phase.EndOfFrame)
                return wait is WaitForEndOfFrame;
            if (phase == Phase.Fixed)
                return wait is WaitForFixedUpdate && co.m_FixedStep != fixedCount;
            if (wait is WaitForEndOfFrame || wait is WaitForFixedUpdate || co.m_Frame == frameCount)
                return false;
            if (wait is WaitForSeconds)
                return time >= co.m_ResumeAt - 1e-5;
            var other = wait as Coroutine;
            if (other != null)
                return other.m_Done;
            var operation = wait as AsyncOperation;
            if (operation != null)
                return operation.isDone;
            return true;
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.m_Done)
                    continue;
                if (co.m_Owner.m_Destroyed || !Runs(co.m_Owner.m_GameObject))
                {
                    co.m_Done = true;
                    continue;
                }
                if (Ready(co, phase))
                    Advance(co);
            }
        }

        // An operation whose completed event waits: checked each frame until done.
        internal static void Watch(AsyncOperation operation)
        {
            if (!watchedOperations.Contains(operation))
                watchedOperations.Add(operation);
        }

        static void PollOperations()
        {
            foreach (var operation in watchedOperations.ToArray())
            {
                if (operation.isDone)
                {
                    watchedOperations.Remove(operation);
                    operation.InvokeCompleted();
                }
            }
        }

        // ---- scenes ----

        internal static SceneEntry FindScene(int buildIndex)
        {
            return sceneEntries.FirstOrDefault(e => e.buildIndex == buildIndex);
        }

        internal static SceneEntry FindScene(string name)
        {
            return sceneEntries.FirstOrDefault(e => e.name == name);
        }

        // The load happens at the start of the next frame, as in Unity.
        internal static AsyncOperation RequestLoad(SceneEntry entry, LoadSceneMode mode, string asked)
        {
            if (entry == null)
            {
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var operation = new AsyncOperation();
            pendingLoads.Add(() =>
            {
                LoadNow(entry, mode);
                operation.SetDone();
            });
            return operation;
        }

        /// <summary>
        /// This unloads even the last loaded scene, which can leave no scene loaded. Unity refuses
        /// to unload the only loaded scene and logs an error instead.
        /// </summary>
        internal static AsyncOperation RequestUnload(string name)
        {
            var operation = new AsyncOperation();
            pendingLoads.Add(() =>
            {
                foreach (var scene in loadedScenes.Where(s => s.name == name).ToArray())
                    Unload(scene);
                if (!loadedScenes.Contains(activeScene) && loadedScenes.Count > 0)
                    activeScene = loadedScenes[0];
                operation.SetDone();
            });
            return operation;
        }

        internal static void RunPendingLoads()
        {
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                load();
            }
        }

        static void Unload(SceneData scene)
        {
            foreach (var root in Roots(scene))
                DestroyNow(root);
            loadedScenes.Remove(scene);
        }

        static void LoadNow(SceneEntry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in loadedScenes.ToArray())
                    Unload(scene);
            }
            var data = new SceneData { buildIndex = entry.buildIndex, name = entry.name };
            loadedScenes.Add(data);
            if (mode == LoadSceneMode.Single)
                activeScene = data;
            Build(data, entry.build);
        }

        // Runs code that makes objects; their Awake and OnEnable come after it, as when a scene loads.
        internal static void Build(SceneData scene, Action build)
        {
            var previous = buildingScene;
            buildingScene = scene ?? buildingScene;
            BeginDefer();
            try
            {
                if (build != null)
                    build();
            }
            catch (Exception e)
            {
                Report(e);
            }
            finally
            {
                buildingScene = previous;
                EndDefer();
            }
        }

        internal static GameObject[] Roots(SceneData scene)
        {
            if (scene == null)
                return new GameObject[0];
            return gameObjects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null && g.m_Scene == scene).ToArray();
        }

        // ---- the loop ----

        internal static void Step()
        {
            RunPendingLoads();
            frameCount++;
            // Each frame advances by the set frameDelta (1/60 s after Reset). Unity instead
            // measures real frame time and clamps it by Time.maximumDeltaTime. With timeScale 0.5,
            // deltaTime here is 1/60 × 0.5 ≈ 0.0083 s.
            unscaledTime += frameDelta;
            deltaTime = frameDelta * timeScale;
            time += deltaTime;
            Input.BeginFrame();
            RunStarts();
            while (nextFixedTime <= time + 1e-6)
            {
                fixedTime = nextFixedTime;
                nextFixedTime += fixedDeltaTime;
                fixedCount++;
                inFixedStep = true;
                try
                {
                    RunStarts();
                    CallAll("FixedUpdate");
                    Physics.Simulate(fixedDeltaTime);
                    ResumeCoroutines(Phase.Fixed);
                }
                finally
                {
                    inFixedStep = false;
                }
            }
            RunStarts();
            CallAll("Update");
            foreach (var hook in Host.OnFrame.ToArray())
            {
                try
                {
                    hook();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            PollOperations();
            ResumeCoroutines(Phase.Frame);
            CallAll("LateUpdate");
            ProcessDestroys();
            ResumeCoroutines(Phase.EndOfFrame);
            Purge();
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position,
            Quaternion? rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            var source = original as GameObject;
            if (source == null && original is Component)
                source = ((Component)original).m_GameObject;
            if (source == null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            BeginDefer();
            try
            {
                var pairs = new List<KeyValuePair<Component, Component>>();
                var clone = CloneTree(source, map, pairs);
                foreach (var pair in pairs)
                    CopyFields(pair.Key, pair.Value, map, 0);
                clone.m_Name = source.m_Name + "(Clone)";
                var t = clone.transform;
                var s = source.transform;
                if (parent != null)
                {
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                }
                else
                {
                    clone.m_Scene = NewObjectScene;
                }
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent == null || worldPositionStays)
                {
                    t.position = s.position;
                    t.rotation = s.rotation;
                }
                LiveChanged(clone, new HashSet<GameObject>());
            }
            finally
            {
                EndDefer();
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var transform = (Transform)New(source.transform.GetType());
            var go = new GameObject(source.m_Name, transform)
            {
                m_ActiveSelf = source.m_ActiveSelf, m_Tag = source.m_Tag, m_Layer = source.m_Layer, hideFlags = source.hideFlags
            };
            map[source] = go;
            map[source.transform] = transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, transform));
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                var copy = (Component)New(c.GetType());
                Attach(go, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in source.transform.m_Children)
            {
                var childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.m_Parent = transform;
                transform.m_Children.Add(childClone.transform);
            }
            return go;
        }

        static object New(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            // No parameterless constructor (a component whose class has only constructors with arguments): made
            // anyway, as Unity does, with the nearest base class's parameterless constructor run.
            var made = RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    ctor.Invoke(made, null);
                    break;
                }
            }
            return made;
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized], of a type it keeps.
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (serializedFields.TryGetValue(type, out fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                        continue;
                    if (Serializable(f.FieldType))
                        list.Add(f);
                }
            }
            return serializedFields[type] = list.ToArray();
        }

        static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            // Arrays of arrays and lists of lists (int[][], List<List<int>>) pass here, since each
            // level is checked the same way. Unity's serializer does not keep such nested
            // collections.
            if (type.IsArray)
                return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(type.GetGenericArguments()[0]);
            // Any struct counts here, with or without [Serializable], and so does decimal. Unity
            // keeps a custom struct only when it is marked [Serializable] (its own types such as
            // Vector3 aside), and does not serialize decimal.
            if (type.IsValueType)
                return true;
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly)
                return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
        }

        // References to objects of the copied hierarchy go to their copies; assets and outside objects stay.
        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null plain-class field stays null in the copy. Unity's serializer does not keep
            // null for such fields and gives the copy a new default instance instead.
            if (value == null)
                return null;
            var obj = value as Object;
            if (obj != null)
            {
                object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var type = value.GetType();
            if (type.IsValueType || value is string)
                return value;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            var list = value as IList;
            if (list != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= 10)
                return null;
            var instance = New(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
