// Stand-in for the Unity player loop: the simulated clock, the frame loop, the lifecycle calls
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), Destroy, Instantiate and the scene list
// that the host registers. Not part of Unity's API; the host (host/) and the other stand-ins use it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Object> ToDestroy = new List<Object>();
        private static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<GameObject> _built;
        private static int _pendingScene = -1;
        private static int _inFlight;

        /// <summary>Simulated seconds since the start.</summary>
        public static float Time { get; private set; }

        /// <summary>The folder that Application.persistentDataPath names (prefs, saves).</summary>
        public static string DataFolder { get; set; } = ".";

        public static int ActiveScene { get; private set; } = -1;

        /// <summary>Where the engine's own notices go (standard output unless the host says otherwise).</summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Out;

        /// <summary>Runs at the start of each frame, before Start and Update (network callbacks).</summary>
        public static event Action FrameStart;

        /// <summary>Runs each frame after the components' Update (coroutines, tweens).</summary>
        public static event Action FrameUpdate;

        public static void RegisterScene(int buildIndex, Action build)
        {
            Scenes[buildIndex] = build;
        }

        /// <summary>Loads a scene at once, as the player does for scene 0 at start.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (var go in LiveObjects().Where(g => g.transform.parent == null && !g.KeepOnLoad).ToList())
                DestroyNow(go);
            ActiveScene = buildIndex;
            Action build;
            if (!Scenes.TryGetValue(buildIndex, out build))
            {
                Output.WriteLine("scene " + buildIndex + " is not registered yet");
                return;
            }
            Build(build);
        }

        /// <summary>Destroys every object, the persistent ones too, as a fresh start of the player does.</summary>
        public static void Reset()
        {
            foreach (var go in LiveObjects().Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            ToDestroy.Clear();
            _pendingScene = -1;
            ActiveScene = -1;
        }

        internal static void RequestScene(int buildIndex)
        {
            _pendingScene = buildIndex;
        }

        /// <summary>Creates objects whose lifecycle starts once the whole setup has run, as a scene load does.</summary>
        public static void Build(Action setup)
        {
            var outer = _built;
            _built = new List<GameObject>();
            try
            {
                setup();
            }
            finally
            {
                var built = _built;
                _built = outer;
                outer?.AddRange(built);
                if (outer == null) Wake(built);
            }
        }

        /// <summary>Builds a prefab or other asset: its objects are templates and never live.</summary>
        public static GameObject BuildAsset(Func<GameObject> setup)
        {
            var outer = _built;
            _built = new List<GameObject>();
            GameObject root;
            try
            {
                root = setup();
            }
            finally
            {
                foreach (var go in _built)
                {
                    go.IsAsset = true;
                    Objects.Remove(go);
                }
                _built = outer;
            }
            return root;
        }

        /// <summary>A network request has gone out: the next frame waits for its reply (real time, up to its own timeout).</summary>
        public static void RequestStarted()
        {
            System.Threading.Interlocked.Increment(ref _inFlight);
        }

        public static void RequestEnded()
        {
            System.Threading.Interlocked.Decrement(ref _inFlight);
        }

        /// <summary>One frame: network callbacks, a requested scene load, Start, Update, coroutines and tweens, destroys.</summary>
        public static void Tick(float deltaTime)
        {
            // Each frame first blocks until every request counted by RequestStarted has called
            // RequestEnded, so a reply always lands at the next frame's start. Unity never holds a
            // frame for the network.
            System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref _inFlight) <= 0);
            Time += deltaTime;
            FrameStart?.Invoke();
            if (_pendingScene >= 0)
            {
                var scene = _pendingScene;
                _pendingScene = -1;
                LoadScene(scene);
            }
            foreach (var mono in Behaviours().Where(m => !m.Started).ToList())
            {
                if (!Runs(mono) || mono.Started) continue;
                mono.Started = true;
                Call(mono, "Start");
            }
            foreach (var mono in Behaviours().Where(m => m.Started).ToList())
                if (Runs(mono)) Call(mono, "Update");
            FrameUpdate?.Invoke();
            FlushDestroyed();
        }

        public static IEnumerable<GameObject> LiveObjects()
        {
            return Objects.Where(g => !g.Destroyed).ToList();
        }

        /// <summary>Calls a method of the game's code the way Unity calls a message or a button target: an exception is logged and the game goes on.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        public static void FlushDestroyed()
        {
            while (ToDestroy.Count > 0)
            {
                var obj = ToDestroy[0];
                ToDestroy.RemoveAt(0);
                if (obj.Destroyed) continue;
                if (obj is GameObject go) DestroyNow(go);
                else DestroyComponent((Component)obj);
            }
        }

        internal static void Created(GameObject go)
        {
            Objects.Add(go);
            _built?.Add(go);
        }

        internal static void Added(Component component)
        {
            var go = component.gameObject;
            if (_built == null && !go.IsAsset && go.activeInHierarchy && component is MonoBehaviour mono)
                Awaken(mono);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.Destroyed || go.IsAsset || (_built != null && _built.Contains(go))) return;
            foreach (var child in Tree(go).Where(g => g.activeInHierarchy == active))
            {
                foreach (var mono in child.Components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Awaken(mono);
                    else if (mono.Awoken && mono.enabled) Call(mono, "OnDisable");
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !ToDestroy.Contains(obj)) ToDestroy.Add(obj);
        }

        internal static void Call(MonoBehaviour mono, string method)
        {
            var key = (mono.GetType(), method);
            MethodInfo info;
            if (!Methods.TryGetValue(key, out info))
            {
                for (var t = mono.GetType(); t != null && info == null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Methods[key] = info;
            }
            // The value the method returns is dropped. A Start written as an IEnumerator therefore
            // runs none of its body, since an iterator only runs when it is stepped. Unity runs
            // such a Start as a coroutine.
            if (info != null) Guard(() => info.Invoke(mono, null));
        }

        internal static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copies = new List<Component>();
            var root = Copy(original, map, copies);
            root.name = original.name + "(Clone)";
            // Every instance field is copied, private and unserialized ones too, and references
            // into the original tree are re-pointed to their copies. Unity's Instantiate carries
            // over only serialized fields, so other fields start at their defaults there.
            foreach (var component in copies)
            {
                for (var t = component.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(component, Remap(field.GetValue(component), map));
            }
            root.transform.SetParent(parent, false);
            // Inside Build the clones wait for the outer setup to end before they wake. Otherwise
            // they get Awake and OnEnable before Instantiate returns, as in Unity.
            if (_built == null && !root.IsAsset) Wake(Tree(root).ToList());
            return root;
        }

        private static GameObject Copy(GameObject original, Dictionary<object, object> map, List<Component> copies)
        {
            var go = new GameObject(original.name) { tag = original.tag };
            if (!original.activeSelf) go.SetActive(false);
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localScale = original.transform.localScale;
            go.transform.localPosition = original.transform.localPosition;
            foreach (var component in original.Components.Skip(1).Where(c => !c.Destroyed))
            {
                var copy = (Component)component.ShallowCopy();
                copy.gameObject = go;
                if (copy is MonoBehaviour mono) mono.Awoken = mono.Started = false;
                go.Components.Add(copy);
                copies.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in original.transform)
                Copy(child.gameObject, map, copies).transform.SetParent(go.transform, false);
            return go;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out mapped)) return mapped;
            if (value is Object) return value;
            if (value is Delegate d)
            {
                var calls = d.GetInvocationList().Select(c => c.Target == null ? c
                    : Delegate.CreateDelegate(c.GetType(), RemapTarget(c.Target, map), c.Method));
                return Delegate.Combine(calls.ToArray());
            }
            if (value is Events.UnityEventBase e) return e.Remapped(v => Remap(v, map));
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        private static object RemapTarget(object target, Dictionary<object, object> map)
        {
            if (target is Object || map.ContainsKey(target)) return Remap(target, map);
            if (!target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) return target;
            // A closure: copy it with its captured objects re-pointed into the copy.
            var closure = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            map[target] = closure;
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                field.SetValue(closure, Remap(field.GetValue(target), map));
            return closure;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return LiveObjects().SelectMany(g => g.Components.OfType<MonoBehaviour>());
        }

        private static bool Runs(MonoBehaviour mono)
        {
            return !mono.Destroyed && mono.Awoken && mono.enabled && mono.gameObject.activeInHierarchy;
        }

        private static void Awaken(MonoBehaviour mono)
        {
            if (mono.Destroyed) return;
            if (!mono.Awoken)
            {
                mono.Awoken = true;
                Call(mono, "Awake");
            }
            if (mono.enabled && !mono.Destroyed && mono.gameObject.activeInHierarchy) Call(mono, "OnEnable");
        }

        private static void Wake(IEnumerable<GameObject> objects)
        {
            foreach (var go in objects.ToList())
                if (!go.Destroyed && go.activeInHierarchy)
                    foreach (var mono in go.Components.OfType<MonoBehaviour>().ToList())
                        if (!mono.Awoken) Awaken(mono);
        }

        private static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                foreach (var g in Tree(child.gameObject))
                    yield return g;
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.Destroyed) return;
            foreach (var child in Tree(go).ToList())
                foreach (var component in child.Components.ToList())
                    DestroyComponent(component);
            foreach (var child in Tree(go).ToList())
            {
                child.Destroyed = true;
                Objects.Remove(child);
            }
            go.transform.SetParent(null);
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour mono && mono.Awoken && !mono.Destroyed)
            {
                if (mono.enabled && mono.gameObject.activeInHierarchy) Call(mono, "OnDisable");
                Call(mono, "OnDestroy");
            }
            component.Destroyed = true;
        }
    }
}
