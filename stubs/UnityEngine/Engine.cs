// Stand-in for the Unity player loop: scene building and field filling, messages, coroutines,
// end-of-frame destroys and scene loads. The player program and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeAt;
        internal long resumeFrame;
        internal Coroutine waitFor;
        internal bool done;
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static List<Component> building;
        static string pendingScene;
        static double time;
        static long frame;

        /// <summary>Where log lines and scene loads are written.</summary>
        public static Action<string> Output = Console.WriteLine;

        public static bool QuitRequested { get; internal set; }

        public static string CurrentScene { get; private set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(o => !o.destroyed).ToList(); }
        }

        /// <summary>Forgets every object, scene and timer, and reads the data folders again.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            scenes.Clear();
            building = null;
            pendingScene = null;
            CurrentScene = null;
            time = 0;
            frame = 0;
            QuitRequested = false;
            PlayerPrefs.folder = null;
            SystemInfo.id = null;
        }

        /// <summary>The object's path in the hierarchy, without making up any parent.</summary>
        public static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parentTransform;
            return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
        }

        public static void RegisterScene(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        internal static void RequestScene(string sceneName)
        {
            pendingScene = sceneName;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            time += FrameTime;
            Time.deltaTime = FrameTime;
            // Only Awake, Start, Update and FixedUpdate are ever sent, so OnEnable, OnDisable,
            // OnDestroy and the other messages Unity sends never reach a script here.
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate is sent exactly once per frame, after Update, unlike Unity, which runs
            // it on its own fixed step, before Update, zero or more times a frame.
            foreach (string message in new[] { "Update", "FixedUpdate" })
            {
                foreach (MonoBehaviour b in behaviours.ToList())
                {
                    if (b.started && Runs(b))
                    {
                        Send(b, message);
                    }
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                // A deactivated object's coroutines keep running here and stop only on destroy,
                // unlike Unity, which stops them when the GameObject is deactivated.
                if (c.owner.destroyed || c.owner.gameObject.destroyed)
                {
                    c.done = true;
                }
                if (!c.done && frame >= c.resumeFrame && time + 1e-6 >= c.resumeAt && (c.waitFor == null || c.waitFor.done))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Object o in pendingDestroy.ToList())
            {
                DestroyNow(o);
            }
            pendingDestroy.Clear();
            if (pendingScene != null)
            {
                LoadScene();
            }
            behaviours.RemoveAll(b => b.destroyed);
            // Lets the Parse continuations on the thread pool land while the game polls for them.
            Thread.Sleep(1);
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && !b.gameObject.destroyed && b.gameObject.activeInHierarchy;
        }

        static void LoadScene()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            foreach (GameObject root in objects.Where(o => !o.destroyed && o.transform.parentTransform == null && !o.keep).ToList())
            {
                DestroyNow(root);
            }
            // The old roots are already destroyed when the scene name is unknown, unlike Unity,
            // which logs this error and keeps the current scene.
            Action build;
            if (!scenes.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            CurrentScene = sceneName;
            Output("[scene] " + sceneName);
            building = new List<Component>();
            build();
            List<Component> built = building;
            building = null;
            foreach (MonoBehaviour b in built.OfType<MonoBehaviour>())
            {
                Fill(b);
            }
            // Awake goes to every script the scene built, even one on an inactive object, unlike
            // Unity, which holds Awake back until the object becomes active.
            foreach (MonoBehaviour b in built.OfType<MonoBehaviour>())
            {
                Send(b, "Awake");
            }
        }

        internal static void Added(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }
            behaviours.Add(behaviour);
            if (building != null)
            {
                building.Add(behaviour);
            }
            else
            {
                // A script added at run time is woken at once, even on an inactive object, unlike
                // Unity, which waits until the object is active.
                Send(behaviour, "Awake");
            }
        }

        /// <summary>The method of that name on the most derived class that has one, looked up once per type.</summary>
        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            var key = new KeyValuePair<Type, string>(type, methodName);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == methodName);
                }
                methods[key] = method;
            }
            return method;
        }

        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = FindMethod(b.GetType(), message);
            if (method == null || method.GetParameters().Length > 0)
            {
                return;
            }
            try
            {
                object result = method.Invoke(b, null);
                if (result is IEnumerator)
                {
                    StartCoroutine(b, (IEnumerator)result, null);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        public static void LogException(Exception e)
        {
            string where = (e.StackTrace ?? string.Empty).Split('\n').FirstOrDefault(l => l.Contains(" at ")) ?? string.Empty;
            Output(e.GetType().Name + ": " + e.Message + "\n  " + where.Trim());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which))
            {
                c.done = true;
            }
        }

        static void Step(Coroutine c)
        {
            c.waitFor = null;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    c.stack.Push((IEnumerator)yielded);
                    continue;
                }
                c.resumeFrame = frame + 1;
                c.resumeAt = yielded is WaitForSeconds ? time + ((WaitForSeconds)yielded).seconds : 0;
                c.waitFor = yielded as Coroutine;
                return;
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                pendingDestroy.Add(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.transform.SetParent(null);
                objects.Remove(go);
            }
            else
            {
                var component = obj as Component;
                if (component != null)
                {
                    component.gameObject.components.Remove(component);
                }
            }
            obj.destroyed = true;
        }

        internal static GameObject Blank(string blankName, Transform parent)
        {
            var go = new GameObject(blankName) { blank = true };
            go.transform.SetParent(parent);
            return go;
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var copy = new GameObject(source.name) { active = source.active, blank = source.blank };
            copy.transform.SetParent(parent);
            copy.transform.position = source.transform.position;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component clone = c.CloneTo(copy);
                copy.components.Add(clone);
                // The cloned script is registered for Start and Update but never gets Awake,
                // unlike Unity's Instantiate, which wakes the copies on an active object.
                if (clone is MonoBehaviour)
                {
                    ((MonoBehaviour)clone).started = false;
                    behaviours.Add((MonoBehaviour)clone);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>The engine's own components, which a placeholder may stand for.</summary>
        internal static bool IsBuiltIn(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(type)
                && !type.IsAbstract && type != typeof(Transform) && !typeof(MonoBehaviour).IsAssignableFrom(type);
        }

        /// <summary>Fills a scene script's null public fields as Unity's serializer leaves them.</summary>
        static void Fill(object target, int depth = 0)
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(target) == null && !field.IsInitOnly)
                {
                    field.SetValue(target, Serialized(field.FieldType, field.Name, depth));
                }
            }
        }

        static object Serialized(Type type, string fieldName, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            // A null GameObject, built-in component or asset field gets a fresh blank named after
            // the field, unlike Unity, where an unassigned reference stays null.
            if (type == typeof(GameObject))
            {
                return Blank(fieldName, null);
            }
            if (IsBuiltIn(type))
            {
                return Blank(fieldName, null).AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && type.Assembly == typeof(Engine).Assembly && !typeof(Component).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = fieldName;
                return asset;
            }
            if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && type.Assembly != typeof(object).Assembly && depth < 7)
            {
                object instance = Activator.CreateInstance(type);
                Fill(instance, depth + 1);
                return instance;
            }
            return null;
        }
    }
}
